/*
 * Tests a staged boss fight in the simulated world. A controller status effect carrying four stage
 * effects and their messages is put on a boss by a boss-object component. The tests then lower the
 * boss's health past thresholds and run the engine. The constructor builds a fresh world,
 * registers the four stage effects and makes two prefabs: a creature with Humanoid and MonsterAI
 * for waves, and an orb with Rigidbody for boss effects. Controller, Boss and ActiveStage build a
 * default controller, spawn a 1000-health boss wearing it, and report which stage is active.
 */
using System.Linq;
using DalvoRa;
using UnityEngine;
using Xunit;

public class BossStageTests
{
    /// <summary>
    /// Index 0 to 3 holds SE_Stage1 to SE_Stage4, the names the tests assert; ActiveStage searches
    /// this array.
    /// </summary>
    private readonly StatusEffect[] m_stageEffects = new StatusEffect[4];
    private readonly GameObject m_skeleton;
    private readonly GameObject m_orb;

    public BossStageTests()
    {
        // World.Create runs before any registration so each test class instance starts from an
        // empty world.
        World.Create();
        // The name is built as "SE_Stage" + (i + 1), so index 0 is SE_Stage1 and index 3 is
        // SE_Stage4.
        for (var i = 0; i < 4; i++) m_stageEffects[i] = World.Register<StatusEffect>("SE_Stage" + (i + 1));
        m_skeleton = new GameObject("Skeleton");
        m_skeleton.AddComponent<Humanoid>();
        m_skeleton.AddComponent<MonsterAI>();
        m_orb = new GameObject("Orb");
        m_orb.AddComponent<Rigidbody>();
    }

    /// <summary>
    /// The fields callback runs after the defaults, so a test's overrides win over them.
    /// </summary>
    private BossStage_Controller_HS Controller(System.Action<BossStage_Controller_HS> fields = null) =>
        World.Register<BossStage_Controller_HS>("SE_BossController", se =>
        {
            se.m_ttl = 600f;
            // Objects spawned by this controller are expected to carry this same ID, 42.
            se.m_uniqueID = 42;
            // With a one-second check, the 1.5 s runs after each health change contain at least
            // one check.
            se.m_checkHealthInterval = 1f;
            se.m_stageOneStartMessage = "one";
            se.m_stageTwoStartMessage = "two";
            se.m_stageThreeStartMessage = "three";
            se.m_stageFourStartMessage = "four";
            se.m_youLostMessage = "lost";
            se.m_firstStatusEffect = m_stageEffects[0];
            se.m_secondStatusEffect = m_stageEffects[1];
            se.m_thirdStatusEffect = m_stageEffects[2];
            se.m_fourthStatusEffect = m_stageEffects[3];
            fields?.Invoke(se);
        });

    /// <summary>
    /// The Collider is what the orb trigger test passes to OnTriggerEnter. The 0.1 s step lets the
    /// boss-object component put the controller on before the boss is returned.
    /// </summary>
    private static Humanoid Boss(StatusEffect controller)
    {
        var boss = World.Spawn<Humanoid>("Boss");
        boss.m_boss = true;
        boss.m_health = 1000f;
        boss.gameObject.AddComponent<ZNetView>();
        boss.gameObject.AddComponent<Collider>();
        boss.gameObject.AddComponent<BossStage_BossObject_HS>().m_bossStatusEffect = controller;
        Engine.Step(0.1f);
        return boss;
    }

    /// <summary>
    /// SingleOrDefault returns null when no stage is active and throws if two are active at once,
    /// so each call also checks that stages replace each other.
    /// </summary>
    private string ActiveStage(Character boss) => m_stageEffects.SingleOrDefault(se => boss.GetSEMan().HaveStatusEffect(se.name))?.name;

    [Fact]
    public void BossObjectAppliesTheControllerOnceAndHealsTheBossToFull()
    {
        var controller = Controller();
        var boss = World.Spawn<Humanoid>("Boss");
        boss.m_boss = true;
        boss.m_health = 1000f;
        // Health is lowered before the first step so the heal to 1000 can be seen.
        boss.SetHealth(400f);
        boss.gameObject.AddComponent<BossStage_BossObject_HS>().m_bossStatusEffect = controller;
        Engine.Step(0.1f);
        Assert.True(boss.GetSEMan().HaveStatusEffect(controller.name));
        Assert.Equal(1000f, boss.GetHealth());

        boss.SetHealth(400f);
        // A second boss-object on the same boss must neither add a second controller nor heal
        // again.
        boss.gameObject.AddComponent<BossStage_BossObject_HS>().m_bossStatusEffect = controller;
        Engine.Step(0.1f);
        // Single means the controller is the boss's only status effect after the second attach.
        Assert.Single(boss.GetSEMan().GetStatusEffects());
        Assert.Equal(400f, boss.GetHealth());
    }

    [Fact]
    public void ControllerRunsTheFourStagesInOrderWithWavesAndBossEffects()
    {
        var controller = Controller(se =>
        {
            se.m_stageTwoIcon = new Sprite { name = "icon2" };
            se.m_alertSpawnedCreatures = true;
            se.m_removeAddsAtEndOfTimer = true;
            se.m_enableSecondWave = true;
            se.m_secondWaveMonster = m_skeleton;
            se.m_secondWaveMinToSpawn = 3;
            se.m_secondWaveMaxToSpawn = 4;
            se.m_secondWaveSpawnRadius = 5f;
            se.m_secondWaveSnapToTerrain = true;
            se.m_secondWaveSpawnGroundOffset = 0.5f;
            se.m_enableSecondBossEffect = true;
            se.m_secondBossEffect = m_orb;
            se.m_secondBossEffectMinAmount = 2;
            se.m_secondBossEffectMaxAmount = 3;
            se.m_secondBossEffectRadius = 5f;
            se.m_secondBossEffectMoveTowardBoss = true;
            se.m_secondBossEffectHealsBoss = true;
            se.m_destroySecondBossEffectAfterHealingBoss = true;
        });
        // Ground height 3 plus the wave's 0.5 ground offset gives the 3.5 height asserted for the
        // adds.
        ZoneSystem.instance.m_groundHeight = 3f;
        var boss = Boss(controller);

        // 799 and then 599, 399 and 199 each cross one more threshold of the 1000-health boss.
        boss.SetHealth(799f);
        Engine.Run(1.5f);
        Assert.Equal("SE_Stage1", ActiveStage(boss));

        boss.SetHealth(599f);
        Engine.Run(1.5f);
        Assert.Equal("SE_Stage2", ActiveStage(boss));
        // Only the first two stage messages appear, and in stage order.
        Assert.Equal(new[] { "one", "two" }, MessageHud.instance.m_messages);
        // Reaching stage two swaps the controller's icon to the stage-two sprite.
        Assert.Equal("icon2", boss.GetSEMan().GetStatusEffects().OfType<BossStage_Controller_HS>().Single().m_icon.name);

        var spawned = Object.FindObjectsOfType<BossStage_Object_HS>();
        // Both the adds and the orbs are tagged with the controller's unique ID, 42.
        Assert.All(spawned, o => Assert.Equal(42, o.m_spawnedUniqueID));
        var creatures = spawned.Where(o => o.GetComponent<MonsterAI>()).ToArray();
        // Both asserted counts are the lower bound of their ranges: 3 of 3 to 4 creatures and,
        // below, 2 of 2 to 3 orbs.
        Assert.Equal(3, creatures.Length);
        Assert.All(creatures, c =>
        {
            // 3 + 0.5 = 3.5, compared to three decimal places.
            Assert.Equal(3.5f, c.transform.position.y, 3);
            Assert.True(c.GetComponent<MonsterAI>().m_alerted);
            Assert.True(c.GetComponent<CharacterTimedDestruction>());
            // Only the orbs heal the boss; the adds must not.
            Assert.False(c.m_healsBoss);
        });
        var orbs = spawned.Where(o => o.GetComponent<Rigidbody>()).ToArray();
        Assert.Equal(2, orbs.Length);
        Assert.All(orbs, o =>
        {
            Assert.True(o.m_healsBoss && o.m_killSelf);
            Assert.True(o.GetComponent<TimedDestruction>());
            var towardBoss = (boss.transform.position - o.transform.position).normalized;
            var velocity = o.GetComponent<Rigidbody>().velocity.normalized;
            // The dot product of two unit vectors is the cosine of the angle between them, so 1
            // means the orb flies straight at the boss.
            Assert.Equal(1f, towardBoss.x * velocity.x + towardBoss.y * velocity.y + towardBoss.z * velocity.z, 3);
        });

        // Stages three and four follow the same pattern; only the last one is asserted.
        boss.SetHealth(399f);
        Engine.Run(1.5f);
        boss.SetHealth(199f);
        Engine.Run(1.5f);
        Assert.Equal("SE_Stage4", ActiveStage(boss));
        // The adds go a minute after they came.
        Engine.Run(61f, 1f);
        // The check covers both the creatures and the orbs, since all of them are
        // BossStage_Object_HS.
        Assert.Empty(Object.FindObjectsOfType<BossStage_Object_HS>());
    }

    [Fact]
    public void ThresholdsNotYetReachedChangeNothing()
    {
        var boss = Boss(Controller());
        // 810 stays above the first threshold through five health checks, so no stage starts.
        boss.SetHealth(810f);
        Engine.Run(5f);
        Assert.Null(ActiveStage(boss));

        boss.SetHealth(700f);
        Engine.Run(5f);
        // 700 starts stage one only, with just its own message.
        Assert.Equal("SE_Stage1", ActiveStage(boss));
        Assert.Equal(new[] { "one" }, MessageHud.instance.m_messages);
    }

    [Fact]
    public void ControllerIsRefusedOnACharacterThatIsNotABoss()
    {
        var controller = Controller();
        var troll = World.Spawn<Humanoid>("Troll");
        // The troll is not marked m_boss, so adding the controller returns null and leaves no
        // effect on it.
        Assert.Null(World.Add(troll, controller));
        Assert.Empty(troll.GetSEMan().GetStatusEffects());
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void EndOfTheTimerKillsTheBossOnlyWhenSet(bool kill)
    {
        var controller = Controller(se => se.m_killBossAtEndOfTimer = kill);
        var boss = Boss(controller);
        // Each health value crosses one threshold, so all four stages are reached before the timer
        // runs down.
        foreach (var health in new[] { 790f, 590f, 390f, 190f })
        {
            boss.SetHealth(health);
            Engine.Run(1.5f);
        }
        // The two runs bracket the end of the controller's timer: it is still present about 536 s
        // in and gone about ten seconds later.
        Engine.Run(530f, 1f);
        Assert.True(boss.GetSEMan().HaveStatusEffect(controller.name));
        Engine.Run(10f, 1f);
        Assert.False(boss.GetSEMan().HaveStatusEffect(controller.name));
        // The "lost" message appears only when the timer is set to kill the boss.
        Assert.Equal(kill, MessageHud.instance.m_messages.Contains("lost"));
        Engine.Run(61f, 1f);
        // The cast uses UnityEngine.Object's implicit bool conversion, which is false once the
        // object is destroyed; the boss is gone only when kill was set.
        Assert.Equal(!kill, (bool)boss);
    }

    [Fact]
    public void BossEffectHealsItsOwnBossAndDestroysItselfButIgnoresOtherCharacters()
    {
        var boss = Boss(Controller());
        var stranger = World.Spawn<Humanoid>("Stranger");
        var strangerCollider = stranger.gameObject.AddComponent<Collider>();
        stranger.SetHealth(10f);
        // Unique ID 42 matches the controller that Boss put on the boss.
        var effect = new GameObject("Orb").AddComponent<BossStage_Object_HS>();
        effect.m_spawnedUniqueID = 42;
        effect.m_healsBoss = true;
        effect.m_killSelf = true;

        // SendMessage calls OnTriggerEnter by name, as a physics trigger would.
        effect.SendMessage("OnTriggerEnter", strangerCollider);
        Assert.Equal(10f, stranger.GetHealth());
        // Touching a character that is not its boss leaves the stranger's health alone and keeps
        // the effect alive.
        Assert.True(effect);

        boss.SetHealth(100f);
        effect.SendMessage("OnTriggerEnter", boss.GetComponent<Collider>());
        // The boss is healed from 100 to its full 1000, and the effect then destroys itself.
        Assert.Equal(1000f, boss.GetHealth());
        Assert.False(effect);
    }
}
