/*
 * Tests for the passive, tradeskill and diving status effects, each run on a fresh world built by
 * the constructor. A template is registered through World.Register, added to a character with
 * World.Add, and then either advanced with Engine.Run or queried through the SEMan modify hooks.
 * Results are read back from the character's stats, from MessageHud messages and from the names of
 * instantiated objects.
 */
using System.Linq;
using DalvoRa;
using UnityEngine;
using Xunit;

public class SkillEffectTests
{
    public SkillEffectTests() => World.Create();

    /// <summary>
    /// Builds a pure slash hit. The attacker is recorded so that on-damaged effects know whom to
    /// mark.
    /// </summary>
    private static HitData Bite(float damage, Character attacker)
    {
        var hit = new HitData { m_damage = new HitData.DamageTypes { m_slash = damage } };
        hit.SetAttacker(attacker);
        return hit;
    }

    /// <summary>
    /// Every passive is registered under the same name, so each test configures its own template
    /// before adding it.
    /// </summary>
    private static SE_Passive_HS Passive(System.Action<SE_Passive_HS> fields) => World.Register("SE_Passive", fields);

    [Fact]
    public void PassiveRegeneratesOnItsIntervalAddsItsBonusAndIsNotAddedTwice()
    {
        var blessing = World.Register<StatusEffect>("SE_Blessing", se => se.m_ttl = 30f);
        var passive = Passive(se =>
        {
            se.m_regenOverTimeInterval = 2f;
            se.m_healthRegenOverTime = 5f;
            se.m_staminaRegenOverTime = 4f;
            se.m_eitrRegenOverTime = 3f;
            se.m_bonusEffect = blessing;
            se.m_bonusHitChance = 100;
            se.m_tryApplyBonusInterval = 5;
            se.m_bonusMessage = "favoured";
        });
        var player = World.Player;
        player.SetHealth(50f);
        player.AddStamina(-50f);
        player.AddEitr(-50f);
        // A second add of the same passive must return null, so only one copy ever ticks.
        World.Add(player, passive);
        Assert.Null(World.Add(player, passive));
        // With a 2 s interval, 4.5 s gives two ticks: health 50 + 2 x 5 = 60, stamina 50 + 2 x 4 =
        // 58, eitr 50 + 2 x 3 = 56.
        Engine.Run(4.5f);
        Assert.Equal((60f, 58f, 56f), (player.GetHealth(), player.GetStamina(), player.GetEitr()));
        Assert.False(player.GetSEMan().HaveStatusEffect("SE_Blessing"));
        // The bonus roll comes every 5 s. At 4.5 s it has not fired yet, and at 5.5 s its 100%
        // chance applies the blessing and posts the message once.
        Engine.Run(1f);
        Assert.True(player.GetSEMan().HaveStatusEffect("SE_Blessing"));
        Assert.Equal(new[] { "favoured" }, MessageHud.instance.m_messages);
    }

    [Fact]
    public void PassiveOnDamagedMarksTheAttackerAndScalesTheHitUnlessSetToDoNothing()
    {
        World.Register<StatusEffect>("SE_Thorns", se => se.m_ttl = 30f);
        var passive = Passive(se =>
        {
            // The thorns effect is fetched from ObjectDB by the stable hash of its name, the same
            // key World.Register stored it under.
            se.m_attackerOnDamagedEffect = ObjectDB.instance.GetStatusEffect("SE_Thorns".GetStableHashCode());
            se.m_onDamageHitChance = 100;
            se.m_onDamagedDamageModifier = 0.5f;
        });
        World.Add(World.Player, passive);
        var wolf = World.Spawn<Humanoid>("Wolf");
        World.Player.Damage(Bite(20f, wolf));
        // The 20 slash is halved by the 0.5 modifier, so 10 is taken from 100 health.
        Assert.Equal(90f, World.Player.GetHealth());
        Assert.True(wolf.GetSEMan().HaveStatusEffect("SE_Thorns"));

        var bear = World.Spawn<Humanoid>("Bear");
        // This changes the shared template before it is added to the guarded creature. That copy
        // then removes itself on the hit, so the full 20 lands and the bear stays unmarked.
        passive.m_onDamagedRemoveThisEffect = true;
        var guarded = World.Spawn<Humanoid>("Guarded");
        World.Add(guarded, passive);
        guarded.Damage(Bite(20f, bear));
        Assert.Equal(80f, guarded.GetHealth());
        Assert.False(bear.GetSEMan().HaveStatusEffect("SE_Thorns"));
    }

    [Fact]
    public void PassiveModifiesCarryAttackSkillsNoiseStealthSpeedJumpAndResistances()
    {
        var passive = Passive(se =>
        {
            se.m_additonalCarryWeight = -400f;
            se.m_modifyAttackSkill = Skills.SkillType.Swords;
            se.m_attackDamageModifier = 1.2f;
            se.m_raiseSkill = Skills.SkillType.Bows;
            se.m_raiseSkillModifier = 0.5f;
            se.m_skillLevel = Skills.SkillType.Swords;
            se.m_skillLevelModifier = 10f;
            se.m_skillLevel2 = Skills.SkillType.All;
            se.m_skillLevelModifier2 = 2f;
            se.m_skillLevel3 = Skills.SkillType.Axes;
            se.m_skillLevelModifier3 = 5f;
            se.m_noiseModifier = -0.5f;
            se.m_stealthModifier = 0.25f;
            se.m_speedModifier = 0.2f;
            se.m_jumpModifier = new Vector3(0f, 0.2f, 0f);
            se.m_damageMods.Add(new HitData.DamageModPair { m_type = HitData.DamageType.Frost, m_modifier = HitData.DamageModifier.Resistant });
        });
        var seman = World.Player.GetSEMan();
        var active = (SE_Passive_HS)World.Add(World.Player, passive);
        // Each value starts at a known base so that the asserts below show only what the passive
        // adds.
        float carry = 300f, bows = 1f, clubs = 1f, swords = 20f, axes = 20f, noise = 10f, stealth = 10f, walk = 5f, swim = 5f;
        var jump = new Vector3(0f, 10f, 0f);
        var mods = new HitData.DamageModifiers();
        HitData sword = Bite(10f, World.Player), club = Bite(10f, World.Player);
        // 300 - 400 would go negative, but the assert expects 0, so carry weight is held at zero.
        seman.ModifyMaxCarryWeight(300f, ref carry);
        seman.ModifyAttack(Skills.SkillType.Swords, ref sword);
        seman.ModifyAttack(Skills.SkillType.Clubs, ref club);
        seman.ModifyRaiseSkill(Skills.SkillType.Bows, ref bows);
        seman.ModifyRaiseSkill(Skills.SkillType.Clubs, ref clubs);
        // Swords gains its own 10 and the All entry's 2 (20 → 32). Axes gains 5 + 2 (20 → 27).
        seman.ModifySkillLevel(Skills.SkillType.Swords, ref swords);
        seman.ModifySkillLevel(Skills.SkillType.Axes, ref axes);
        seman.ModifyNoise(10f, ref noise);
        seman.ModifyStealth(10f, ref stealth);
        seman.ModifySpeed(5f, ref walk);
        // Setting m_swimming before the second speed call makes it report 5.5 rather than 6, half
        // the walking gain of 1.
        World.Player.m_swimming = true;
        seman.ModifySpeed(5f, ref swim);
        seman.ModifyJump(jump, ref jump);
        seman.ModifyDamageMods(ref mods);
        Assert.Equal((0f, 12f, 10f), (carry, sword.GetTotalDamage(), club.GetTotalDamage()));
        Assert.Equal((1.5f, 1f, 32f, 27f), (bows, clubs, swords, axes));
        Assert.Equal((5f, 12.5f, 6f, 5.5f, 12f), (noise, stealth, walk, swim, jump.y));
        Assert.Equal(HitData.DamageModifier.Resistant, mods.m_frost);
        // The tooltip is read from the registered template, so the resistance line comes from its
        // configured fields.
        Assert.Contains("$inventory_resistant</color><color=#8dccff> Vs</color>  <color=orange>$inventory_frost", passive.GetTooltipString());

        // The active instance returned by World.Add is changed, not the template. With All, the
        // 10-damage club is now scaled by 1.2.
        active.m_modifyAttackSkill = Skills.SkillType.All;
        seman.ModifyAttack(Skills.SkillType.Clubs, ref club);
        Assert.Equal(12f, club.GetTotalDamage(), 3);
        active.m_speedModifier = -3f;
        float crawl = 1f;
        // 1 + 1 x -3 would be -2; the result is held at 0.
        active.ModifySpeed(1f, ref crawl);
        Assert.Equal(0f, crawl);
    }

    private static ItemDrop Item(string name)
    {
        var item = new GameObject(name).AddComponent<ItemDrop>();
        // The shared item name is what the drop message shows, as in "found: Legendary".
        item.m_itemData.m_shared.m_name = name;
        return item;
    }

    /// <summary>
    /// The effect lasts 3 s, so running 3.5 s lets it expire, and expiry is when the boon and the
    /// drop are handed out. Each tier list holds one named item so the spawned clone shows which
    /// tier was chosen.
    /// </summary>
    private static SE_Tradeskill_HS Tradeskill(System.Action<SE_Tradeskill_HS> fields = null) => World.Register<SE_Tradeskill_HS>("SE_Woodcutting", se =>
    {
        se.m_ttl = 3f;
        se.m_tradeSkill = Skills.SkillType.WoodCutting;
        se.m_boonEffect = World.Register<StatusEffect>("SE_Boon", boon => { boon.m_name = "Boon"; boon.m_ttl = 60f; });
        se.m_boonMessage = "boon: ";
        se.m_boonFX.m_effectPrefabs = new[] { new GameObject("vfx_boon") };
        se.m_enableRareDrops = true;
        se.m_useSkillLevelForDropChance = true;
        se.m_dropSpawnMessage = "found: ";
        se.m_dropSpawnEffects.m_effectPrefabs = new[] { new GameObject("vfx_drop") };
        se.m_uncommonDropList = new[] { Item("Uncommon") };
        se.m_rareDropList = new[] { Item("Rare") };
        se.m_epicDropList = new[] { Item("Epic") };
        se.m_legendaryDropList = new[] { Item("Legendary") };
        fields?.Invoke(se);
    });

    /// <summary>
    /// Unity names instantiated copies with a "(Clone)" suffix. Sorting makes the comparison
    /// independent of spawn order.
    /// </summary>
    private static string[] Spawned() =>
        Object.FindObjectsOfType<Transform>().Select(t => t.gameObject.name).Where(n => n.EndsWith("(Clone)")).OrderBy(n => n).ToArray();

    [Fact]
    public void TradeskillGivesItsBoonAndALegendaryDropWhenItStops()
    {
        World.Player.m_skillLevels[Skills.SkillType.WoodCutting] = 100f;
        World.Add(World.Player, Tradeskill());
        Engine.Run(3.5f);
        // Skill 100 picks the legendary list. The boon effect, its VFX and the drop VFX are all
        // spawned alongside it.
        Assert.True(World.Player.GetSEMan().HaveStatusEffect("SE_Boon"));
        Assert.Equal(new[] { "boon: Boon", "found: Legendary" }, MessageHud.instance.m_messages);
        Assert.Equal(new[] { "Legendary(Clone)", "vfx_boon(Clone)", "vfx_drop(Clone)" }, Spawned());

        // Without rare drops, a tier's list may be left empty.
        World.Create();
        World.Player.m_skillLevels[Skills.SkillType.WoodCutting] = 60f;
        World.Add(World.Player, Tradeskill(se => { se.m_enableRareDrops = false; se.m_rareDropList = new ItemDrop[0]; }));
        Engine.Run(3.5f);
        Assert.Equal(new[] { "boon: Boon" }, MessageHud.instance.m_messages);
    }

    [Theory]
    [InlineData(24f, null)]
    [InlineData(25f, "Uncommon(Clone)")]
    [InlineData(49.5f, "Uncommon(Clone)")]
    [InlineData(74f, "Rare(Clone)")]
    [InlineData(99f, "Epic(Clone)")]
    public void TradeskillDropsFromTheListOfTheSkillsTier(float skill, string drop)
    {
        World.Player.m_skillLevels[Skills.SkillType.WoodCutting] = skill;
        // Skill is used as the drop chance only below 90, so the 99 row expects no drop.
        World.Add(World.Player, Tradeskill(se => se.m_useSkillLevelForDropChance = skill < 90f));
        Engine.Run(3.5f);
        // Without the skill level as its chance, the drop chance is m_materialDropChance, 0 here.
        Assert.Equal(skill < 90f ? drop : null, Spawned().SingleOrDefault(n => !n.StartsWith("vfx")));
    }

    [Fact]
    public void TradeskillIsRefusedWhenActiveWithoutItsRequiredEffectOrOffItsHitRoll()
    {
        var tradeskill = Tradeskill(se => se.m_requiresThisEffect = "SE_Axe");
        // The add is refused until SE_Axe is active on the same character.
        Assert.Null(World.Add(World.Player, tradeskill));
        World.Add(World.Player, World.Register<StatusEffect>("SE_Axe"));
        Assert.NotNull(World.Add(World.Player, tradeskill));
        // An effect already active on the player cannot be added a second time.
        Assert.False(tradeskill.CanAdd(World.Player));
        // A hit chance of 0 refuses the add even for a character that does have the required
        // effect.
        tradeskill.m_hitChance = 0;
        var other = World.Spawn<Player>("Other");
        World.Add(other, ObjectDB.instance.GetStatusEffect("SE_Axe".GetStableHashCode()));
        Assert.Null(World.Add(other, tradeskill));
    }

    private static T Dive<T>(System.Action<T> fields = null) where T : StatusEffect => World.Register<T>("SE_Diving", fields);

    /// <summary>
    /// Reads the two dive signals together: whether the player may swim, and the camera's minimum
    /// water distance.
    /// </summary>
    private static (bool canSwim, float waterDistance) PlayerAndCamera() =>
        (World.Player.m_canSwim, Camera.main.GetComponent<GameCamera>().m_minWaterDistance);

    private static void DivesThirtySecondsThenSurfacesForTen()
    {
        // The player is under water through the 30 s dive, surfaces at 31 s, and goes under again
        // by 42 s after the 10 s surface phase.
        Engine.Run(29f);
        Assert.Equal((false, -45f), PlayerAndCamera());
        Engine.Run(2f);
        Assert.Equal((true, 0.3f), PlayerAndCamera());
        Engine.Run(11f);
        Assert.Equal((false, -45f), PlayerAndCamera());
    }

    [Fact]
    public void DivingTakesThePlayerUnderForItsDiveTimeThenSurfacesAndDivesAgain()
    {
        World.Add(World.Player, Dive<DalvoRa.SE_Diving_HS>(se => { se.m_ttl = 100f; se.m_diveDuration = 30f; se.m_surfaceDuration = 10f; }));
        DivesThirtySecondsThenSurfacesForTen();
        // At 102 s the 100 s effect has expired, and the surface values (true, 0.3) are left in
        // place.
        Engine.Run(60f);
        Assert.Empty(World.Player.GetSEMan().GetStatusEffects());
        Assert.Equal((true, 0.3f), PlayerAndCamera());
    }

    [Fact]
    public void DivingModifiesSpeedSinkingAndFallDamageByDiveSkillWhenSet()
    {
        var dive = Dive<DalvoRa.SE_Diving_HS>(se => { se.m_useDiveSkillLevel = true; se.m_diveSkill = Skills.SkillType.Swim; se.m_dropSpeed = 2f; se.m_sinkDamageModifier = 0.5f; });
        World.Player.m_skillLevels[Skills.SkillType.Swim] = 10f;
        var active = World.Add(World.Player, dive);
        float walk = 10f, fall = 10f;
        var velocity = new Vector3(0f, -5f, 0f);
        World.Player.GetSEMan().ModifySpeed(10f, ref walk);
        World.Player.GetSEMan().ModifyWalkVelocity(ref velocity);
        World.Player.GetSEMan().ModifyFallDamage(10f, ref fall);
        // Skill 10: speed -0.5 + 0.05, sinking at most 2 + 0.4, fall damage 0.5 - 0.1 of itself, diving 600 + 600 s.
        Assert.Equal((5.5f, -2.4f, 4f), (walk, velocity.y, fall));
        // 1200 s of diving is shown in the tooltip as 20 minutes.
        Assert.Contains("$se_diveduration_ah:</color> <color=orange>20m", active.GetTooltipString());
        // At 1199 s the player is still in the long dive phase, so swimming stays off.
        Engine.Run(1199f, 1f);
        Assert.False(World.Player.m_canSwim);
    }

    [Fact]
    public void AssemblyCynerelDivingDivesThePlayerButLeavesThemAloneWhenACreatureDives()
    {
        var dive = Dive<Assembly_Cynerel.SE_Diving_HS>(se => { se.m_ttl = 100f; se.m_diveDuration = 30f; se.m_surfaceDuration = 10f; });
        var serpent = World.Spawn<Humanoid>("Serpent");
        World.Add(serpent, dive);
        // A creature running the dive changes neither the player's swimming nor the camera.
        Engine.Run(35f);
        Assert.Equal((true, 0.3f), PlayerAndCamera());

        World.Add(World.Player, dive);
        float fall = 10f;
        // This diving variant leaves fall damage unchanged.
        World.Player.GetSEMan().ModifyFallDamage(10f, ref fall);
        Assert.Equal(10f, fall);
        DivesThirtySecondsThenSurfacesForTen();
        // Removing the effect mid-dive brings back the surface values at once.
        World.Player.GetSEMan().RemoveStatusEffect("SE_Diving".GetStableHashCode());
        Assert.Equal((true, 0.3f), PlayerAndCamera());
    }
}
