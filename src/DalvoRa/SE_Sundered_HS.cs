/*
 * Turns a configured damage packet into a one-time hit that may land on the target when the effect
 * first updates. CanAdd refuses a second copy with the same asset name and refuses targets that
 * are blocking. On the first update, a 1–100 roll is compared with m_hitChance, and a success
 * applies the damage built by GetDamage.
 */
using UnityEngine;

namespace DalvoRa;


public class SE_Sundered_HS : StatusEffect
{
    [Header("__Sunder Armour__")]

    public float m_duration = 0;
    public int m_hitChance = 0;

    public HitData.DamageTypes m_initialDamage = new()
    {
        m_chop = 0f,
        m_pickaxe = 0f,
        m_pierce = 0f,
        m_slash = 0f,
        m_blunt = 0f
    };
    public HitData.DamageTypes m_damagePerLevel = new()
    {
        m_chop = 0f,
        m_pickaxe = 0f,
        m_pierce = 0f,
        m_slash = 0f,
        m_blunt = 0f
    };

    /// <summary>
    /// Scaled by item quality inside GetDamage, and the product is stored back into this field.
    /// </summary>
    public int m_armourReductionAmountPerLevel = 0;
    public int m_itemLevel = 0;

    [Header("Logging")] 
    public bool m_enableLogging;

    /// <summary>
    /// Cached in OnEnable and used by CanAdd as the key for detecting an effect that is already
    /// active.
    /// </summary>
    private string m_prefabNameOfThisScriptableObject;

    private bool b_isSundered = false;
    private int m_hitRoll;
    
    public void OnEnable()
    {
        m_prefabNameOfThisScriptableObject = name.ToString() ?? "";
        
    }

    private HitData.DamageTypes GetDamage()
    {
        return GetDamage(m_itemLevel);
    }

    /// <summary>
    /// Qualities of 1 or below count as 1, so the default m_itemLevel of 0 adds no per-level damage
    /// and leaves the reduction unscaled. With quality 3 and a reduction of 2, the field becomes 6,
    /// damage is the initial value plus twice m_damagePerLevel, and ApplyArmor is given -6.
    /// </summary>
    private HitData.DamageTypes GetDamage(int itemQuality)
    {
        var adjustedDamage = m_initialDamage;

        if (itemQuality <= 1)
        {
            itemQuality = 1;
        }
        
        if (itemQuality > 1)
        {
            m_armourReductionAmountPerLevel *= itemQuality;
            if (m_enableLogging) {Debug.Log("Sunder Amount updated: " + m_armourReductionAmountPerLevel);}
        }

        adjustedDamage.Add(m_damagePerLevel, itemQuality - 1);
        adjustedDamage.ApplyArmor(-m_armourReductionAmountPerLevel);

        return adjustedDamage;
    }

    public override bool CanAdd(Character character)
    {

        // check if we already have a sunder weapon debuff is active
        if (character.GetSEMan().HaveStatusEffect(m_prefabNameOfThisScriptableObject))
        {
            if (m_enableLogging) {Debug.Log("Effect already active: " + m_prefabNameOfThisScriptableObject);}
            return false;
        }

        // check if we are currently blocking
        if (character.IsBlocking())
        {
            if (m_enableLogging) {Debug.Log("Effect blocked");}
            return false;
        }

        return base.CanAdd(character);
    }

    // setup of the effect
    public override void Setup(Character character)
    {
        base.Setup(character);
       
        if (m_duration <= 0f)
        {
            m_duration = m_ttl;

        }

        if (m_enableLogging)
        {
            Debug.Log("Duration: " + m_duration);
            Debug.Log("Sunder Amount: " + m_armourReductionAmountPerLevel);
        }
        
    }
    
    // roll once to sunder the armour
    public override void UpdateStatusEffect(float dt)
    {
        base.UpdateStatusEffect(dt);
        
        if (!b_isSundered)
        {
            // calculate hit chance
            m_hitRoll = Random.Range(1, 101);
            // Set before the outcome is known, so a failed roll isn't retried on later updates.
            b_isSundered = true;
            
            if (m_enableLogging) {Debug.Log("Hit Roll = " + m_hitRoll);}

            if (m_hitRoll <= m_hitChance)
            {
                var hit = new HitData
                {
                  
                    m_point = m_character.GetCenterPoint(),
                    m_damage = GetDamage()
                };
                
                m_character.ApplyDamage(hit, true, true);
                
                if (m_enableLogging) {Debug.Log("Sundered: " + b_isSundered);}
            }
            
            
        }
    }

    /// <summary>
    /// Defers entirely to the base lifetime check; the single roll doesn't end the effect early.
    /// </summary>
    public override bool IsDone()
    {
        
        if (base.IsDone())
        {
            return true;
        }
        
        return false;
    }
}
