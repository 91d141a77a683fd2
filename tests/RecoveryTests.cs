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
        World.Player.SetHealth(50f);
        World.Add(World.Player, hot);

        // Skill 20: 10 + 20 x 1 + 20 x 0.25 = 35 health over 10 + 2 + 2 = 14 s, a tick every 2 - 0.5 - 0.5 = 1 s.
        Engine.Run(5f);
        Assert.Equal(62.5f, World.Player.GetHealth(), 2);
        Engine.Run(16f);
        Assert.Equal(85f, World.Player.GetHealth(), 2);
        Assert.False(World.Player.GetSEMan().HaveStatusEffect("SE_HoT"));
    }
}
