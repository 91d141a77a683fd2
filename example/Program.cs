// Plays the host's part: builds the stand-in world, loads the mod's assets as the inspector sets them,
// steps the frame loop and prints what came back. One block a job.
using System;
using Assembly_Cynerel;
using DalvoRa;
using UnityEngine;

/// <summary>
/// Each private method below is one self-contained scenario. It configures asset fields in a
/// lambda, adds the effect or component to a character or object, advances time with Engine, and
/// prints the state it reads back. Main only sequences these scenarios.
/// </summary>
internal static class Program
{
    /// <summary>
    /// The scenarios run in a fixed order. Every one of them calls World.Create first, which calls
    /// Engine.Reset, reseeds UnityEngine.Random (seed 1 unless given) and spawns a new local
    /// Player. So each block's output rests on its own setup, not on objects another block left in
    /// its fields.
    /// </summary>
    private static void Main()
    {
        HealthOverTime();
        BossStages();
        DamageOverTime();
        Infection();
        Curse();
        Sunder();
        ThrowUp();
        InjuryStacker();
        StaminaAndEitrOverTime();
        Passive();
        Tradeskill();
        Diving();
        Components();
    }

    /// <summary>
    /// The leading newline puts a blank line before every scenario header, so the blocks stay apart
    /// in the console output.
    /// </summary>
    private static void Title(string title) => Console.WriteLine($"\n== {title} ==");

    /// <summary>
    /// Adds a health-over-time effect to a damaged player and to a levelled creature, then samples
    /// health across and just past the effect's 20 s m_ttl.
    /// </summary>
    private static void HealthOverTime()
    {
        Title("SE_HoT_HS");
        World.Create();
        // Register hands the lambda to Engine.LoadAsset and adds the result to
        // ObjectDB.m_StatusEffects. World.Add can only find the asset through that list, because
        // it looks it up by the stable hash of its name.
        var hot = World.Register<SE_HoT_HS>("SE_HoT_Example", se => { se.m_ttl = 20f; se.m_skill = Skills.SkillType.BloodMagic; });
        var player = World.Player;
        // Sets the player's level in the very skill named in m_skill (BloodMagic). This way, any
        // skill-dependent amount the effect computes has a nonzero level to work from.
        player.m_skillLevels[Skills.SkillType.BloodMagic] = 20f;
        // Starting at 50 health leaves room below the maximum, so healing shows up in the printed
        // values.
        player.SetHealth(50f);
        // `active` is whatever SEMan.AddStatusEffect returned, not the registered template. The
        // tooltip on the next line is therefore read from the instance attached to the player.
        var active = World.Add(player, hot);
        Console.WriteLine(active.GetTooltipString());
        // The loop samples at seconds 5, 10, 15 and 20, advancing 5 s each time. That adds up to
        // exactly the 20 s m_ttl set above.
        for (var second = 5; second <= 20; second += 5)
        {
            Engine.Run(5f);
            Console.WriteLine($"player after {second}s: health {player.GetHealth():F2}, HoT active {player.GetSEMan().HaveStatusEffect(hot.name)}");
        }
        // One more second takes the clock to 21 s, past m_ttl. The printout then shows both health
        // and whether the HoT is still listed.
        Engine.Run(1f);
        Console.WriteLine($"player after 21s: health {player.GetHealth():F2}, HoT active {player.GetSEMan().HaveStatusEffect(hot.name)}");

        // A second target with its own numbers. SetLevel(3) is printed as "two-star", max health
        // is 600 and current health is 100, so any change is easy to read against 100.
        var creature = World.Spawn<Humanoid>("Troll", new Vector3(5f, 0f, 0f));
        creature.SetLevel(3);
        creature.m_health = 600f;
        creature.SetHealth(100f);
        World.Add(creature, hot);
        // 21 s covers the whole 20 s m_ttl plus one second, all in a single call.
        Engine.Run(21f);
        Console.WriteLine($"two-star troll after 21s: health {creature.GetHealth():F2} (from 100)");
    }

    /// <summary>
    /// Drives a boss through four health thresholds under BossStage_Controller_HS. It prints the
    /// stage message, icon and stage effect at each threshold, lists the newly spawned adds and
    /// effects, then tests the healing orb and the end-of-timer cleanup.
    /// </summary>
    private static void BossStages()
    {
        Title("BossStage_BossObject_HS, BossStage_Controller_HS, BossStage_Object_HS");
        World.Create();
        var stageEffects = new StatusEffect[4];
        for (var i = 0; i < 4; i++) stageEffects[i] = World.Register<StatusEffect>("SE_BossStage" + (i + 1));

        var skeleton = new GameObject("Skeleton");
        skeleton.AddComponent<Humanoid>();
        skeleton.AddComponent<MonsterAI>();
        var orb = new GameObject("HealingOrb");
        orb.AddComponent<Rigidbody>();
        var meteor = new GameObject("Meteor");
        meteor.AddComponent<Rigidbody>();
        var spawnFx = new GameObject("vfx_spawn");

        // Only the first and third stages get waves and boss effects here; the second and fourth
        // set just a message, an icon and a status effect. m_ttl is 600 s and health is checked
        // every 1 s.
        var controller = World.Register<BossStage_Controller_HS>("SE_BossStageController", se =>
        {
            se.m_ttl = 600f;
            se.m_uniqueID = 7;
            se.m_checkHealthInterval = 1f;
            se.m_youLostMessage = "The boss has outlasted you";
            se.m_killBossAtEndOfTimer = true;
            se.m_removeAddsAtEndOfTimer = true;
            se.m_alertSpawnedCreatures = true;
            se.m_spawnEffect.m_effectPrefabs = new[] { spawnFx };
            se.m_stageOneStartMessage = "Stage one";
            se.m_stageTwoStartMessage = "Stage two";
            se.m_stageThreeStartMessage = "Stage three";
            se.m_stageFourStartMessage = "Stage four";
            se.m_stageOneIcon = new Sprite { name = "icon_stage1" };
            se.m_stageTwoIcon = new Sprite { name = "icon_stage2" };
            se.m_stageThreeIcon = new Sprite { name = "icon_stage3" };
            se.m_stageFourIcon = new Sprite { name = "icon_stage4" };
            se.m_firstStatusEffect = stageEffects[0];
            se.m_secondStatusEffect = stageEffects[1];
            se.m_thirdStatusEffect = stageEffects[2];
            se.m_fourthStatusEffect = stageEffects[3];
            se.m_enableFirstWave = true;
            se.m_firstWaveMonster = skeleton;
            se.m_firstWaveMinToSpawn = 2;
            se.m_firstWaveMaxToSpawn = 4;
            se.m_firstWaveSpawnRadius = 10f;
            se.m_firstWaveSnapToTerrain = true;
            se.m_firstWaveSpawnGroundOffset = 0.5f;
            se.m_enableFirstBossEffect = true;
            se.m_firstBossEffect = orb;
            se.m_firstBossEffectRadius = 6f;
            se.m_firstBossEffectMinAmount = 2;
            se.m_firstBossEffectMaxAmount = 3;
            se.m_firstBossEffectMoveTowardBoss = true;
            se.m_firstBossEffectHealsBoss = true;
            se.m_destroyFirstBossEffectAfterHealingBoss = true;
            se.m_enableThirdWave = true;
            se.m_thirdWaveMonster = skeleton;
            se.m_thirdWaveMinToSpawn = 1;
            se.m_thirdWaveMaxToSpawn = 3;
            se.m_thirdWaveSpawnRadius = 4f;
            se.m_enableThirdBossEffect = true;
            se.m_thirdBossEffect = meteor;
            se.m_thirdBossEffectRadius = 8f;
            se.m_thirdBossEffectMinAmount = 1;
            se.m_thirdBossEffectMaxAmount = 3;
            se.m_thirdBossEffectRandomStartMovement = true;
        });

        // Ground height 2 matches the boss's y of 2. This is the height the
        // m_firstWaveSnapToTerrain and m_firstWaveSpawnGroundOffset settings in the controller
        // asset have to work with.
        ZoneSystem.instance.m_groundHeight = 2f;
        var boss = World.Spawn<Humanoid>("Boss", new Vector3(0f, 2f, 0f));
        boss.m_boss = true;
        boss.m_health = 1000f;
        boss.SetHealth(900f);
        boss.gameObject.AddComponent<ZNetView>();
        var bossCollider = boss.gameObject.AddComponent<Collider>();
        boss.gameObject.AddComponent<BossStage_BossObject_HS>().m_bossStatusEffect = controller;
        // A single 0.5 s step, after which the boss's first status effect is cast to the
        // controller type. The cast needs that list to be non-empty and its first entry to be the
        // controller. Otherwise the index or the cast throws.
        Engine.Step(0.5f);
        var active = (BossStage_Controller_HS)boss.GetSEMan().GetStatusEffects()[0];
        Console.WriteLine($"boss started: controller {active.name} active, health {boss.GetHealth()}");

        // `seen` carries over between stages, so each spawned BossStage_Object_HS is printed once,
        // under the stage where it first appeared.
        var seen = new System.Collections.Generic.HashSet<BossStage_Object_HS>();
        // Against a maximum of 1000, these values are 79%, 59%, 39% and 19% health. Each sits just
        // under a multiple of 20%.
        foreach (var health in new[] { 790f, 590f, 390f, 190f })
        {
            // Clearing the HUD list before each threshold means World.Messages() shows only what
            // this stage produced.
            MessageHud.instance.m_messages.Clear();
            boss.SetHealth(health);
            // The 1.5 s run is longer than the 1 s m_checkHealthInterval, so at least one interval
            // passes after the health change before anything is printed.
            Engine.Run(1.5f, 0.5f);
            // Array.Find returns the first of the four stage effects the boss currently has, or
            // null. The `?.` in the printout turns null into an empty field.
            var stageEffect = Array.Find(stageEffects, se => boss.GetSEMan().HaveStatusEffect(se.name));
            Console.WriteLine($"health {health}: message '{World.Messages()}', icon {active.m_icon?.name}, stage effect {stageEffect?.name}");
            foreach (var spawned in UnityEngine.Object.FindObjectsOfType<BossStage_Object_HS>())
            {
                if (!seen.Add(spawned)) continue;
                var ai = spawned.GetComponent<MonsterAI>();
                var body = spawned.GetComponent<Rigidbody>();
                // Adds get AI fields (alerted state and CharacterTimedDestruction). Rigidbody
                // objects get velocity, TimedDestruction and their heal and kill-self flags. An
                // object with neither component prints only its name, id and position.
                Console.WriteLine($"  {spawned.gameObject.name} id {spawned.m_spawnedUniqueID} at {spawned.transform.position}"
                    + (ai ? $", alerted {ai.m_alerted}, CharacterTimedDestruction {(bool)spawned.GetComponent<CharacterTimedDestruction>()}" : "")
                    + (body ? $", velocity {body.velocity}, TimedDestruction {(bool)spawned.GetComponent<TimedDestruction>()}, heals boss {spawned.m_healsBoss}, kills self {spawned.m_killSelf}" : ""));
            }
        }

        // Health is set to 300 of 1000 before the touch, leaving room for a heal to raise it.
        boss.SetHealth(300f);
        // The first spawned object with m_healsBoss is picked. If none exists, Find returns null
        // and SendMessage on the next line throws.
        var healer = Array.Find(UnityEngine.Object.FindObjectsOfType<BossStage_Object_HS>(), o => o.m_healsBoss);
        // Calls the orb's OnTriggerEnter directly with the boss's collider, without waiting for
        // any physics contact.
        healer.SendMessage("OnTriggerEnter", bossCollider);
        // `!healer` uses Unity's object truth test, which turns false for a destroyed object. So
        // the printout reports whether the orb was removed after healing.
        Console.WriteLine($"{healer.gameObject.name} touches the boss: health {boss.GetHealth()}, orb destroyed {!healer}");

        // Clearing again so the end-of-timer line shows only messages raised during this long run.
        MessageHud.instance.m_messages.Clear();
        // Runs 540 s with a second argument of 1. Then it prints the message, whether the
        // controller is still on the boss, whether the boss got CharacterTimedDestruction, and how
        // many BossStage_Object_HS remain.
        Engine.Run(540f, 1f);
        Console.WriteLine($"end of timer: message '{World.Messages()}', controller active {boss.GetSEMan().HaveStatusEffect(controller.name)}, "
            + $"CharacterTimedDestruction on boss {(bool)boss.GetComponent<CharacterTimedDestruction>()}, adds left {UnityEngine.Object.FindObjectsOfType<BossStage_Object_HS>().Length}");
        // After 61 s more, `(bool)boss` reports through Unity's truth test whether the boss
        // GameObject still exists.
        Engine.Run(61f, 1f);
        Console.WriteLine($"61 s later: boss exists {(bool)boss}");
    }

    /// <summary>
    /// Builds a DamageTypes with only the blunt part set, so totals in the damage scenarios come
    /// from this one number.
    /// </summary>
    private static HitData.DamageTypes Blunt(float damage) => new HitData.DamageTypes { m_blunt = damage };

    /// <summary>
    /// Covers SE_DoT_HS: ticking damage on a creature, refusal while blocking or warded, life drain
    /// through a hit, and the tooltip.
    /// </summary>
    private static void DamageOverTime()
    {
        Title("SE_DoT_HS");
        World.Create();
        World.Register<StatusEffect>("SE_Warded");
        var dot = World.Register<SE_DoT_HS>("SE_Bleeding", se =>
        {
            se.m_ttl = 5f;
            se.m_hitChance = 100;
            se.m_damagePerTick = Blunt(5f);
            se.m_tickDamagePerLevel = Blunt(1f);
            se.m_canBeBlocked = true;
            se.m_immunityStatusEffect = "SE_Warded";
            se.m_immunitymessage = "You are warded";
            se.m_enableLifeDrain = true;
            se.m_percentOfDamage = 50f;
            se.m_enableLogging = false;
        });
        var wolf = World.Spawn<Humanoid>("Wolf");
        World.Add(wolf, dot);
        // 5.5 s runs half a second past the 5 s m_ttl, so the printout shows the total damage and
        // whether bleeding ended.
        Engine.Run(5.5f);
        Console.WriteLine($"wolf after 5.5s of {dot.name}: health {wolf.GetHealth():F2}, still bleeding {wolf.GetSEMan().HaveStatusEffect(dot.name)}");

        // Blocking is switched on only around this one add and switched off right after, so the
        // warded test below isn't also affected by blocking. `(bool)` uses Unity's truth test and
        // is false when Add returns null.
        World.Player.m_blocking = true;
        Console.WriteLine($"blocking player: added {(bool)World.Add(World.Player, dot)}");
        World.Player.m_blocking = false;
        World.Add(World.Player, World.Register<StatusEffect>("SE_Warded"));
        // The immunity message set in m_immunitymessage is expected in the HUD list that
        // World.Messages() joins with " | ".
        Console.WriteLine($"warded player: added {(bool)World.Add(World.Player, dot)}, told '{World.Messages()}'");

        var bleeding = World.Spawn<Humanoid>("Boar");
        World.Add(bleeding, dot);
        var attacker = World.Spawn<Humanoid>("Troll");
        // The troll attacker starts at 50 health, so any life drain credited to it shows as a rise
        // from 50.
        attacker.SetHealth(50f);
        var hit = new HitData { m_damage = Blunt(20f) };
        hit.SetAttacker(attacker);
        // A 20-blunt hit with the troll as attacker lands on the boar while the DoT is on it.
        // m_enableLifeDrain and m_percentOfDamage = 50 are set, so the troll's health is printed
        // afterwards.
        bleeding.Damage(hit);
        Console.WriteLine($"troll hits the bleeding boar for 20: boar health {bleeding.GetHealth():F2}, troll healed to {attacker.GetHealth():F2}");
        // Unlike the HoT block, this tooltip is read from the registered template, not from an
        // added instance.
        Console.WriteLine(dot.GetTooltipString());
    }

    /// <summary>
    /// Exercises SE_Infection_HS: ticks scaled from an attacker's skill on a deer, then each SEMan
    /// modifier hook on the infected player read against neutral inputs.
    /// </summary>
    private static void Infection()
    {
        Title("SE_Infection_HS");
        World.Create();
        var infection = World.Register<SE_Infection_HS>("SE_Rot", se =>
        {
            se.m_ttl = 6f;
            se.m_hitChance = 100;
            se.m_attackersSkill = Skills.SkillType.Knives;
            se.m_damagePerTick = Blunt(2f);
            se.m_tickDamagePerLevel = Blunt(1f);
            se.m_tickInterval = 2f;
            se.m_healthRegenMultiplier = 0.5f;
            se.m_staminaRegenMultiplier = 1.5f;
            se.m_speedModifier = -0.2f;
            se.m_jumpModifier = new Vector3(0f, -0.5f, 0f);
            se.m_modifyAttackSkill = Skills.SkillType.All;
            se.m_attackDamageModifier = 0.8f;
            se.m_damageMods.Add(new HitData.DamageModPair { m_type = HitData.DamageType.Poison, m_modifier = HitData.DamageModifier.Weak });
            se.m_enableLogging = false;
        });
        // The attacker is a Player with Knives at 10, the same skill named in m_attackersSkill.
        // That gives the effect a skill level to read from whoever applied it.
        var attacker = World.Spawn<Player>("Rogue");
        attacker.m_skillLevels[Skills.SkillType.Knives] = 10f;
        var deer = World.Spawn<Humanoid>("Deer");
        // SetAttacker is called on the instance Add returned, after the add. A null return would
        // throw here.
        World.Add(deer, infection).SetAttacker(attacker);
        Engine.Run(6.5f);
        Console.WriteLine($"deer infected by a knives-10 rogue, after 6.5s: health {deer.GetHealth():F2}");

        World.Add(World.Player, infection).SetAttacker(attacker);
        var seman = World.Player.GetSEMan();
        // The starting values are neutral: 1 for the regen multipliers, 5 for speed, and a
        // 10-blunt hit. The printed values then show what the modifiers did. With
        // m_healthRegenMultiplier 0.5, for example, a plain multiply would turn 1 into 0.5.
        float health = 1f, stamina = 1f, speed = 5f;
        var jump = new Vector3(0f, 10f, 0f);
        var mods = new HitData.DamageModifiers();
        var attack = new HitData { m_damage = Blunt(10f) };
        seman.ModifyHealthRegen(ref health);
        seman.ModifyStaminaRegen(ref stamina);
        seman.ModifySpeed(5f, ref speed);
        // The same vector is passed as the base and as the ref output, so `jump` ends up holding
        // the modified result.
        seman.ModifyJump(jump, ref jump);
        seman.ModifyDamageMods(ref mods);
        // The attack is a Swords hit, while m_modifyAttackSkill is All. The result shows whether
        // the All setting reaches a specific skill.
        seman.ModifyAttack(Skills.SkillType.Swords, ref attack);
        Console.WriteLine($"infected player: health regen x{health}, stamina regen x{stamina}, speed {speed}, jump {jump}, poison {mods.m_poison}, sword hit {attack.GetTotalDamage()}");
        Console.WriteLine(infection.GetTooltipString());
    }

    /// <summary>
    /// Covers SE_Curse_HS: damage over 13 s, haunt sounds, spawned ghosts and projectiles, the
    /// speed change while swimming, and the tooltip.
    /// </summary>
    private static void Curse()
    {
        Title("SE_Curse_HS");
        World.Create();
        // Ground height 1 gives m_snapToTerrain a height other than 0 for the spawned haunts.
        ZoneSystem.instance.m_groundHeight = 1f;
        var ghost = new GameObject("Ghost");
        ghost.AddComponent<MonsterAI>();
        var wisp = new GameObject("Wisp");
        wisp.AddComponent<Rigidbody>();
        wisp.AddComponent<Projectile>();
        var curse = World.Register<SE_Curse_HS>("SE_Cursed", se =>
        {
            se.m_ttl = 13f;
            se.m_hitChance = 100;
            se.m_damagePerTick = Blunt(10f);
            se.m_tickDamagePerLevel = Blunt(5f);
            se.m_itemLevel = 2;
            se.m_levelDamageModifier = 0.5f;
            se.m_speedModifier = -0.3f;
            se.m_canHauntCharacter = true;
            se.m_hauntedAudioClips = new[] { new AudioClip { name = "whisper" }, new AudioClip { name = "scream" } };
            se.m_hauntedObjects = new[] { ghost, wisp };
            se.m_snapToTerrain = true;
            se.m_alertSpawnedCreatures = true;
            se.m_randomStartMovement = true;
            se.m_rotateAroundCharacter = true;
            se.m_rotationDegreesPerSecond = 45;
            se.m_spawnEffect.m_effectPrefabs = new[] { new GameObject("vfx_haunt") };
            se.m_enableLogging = false;
        });
        World.Add(World.Player, curse);
        // 13.5 s is half a second past the 13 s m_ttl.
        Engine.Run(13.5f);
        Console.WriteLine($"player after 13.5s cursed: health {World.Player.GetHealth():F2}");
        // AudioSource.s_played records each played clip with its position and volume, so the haunt
        // sounds can be listed after the run.
        foreach (var played in AudioSource.s_played) Console.WriteLine($"  played {played.clip.name} at {played.point} volume {played.volume}");
        foreach (var spawned in UnityEngine.Object.FindObjectsOfType<Transform>())
        {
            // Unity names instantiated copies "<prefab>(Clone)". This filter skips the Ghost and
            // Wisp prefabs themselves and keeps only what was spawned.
            if (!spawned.gameObject.name.EndsWith("(Clone)")) continue;
            var ai = spawned.GetComponent<MonsterAI>();
            var projectile = spawned.GetComponent<Projectile>();
            Console.WriteLine($"  spawned {spawned.gameObject.name} at {spawned.position}"
                + (ai ? $", alerted {ai.m_alerted}" : "") + (projectile ? $", owner {projectile.m_owner.m_name}, velocity {spawned.GetComponent<Rigidbody>().velocity}" : ""));
        }
        float speed = 5f;
        // The curse is added again with m_swimming set. The first instance ran past its m_ttl at
        // 13.5 s, so this adds a fresh one before speed is read from base 5.
        World.Player.m_swimming = true;
        World.Add(World.Player, curse);
        World.Player.GetSEMan().ModifySpeed(5f, ref speed);
        Console.WriteLine($"cursed while swimming: speed 5 -> {speed}");
        Console.WriteLine(curse.GetTooltipString());
    }

    /// <summary>
    /// Adds SE_Sundered_HS at item level 3 to the player and reads health after 3 s. Then it checks
    /// whether a blocking character can receive the effect at all.
    /// </summary>
    private static void Sunder()
    {
        Title("SE_Sundered_HS");
        World.Create();
        var sunder = World.Register<SE_Sundered_HS>("SE_Sundered", se =>
        {
            se.m_ttl = 5f;
            se.m_hitChance = 100;
            se.m_initialDamage = Blunt(10f);
            se.m_damagePerLevel = Blunt(2f);
            se.m_armourReductionAmountPerLevel = 1;
            se.m_itemLevel = 3;
        });
        World.Add(World.Player, sunder);
        Engine.Run(3f);
        Console.WriteLine($"player sundered at item level 3: health {World.Player.GetHealth():F2} after 3s (one hit)");
        var blocker = World.Spawn<Humanoid>("Blocker");
        // Blocking is set before the add, so the printed bool reports whether the effect attached
        // while the target blocked.
        blocker.m_blocking = true;
        Console.WriteLine($"blocking character: added {(bool)World.Add(blocker, sunder)}");
    }

    /// <summary>
    /// The player gets two foods and SE_ThrowUp_HS. After 4 s the block counts the remaining foods,
    /// reads health and counts puke effects.
    /// </summary>
    private static void ThrowUp()
    {
        Title("SE_ThrowUp_HS");
        World.Create();
        var puke = new GameObject("vfx_puke");
        var throwUp = World.Register<SE_ThrowUp_HS>("SE_ThrowUp", se =>
        {
            se.m_ttl = 3.5f;
            // A 1 s m_pukeInterval within a 3.5 s m_ttl, followed by a 4 s run, gives three whole
            // intervals before expiry.
            se.m_pukeInterval = 1f;
            se.m_damagePerTick = Blunt(2f);
            se.m_tickDamagePerLevel = Blunt(1f);
            se.m_damageModifier = 1f;
            se.m_pukeEffects.m_effectPrefabs = new[] { puke };
        });
        World.Player.m_foods.AddRange(new[] { "Cooked meat", "Honey" });
        World.Add(World.Player, throwUp);
        Engine.Run(4f);
        Console.WriteLine($"player after 4s: foods left {World.Player.m_foods.Count}, health {World.Player.GetHealth():F2}, "
            + $"puke effects {Array.FindAll(UnityEngine.Object.FindObjectsOfType<Transform>(), t => t.gameObject.name == "vfx_puke(Clone)").Length}");
    }

    /// <summary>
    /// For each of the six injury stages, the block starts the player at that stage (or with none)
    /// and prints what one short update of SE_InjuryStacker_HS leaves.
    /// </summary>
    private static void InjuryStacker()
    {
        Title("SE_InjuryStacker_HS");
        World.Create();
        var names = new[] { "SE_MinorInjury", "SE_Injury", "SE_MajorInjury", "SE_CriticalInjury", "SE_Dying", "SE_Death" };
        // Each stage asset is a plain StatusEffect with a 1.5 s m_ttl. That is far longer than the
        // 0.1 s step used per case, so none of them expires by itself during a check.
        foreach (var name in names) World.Register<StatusEffect>(name, se => se.m_ttl = 1.5f);
        var stacker = World.Register<SE_InjuryStacker_HS>("SE_InjuryStacker", se =>
        {
            se.m_hitChance = 100;
            se.m_minorInjuryEffect = names[0];
            se.m_injuryEffect = names[1];
            se.m_majorInjuryEffect = names[2];
            se.m_criticalInjuryEffect = names[3];
            se.m_dyingInjuryEffect = names[4];
            se.m_deathEffect = names[5];
        });
        World.Add(World.Player, stacker);
        foreach (var start in names)
        {
            // ToArray takes a snapshot, so removing entries doesn't change the list being looped
            // over. Everything except the first entry is removed, which keeps the stacker only if
            // it is first in SEMan's list.
            foreach (var se in World.Player.GetSEMan().GetStatusEffects().ToArray())
                if (se != World.Player.GetSEMan().GetStatusEffects()[0]) World.Player.GetSEMan().RemoveStatusEffect(se.name.GetStableHashCode());
            // The first name stands for the "no injury" case, so nothing is added for it. Every
            // other pass adds exactly one starting stage.
            if (start != names[0]) World.Player.GetSEMan().AddStatusEffect(start.GetStableHashCode());
            // A single 0.1 s step is the "one update" the printout describes.
            Engine.Step(0.1f);
            // Reports every one of the six stage names currently on the player, in stage order.
            var now = Array.FindAll(names, n => World.Player.GetSEMan().HaveStatusEffect(n));
            Console.WriteLine($"with {(start == names[0] ? "no injury" : start)}: one update leaves {string.Join(", ", now)}");
        }
    }

    /// <summary>
    /// Covers SE_SoT_HS and SE_EoT_HS. Both are added to a drained player with skill levels, and
    /// eot is set to use percentages. Then a boss variant is run on a levelled boss.
    /// </summary>
    private static void StaminaAndEitrOverTime()
    {
        Title("SE_SoT_HS, SE_EoT_HS");
        World.Create();
        var sot = World.Register<SE_SoT_HS>("SE_SoT", se => { se.m_ttl = 20f; se.m_skill = Skills.SkillType.Run; });
        var eot = World.Register<SE_EoT_HS>("SE_EoT", se => { se.m_ttl = 20f; se.m_skill = Skills.SkillType.ElementalMagic; se.m_useAmountsAsPercent = true; });
        var player = World.Player;
        player.m_skillLevels[Skills.SkillType.Run] = 20f;
        player.m_skillLevels[Skills.SkillType.ElementalMagic] = 40f;
        // Maximum eitr is raised to 200 before 190 is removed. The m_useAmountsAsPercent setting
        // on eot is then working against a 200 maximum.
        player.m_maxEitr = 200f;
        player.AddStamina(-80f);
        player.AddEitr(-190f);
        var activeSot = World.Add(player, sot);
        var activeEot = World.Add(player, eot);
        // 20.5 s runs past the 20 s m_ttl on both effects.
        Engine.Run(20.5f);
        Console.WriteLine($"player after 20.5s: stamina {player.GetStamina():F2} (from 20), eitr {player.GetEitr():F2} (from 10)");
        // These tooltips come from the added instances, so they are read after the instances have
        // been applied to the player.
        Console.WriteLine(activeSot.GetTooltipString());
        Console.WriteLine(activeEot.GetTooltipString());
        var boss = World.Spawn<Humanoid>("Boss");
        boss.m_boss = true;
        boss.SetLevel(2);
        boss.AddStamina(-100f);
        World.Register<SE_SoT_HS>("SE_SoT_Boss", se => { se.m_ttl = 20f; se.m_isBoss = true; });
        World.Add(boss, ObjectDB.instance.GetStatusEffect("SE_SoT_Boss".GetStableHashCode()));
        Engine.Run(20.5f);
        // The boss started with 100 stamina removed and is at level 2. m_isBoss is set on this
        // asset, and only this asset.
        Console.WriteLine($"two-level boss (m_isBoss) after 20.5s: stamina {boss.GetStamina():F2} (from 0)");
    }

    /// <summary>
    /// Covers SE_Passive_HS: regen on intervals, a chance-based bonus effect, thorns on the
    /// attacker, each modifier hook, and the tooltip.
    /// </summary>
    private static void Passive()
    {
        Title("SE_Passive_HS");
        World.Create();
        var blessing = World.Register<StatusEffect>("SE_Blessing", se => { se.m_name = "Blessing"; se.m_ttl = 30f; });
        var thorns = World.Register<StatusEffect>("SE_Thorns", se => { se.m_name = "Thorns"; se.m_ttl = 30f; });
        var passive = World.Register<SE_Passive_HS>("SE_Passive", se =>
        {
            se.m_regenOverTimeInterval = 2f;
            se.m_healthRegenOverTime = 5f;
            se.m_staminaRegenOverTime = 4f;
            se.m_eitrRegenOverTime = 3f;
            se.m_bonusEffect = blessing;
            se.m_bonusHitChance = 100;
            se.m_tryApplyBonusInterval = 5;
            se.m_bonusMessage = "The gods favour you";
            se.m_attackerOnDamagedEffect = thorns;
            se.m_onDamageHitChance = 100;
            se.m_onDamagedDamageModifier = 0.5f;
            se.m_additonalCarryWeight = 50f;
            se.m_modifyAttackSkill = Skills.SkillType.Swords;
            se.m_attackDamageModifier = 1.2f;
            se.m_raiseSkill = Skills.SkillType.All;
            se.m_raiseSkillModifier = 0.5f;
            se.m_skillLevel = Skills.SkillType.Swords;
            se.m_skillLevelModifier = 10f;
            se.m_noiseModifier = -0.5f;
            se.m_stealthModifier = 0.25f;
            se.m_speedModifier = 0.1f;
            se.m_jumpModifier = new Vector3(0f, 0.2f, 0f);
            se.m_damageMods.Add(new HitData.DamageModPair { m_type = HitData.DamageType.Frost, m_modifier = HitData.DamageModifier.Resistant });
            se.m_displayBonusTooltip = true;
        });
        var player = World.Player;
        player.SetHealth(50f);
        player.AddStamina(-50f);
        player.AddEitr(-50f);
        World.Add(player, passive);
        // The passive is already on the player, so this second add prints whether SEMan returns an
        // instance for a duplicate.
        Console.WriteLine($"added twice: {(bool)World.Add(player, passive)}");
        Engine.Run(6f);
        Console.WriteLine($"player after 6s: health {player.GetHealth()}, stamina {player.GetStamina()}, eitr {player.GetEitr()}, blessed {player.GetSEMan().HaveStatusEffect(blessing.name)}, messages '{World.Messages()}'");
        var wolf = World.Spawn<Humanoid>("Wolf");
        // A 20-slash bite with the wolf as attacker. The printout shows the player's health after
        // m_onDamagedDamageModifier and whether the wolf received m_attackerOnDamagedEffect.
        var bite = new HitData { m_damage = new HitData.DamageTypes { m_slash = 20f } };
        bite.SetAttacker(wolf);
        player.Damage(bite);
        Console.WriteLine($"wolf bites for 20: player health {player.GetHealth()}, wolf has thorns {wolf.GetSEMan().HaveStatusEffect(thorns.name)}");
        var seman = player.GetSEMan();
        // The bases are chosen against the configured fields. Carry starts at 300 against +50.
        // Raise-skill is asked for Bows against All. Swords starts at 20 against +10 for Swords.
        // Noise and stealth start at 10, speed at 5.
        float carry = 300f, raise = 1f, swords = 20f, noise = 10f, stealth = 10f, speed = 5f;
        var jump = new Vector3(0f, 10f, 0f);
        var mods = new HitData.DamageModifiers();
        var swing = new HitData { m_damage = new HitData.DamageTypes { m_slash = 10f } };
        seman.ModifyMaxCarryWeight(300f, ref carry);
        seman.ModifyRaiseSkill(Skills.SkillType.Bows, ref raise);
        seman.ModifySkillLevel(Skills.SkillType.Swords, ref swords);
        seman.ModifyNoise(10f, ref noise);
        seman.ModifyStealth(10f, ref stealth);
        seman.ModifySpeed(5f, ref speed);
        seman.ModifyJump(jump, ref jump);
        seman.ModifyDamageMods(ref mods);
        seman.ModifyAttack(Skills.SkillType.Swords, ref swing);
        Console.WriteLine($"carry {carry}, raise skill x{raise}, swords {swords}, noise {noise}, stealth {stealth}, speed {speed}, jump {jump}, frost {mods.m_frost}, sword swing {swing.GetTotalDamage()}");
        Console.WriteLine(passive.GetTooltipString());
    }

    /// <summary>
    /// Covers SE_Tradeskill_HS: a woodcutting-100 player gets a boon and rare drops chosen by skill
    /// level. The same effect is then put on a creature.
    /// </summary>
    private static void Tradeskill()
    {
        Title("SE_Tradeskill_HS");
        World.Create();
        var boon = World.Register<StatusEffect>("SE_GatherBoon", se => { se.m_name = "Gatherer's boon"; se.m_ttl = 60f; });
        // Builds an ItemDrop prefab whose shared name is "$item_" plus the lower-cased name. For
        // example, "FineWood" becomes "$item_finewood".
        ItemDrop Item(string name)
        {
            var item = new GameObject(name).AddComponent<ItemDrop>();
            item.m_itemData.m_shared.m_name = "$item_" + name.ToLower();
            return item;
        }
        var tradeskill = World.Register<SE_Tradeskill_HS>("SE_Woodcutting", se =>
        {
            se.m_ttl = 3f;
            se.m_tradeSkill = Skills.SkillType.WoodCutting;
            se.m_boonEffect = boon;
            se.m_boonMessage = "Boon: ";
            se.m_boonFX.m_effectPrefabs = new[] { new GameObject("vfx_boon") };
            se.m_enableRareDrops = true;
            se.m_useSkillLevelForDropChance = true;
            se.m_dropSpawnMessage = "Rare find: ";
            se.m_dropSpawnEffects.m_effectPrefabs = new[] { new GameObject("vfx_drop") };
            se.m_uncommonDropList = new[] { Item("FineWood") };
            se.m_rareDropList = new[] { Item("RoundLog") };
            se.m_epicDropList = new[] { Item("YggdrasilWood") };
            // Only the legendary tier has two candidates. The other three tiers each offer one
            // item.
            se.m_legendaryDropList = new[] { Item("AncientBark"), Item("Heartwood") };
        });
        var player = World.Player;
        player.m_skillLevels[Skills.SkillType.WoodCutting] = 100f;
        World.Add(player, tradeskill);
        // 3.5 s runs past the 3 s m_ttl. The boon, messages and clones are printed after the
        // effect has ended.
        Engine.Run(3.5f);
        Console.WriteLine($"woodcutting 100, after the effect ends: boon active {player.GetSEMan().HaveStatusEffect(boon.name)}, messages '{World.Messages()}'");
        // Instantiated copies carry "(Clone)" in their names. This lists the boon and drop effects
        // and any dropped items, and leaves out the prefabs built above.
        foreach (var spawned in UnityEngine.Object.FindObjectsOfType<Transform>())
            if (spawned.gameObject.name.EndsWith("(Clone)")) Console.WriteLine($"  spawned {spawned.gameObject.name} at {spawned.position}");
        // The same asset on a Greyling prints whether the boon is applied to a character that
        // isn't the player.
        var creature = World.Spawn<Humanoid>("Greyling");
        World.Add(creature, tradeskill);
        Engine.Run(3.5f);
        Console.WriteLine($"on a creature: boon {creature.GetSEMan().HaveStatusEffect(boon.name)}");
    }

    /// <summary>
    /// The same diving settings are run through the DalvoRa and Assembly_Cynerel classes in turn,
    /// with identical checks. The Assembly_Cynerel pass adds a serpent case.
    /// </summary>
    private static void Diving()
    {
        Title("SE_Diving_HS (DalvoRa and Assembly_Cynerel)");
        foreach (var assemblyCynerel in new[] { false, true })
        {
            // Each pass begins with World.Create, so both classes are registered as "SE_Diving"
            // against a newly created ObjectDB, camera and Player.
            World.Create();
            // Camera.main is the "Main Camera" World.Create adds. Its GameCamera's
            // m_minWaterDistance is printed at each checkpoint.
            var camera = Camera.main.GetComponent<GameCamera>();
            // Both classes take the same field names and values, so any difference in output comes
            // from the class. The variable is typed StatusEffect so both branches fit.
            StatusEffect dive = assemblyCynerel
                ? World.Register<Assembly_Cynerel.SE_Diving_HS>("SE_Diving", se => { se.m_ttl = 100f; se.m_diveDuration = 30f; se.m_surfaceDuration = 10f; se.m_dropSpeed = 2f; se.m_sinkDamageModifier = 0.5f; })
                : World.Register<DalvoRa.SE_Diving_HS>("SE_Diving", se => { se.m_ttl = 100f; se.m_diveDuration = 30f; se.m_surfaceDuration = 10f; se.m_dropSpeed = 2f; se.m_sinkDamageModifier = 0.5f; });
            Console.WriteLine($"{dive.GetType().FullName}:");
            var player = World.Player;
            World.Add(player, dive);
            // With 30 s of diving, 10 s of surfacing and a 100 s m_ttl, the checkpoints fall at 1
            // (mid-dive), 31 (just past the dive), 42 (past 30 + 10) and 101 (past expiry).
            foreach (var at in new[] { 1f, 31f, 42f, 101f })
            {
                // Running `at - Time.time` turns the checkpoints into absolute times. If the clock
                // reads 1 after the first run, the next call advances 30.
                Engine.Run(at - Time.time);
                Console.WriteLine($"  at {at}s: can swim {player.m_canSwim}, camera water distance {camera.m_minWaterDistance}, diving {player.GetSEMan().HaveStatusEffect(dive.name)}");
            }
            // The first instance has expired by 101 s, so the effect is added again before the
            // fall and walk hooks are read.
            World.Add(player, dive);
            var fall = 10f;
            var velocity = new Vector3(0f, -5f, 0f);
            // A fall of 10 is compared against m_sinkDamageModifier 0.5, and a downward walk
            // velocity of -5 against m_dropSpeed 2.
            player.GetSEMan().ModifyFallDamage(10f, ref fall);
            player.GetSEMan().ModifyWalkVelocity(ref velocity);
            Console.WriteLine($"  fall damage 10 -> {fall}, sinking velocity -5 -> {velocity.y}");
            if (assemblyCynerel)
            {
                var fish = World.Spawn<Humanoid>("Serpent");
                // m_canSwim is set true before the serpent gets the effect. The printout then
                // shows whether diving on another character changed the local player's flag.
                player.m_canSwim = true;
                World.Add(fish, dive);
                Engine.Run(1f);
                Console.WriteLine($"  on a serpent: local player can swim {player.m_canSwim}");
            }
        }
    }

    /// <summary>
    /// Exercises the GFXRotation_HS and Rotator_HS components, then RandomSpawner_HS: what it
    /// spawns, the ZDO flags it writes, and repeat-spawn behaviour.
    /// </summary>
    private static void Components()
    {
        Title("GFXRotation_HS, Rotator_HS");
        World.Create();
        // The two crystals share a 90° yaw and a 45-per-second x rotation and differ only in
        // rotateSpace. Their printed up vectors therefore show what the space setting changes.
        foreach (var space in new[] { GFXRotation_HS.spaceEnum.Local, GFXRotation_HS.spaceEnum.World })
        {
            var crystal = new GameObject("Crystal_" + space);
            crystal.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
            var gfx = crystal.AddComponent<GFXRotation_HS>();
            gfx.rotateSpace = space;
            gfx.rotateVector = new Vector3(45f, 0f, 0f);
        }
        var wheel = new GameObject("Wheel").AddComponent<Rotator_HS>();
        wheel.y = 1f;
        Engine.Run(2f);
        foreach (var gfx in UnityEngine.Object.FindObjectsOfType<GFXRotation_HS>())
            Console.WriteLine($"{gfx.gameObject.name} (yawed 90, turning 45/s about x) after 2s: up {gfx.transform.up}");
        Console.WriteLine($"Rotator_HS (y 1 every 0.0167s) after 2s: localEulerAngles {wheel.transform.localEulerAngles}");
        // The wheel is disabled and then run 2 s more. Its printed angles show whether rotation
        // continues on a disabled component.
        wheel.enabled = false;
        Engine.Run(2f);
        Console.WriteLine($"Rotator_HS disabled, 2s later: localEulerAngles {wheel.transform.localEulerAngles}");

        Title("RandomSpawner_HS");
        // Seed 3 replaces the default 1, so the spawner's random choices here follow their own
        // repeatable sequence.
        World.Create(3);
        var wolf = new GameObject("Wolf");
        wolf.AddComponent<Humanoid>();
        wolf.AddComponent<MonsterAI>();
        var sword = new GameObject("SwordIron");
        sword.AddComponent<ItemDrop>();
        var camp = new GameObject("Camp");
        camp.AddComponent<ZNetView>();
        foreach (var (name, prefab) in new[] { ("WolfDen", wolf), ("WeaponRack", sword) })
        {
            var spawnerObject = new GameObject(name);
            spawnerObject.transform.SetParent(camp.transform);
            spawnerObject.transform.position = new Vector3(10f, 0f, 4f);
            spawnerObject.transform.rotation = Quaternion.Euler(0f, 30f, 0f);
            var spawner = spawnerObject.AddComponent<RandomSpawner_HS>();
            spawner.m_prefabList = new[] { prefab };
            spawner.m_setPatrolSpawnPoint = true;
            spawner.m_levelupChance = 50f;
        }
        // Counting clones at 0.5 s, then listing them after one more second, shows how many spawns
        // exist at each point.
        Engine.Run(0.5f);
        Console.WriteLine($"after 0.5s: spawned {Array.FindAll(UnityEngine.Object.FindObjectsOfType<Transform>(), t => t.gameObject.name.EndsWith("(Clone)")).Length} objects");
        Engine.Run(1f);
        foreach (var spawned in UnityEngine.Object.FindObjectsOfType<Transform>())
        {
            if (!spawned.gameObject.name.EndsWith("(Clone)")) continue;
            var character = spawned.GetComponent<Character>();
            var ai = spawned.GetComponent<MonsterAI>();
            var item = spawned.GetComponent<ItemDrop>();
            Console.WriteLine($"  spawned {spawned.gameObject.name} at {spawned.position} facing {spawned.rotation.eulerAngles}"
                + (character ? $", level {character.GetLevel()}, patrol point {ai.m_patrolPoint}" : $", quality {item.m_itemData.m_quality}"));
        }
        // The flag keys are "RandomSpawner_HS_" plus the spawner object's name, read from the
        // parent Camp's ZDO. For example, the WolfDen spawner uses "RandomSpawner_HS_WolfDen".
        Console.WriteLine($"ZDO flags: WolfDen {camp.GetComponent<ZNetView>().GetZDO().GetBool("RandomSpawner_HS_WolfDen")}, WeaponRack {camp.GetComponent<ZNetView>().GetZDO().GetBool("RandomSpawner_HS_WeaponRack")}");
        // A second spawner named WolfDen under the same Camp finds the same ZDO key. A spawner
        // with no parent has no ZNetView to read from.
        var reloaded = new GameObject("WolfDen");
        reloaded.transform.SetParent(camp.transform);
        reloaded.AddComponent<RandomSpawner_HS>().m_prefabList = new[] { wolf };
        var lonely = new GameObject("LonelySpawner").AddComponent<RandomSpawner_HS>();
        lonely.m_prefabList = new[] { wolf };
        Engine.Run(2f);
        // The wolf prefab created above is itself one of the Humanoids found, and it is part of
        // the 2 subtracted.
        Console.WriteLine($"a reloaded WolfDen and a spawner without ZNetView, 2s later: wolves {UnityEngine.Object.FindObjectsOfType<Humanoid>().Length - 2} (still one)");
    }
}
