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
}
