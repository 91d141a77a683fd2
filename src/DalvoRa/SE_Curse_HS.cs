/*
 * A curse status effect that, once a percentage roll lets it onto a character, deals level-scaled
 * damage at a fixed interval, changes regen and movement speed, and can haunt the carrier with
 * sounds and spawned objects. CanAdd gates application through duplicate, block, immunity and
 * hit-chance checks before the base check. SetAttacker and SetLevel fill the level values that
 * GetDamage and the damage multiplier read. UpdateStatusEffect runs each update and advances
 * separate timers for damage ticks, clip playback and spawning. Spawned objects chosen to orbit
 * are kept in m_orbitingObjects and turned around the carrier on every later update.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

namespace DalvoRa;

//---SE_Curse_HS---
public class SE_Curse_HS : StatusEffect
{
    [Header("__Curse__")]
    public int m_hitChance = 25;
    public bool m_canBeBlocked;
    /// <summary>
    /// Setup replaces this with m_ttl when it is zero or below; nothing else in this class reads
    /// it.
    /// </summary>
    public float m_duration = 24f;

    [Header("Damage Over Time")]
    public HitData.DamageTypes m_damagePerTick;
    public Skills.SkillType m_attackersSkill;

    [Header("DoT Level Values")]
    public HitData.DamageTypes m_tickDamagePerLevel;
    public bool m_useAttackerLevel;

    [Header("Regen Modifiers")]
    public float m_healthRegenMultiplier= 1f;
    public float m_staminaRegenMultiplier= 1f;
    public float m_eitrRegenMultiplier= 1f;

    [Header("Movement Speed")]
    public float m_speedModifier= -0.1f;

    //---Main Settings---
    public float m_tickInterval= 4f;
    /// <summary>
    /// SetAttacker fills this from the attacker only while it is zero or below, so the default of 1
    /// is kept unless the asset sets it to 0.
    /// </summary>
    public float m_attackersSkillLevel = 1f;
    /// <summary>
    /// Fraction per level added to 1 to form the damage multiplier: level 3 with 0.05 gives 0.15,
    /// so each tick deals 1.15 times the GetDamage result.
    /// </summary>
    public float m_levelDamageModifier = 0.05f;
    public int m_itemLevel = 1; 

    [Header("__Haunted__")]
    public bool m_canHauntCharacter;

    //---Non-Monster Sound Player Settings---
    [Header("Audio")]
    public AudioClip[] m_hauntedAudioClips = new AudioClip[0];
    public float m_timeBetweenClips = 6f;
    public float m_volume = 0.5f;

    //---Non-Monster Spawning Settings---
    [Header("Spawning")]
    public GameObject[] m_hauntedObjects = new GameObject[0];
    public float m_timeBetweenObjects = 6f;
    public int m_minToSpawn= 1;
    public int m_maxToSpawn= 3;
    public float m_spawnRadius = 8f;
    public float m_groundOffset= 0.05f;
    /// <summary>
    /// Passed to ZoneSystem.GetSolidHeight when m_snapToTerrain moves a spawn point onto the
    /// ground.
    /// </summary>
    public int m_getSolidHeightMargin = 1000;
    public EffectList m_spawnEffect = new EffectList();
    public int m_movementForcePower = 5;
    public bool m_snapToTerrain;
    public bool m_alertSpawnedCreatures;
    [Header("Non Monster Movement")]
    public bool m_randomStartMovement;
    [Header("Non Monster Rotation")]
    public bool m_rotateAroundCharacter;
    public bool m_useRandomRotationDegreesPerSecond;
    /// <summary>
    /// One rate shared by every orbiting object; with random rotation on, each new orbiter rolls a
    /// new rate, so all of them turn at the latest rolled speed.
    /// </summary>
    public int m_rotationDegreesPerSecond;

    //---Private---
    private Character? m_attacker;
    private string m_prefabNameOfThisScriptableObject;
    //-Damage Over Time
    private float m_hitRoll;
    private float m_timer;
    //-Non-Monster Sound Player
    private float m_audioTimer;
    private AudioClip lastClip;
    //-Non-Monster Spawning
    private float m_objectTimer;
    private Vector3 spawnPoint;
    private GameObject lastObject;
    /// <summary>
    /// Created on the first orbiting spawn; entries whose objects are destroyed stay in the list
    /// and are skipped by the Unity null check in the update loop.
    /// </summary>
    private List<GameObject> m_orbitingObjects;
    //-SetLevel Use SEMan
    private float m_damageModifier;

    [Header("Other")]
    public string m_immunityStatusEffect;
    public string? m_immunitymessage;
    public bool m_useSEManLevelValues;
    public bool m_enableLogging = true;

    //---OnEnable---
    public void OnEnable()
    {
        // Caches the asset's name so CanAdd can refuse a target that already carries this same
        // effect.
        m_prefabNameOfThisScriptableObject = name.ToString() ?? "";
    }

    //---GetDamage---
    private HitData.DamageTypes GetDamage() {
        return GetDamage(m_itemLevel);
    }

    /// <summary>
    /// Level 1 or below returns the base tick damage; above that the per-level damage is added with
    /// a multiplier of itemQuality − 1, so base 10 with 2 per level at quality 3 gives 10 + 2 × 2 =
    /// 14.
    /// </summary>
    private HitData.DamageTypes GetDamage(int itemQuality) {
        if (itemQuality <= 1)
            return m_damagePerTick;
        var result = m_damagePerTick;
        result.Add(m_tickDamagePerLevel, itemQuality - 1);
        return result;
    }

    //---Randoms
    //-Sound
    private AudioClip RandomClip() {
        // Rerolls at most three times to avoid repeating the previous clip, so a one-clip array
        // still returns that clip; the array must be non-empty, which the update loop checks
        // before calling.
        var maxAttempts = 3;
        var clip = m_hauntedAudioClips[Random.Range(0, m_hauntedAudioClips.Length)];
        while (clip == lastClip && maxAttempts > 0) {
            clip = m_hauntedAudioClips[Random.Range(0, m_hauntedAudioClips.Length)];
            maxAttempts--;
        }
        lastClip = clip;
        return clip;
    }
    //-Object
    private GameObject RandomObject()
    {
        // Same rule as RandomClip for spawned prefabs, with the emptiness check also done by the
        // caller.
        var maxAttempts = 3;
        var obj = m_hauntedObjects[Random.Range(0, m_hauntedObjects.Length)];
        while (obj == lastObject && maxAttempts > 0)
        {
            obj = m_hauntedObjects[Random.Range(0, m_hauntedObjects.Length)];
            maxAttempts--;
        }
        lastObject = obj;
        return obj;
    }

    //---Class Overrides---
    //-Can Add
    public override bool CanAdd(Character character) {
        //-Stops from getting around duration being over and over triggering on same character
        if (character.GetSEMan().HaveStatusEffect(m_prefabNameOfThisScriptableObject)) {
            if(m_enableLogging) {Debug.Log("Effect already active: " + m_prefabNameOfThisScriptableObject);}
            return false;
        }
        // A blocking target resists only when the asset sets m_canBeBlocked.
        if(m_canBeBlocked && character.IsBlocking()) {
            if(m_enableLogging) {Debug.Log("Effect blocked");}
            return false;
        }
        // The message is shown only to players and only when one is configured; immunity holds
        // either way.
        if(character.GetSEMan().HaveStatusEffect(m_immunityStatusEffect)) {
            var player = character as Player;
            if (player && !string.IsNullOrEmpty(m_immunitymessage))
            {
                character.Message(MessageHud.MessageType.Center, m_immunitymessage);
            }
            if(m_enableLogging) {Debug.Log("Character is immune, due to having effect: " + m_immunityStatusEffect);}
            return false;
        }
        // Range with integer bounds excludes the maximum, so the roll is 1 to 100; a roll of 30
        // against a chance of 25 fails.
        m_hitRoll = Random.Range(1, 101);
        if(m_hitRoll > m_hitChance) {
            if (m_enableLogging) {Debug.Log("Hit Roll failed with a roll of: " + m_hitRoll);}
            return false;
        }
        // The base check runs only after every curse-specific condition has passed.
        return base.CanAdd(character);
    }
    //-Setup
    public override void Setup(Character character) {
        base.Setup(character);
        // A zero or negative duration falls back to the base class time to live.
        if (m_duration <= 0f)
        {
            m_duration = m_ttl;
            if(m_enableLogging) {Debug.Log("Duration set to = Time To Live: " + m_ttl);}
        }
    }
    //-SetAttacker
    public override void SetAttacker(Character attacker) {
        //-Set attacker
        m_attacker = attacker;
        if(m_enableLogging) {Debug.Log("Setting up attacker: " + attacker.m_name);}
        //-Setup Player Skill
        if (m_attackersSkillLevel <= 0f) {
            // A player attacker with a non-zero skill type uses that skill's level; any other
            // attacker uses its character level.
            if (attacker as Player && m_attackersSkill != 0) {
                m_attackersSkillLevel = attacker.GetSkillLevel(m_attackersSkill);
                if(m_enableLogging) {Debug.Log("Attacker Skill Level = " + m_attackersSkillLevel);}
            }
            else {
                m_attackersSkillLevel = attacker.GetLevel();
                if(m_enableLogging) {Debug.Log("Attacker Skill Level = " + m_attackersSkillLevel);}
            }
        }
        //-Setup Player Level
        if (m_useAttackerLevel)
        {
            // The attacker's level then drives GetDamage and the damage modifier computed in
            // UpdateStatusEffect.
            m_itemLevel = attacker.GetLevel();
            if (m_enableLogging) { Debug.Log("Attacker Level = " + m_itemLevel); }
        }
        if(m_enableLogging) {Debug.Log("Setting up attacker complete: " + attacker.m_name);}
    }
    //-UpdateStatusEffect
    public override void UpdateStatusEffect(float dt) {
        //-Run base update
        base.UpdateStatusEffect(dt);

        //---Roll
        m_hitRoll = Random.Range( 1, 101 );
        if (m_enableLogging) { Debug.Log("Hit Roll = " + m_hitRoll); }

        //---Damage Over Time---
        //-Timer
        m_timer += dt;
        if (m_enableLogging) {Debug.Log("Timer = " + m_timer);}
        //-Run damage
        if (m_timer > m_tickInterval) {
            // Resetting to zero instead of subtracting drops the leftover time; with a 4 s
            // interval the tick fires on the first update where the timer exceeds 4, for example
            // at 4.5, and the 0.5 is lost.
            m_timer = 0f;
            // When SEMan values are used, SetLevel has already set m_damageModifier as itemLevel ×
            // skillLevel × m_levelDamageModifier, so it is not overwritten here.
            if (!m_useSEManLevelValues) {
                m_damageModifier = m_itemLevel * m_levelDamageModifier;
                if (m_enableLogging) {Debug.Log("Damage Modifier = " + m_damageModifier);}
            }
            var damageTypes = GetDamage();
            var hitData = new HitData();
            hitData.m_point = m_character.GetCenterPoint();
            hitData.m_damage = damageTypes;
            // Even at level 1 the multiplier is above 1: with 0.05 per level it is 1.05, and at
            // level 2 it is 1.1.
            hitData.m_damage.Modify(1f + m_damageModifier);
            m_character.ApplyDamage(hitData, true, true);
        }

        //---Haunted---
        if (m_canHauntCharacter) {
            // These timers advance only while haunting is enabled, so playback and spawning resume
            // from their stored values if it is switched on later.
            m_audioTimer += dt;
            m_objectTimer += dt;
            //--Rotate spawned objects around the character
            if (m_orbitingObjects != null) {
                foreach (var orbiting in m_orbitingObjects) {
                    // Rotation is about the carrier's up axis at its current position, so orbiters
                    // follow the carrier as it moves.
                    if (orbiting) orbiting.transform.RotateAround(m_character.transform.position, m_character.transform.up, m_rotationDegreesPerSecond * dt);
                }
            }
            //--Non-Monster Sound Player
            if (m_audioTimer > m_timeBetweenClips && m_hauntedAudioClips.Length > 0) {
                m_audioTimer = 0f;
                AudioSource.PlayClipAtPoint(RandomClip(), m_character.transform.position, m_volume);
                if (m_enableLogging) {Debug.Log("Played an Audio Clip with a volume of: " + m_volume);}
            }
            //--Non-Monster Spawning Settings
            if (m_objectTimer > m_timeBetweenObjects && m_hauntedObjects.Length > 0) {
                m_objectTimer = 0f;
                // The integer maximum is exclusive, hence the + 1: a min of 1 and max of 3 spawns
                // 1, 2 or 3 objects.
                var amount = Random.Range(m_minToSpawn, m_maxToSpawn + 1);
                for (var i = 0; i < amount; i++)
                {
                    var spawnLoc = m_character.transform.position;
                    // A random point in a flat disc of m_spawnRadius around the carrier, at the
                    // carrier's own height.
                    var circle = Random.insideUnitCircle * m_spawnRadius;
                    spawnPoint = spawnLoc + new Vector3(circle.x, 0f, circle.y);
                    if (m_snapToTerrain)
                    {
                        ZoneSystem.instance.GetSolidHeight(spawnPoint, out var height, m_getSolidHeightMargin);
                        spawnPoint.y = height;
                    }
                    // The offset is added whether or not the point was snapped to the ground.
                    spawnPoint.y += m_groundOffset;

                    var objSpawn = Object.Instantiate(RandomObject(), spawnPoint, Quaternion.identity);
                    if (m_enableLogging) {Debug.Log("Spawned: " + objSpawn.name);}

                    //-Projectile Settings
                    var rb = objSpawn.GetComponent<Rigidbody>();
                    if (rb)
                    {
                        //-Move Randomly
                        if (m_randomStartMovement)
                        {
                            var randomDirection = Random.insideUnitSphere.normalized;
                            // The impulse is scaled by the fixed time step, so with a 0.02 s step
                            // a power of 5 gives an impulse of 0.1 in a random direction.
                            rb.AddForce(randomDirection * m_movementForcePower * Time.fixedDeltaTime,ForceMode.Impulse );
                            if (m_enableLogging) {Debug.Log("Random movement applied to: " + objSpawn.name);}
                        }
                    }
                    //--Rotate object 
                    if (m_rotateAroundCharacter) {
                        if (m_useRandomRotationDegreesPerSecond) {
                            // Integer range 10 to 99 degrees per second, replacing the shared rate
                            // for all orbiters.
                            m_rotationDegreesPerSecond = Random.Range(10, 100);
                        }
                        (m_orbitingObjects ??= new List<GameObject>()).Add(objSpawn);
                        if (m_enableLogging) {Debug.Log(objSpawn.name + "Set to rotate around: " + m_character.name);}
                    }
                    //--Projectile Setup
                    var projectile = objSpawn.GetComponent<Projectile>();
                    if (projectile)
                    {
                        // Projectiles are set up with the carrier as the first argument and zero
                        // velocity.
                        projectile.Setup(m_character, Vector3.zero, -1f, null, null, null);
                    }
                    //--Alert Creatures
                    var baseAI = objSpawn.GetComponent<BaseAI>();
                    if (baseAI)
                    {
                        if (m_alertSpawnedCreatures)
                        {
                            baseAI.Alert();
                        }
                    }
                    // One spawn effect per object, at that object's position and rotation.
                    m_spawnEffect.Create(objSpawn.transform.position, objSpawn.transform.rotation);
                }
            }
        }
    }
    //-Regen Modifier LOOKS FOR IN EVENT
    public override void ModifyHealthRegen(ref float regenMultiplier) {
        // Values above 1 add their excess (1.5 adds 0.5 to the running multiplier), while values
        // of 1 or less multiply (0.5 halves it).
        if(m_healthRegenMultiplier > 1)
        {
            regenMultiplier += m_healthRegenMultiplier - 1;
            if (m_enableLogging) {Debug.Log("Health Regen Modifier = " + regenMultiplier);}
        }
        else
        {
            regenMultiplier *= m_healthRegenMultiplier;
            if (m_enableLogging) {Debug.Log("Health Regen Modifier = " + regenMultiplier);}
        }
    }
    /// <summary>
    /// Same add-above-1, multiply-otherwise rule as health regen.
    /// </summary>
    public override void ModifyStaminaRegen(ref float staminaRegen) {
        if(m_staminaRegenMultiplier > 1)
        {
            staminaRegen += m_staminaRegenMultiplier - 1;
            if (m_enableLogging) {Debug.Log("Stamina Regen Modifier = " + staminaRegen);}
        }
        else
        {
            staminaRegen *= m_staminaRegenMultiplier;
            if (m_enableLogging) {Debug.Log("Stamina Regen Modifier = " + staminaRegen);}
        }
    }

    /// <summary>
    /// Same add-above-1, multiply-otherwise rule as health regen.
    /// </summary>
    public override void ModifyEitrRegen(ref float eitrRegen) {
        if(m_eitrRegenMultiplier > 1)
        {
            eitrRegen += m_eitrRegenMultiplier - 1;
            if (m_enableLogging) {Debug.Log("Stamina Regen Modifier = " + eitrRegen);}
        }
        else
        {
            eitrRegen *= m_eitrRegenMultiplier;
            if (m_enableLogging) {Debug.Log("Stamina Regen Modifier = " + eitrRegen);}
        }
    }
    //-Movement
    public override void ModifySpeed(float baseSpeed, ref float speed) {
        // Swimming applies half the modifier: base 5 with −0.1 takes 0.25 off the speed instead of
        // 0.5.
        if (m_character.IsSwimming()) {
            speed += baseSpeed * m_speedModifier * 0.5f;
            if (m_enableLogging) {Debug.Log("Speed changed = " + speed);}
        } else {
            speed += baseSpeed * m_speedModifier;
            if (m_enableLogging) {Debug.Log("Speed changed = " + speed);}
        }

        // Speed is clamped at zero, never negative.
        if (!(speed < 0f)) return;
        speed = 0f;
        if (m_enableLogging) {Debug.Log("Speed changed = " + speed);}
    }
    //-SEMan Level Override
    public override void SetLevel(int itemLevel, float skillLevel) {
        // Does nothing unless SEMan values are enabled; level 3, skill 2 and 0.05 give a damage
        // modifier of 0.3.
        if (m_useSEManLevelValues) {
            if (m_enableLogging) {Debug.Log("Using SEMan Values:");}
            m_damageModifier = itemLevel * skillLevel * m_levelDamageModifier;
            if (m_enableLogging)
            {
                Debug.Log("Damage Modifier = " + m_damageModifier);
            }
            m_itemLevel = itemLevel;
            if (m_enableLogging)
            {
                Debug.Log("Attacker Level = " + m_itemLevel);
            }
            m_attackersSkillLevel = skillLevel;
            if (m_enableLogging)
            {
                Debug.Log("Attacker Skill Level = " + m_attackersSkillLevel);
            }
        }
    }

    //---SettingsCheck?
    public override bool IsDone() {
        // Completion is left entirely to the base class.
        if (base.IsDone()) {
            return true;
        }

        return false;
    }
    
    //---Custom String
    public override string GetTooltipString() {
        var stringBuilder = new StringBuilder(256);
        if (m_tooltip.Length > 0) {
            stringBuilder.AppendFormat("{0}\n", m_tooltip);
        }
        if (m_healthRegenMultiplier != 1f) {
            // Shown as a signed percentage of the change from 1, so 1.25 reads +25% and 0.5 reads
            // −50%; a value of exactly 1 is left out.
            stringBuilder.AppendFormat("$se_healthregen: <color=orange>{0}%</color>\n", ((m_healthRegenMultiplier - 1f) * 100f).ToString("+0;-0"));
        }
        if (m_staminaRegenMultiplier != 1f) {
            stringBuilder.AppendFormat("$se_staminaregen: <color=orange>{0}%</color>\n", ((m_staminaRegenMultiplier - 1f) * 100f).ToString("+0;-0"));
        }
        if (m_eitrRegenMultiplier != 1f) {
            stringBuilder.AppendFormat("$se_eitrregen: <color=orange>{0}%</color>\n", ((m_eitrRegenMultiplier - 1f) * 100f).ToString("+0;-0"));
        }
        if (m_speedModifier != 0f) {
            // The speed modifier is already a fraction, so −0.1 reads −10%.
            stringBuilder.AppendFormat("$item_movement_modifier: <color=orange>{0}%</color>\n", (m_speedModifier * 100f).ToString("+0;-0"));
        }
        return stringBuilder.ToString();
    }
}
