/*
 * Tests three standalone components in the simulated world: two that rotate a transform and a
 * spawner that creates one prefab instance. Each test gets a fresh world from the constructor.
 * Spawner builds a spawner at (10, 0, 4) with one prefab, Wolf builds a creature prefab, and
 * Spawned collects only the "Wolf(Clone)" instances. The spawner tests check timing, level or
 * quality raising, a ZDO flag that blocks a second spawn, and the need for an owned ZNetView.
 */
using System.Linq;
using Assembly_Cynerel;
using UnityEngine;
using Xunit;

public class ComponentTests
{
    public ComponentTests() => World.Create();

    [Theory]
    [InlineData(GFXRotation_HS.spaceEnum.Local, 1f, 0f)]
    [InlineData(GFXRotation_HS.spaceEnum.World, 0f, 1f)]
    public void GFXRotationTurnsItsTransformEachFrameInItsOwnOrWorldSpace(GFXRotation_HS.spaceEnum space, float upX, float upZ)
    {
        var crystal = new GameObject("Crystal");
        // A 90-degree yaw comes first so the local and world x axes differ, which makes the two
        // spaces give different results.
        crystal.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
        var gfx = crystal.AddComponent<GFXRotation_HS>();
        gfx.rotateSpace = space;
        // 45 degrees a second for 2 s is 90 degrees.
        gfx.rotateVector = new Vector3(45f, 0f, 0f);
        Engine.Run(2f);
        // A quarter turn about its own x axis (world -z after the yaw) or about the world's x axis.
        var up = crystal.transform.up;
        // Rounding to three decimals removes floating-point noise before the exact tuple compare.
        Assert.Equal((upX, 0f, upZ), ((float)System.Math.Round(up.x, 3), (float)System.Math.Round(up.y, 3), (float)System.Math.Round(up.z, 3)));
    }

    [Fact]
    public void RotatorTurnsEverySixtiethOfASecondWhileEnabled()
    {
        var wheel = new GameObject("Wheel").AddComponent<Rotator_HS>();
        // One degree per tick at sixty ticks a second gives about 60 degrees after 1 s; the
        // half-degree range allows for one tick either way.
        wheel.y = 1f;
        Engine.Run(1f);
        Assert.InRange(wheel.transform.localEulerAngles.y, 59.5f, 60.5f);
        wheel.enabled = false;
        Engine.Run(1f);
        // After disabling, the angle stays where it was.
        Assert.InRange(wheel.transform.localEulerAngles.y, 59.5f, 60.5f);
    }

    /// <summary>
    /// The name goes into the ZDO key, "RandomSpawner_HS_" plus the name, and into the
    /// missing-netview log line. A level-up chance of 100 makes every roll succeed.
    /// </summary>
    private static RandomSpawner_HS Spawner(GameObject prefab, string name = "Den", float levelupChance = 100f)
    {
        var spawner = new GameObject(name).AddComponent<RandomSpawner_HS>();
        spawner.transform.position = new Vector3(10f, 0f, 4f);
        spawner.m_prefabList = new[] { prefab };
        spawner.m_setPatrolSpawnPoint = true;
        spawner.m_levelupChance = levelupChance;
        return spawner;
    }

    private static GameObject Wolf()
    {
        var wolf = new GameObject("Wolf");
        wolf.AddComponent<Humanoid>();
        wolf.AddComponent<MonsterAI>();
        return wolf;
    }

    /// <summary>
    /// Instantiated copies get "(Clone)" appended to their name, so the prefab itself is left out.
    /// </summary>
    private static Humanoid[] Spawned() => Object.FindObjectsOfType<Humanoid>().Where(h => h.gameObject.name == "Wolf(Clone)").ToArray();

    [Fact]
    public void RandomSpawnerSpawnsOneLevelledPrefabASecondAfterStartAndNeverTwice()
    {
        var spawner = Spawner(Wolf());
        var view = spawner.gameObject.AddComponent<ZNetView>();
        // Nothing spawns in the first half second; by 1.5 s exactly one has spawned.
        Engine.Run(0.5f);
        Assert.Empty(Spawned());
        Engine.Run(1f);
        var wolf = Assert.Single(Spawned());
        // With every level-up roll succeeding, the wolf is expected at level 3.
        Assert.Equal(3, wolf.GetLevel());
        Assert.Equal(new Vector3(10f, 0f, 4f), wolf.transform.position);
        Assert.Equal(new Vector3(10f, 0f, 4f), wolf.GetComponent<MonsterAI>().m_patrolPoint);
        // The spawn is recorded as a bool in the ZDO under the spawner's name.
        Assert.True(view.GetZDO().GetBool("RandomSpawner_HS_Den"));

        // A second spawner on the same "Den" object shares the ZNetView and key, so it spawns
        // nothing.
        spawner.gameObject.AddComponent<RandomSpawner_HS>().m_prefabList = spawner.m_prefabList;
        Engine.Run(3f);
        Assert.Single(Spawned());
    }

    [Fact]
    public void RandomSpawnerRaisesAnItemsQualityAndKeepsLevelOneOnFailedRolls()
    {
        var sword = new GameObject("Sword");
        sword.AddComponent<ItemDrop>();
        Spawner(sword).gameObject.AddComponent<ZNetView>();
        // A level-up chance of 0 leaves the wolf at level 1, while the sword's quality is raised
        // to 3.
        Spawner(Wolf(), "Lair", 0f).gameObject.AddComponent<ZNetView>();
        Engine.Run(1.5f);
        Assert.Equal(3, Object.FindObjectsOfType<ItemDrop>().Single(i => i.gameObject.name == "Sword(Clone)").m_itemData.m_quality);
        Assert.Equal(1, Assert.Single(Spawned()).GetLevel());
    }

    [Fact]
    public void RandomSpawnerNeedsAnOwnedZNetViewOnItOrAParent()
    {
        var camp = new GameObject("Camp").AddComponent<ZNetView>();
        // A ZNetView on a parent is enough for the spawner.
        Spawner(Wolf()).transform.SetParent(camp.transform);
        Engine.Run(1.5f);
        Assert.Single(Spawned());

        // World.Create again resets the world in the middle of the test.
        World.Create();
        var lonely = Spawner(Wolf());
        var log = new System.IO.StringWriter();
        var console = System.Console.Out;
        // Console output is captured so the log line can be checked, then restored.
        System.Console.SetOut(log);
        Engine.Run(1.5f);
        System.Console.SetOut(console);
        Assert.Contains("RandomSpawner_HS cant find netview Den", log.ToString());
        Assert.Empty(Spawned());

        // A ZNetView whose ZDO is not owned also stops the spawn.
        Spawner(Wolf(), "Other").gameObject.AddComponent<ZNetView>().GetZDO().m_owned = false;
        Engine.Run(1.5f);
        Assert.Empty(Spawned());
    }
}
