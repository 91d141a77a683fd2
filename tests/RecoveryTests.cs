using DalvoRa;
using UnityEngine;
using Xunit;

// The stand-in keeps one world in static state, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class RecoveryTests
{
    public RecoveryTests() => World.Create();

    [Fact]
    public void HealthOverTimeHealsThePlayerInTicksByItsSkillUntilItsTimeRunsOut()
    {
        var hot = World.Register<SE_HoT_HS>("SE_HoT", se => { se.m_ttl = 20f; se.m_skill = Skills.SkillType.BloodMagic; });
        World.Player.m_skillLevels[Skills.SkillType.BloodMagic] = 20f;
        // Starts at 50 so the heal has room to show.
        World.Player.SetHealth(50f);
        World.Add(World.Player, hot);

        // Skill 20: 10 + 20 x 1 + 20 x 0.25 = 35 health over 10 + 2 + 2 = 14 s, a tick every 2 - 0.5 - 0.5 = 1 s.
        Engine.Run(5f);
        // Five ticks of 35 / 14 = 2.5: 50 + 12.5 = 62.5.
        Assert.Equal(62.5f, World.Player.GetHealth(), 2);
        Engine.Run(16f);
        // The 14 s duration has ended, with all 35 healed: 50 + 35 = 85.
        Assert.Equal(85f, World.Player.GetHealth(), 2);
        Assert.False(World.Player.GetSEMan().HaveStatusEffect("SE_HoT"));
    }

    private static string Tooltip<T>(Character character, System.Action<T> fields) where T : StatusEffect =>
        World.Add(character, World.Register("SE_" + character.m_name + typeof(T).Name, fields)).GetTooltipString();

    private static Humanoid Creature(string name, int level, bool boss = false)
    {
        var creature = World.Spawn<Humanoid>(name);
        creature.SetLevel(level);
        creature.m_boss = boss;
        return creature;
    }

    [Fact]
    public void HealthOverTimeUsesBossSettingsPercentOfMaximumAndAQuarterSecondFloor()
    {
        // Level 2: a creature counts 2 x 5 skill levels, interval 2 - 0.05 - 0.25; a boss 2 x 10, interval 2 - 0.05 - 0.5.
        Assert.Contains("$se_tickinterval_ah:</color> <color=orange>1.70s", Tooltip<SE_HoT_HS>(Creature("Troll", 2), _ => { }));
        Assert.Contains("$se_tickinterval_ah:</color> <color=orange>1.45s", Tooltip<SE_HoT_HS>(Creature("Bonemass", 2, true), _ => { }));
        // A level override of 4 on a level-1 boar: 2 - 0.1 - 0.025 x 20.
        Assert.Contains("$se_tickinterval_ah:</color> <color=orange>1.40s", Tooltip<SE_HoT_HS>(Creature("Boar", 1), se => se.m_characterLevel = 4));

        // Percent amounts are of this maximum of 200: 10 percent is 20 and 1 percent a level is 2.
        World.Player.m_health = 200f;
        World.Player.m_skillLevels[Skills.SkillType.Clubs] = 100f;
        var tooltip = Tooltip<SE_HoT_HS>(World.Player, se => { se.m_useAmountsAsPercent = true; se.m_skill = Skills.SkillType.Clubs; });
        Assert.Contains("$se_health:</color> <color=#40fe53>20.00", tooltip);
        Assert.Contains("$se_healthperlevel_ah:</color> <color=#40fe53>2.00", tooltip);
        // Skill 100 takes 2.5 s off the 2 s interval; the quarter second floor holds it at 0.25.
        Assert.Contains("$se_tickinterval_ah:</color> <color=orange>0.25s", tooltip);
    }

    [Fact]
    public void StaminaOverTimeRestoresThePlayerInTicksByItsSkill()
    {
        var sot = World.Register<SE_SoT_HS>("SE_SoT", se => { se.m_ttl = 20f; se.m_skill = Skills.SkillType.Run; });
        World.Player.m_skillLevels[Skills.SkillType.Run] = 20f;
        // Stamina starts at 100 - 80 = 20.
        World.Player.AddStamina(-80f);
        World.Add(World.Player, sot);
        Engine.Run(20.5f);
        // Level 1, skill 20: 10 + 1 + 5 = 16 over 12.1 s at 1.475 s; the last part-tick rounds up to a ninth.
        Assert.Equal(20f + 9 * 16f / (12.1f / 1.475f), World.Player.GetStamina(), 2);
        Assert.False(World.Player.GetSEMan().HaveStatusEffect("SE_SoT"));
    }

    [Fact]
    public void EitrOverTimeRestoresThePlayerInTicksByItsLevelAndSkill()
    {
        var eot = World.Register<SE_EoT_HS>("SE_EoT", se => { se.m_ttl = 20f; se.m_skill = Skills.SkillType.ElementalMagic; });
        World.Player.m_skillLevels[Skills.SkillType.ElementalMagic] = 40f;
        // Eitr starts at 100 - 90 = 10.
        World.Player.AddEitr(-90f);
        World.Add(World.Player, eot);
        Engine.Run(20.5f);
        // A player counts its own level 1 and skill 40: 10 + 1 + 10 = 21 over 14.1 s at 0.975 s, fifteen ticks.
        Assert.Equal(10f + 15 * 21f / (14.1f / 0.975f), World.Player.GetEitr(), 2);
    }

    [Fact]
    public void StaminaAndEitrOverTimeCountStarsByTheBossSettingAndTakeOverrides()
    {
        // Level 2: a creature counts 2 x 5 levels, interval 2 - 0.25 - 0.25; with m_isBoss 2 x 10, interval 2 - 0.5 - 0.5.
        Assert.Contains("$se_tickinterval_ah:</color> <color=orange>1.50s", Tooltip<SE_EoT_HS>(Creature("Troll", 2), _ => { }));
        Assert.Contains("$se_tickinterval_ah:</color> <color=orange>1.00s", Tooltip<SE_SoT_HS>(Creature("Moder", 2), se => se.m_isBoss = true));

        // Percent amounts are of this maximum of 200.
        World.Player.m_maxEitr = 200f;
        // 20 + 2 x level 1 + 0.25 x 5 (no skill set: five levels a star).
        Assert.Contains("$se_eitr:</color> <color=#40fe53>23.25", Tooltip<SE_EoT_HS>(World.Player, se => se.m_useAmountsAsPercent = true));

        var tooltip = Tooltip<SE_SoT_HS>(Creature("Deer", 1), se => { se.m_characterLevel = 3; se.m_skillLevel = 8f; se.m_durationLevel = 4f; });
        Assert.Contains("$se_characterlevel_ah:</color> <color=orange>3.00", tooltip);
        Assert.Contains("$se_duration_ah:</color> <color=orange>11.20s", tooltip);
        // The level override counts its stars too: 10 + 3 x 5 + 0.25 x 8.
        Assert.Contains("$se_stamina:</color> <color=#40fe53>27.00", tooltip);
        // Level 2 set on a level-1 boar: 10 + 2 x 5 + 0.25 x 5.
        Assert.Contains("$se_eitr:</color> <color=#40fe53>21.25", Tooltip<SE_EoT_HS>(Creature("Boar", 1), se => se.m_characterLevel = 2));

        // The caster's skill is not known yet at Setup: the player's own skill counts.
        var mage = World.Spawn<Player>("Mage");
        mage.m_skillLevels[Skills.SkillType.ElementalMagic] = 40f;
        // The same holds for stamina over time just below.
        Assert.Contains("$se_characterskilllevel_ah:</color> <color=orange>40.00", Tooltip<SE_EoT_HS>(mage, se => { se.m_useCasterSkillLevel = true; se.m_skill = Skills.SkillType.ElementalMagic; }));
        Assert.Contains("$se_characterskilllevel_ah:</color> <color=orange>40.00", Tooltip<SE_SoT_HS>(mage, se => { se.m_useCasterSkillLevel = true; se.m_skill = Skills.SkillType.ElementalMagic; }));
    }
}
