// The host's side of the stand-in world, shared by the example and the tests:
// flat ground, the game's systems, a camera with GameCamera, a local Player, and assets registered in ObjectDB.
using System;
using UnityEngine;

public static class World
{
    public static Player Player;

    public static void Create(int seed = 1)
    {
        Engine.Reset();
        UnityEngine.Random.InitState(seed);
        var main = new GameObject("_GameMain");
        main.AddComponent<ObjectDB>();
        main.AddComponent<MessageHud>();
        main.AddComponent<ZoneSystem>();
        main.AddComponent<ZNetScene>();
        var camera = new GameObject("Main Camera");
        camera.AddComponent<Camera>();
        camera.AddComponent<GameCamera>();
        Player = Spawn<Player>("Player");
        Player.m_localPlayer = Player;
    }

    public static T Spawn<T>(string name, Vector3 position = default) where T : Character
    {
        var character = new GameObject(name).AddComponent<T>();
        character.m_name = name;
        character.transform.position = position;
        return character;
    }

    // Loads a status effect asset with its inspector fields and registers it in ObjectDB, as the mod's loader does.
    public static T Register<T>(string name, Action<T> fields = null) where T : StatusEffect
    {
        var statusEffect = Engine.LoadAsset(name, fields);
        ObjectDB.instance.m_StatusEffects.Add(statusEffect);
        return statusEffect;
    }

    public static StatusEffect Add(Character character, StatusEffect statusEffect) =>
        character.GetSEMan().AddStatusEffect(statusEffect.name.GetStableHashCode());

    public static string Messages() => string.Join(" | ", MessageHud.instance.m_messages);
}
