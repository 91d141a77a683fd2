// Plays the host's part: builds the stand-in world, loads the mod's assets as the inspector sets them,
// steps the frame loop and prints what came back. One block a job.
using System;
using DalvoRa;
using UnityEngine;

internal static class Program
{
    private static void Main()
    {
        HealthOverTime();
        BossStages();
    }

    private static void Title(string title) => Console.WriteLine($"\n== {title} ==");

    private static void HealthOverTime()
    {
        Title("SE_HoT_HS");
        World.Create();
        var hot = World.Register<SE_HoT_HS>("SE_HoT_Example", se => { se.m_ttl = 20f; se.m_skill = Skills.SkillType.BloodMagic; });
        var player = World.Player;
        player.m_skillLevels[Skills.SkillType.BloodMagic] = 20f;
        player.SetHealth(50f);
        var active = World.Add(player, hot);
        Console.WriteLine(active.GetTooltipString());
        for (var second = 5; second <= 20; second += 5)
        {
            Engine.Run(5f);
            Console.WriteLine($"player after {second}s: health {player.GetHealth():F2}, HoT active {player.GetSEMan().HaveStatusEffect(hot.name)}");
        }
        Engine.Run(1f);
        Console.WriteLine($"player after 21s: health {player.GetHealth():F2}, HoT active {player.GetSEMan().HaveStatusEffect(hot.name)}");

        var creature = World.Spawn<Humanoid>("Troll", new Vector3(5f, 0f, 0f));
        creature.SetLevel(3);
        creature.m_health = 600f;
        creature.SetHealth(100f);
        World.Add(creature, hot);
        Engine.Run(21f);
        Console.WriteLine($"two-star troll after 21s: health {creature.GetHealth():F2} (from 100)");
    }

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

        ZoneSystem.instance.m_groundHeight = 2f;
        var boss = World.Spawn<Humanoid>("Boss", new Vector3(0f, 2f, 0f));
        boss.m_boss = true;
        boss.m_health = 1000f;
        boss.SetHealth(900f);
        boss.gameObject.AddComponent<ZNetView>();
        var bossCollider = boss.gameObject.AddComponent<Collider>();
        boss.gameObject.AddComponent<BossStage_BossObject_HS>().m_bossStatusEffect = controller;
        Engine.Step(0.5f);
        var active = (BossStage_Controller_HS)boss.GetSEMan().GetStatusEffects()[0];
        Console.WriteLine($"boss started: controller {active.name} active, health {boss.GetHealth()}");

        var seen = new System.Collections.Generic.HashSet<BossStage_Object_HS>();
        foreach (var health in new[] { 790f, 590f, 390f, 190f })
        {
            MessageHud.instance.m_messages.Clear();
            boss.SetHealth(health);
            Engine.Run(1.5f, 0.5f);
            var stageEffect = Array.Find(stageEffects, se => boss.GetSEMan().HaveStatusEffect(se.name));
            Console.WriteLine($"health {health}: message '{World.Messages()}', icon {active.m_icon?.name}, stage effect {stageEffect?.name}");
            foreach (var spawned in UnityEngine.Object.FindObjectsOfType<BossStage_Object_HS>())
            {
                if (!seen.Add(spawned)) continue;
                var ai = spawned.GetComponent<MonsterAI>();
                var body = spawned.GetComponent<Rigidbody>();
                Console.WriteLine($"  {spawned.gameObject.name} id {spawned.m_spawnedUniqueID} at {spawned.transform.position}"
                    + (ai ? $", alerted {ai.m_alerted}, CharacterTimedDestruction {(bool)spawned.GetComponent<CharacterTimedDestruction>()}" : "")
                    + (body ? $", velocity {body.velocity}, TimedDestruction {(bool)spawned.GetComponent<TimedDestruction>()}, heals boss {spawned.m_healsBoss}, kills self {spawned.m_killSelf}" : ""));
            }
        }

        boss.SetHealth(300f);
        var healer = Array.Find(UnityEngine.Object.FindObjectsOfType<BossStage_Object_HS>(), o => o.m_healsBoss);
        healer.SendMessage("OnTriggerEnter", bossCollider);
        Console.WriteLine($"{healer.gameObject.name} touches the boss: health {boss.GetHealth()}, orb destroyed {!healer}");

        MessageHud.instance.m_messages.Clear();
        Engine.Run(540f, 1f);
        Console.WriteLine($"end of timer: message '{World.Messages()}', controller active {boss.GetSEMan().HaveStatusEffect(controller.name)}, "
            + $"CharacterTimedDestruction on boss {(bool)boss.GetComponent<CharacterTimedDestruction>()}, adds left {UnityEngine.Object.FindObjectsOfType<BossStage_Object_HS>().Length}");
        Engine.Run(61f, 1f);
        Console.WriteLine($"61 s later: boss exists {(bool)boss}");
    }
}
