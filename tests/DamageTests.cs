/*
 * Tests the damage status effects: damage over time, infection, curse, sunder, throw-up and the
 * injury stacker. Each runs in a fresh world with blunt-only damage, so health changes can be
 * checked by arithmetic from a start of 100. Helpers build blunt damage, a HitData with an
 * attacker, and default SE_DoT_HS and SE_Infection_HS setups whose fields callbacks run after the
 * defaults. Tests cover the refusal rules (already active, blocking, an immunity effect, the hit
 * roll), scaling by skill, level or values passed through SEMan, life drain, stat modifiers and
 * the curse's spawning.
 */
using System.Linq;
using Assembly_Cynerel;
using DalvoRa;
using UnityEngine;
using Xunit;

public class DamageTests
{
    public DamageTests() => World.Create();

    private static HitData.DamageTypes Blunt(float damage) => new HitData.DamageTypes { m_blunt = damage };

    private static HitData Hit(float damage, Character attacker)
    {
        var hit = new HitData { m_damage = Blunt(damage) };
        hit.SetAttacker(attacker);
        return hit;
    }

    /// <summary>
    /// The defaults are a 5 s ttl, a 100 hit chance, and 5 blunt per tick plus 1 per level, with
    /// logging off.
    /// </summary>
    private static SE_DoT_HS Dot(System.Action<SE_DoT_HS> fields = null) => World.Register<SE_DoT_HS>("SE_Bleed", se =>
    {
        se.m_ttl = 5f;
        se.m_hitChance = 100;
        se.m_damagePerTick = Blunt(5f);
        se.m_tickDamagePerLevel = Blunt(1f);
        se.m_enableLogging = false;
        fields?.Invoke(se);
    });

    [Fact]
    public void DamageOverTimeTicksItsDamageUntilItsTimeRunsOut()
    {
        var wolf = World.Spawn<Humanoid>("Wolf");
        World.Add(wolf, Dot());
        // 5.5 s takes in five one-second ticks and the end of the 5 s ttl.
        Engine.Run(5.5f);
        // Five ticks of 5 + 1 x level 1.
        Assert.Equal(70f, wolf.GetHealth(), 3);
        Assert.Empty(wolf.GetSEMan().GetStatusEffects());
    }

    [Fact]
    public void DamageOverTimeIsRefusedWhenActiveBlockedImmuneOrOffItsHitRoll()
    {
        World.Register<StatusEffect>("SE_Ward");
        var dot = Dot(se => { se.m_canBeBlocked = true; se.m_immunityStatusEffect = "SE_Ward"; se.m_immunitymessage = "warded"; });
        var player = World.Player;
        World.Add(player, dot);
        // CanAdd is false once the player already carries the effect.
        Assert.False(dot.CanAdd(player));

        var blocker = World.Spawn<Humanoid>("Blocker");
        blocker.m_blocking = true;
        // A blocking target refuses the effect, and World.Add returns null.
        Assert.Null(World.Add(blocker, dot));

        var warded = World.Spawn<Player>("Warded");
        World.Add(warded, ObjectDB.instance.GetStatusEffect("SE_Ward".GetStableHashCode()));
        // Carrying SE_Ward refuses the effect and shows the immunity message once.
        Assert.Null(World.Add(warded, dot));
        Assert.Equal(new[] { "warded" }, MessageHud.instance.m_messages);

        dot.m_hitChance = 1;
        // At a hit chance of 1 the roll is expected to miss here.
        Assert.Null(World.Add(World.Spawn<Humanoid>("Lucky"), dot));
        // A hit chance left at 0 makes no roll.
        dot.m_hitChance = 0;
        Assert.NotNull(World.Add(World.Spawn<Humanoid>("Unrolled"), dot));
    }

    [Fact]
    public void DamageOverTimeScalesItsDamageBySkillLevelOrSEManLevels()
    {
        var bySkill = Dot(se => { se.m_useAttackerLevel = false; se.m_damageModifierSkill = Skills.SkillType.Bows; });
        World.Player.m_skillLevels[Skills.SkillType.Bows] = 20f;
        World.Add(World.Player, bySkill);
        // 1.05 s takes in one tick.
        Engine.Run(1.05f);
        // Skill 20: item level 5, modifier 0.05 x 20 = 1, so (5 + 5) x (1 + 1).
        Assert.Equal(80f, World.Player.GetHealth(), 3);

        // This setup sets no ttl; its level values come from the AddStatusEffect call below.
        var bySEMan = World.Register<SE_DoT_HS>("SE_BleedSEMan", se =>
        {
            se.m_hitChance = 100;
            se.m_damagePerTick = Blunt(5f);
            se.m_tickDamagePerLevel = Blunt(1f);
            se.m_useSEManLevelValues = true;
            se.m_enableLogging = false;
        });
        var boar = World.Spawn<Humanoid>("Boar");
        // The last two arguments pass an item level of 2 and a skill level of 10 through SEMan.
        boar.GetSEMan().AddStatusEffect(bySEMan.name.GetStableHashCode(), false, 2, 10f);
        Engine.Run(1.05f);
        // Item level 2, skill 10: modifier 2 x 10 x 0.05 = 1, so (5 + 2) x (1 + 1).
        Assert.Equal(86f, boar.GetHealth(), 3);
    }

    [Fact]
    public void LifeDrainHealsTheAttackerByPercentBossLevelsOrFixedAmount()
    {
        var dot = Dot(se => { se.m_enableLifeDrain = true; se.m_percentOfDamage = 50f; se.m_addAditionalLevelsForBoss = true; se.m_additionalBossLevels = 2; });
        var boar = World.Spawn<Humanoid>("Boar");
        World.Add(boar, dot);
        var troll = World.Spawn<Humanoid>("Troll");
        troll.SetHealth(10f);
        // The boar takes 20 and the troll, its attacker, is healed 50% of that, 10, going from 10
        // to 20.
        boar.Damage(Hit(20f, troll));
        Assert.Equal(20f, troll.GetHealth(), 3);
        Assert.Equal(80f, boar.GetHealth(), 3);

        var boss = World.Spawn<Humanoid>("Boss");
        boss.m_boss = true;
        boss.SetHealth(10f);
        boar.Damage(Hit(20f, boss));
        // The boss attacker gains 20, twice the troll's 10, with two additional boss levels set.
        Assert.Equal(30f, boss.GetHealth(), 3);

        var fixedDrain = World.Register<SE_DoT_HS>("SE_Leech", se => { se.m_hitChance = 100; se.m_enableLifeDrain = true; se.m_usePercentOfDamage = false; se.m_healthReturned = 7f; se.m_enableLogging = false; });
        var deer = World.Spawn<Humanoid>("Deer");
        World.Add(deer, fixedDrain);
        troll.SetHealth(10f);
        deer.Damage(Hit(20f, troll));
        // A fixed drain returns 7 whatever the damage, so the troll goes from 10 to 17.
        Assert.Equal(17f, troll.GetHealth(), 3);
        // The tooltip shows the per-tick blunt value with two decimals.
        Assert.Contains("$inventory_blunt:</color> <color=orange>5.00", dot.GetTooltipString());
    }

    private static SE_Infection_HS Infection(System.Action<SE_Infection_HS> fields = null) => World.Register<SE_Infection_HS>("SE_Rot", se =>
    {
        se.m_ttl = 6f;
        se.m_hitChance = 100;
        se.m_attackersSkill = Skills.SkillType.Knives;
        se.m_damagePerTick = Blunt(2f);
        se.m_tickDamagePerLevel = Blunt(1f);
        // Ticks come every 2 s, so the 2.05 s runs below take in one tick each.
        se.m_tickInterval = 2f;
        se.m_enableLogging = false;
        fields?.Invoke(se);
    });

    [Fact]
    public void InfectionTicksDamageScaledByTheAttackersSkillOrLevel()
    {
        var infection = Infection();
        var rogue = World.Spawn<Player>("Rogue");
        rogue.m_skillLevels[Skills.SkillType.Knives] = 10f;
        var deer = World.Spawn<Humanoid>("Deer");
        // The attacker is set on the active instance returned by World.Add, not on the registered
        // one.
        World.Add(deer, infection).SetAttacker(rogue);
        Engine.Run(2.05f);
        // Skill 10: (2 + 1 x 10) x (1 + 0.05 x 10).
        Assert.Equal(82f, deer.GetHealth(), 3);

        var troll = World.Spawn<Humanoid>("Troll");
        troll.SetLevel(3);
        var boar = World.Spawn<Humanoid>("Boar");
        World.Add(boar, infection).SetAttacker(troll);
        Engine.Run(2.05f);
        // Level 3: (2 + 3) x (1 + 0.05 x 3).
        Assert.Equal(94.25f, boar.GetHealth(), 3);

        // This changes the registered effect, and the fawn's copy is added through SEMan with
        // level 2 and skill 10.
        infection.m_useSEManLevelValues = true;
        var fawn = World.Spawn<Humanoid>("Fawn");
        fawn.GetSEMan().AddStatusEffect(infection.name.GetStableHashCode(), false, 2, 10f);
        Engine.Run(2.05f);
        // Item level 2, skill 10: (2 + 1) x (1 + 2 x 10 x 0.05).
        Assert.Equal(94f, fawn.GetHealth(), 3);
    }

    [Fact]
    public void InfectionIsRefusedWhenBlockedImmuneOrOffItsHitRoll()
    {
        World.Register<StatusEffect>("SE_Cure");
        var infection = Infection(se => { se.m_canBeBlocked = true; se.m_immunityStatusEffect = "SE_Cure"; se.m_immunitymessage = "cured"; });
        var blocker = World.Spawn<Humanoid>("Blocker");
        blocker.m_blocking = true;
        Assert.Null(World.Add(blocker, infection));
        World.Add(World.Player, ObjectDB.instance.GetStatusEffect("SE_Cure".GetStableHashCode()));
        Assert.Null(World.Add(World.Player, infection));
        Assert.Equal(new[] { "cured" }, MessageHud.instance.m_messages);
        // Unlike damage over time, an infection at hit chance 0 is refused.
        infection.m_hitChance = 0;
        Assert.Null(World.Add(World.Spawn<Humanoid>("Lucky"), infection));
    }

    [Fact]
    public void InfectionModifiesRegenAttackSpeedJumpAndResistances()
    {
        var infection = Infection(se =>
        {
            se.m_healthRegenMultiplier = 0.5f;
            se.m_staminaRegenMultiplier = 1.5f;
            se.m_speedModifier = -0.6f;
            se.m_jumpModifier = new Vector3(0f, -0.5f, 0f);
            se.m_modifyAttackSkill = Skills.SkillType.Axes;
            se.m_attackDamageModifier = 0.8f;
            se.m_damageMods.Add(new HitData.DamageModPair { m_type = HitData.DamageType.Poison, m_modifier = HitData.DamageModifier.Weak });
        });
        var active = (SE_Infection_HS)World.Add(World.Player, infection);
        active.SetAttacker(World.Spawn<Humanoid>("Draugr"));
        var seman = World.Player.GetSEMan();
        float health = 1f, stamina = 1f, walk = 5f, swim = 5f;
        var jump = new Vector3(0f, 10f, 0f);
        var mods = new HitData.DamageModifiers();
        HitData axe = Hit(10f, World.Player), sword = Hit(10f, World.Player);
        seman.ModifyHealthRegen(ref health);
        seman.ModifyStaminaRegen(ref stamina);
        // The base speed and the speed being changed are both 5.
        seman.ModifySpeed(5f, ref walk);
        World.Player.m_swimming = true;
        seman.ModifySpeed(5f, ref swim);
        // The same vector is passed as both the base and the value to change.
        seman.ModifyJump(jump, ref jump);
        seman.ModifyDamageMods(ref mods);
        seman.ModifyAttack(Skills.SkillType.Axes, ref axe);
        seman.ModifyAttack(Skills.SkillType.Swords, ref sword);
        // The results are regen x 0.5, stamina x 1.5, and walk 5 x (1 - 0.6) = 2. Swimming gives
        // 3.5, which matches half the slow. Jump is 10 less half, 5.
        Assert.Equal((0.5f, 1.5f, 2f, 3.5f, 5f), (health, stamina, walk, swim, jump.y));
        Assert.Equal(HitData.DamageModifier.Weak, mods.m_poison);
        // Only the axes attack is scaled, 10 x 0.8 = 8; the sword hit keeps its 10.
        Assert.Equal((8f, 10f), (axe.GetTotalDamage(), sword.GetTotalDamage()));

        float crawl = 1f;
        active.m_speedModifier = -3f;
        World.Player.m_swimming = false;
        active.ModifySpeed(1f, ref crawl);
        // A -3 modifier would give a negative speed; the result is clamped at 0.
        Assert.Equal(0f, crawl);
        Assert.Contains("$inventory_weak</color><color=#8dccff> VS</color>  <color=orange>$inventory_poison", infection.GetTooltipString());
    }

    [Fact]
    public void CurseTicksDamageAndHauntsWithClipsAndSpawnedObjects()
    {
        // The ghosts are expected to settle 0.05 above this ground height of 2.
        ZoneSystem.instance.m_groundHeight = 2f;
        var ghost = new GameObject("Ghost");
        ghost.AddComponent<MonsterAI>();
        ghost.AddComponent<Projectile>();
        var curse = World.Register<SE_Curse_HS>("SE_Cursed", se =>
        {
            se.m_ttl = 7f;
            se.m_hitChance = 100;
            se.m_damagePerTick = Blunt(10f);
            se.m_tickDamagePerLevel = Blunt(5f);
            se.m_itemLevel = 2;
            se.m_levelDamageModifier = 1f;
            se.m_canHauntCharacter = true;
            se.m_hauntedAudioClips = new[] { new AudioClip { name = "whisper" }, new AudioClip { name = "scream" } };
            se.m_hauntedObjects = new[] { ghost };
            se.m_minToSpawn = 3;
            se.m_maxToSpawn = 4;
            se.m_spawnRadius = 5f;
            se.m_snapToTerrain = true;
            se.m_alertSpawnedCreatures = true;
            se.m_spawnEffect.m_effectPrefabs = new[] { new GameObject("vfx_haunt") };
            se.m_enableLogging = false;
        });
        World.Player.transform.position = new Vector3(1f, 2f, 3f);
        World.Add(World.Player, curse);
        Engine.Run(7.5f);
        // One tick at 4 s: (10 + 5 x (2 - 1)) x (1 + 2 x 1).
        Assert.Equal(55f, World.Player.GetHealth(), 3);
        var clip = Assert.Single(AudioSource.s_played);
        // Only one of the two clips plays, at the player's position with volume 0.5.
        Assert.Equal((new Vector3(1f, 2f, 3f), 0.5f), (clip.point, clip.volume));
        // The ghost prefab itself is left out of the spawned set.
        var ghosts = Object.FindObjectsOfType<MonsterAI>().Where(ai => ai.gameObject != ghost).ToArray();
        Assert.Equal(3, ghosts.Length);
        Assert.All(ghosts, ai =>
        {
            Assert.True(ai.m_alerted);
            Assert.Equal(2.05f, ai.transform.position.y, 3);
            Assert.InRange((ai.transform.position - World.Player.transform.position).magnitude, 0f, 5f);
            // Each spawned projectile is owned by the cursed player.
            Assert.Same(World.Player, ai.GetComponent<Projectile>().m_owner);
        });
        // Each of the three ghosts comes with one spawn effect.
        Assert.Equal(3, Object.FindObjectsOfType<Transform>().Count(t => t.gameObject.name == "vfx_haunt(Clone)"));
    }

    [Fact]
    public void CurseOrbitsItsSpawnedObjectsAroundItsCarrierAndNeedsNoClips()
    {
        var curse = World.Register<SE_Curse_HS>("SE_Orbit", se =>
        {
            se.m_ttl = 10f;
            se.m_hitChance = 100;
            se.m_canHauntCharacter = true;
            se.m_hauntedObjects = new[] { new GameObject("Wisp") };
            se.m_timeBetweenObjects = 1f;
            se.m_minToSpawn = 1;
            se.m_maxToSpawn = 1;
            se.m_groundOffset = 0f;
            se.m_rotateAroundCharacter = true;
            se.m_rotationDegreesPerSecond = 90;
            se.m_enableLogging = false;
        });
        World.Add(World.Player, curse);
        // One second between objects puts the single wisp out at about 1.1 s.
        Engine.Run(1.1f);
        var wisp = Object.FindObjectsOfType<Transform>().Single(t => t.gameObject.name == "Wisp(Clone)");
        var start = wisp.position;
        Engine.Run(0.5f);
        // Five frames at 90 degrees a second: 45 degrees about the player, at the same distance.
        var now = wisp.position;
        Assert.Equal(start.magnitude, now.magnitude, 3);
        // The angle is taken in the xz plane; cos 45 degrees is about 0.707.
        Assert.Equal(System.Math.Cos(System.Math.PI / 4), (start.x * now.x + start.z * now.z) / (start.magnitude * now.magnitude), 3);
        // No clips are configured, so none play.
        Assert.Empty(AudioSource.s_played);

        curse.m_hitChance = 0;
        Assert.Null(World.Add(World.Spawn<Humanoid>("Lucky"), curse));
    }

    [Fact]
    public void CurseSlowsItsCarrierLessWhileSwimmingAndNeverBelowZero()
    {
        var curse = World.Register<SE_Curse_HS>("SE_Slow", se => { se.m_speedModifier = -0.4f; se.m_healthRegenMultiplier = 2f; se.m_enableLogging = false; });
        var active = (SE_Curse_HS)World.Add(World.Player, curse);
        float walk = 5f, swim = 5f, regen = 1f;
        World.Player.GetSEMan().ModifySpeed(5f, ref walk);
        World.Player.GetSEMan().ModifyHealthRegen(ref regen);
        World.Player.m_swimming = true;
        World.Player.GetSEMan().ModifySpeed(5f, ref swim);
        // Walking gives 5 x 0.6 = 3 and swimming 4, matching half the slow; regen is doubled.
        Assert.Equal((3f, 4f, 2f), (walk, swim, regen));
        active.m_speedModifier = -5f;
        float slow = 1f;
        active.ModifySpeed(1f, ref slow);
        Assert.Equal(0f, slow);
    }

    [Fact]
    public void SunderHitsOnceWithItsLevelAndArmourReduction()
    {
        var sunder = World.Register<SE_Sundered_HS>("SE_Sunder", se =>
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
        // 10 + 2 x (3 - 1), less an armour of -1 x 3.
        Assert.Equal(83f, World.Player.GetHealth(), 3);
        // The effect cannot be added again while it is active.
        Assert.False(sunder.CanAdd(World.Player));

        var blocker = World.Spawn<Humanoid>("Blocker");
        blocker.m_blocking = true;
        Assert.Null(World.Add(blocker, sunder));
        sunder.m_hitChance = 0;
        var lucky = World.Spawn<Humanoid>("Lucky");
        World.Add(lucky, sunder);
        Engine.Run(3f);
        // With a hit chance of 0 the target takes no damage.
        Assert.Equal(100f, lucky.GetHealth());

        // One roll each, not one a frame until it lands.
        sunder.m_hitChance = 50;
        var crowd = Enumerable.Range(0, 10).Select(i => World.Spawn<Humanoid>("Crowd" + i)).ToArray();
        foreach (var one in crowd) World.Add(one, sunder);
        Engine.Run(3f);
        // With 50% over ten targets, the test expects at least one miss and at least one hit.
        Assert.Contains(crowd, one => one.GetHealth() == 100f);
        Assert.Contains(crowd, one => one.GetHealth() < 100f);
    }

    [Fact]
    public void ThrowUpRemovesFoodWithPukeEffectsAndDamagesEachInterval()
    {
        var throwUp = World.Register<SE_ThrowUp_HS>("SE_ThrowUp", se =>
        {
            se.m_ttl = 3.5f;
            se.m_damagePerTick = Blunt(2f);
            se.m_tickDamagePerLevel = Blunt(1f);
            se.m_damageModifier = 1f;
            se.m_pukeEffects.m_effectPrefabs = new[] { new GameObject("vfx_puke") };
        });
        World.Player.m_foods.AddRange(new[] { "Bread", "Honey" });
        World.Add(World.Player, throwUp);
        // 4 s passes the 3.5 s ttl.
        Engine.Run(4f);
        Assert.Empty(World.Player.m_foods);
        // The player loses 9 health in total, and two puke effects play.
        Assert.Equal(91f, World.Player.GetHealth(), 3);
        Assert.Equal(2, Object.FindObjectsOfType<Transform>().Count(t => t.gameObject.name == "vfx_puke(Clone)"));
    }

    [Theory]
    [InlineData(null, "SE_Minor")]
    [InlineData("SE_Minor", "SE_Injury")]
    [InlineData("SE_Injury", "SE_Major")]
    [InlineData("SE_Major", "SE_Critical")]
    [InlineData("SE_Critical", "SE_Dying")]
    [InlineData("SE_Dying", "SE_Death")]
    public void InjuryStackerAddsTheInjuryAfterTheFirstOfTheChainTheCharacterHas(string has, string added)
    {
        // The stacker adds the next effect after the one the player already has; with none, it
        // adds the first.
        var chain = new[] { "SE_Minor", "SE_Injury", "SE_Major", "SE_Critical", "SE_Dying", "SE_Death" };
        foreach (var name in chain) World.Register<StatusEffect>(name);
        var stacker = World.Register<SE_InjuryStacker_HS>("SE_Stacker", se =>
        {
            se.m_hitChance = 100;
            se.m_minorInjuryEffect = chain[0];
            se.m_injuryEffect = chain[1];
            se.m_majorInjuryEffect = chain[2];
            se.m_criticalInjuryEffect = chain[3];
            se.m_dyingInjuryEffect = chain[4];
            se.m_deathEffect = chain[5];
        });
        if (has != null) World.Player.GetSEMan().AddStatusEffect(has.GetStableHashCode());
        World.Add(World.Player, stacker);
        Engine.Step(0.1f);
        Assert.True(World.Player.GetSEMan().HaveStatusEffect(added));
        // The count is the stacker plus the added effect, plus the held one when there was one.
        Assert.Equal(has == null ? 2 : 3, World.Player.GetSEMan().GetStatusEffects().Count);

        stacker.m_hitChance = 0;
        var lucky = World.Spawn<Humanoid>("Lucky");
        World.Add(lucky, stacker);
        Engine.Step(0.1f);
        // Only one effect is on the lucky target, so no injury was added at hit chance 0.
        Assert.Single(lucky.GetSEMan().GetStatusEffects());
    }
}
