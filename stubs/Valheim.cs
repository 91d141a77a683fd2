// Stand-in for Valheim, written from what the mod's sources call; not Valheim's code.
// Status effects and their manager, characters, hits and damage, and the few game systems the mod reaches.
// No networking, AI, inventory, animation or rendering: those it leaves out, keeping only the called members.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class StringExtensionMethods
{
    // Deterministic across runs (FNV-1a), unlike string.GetHashCode.
    public static int GetStableHashCode(this string text)
    {
        unchecked
        {
            var hash = (int)2166136261;
            foreach (var c in text) hash = (hash ^ c) * 16777619;
            return hash;
        }
    }
}

public class Skills
{
    public enum SkillType { None, Swords, Knives, Clubs, Polearms, Spears, Blocking, Axes, Bows, ElementalMagic, BloodMagic, Unarmed, Pickaxes, WoodCutting, Jump, Sneak, Run, Swim, Fishing, Farming, Cooking, All }
}

public class StatusEffect : ScriptableObject
{
    public string m_name = "";
    public string m_tooltip = "";
    public Sprite m_icon;
    public float m_ttl;
    protected float m_time;
    protected Character m_character;

    public StatusEffect Clone() => (StatusEffect)MemberwiseClone();
    public void ResetTime() => m_time = 0f;

    public virtual bool CanAdd(Character character) => true;
    public virtual void Setup(Character character) => m_character = character;
    public virtual void SetAttacker(Character attacker) { }
    public virtual void SetLevel(int itemLevel, float skillLevel) { }
    public virtual void UpdateStatusEffect(float dt) => m_time += dt;
    public virtual bool IsDone() => m_ttl > 0f && m_time > m_ttl;
    public virtual void Stop() { }
    public virtual void OnDamaged(HitData hit, Character attacker) { }
    public virtual string GetTooltipString() => m_tooltip;

    public virtual void ModifyHealthRegen(ref float regenMultiplier) { }
    public virtual void ModifyStaminaRegen(ref float staminaRegen) { }
    public virtual void ModifyEitrRegen(ref float eitrRegen) { }
    public virtual void ModifyMaxCarryWeight(float baseLimit, ref float limit) { }
    public virtual void ModifyAttack(Skills.SkillType skill, ref HitData hitData) { }
    public virtual void ModifyRaiseSkill(Skills.SkillType skill, ref float value) { }
    public virtual void ModifySkillLevel(Skills.SkillType skill, ref float value) { }
    public virtual void ModifyNoise(float baseNoise, ref float noise) { }
    public virtual void ModifyStealth(float baseStealth, ref float stealth) { }
    public virtual void ModifySpeed(float baseSpeed, ref float speed) { }
    public virtual void ModifyJump(Vector3 baseJump, ref Vector3 jump) { }
    public virtual void ModifyDamageMods(ref HitData.DamageModifiers modifiers) { }
    public virtual void ModifyWalkVelocity(ref Vector3 vel) { }
    public virtual void ModifyFallDamage(float baseDamage, ref float damage) { }
}

public class SEMan
{
    private readonly Character m_character;
    private readonly List<StatusEffect> m_statusEffects = new List<StatusEffect>();

    public SEMan(Character character) => m_character = character;

    public List<StatusEffect> GetStatusEffects() => m_statusEffects;

    public bool HaveStatusEffect(string name) => m_statusEffects.Any(se => se.name == name);

    private StatusEffect Find(int nameHash) => m_statusEffects.FirstOrDefault(se => se.name.GetStableHashCode() == nameHash);

    // Adds a copy of the effect registered in ObjectDB under that name hash, when the effect allows it.
    public StatusEffect AddStatusEffect(int nameHash, bool resetTime = false, int itemLevel = 0, float skillLevel = 0f)
    {
        var active = Find(nameHash);
        if (active && resetTime)
        {
            active.ResetTime();
            return active;
        }
        var prefab = ObjectDB.instance ? ObjectDB.instance.GetStatusEffect(nameHash) : null;
        if (!prefab || !prefab.CanAdd(m_character)) return null;
        if (active) return active;
        var statusEffect = prefab.Clone();
        m_statusEffects.Add(statusEffect);
        statusEffect.Setup(m_character);
        statusEffect.SetLevel(itemLevel, skillLevel);
        return statusEffect;
    }

    /// <summary>
    /// The quiet argument is ignored in this stub; Valheim uses it to choose whether removal is
    /// announced.
    /// </summary>
    public bool RemoveStatusEffect(int nameHash, bool quiet = false)
    {
        var active = Find(nameHash);
        if (!active) return false;
        m_statusEffects.Remove(active);
        active.Stop();
        return true;
    }

    // Effects may add or remove others meanwhile, so each pass works on a copy of the list.
    public void Update(float dt)
    {
        foreach (var se in m_statusEffects.ToArray())
            if (m_statusEffects.Contains(se)) se.UpdateStatusEffect(dt);
        foreach (var se in m_statusEffects.ToArray())
            if (se.IsDone() && m_statusEffects.Remove(se)) se.Stop();
    }

    public void OnDamaged(HitData hit, Character attacker) { foreach (var se in m_statusEffects.ToArray()) se.OnDamaged(hit, attacker); }
    public void ModifyHealthRegen(ref float value) { foreach (var se in m_statusEffects) se.ModifyHealthRegen(ref value); }
    public void ModifyStaminaRegen(ref float value) { foreach (var se in m_statusEffects) se.ModifyStaminaRegen(ref value); }
    public void ModifyEitrRegen(ref float value) { foreach (var se in m_statusEffects) se.ModifyEitrRegen(ref value); }
    public void ModifyMaxCarryWeight(float baseLimit, ref float limit) { foreach (var se in m_statusEffects) se.ModifyMaxCarryWeight(baseLimit, ref limit); }
    public void ModifyAttack(Skills.SkillType skill, ref HitData hitData) { foreach (var se in m_statusEffects) se.ModifyAttack(skill, ref hitData); }
    public void ModifyRaiseSkill(Skills.SkillType skill, ref float value) { foreach (var se in m_statusEffects) se.ModifyRaiseSkill(skill, ref value); }
    public void ModifySkillLevel(Skills.SkillType skill, ref float value) { foreach (var se in m_statusEffects) se.ModifySkillLevel(skill, ref value); }
    public void ModifyNoise(float baseNoise, ref float noise) { foreach (var se in m_statusEffects) se.ModifyNoise(baseNoise, ref noise); }
    public void ModifyStealth(float baseStealth, ref float stealth) { foreach (var se in m_statusEffects) se.ModifyStealth(baseStealth, ref stealth); }
    public void ModifySpeed(float baseSpeed, ref float speed) { foreach (var se in m_statusEffects) se.ModifySpeed(baseSpeed, ref speed); }
    public void ModifyJump(Vector3 baseJump, ref Vector3 jump) { foreach (var se in m_statusEffects) se.ModifyJump(baseJump, ref jump); }
    public void ModifyDamageMods(ref HitData.DamageModifiers modifiers) { foreach (var se in m_statusEffects) se.ModifyDamageMods(ref modifiers); }
    public void ModifyWalkVelocity(ref Vector3 vel) { foreach (var se in m_statusEffects) se.ModifyWalkVelocity(ref vel); }
    public void ModifyFallDamage(float baseDamage, ref float damage) { foreach (var se in m_statusEffects) se.ModifyFallDamage(baseDamage, ref damage); }
}

// Holds the status effects that the host registers, found by the stable hash of their name.
public class ObjectDB : MonoBehaviour
{
    public static ObjectDB instance;
    public List<StatusEffect> m_StatusEffects = new List<StatusEffect>();

    private void Awake() => instance = this;

    public StatusEffect GetStatusEffect(int nameHash) => m_StatusEffects.FirstOrDefault(se => se.name.GetStableHashCode() == nameHash);
}

public class Character : MonoBehaviour
{
    public string m_name = "";
    public bool m_boss;
    public float m_health = 100f;
    public float m_maxStamina = 100f;
    public float m_maxEitr = 100f;
    public bool m_blocking;
    public bool m_swimming;
    public Dictionary<Skills.SkillType, float> m_skillLevels = new Dictionary<Skills.SkillType, float>();

    private int m_level = 1;
    private float? m_currentHealth, m_stamina, m_eitr;
    private SEMan m_seman;

    public SEMan GetSEMan() => m_seman ??= new SEMan(this);

    private void Update() => GetSEMan().Update(Time.deltaTime);

    public int GetLevel() => m_level;
    public void SetLevel(int level) => m_level = level;
    public bool IsBoss() => m_boss;
    public bool IsBlocking() => m_blocking;
    public bool IsSwimming() => m_swimming;
    public float GetSkillLevel(Skills.SkillType skill) => m_skillLevels.TryGetValue(skill, out var level) ? level : 0f;

    public float GetMaxHealth() => m_health;
    public float GetHealth() => m_currentHealth ?? m_health;
    public void SetHealth(float health) => m_currentHealth = Mathf.Clamp(health, 0f, m_health);
    public float GetHealthPercentage() => GetHealth() / GetMaxHealth();
    public void Heal(float hp, bool showText = true) => SetHealth(GetHealth() + hp);

    public float GetMaxStamina() => m_maxStamina;
    public float GetStamina() => m_stamina ?? m_maxStamina;
    public void AddStamina(float v) => m_stamina = Mathf.Clamp(GetStamina() + v, 0f, m_maxStamina);

    public float GetMaxEitr() => m_maxEitr;
    public float GetEitr() => m_eitr ?? m_maxEitr;
    public void AddEitr(float v) => m_eitr = Mathf.Clamp(GetEitr() + v, 0f, m_maxEitr);

    public Vector3 GetCenterPoint() => transform.position + Vector3.up;

    // A hit from outside: the status effects hear of it first, then the damage lands.
    public void Damage(HitData hit)
    {
        GetSEMan().OnDamaged(hit, hit.GetAttacker());
        ApplyDamage(hit, true, true);
    }

    /// <summary>
    /// Only health changes in this stub; the damage-text and trigger-effects flags are ignored.
    /// </summary>
    public void ApplyDamage(HitData hit, bool showDamageText, bool triggerEffects) => SetHealth(GetHealth() - hit.GetTotalDamage());

    public void Message(MessageHud.MessageType type, string msg, int amount = 0, Sprite icon = null)
    {
        if (MessageHud.instance) MessageHud.instance.ShowMessage(type, msg, amount, icon);
    }
}

public class Humanoid : Character { }

public class Player : Humanoid
{
    public static Player m_localPlayer;
    public bool m_canSwim = true;
    public List<string> m_foods = new List<string>();

    public bool RemoveOneFood()
    {
        if (m_foods.Count == 0) return false;
        m_foods.RemoveAt(Random.Range(0, m_foods.Count));
        return true;
    }
}

public class HitData
{
    public enum DamageType { Blunt, Slash, Pierce, Chop, Pickaxe, Fire, Frost, Lightning, Poison, Spirit }

    public enum DamageModifier { Normal, Resistant, Weak, Immune, Ignore, VeryResistant, VeryWeak }

    public struct DamageModPair
    {
        public DamageType m_type;
        public DamageModifier m_modifier;
    }

    public struct DamageModifiers
    {
        public DamageModifier m_blunt, m_slash, m_pierce, m_chop, m_pickaxe, m_fire, m_frost, m_lightning, m_poison, m_spirit;

        public void Apply(List<DamageModPair> modifiers)
        {
            foreach (var pair in modifiers.Where(p => p.m_modifier != DamageModifier.Ignore))
            {
                switch (pair.m_type)
                {
                    case DamageType.Blunt: m_blunt = pair.m_modifier; break;
                    case DamageType.Slash: m_slash = pair.m_modifier; break;
                    case DamageType.Pierce: m_pierce = pair.m_modifier; break;
                    case DamageType.Chop: m_chop = pair.m_modifier; break;
                    case DamageType.Pickaxe: m_pickaxe = pair.m_modifier; break;
                    case DamageType.Fire: m_fire = pair.m_modifier; break;
                    case DamageType.Frost: m_frost = pair.m_modifier; break;
                    case DamageType.Lightning: m_lightning = pair.m_modifier; break;
                    case DamageType.Poison: m_poison = pair.m_modifier; break;
                    case DamageType.Spirit: m_spirit = pair.m_modifier; break;
                }
            }
        }
    }

    public struct DamageTypes
    {
        public float m_blunt, m_slash, m_pierce, m_chop, m_pickaxe, m_fire, m_frost, m_lightning, m_poison, m_spirit;

        public void Add(DamageTypes other, int multiplier = 1)
        {
            m_blunt += other.m_blunt * multiplier; m_slash += other.m_slash * multiplier; m_pierce += other.m_pierce * multiplier;
            m_chop += other.m_chop * multiplier; m_pickaxe += other.m_pickaxe * multiplier; m_fire += other.m_fire * multiplier;
            m_frost += other.m_frost * multiplier; m_lightning += other.m_lightning * multiplier;
            m_poison += other.m_poison * multiplier; m_spirit += other.m_spirit * multiplier;
        }

        public void Modify(float multiplier)
        {
            m_blunt *= multiplier; m_slash *= multiplier; m_pierce *= multiplier; m_chop *= multiplier; m_pickaxe *= multiplier;
            m_fire *= multiplier; m_frost *= multiplier; m_lightning *= multiplier; m_poison *= multiplier; m_spirit *= multiplier;
        }

        // Damage to a character; chop and pickaxe only work on trees and rocks.
        public float GetTotalDamage() => m_blunt + m_slash + m_pierce + m_fire + m_frost + m_lightning + m_poison + m_spirit;

        // Armour takes its value off the hit's total, each type in proportion; negative armour adds to it.
        public void ApplyArmor(float ac)
        {
            var total = GetTotalDamage();
            if (total > 0f) Modify(System.Math.Max(0f, total - ac) / total);
        }
    }

    public DamageTypes m_damage;
    public Vector3 m_point;
    private Character m_attacker;

    public void SetAttacker(Character attacker) => m_attacker = attacker;
    public Character GetAttacker() => m_attacker;
    public float GetTotalDamage() => m_damage.GetTotalDamage();
    public void ApplyModifier(float multiplier) => m_damage.Modify(multiplier);
}

public class MessageHud : MonoBehaviour
{
    public enum MessageType { TopLeft, Center }

    public static MessageHud instance;
    public List<string> m_messages = new List<string>();

    private void Awake() => instance = this;

    public void ShowMessage(MessageType type, string text, int amount = 0, Sprite icon = null)
    {
        m_messages.Add(text);
        Debug.Log($"[{type}] {text}");
    }
}

// Flat ground at the height the host sets.
public class ZoneSystem : MonoBehaviour
{
    public static ZoneSystem instance;
    public float m_groundHeight;

    private void Awake() => instance = this;

    /// <summary>
    /// This stub always succeeds and returns m_groundHeight whatever the point and margin, unlike
    /// Valheim, which samples the terrain and can fail.
    /// </summary>
    public bool GetSolidHeight(Vector3 p, out float height, int heightMargin = 1000)
    {
        height = m_groundHeight;
        return true;
    }
}

public class EffectList
{
    public GameObject[] m_effectPrefabs = new GameObject[0];

    /// <summary>
    /// Parent, scale and variant are ignored in this stub, so instances are never parented or
    /// scaled.
    /// </summary>
    public GameObject[] Create(Vector3 basePos, Quaternion baseRot, Transform baseParent = null, float scale = 1f, int variant = -1) =>
        m_effectPrefabs.Where(prefab => prefab).Select(prefab => Object.Instantiate(prefab, basePos, baseRot)).ToArray();
}

public class ItemDrop : MonoBehaviour
{
    public ItemData m_itemData = new ItemData();

    public void SetQuality(int quality) => m_itemData.m_quality = quality;

    public class ItemData
    {
        public SharedData m_shared = new SharedData();
        public int m_quality = 1;

        public class SharedData
        {
            public string m_name = "";
        }
    }
}

public class Projectile : MonoBehaviour
{
    public Character m_owner;
    public Vector3 m_vel;

    /// <summary>
    /// This stub keeps only the owner and velocity and drops the hit data, noise, item and ammo, so
    /// a projectile here never carries damage.
    /// </summary>
    public void Setup(Character owner, Vector3 velocity, float hitNoise, HitData hitData, ItemDrop.ItemData item, ItemDrop.ItemData ammo)
    {
        m_owner = owner;
        m_vel = velocity;
    }
}

public class BaseAI : MonoBehaviour
{
    public bool m_alerted;
    public Vector3? m_patrolPoint;

    public void Alert() => m_alerted = true;
    public void SetPatrolPoint() => m_patrolPoint = transform.position;
}

public class MonsterAI : BaseAI { }

// Both destroy their object after the timeout, started by Trigger, or in Awake when m_triggerOnAwake is set.
public class TimedDestruction : MonoBehaviour
{
    public float m_timeout = 1f;
    public bool m_triggerOnAwake;

    private void Awake()
    {
        if (m_triggerOnAwake) Trigger();
    }

    public void Trigger() => Invoke(nameof(DestroyNow), m_timeout);

    private void DestroyNow() => Destroy(gameObject);
}

public class CharacterTimedDestruction : MonoBehaviour
{
    public float m_timeoutMin = 1f;
    public float m_timeoutMax = 1f;
    public bool m_triggerOnAwake;

    private void Awake()
    {
        if (m_triggerOnAwake) Trigger();
    }

    public void Trigger() => Invoke(nameof(DestroyNow), Random.Range(m_timeoutMin, m_timeoutMax));

    private void DestroyNow() => Destroy(gameObject);
}

public class ZNetScene : MonoBehaviour
{
    public static ZNetScene instance;

    private void Awake() => instance = this;
}

public class ZDO
{
    public bool m_owned = true;
    private readonly Dictionary<string, bool> m_bools = new Dictionary<string, bool>();

    public bool GetBool(string name, bool defaultValue = false) => m_bools.TryGetValue(name, out var value) ? value : defaultValue;
    public void Set(string name, bool value) => m_bools[name] = value;
}

public class ZNetView : MonoBehaviour
{
    private ZDO m_zdo = new ZDO();

    public ZDO GetZDO() => m_zdo;
    public bool IsValid() => m_zdo != null;
    public bool IsOwner() => m_zdo != null && m_zdo.m_owned;
    public void ClaimOwnership() => m_zdo.m_owned = true;
}

public static class ZLog
{
    public static void LogWarning(object o) => Debug.Log("Warning: " + o);
}

public class Terminal
{
    public static void Log(object obj) => Debug.Log(obj);
}

public class GameCamera : MonoBehaviour
{
    public float m_minWaterDistance = 0.3f;
}
