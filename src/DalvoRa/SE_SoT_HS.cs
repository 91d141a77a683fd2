/*
 * Restores stamina to the affected character in equal ticks spread over a duration that scales
 * with level and skill. Setup turns the configured fields into a tick interval, a total amount, a
 * duration, a tick count and a per-tick amount. UpdateStatusEffect then spends those ticks, and
 * GetTooltipString reports the same values. SetAttacker stores the attacker that Setup reads when
 * m_useCasterSkillLevel is set, so it only has an effect if it runs before Setup.
 */
using System.Text;
using UnityEngine;

namespace DalvoRa;

public class SE_SoT_HS : StatusEffect
{
    [Header("__Stamina Over Time__")] //<---- Name of Class
    
    public bool m_autoTooltip = true;

    /// <summary>
    /// Only used to read a skill level for players; None makes players fall through to the creature
    /// formula.
    /// </summary>
    public Skills.SkillType m_skill = Skills.SkillType.None;

    /// <summary>
    /// When set, m_amount and m_amountPerLevel are read as percentages of the target's max stamina.
    /// </summary>
    public bool m_useAmountsAsPercent;
    public bool m_useCasterSkillLevel;

    [Header("Effect Quantity")]
    public float m_amount = 10f;
    public float m_amountPerLevel = 1f;
    public float m_amountPerSkillLevel = .25f;

    [Header("Length of Effect")]
    public float m_duration = 10f;
    public float m_durationPerLevel = .1f;
    public float m_durationPerSkillLevel = .1f;

    [Header("Interval of Effect")]
    public float m_interval = 2f;
    public float m_intervalReductionPerLevel = .025f;
    public float m_intervalReductionPerSkillLevel = .025f;

    [Header("Boss Settings")]
    public bool m_isBoss;
    
    [Header("Creature Settings")]
    public int m_creatureExtraLevelsPerStar = 5;
    public int m_bossExtraLevelsPerStar = 10;
    
    [Header("Overides")]
    public int m_characterLevel;
    public float m_skillLevel;
    public float m_durationLevel;
    
    // enable autotooltip genreation
    public void OnEnable()
    {
        if (m_autoTooltip)
        {
            m_tooltip = "$effect_effects_ah";
        }
    }

    // private vars
    private float levelStatAmount;
    private float totalStatAmount;
    private float levelDuration;
    private float totalDuration;
    private float characterLevel;
    private float cooldown;
    private float interval;
    private float intervalLevelReduction;
    private float intervalSkillReduction;

    private float m_timer;
    private float tickAmount;
    private float tickHP;
    
    private Character m_attacker;

    public override bool CanAdd(Character character)
    {
        return base.CanAdd(character);
    }

    // setup of the effect
    public override void Setup(Character character)
    {
        base.Setup(character);
        // With no amount or interval every derived field stays zero, so no ticks run and the
        // tooltip shows only levels and text.
        if(m_amount <= 0 || m_interval <= 0) {return;}
            
            // reset effect duration
            if (m_duration <= 0f)
            {
                m_duration = m_ttl;
            }
            
            // use the level from attacker if we can
            if (m_characterLevel <= 0)
            {
                // The integer level is kept unscaled in m_characterLevel; the star multipliers
                // only apply to the private characterLevel.
                m_characterLevel = m_character.GetLevel();

                if (m_useCasterSkillLevel && m_attacker)
                {
                    m_characterLevel = m_attacker.GetLevel();
                }
            }

            // if we are a player, don't use boss settings
            if (m_character as Player)
            {
                characterLevel = m_characterLevel;
            }

            // boss character should use bosss settings
            else
            {
                if (m_isBoss)
                {
                    // For example, a level 2 boss with the default 10 per star gets characterLevel
                    // 20, while a level 2 creature gets 10.
                    characterLevel = m_characterLevel * m_bossExtraLevelsPerStar;
                }

                // normal creature levelup settings
                else
                {
                    characterLevel = m_characterLevel * m_creatureExtraLevelsPerStar;
                }
            }

            if (characterLevel <= 0)
            {
                characterLevel = 1;
            }
            
            if (m_durationLevel <= 0)
            {
                // Duration scales from the unscaled level, not from the star-multiplied
                // characterLevel.
                m_durationLevel = m_characterLevel;
            }
            

            // get skill info
            if (m_skillLevel <= 0)
            {
                // if we are a player, get skill level
                if ((m_character as Player) && m_skill != Skills.SkillType.None)
                {

                    if (m_useCasterSkillLevel && m_attacker)
                    {
                        m_skillLevel = m_attacker.GetSkillLevel(m_skill);
                    }

                    else
                    {
                        m_skillLevel = m_character.GetSkillLevel(m_skill);
                    } 
                }

                // if we are a boss, get character level and multiply by boss platers settings
                else
                {

                    if (m_isBoss)
                    {
                        m_skillLevel = m_character.GetLevel() * m_bossExtraLevelsPerStar;
                    }

                    // otherwise get the creature level and multiple by the creature settings
                    else
                    {
                        m_skillLevel = m_character.GetLevel() * m_creatureExtraLevelsPerStar;
                    }   

                }
                
                // Floors the skill level at 1 so the skill terms below never drop to zero.
                if (m_skillLevel <= 0)
                {
                    m_skillLevel = 1;
                }

            }
            
            // if we are using amounts as percent, convert to ratio
            if (m_useAmountsAsPercent)
            {
                // Overwrites the configured fields with absolute stamina: 10 percent of 200 max
                // stamina becomes 20.
                m_amount = (m_character.GetMaxStamina()/100) * m_amount;
                m_amountPerLevel = (m_character.GetMaxStamina()/100) * m_amountPerLevel;
            }
            
            // apply interval reduction mods
            intervalLevelReduction = m_intervalReductionPerLevel * characterLevel;
            intervalSkillReduction = m_intervalReductionPerSkillLevel * m_skillLevel;
            // Worked example for a player at level 1 with skill 20 and the defaults: 2 - (0.025 +
            // 0.5) = 1.475 seconds.
            interval = m_interval - (intervalLevelReduction + intervalSkillReduction);
            
            // Clamped so high levels or skills can't push the interval to zero or below, which
            // would make the tick count below divide by zero.
            if (interval <= .25f)
            {
                interval = .25f;
            }

            
            // apply stamina mods
            levelStatAmount = m_amount + (m_amountPerLevel * characterLevel);
            // Same example: 10 + 1*1 = 11, then 11 + 0.25*20 = 16 stamina in total.
            totalStatAmount = levelStatAmount + (m_amountPerSkillLevel * m_skillLevel);
            
            
            // apply duration mods
            levelDuration = m_duration + (m_durationPerLevel * m_durationLevel);
            // Same example: 10 + 0.1*1 = 10.1, then 10.1 + 0.1*20 = 12.1 seconds.
            totalDuration = levelDuration + (m_durationPerSkillLevel * m_skillLevel);
            
            
            // The tick count can be fractional, here 12.1 / 1.475 ≈ 8.2, and the per-tick amount
            // is 16 / 8.2 ≈ 1.95.
            tickAmount = totalDuration / interval;
            tickHP = totalStatAmount / tickAmount;
            // The part of the effect's lifetime left after the stamina duration, shown as a
            // cooldown and floored at zero.
            cooldown = m_ttl - totalDuration;
            if (cooldown <= 0)
            {
                cooldown = 0f;
            }

    }

    // store the attacker
    public override void SetAttacker(Character attacker)
    {
        base.SetAttacker(attacker);
        m_attacker = attacker;
    }
    
    // restore stamina over time until reach total
    public override void UpdateStatusEffect(float dt)
    {
        base.UpdateStatusEffect(dt);

        if (tickAmount > 0)
        {
            m_timer += dt;
            // The timer resets to zero instead of subtracting the interval, so any overshoot past
            // the interval is dropped. Because ticks run while tickAmount > 0, a count of 8.2
            // gives nine ticks (8.2, 7.2 … 0.2).
            if ((m_timer > interval))
            {
                m_timer = 0.0f;
                tickAmount -= 1;
                m_character.AddStamina(tickHP);
            }
        }

    }

    // get the tooltip info for the effect
    public override string GetTooltipString()
    {
        StringBuilder stringBuilder = new StringBuilder(256);
        // Each line is appended only when its value is nonzero, so an effect that returned early
        // in Setup shows no derived stats. The $ tokens are localization keys and the color tags
        // are rich text.
        if (m_tooltip.Length > 0)
        {
            stringBuilder.AppendFormat("{0}\n", m_tooltip);
        }
        
        if (m_characterLevel != 0)
        {
            stringBuilder.AppendFormat("<color=#8dccff>  $se_characterlevel_ah:</color> <color=orange>{0}</color>\n", m_characterLevel.ToString("F2"));
           
        }
        
        if (m_skillLevel != 0)
        {
            stringBuilder.AppendFormat("<color=#8dccff>  $se_characterskilllevel_ah:</color> <color=orange>{0}</color>\n", m_skillLevel.ToString("F2"));
            
        }
        
        if (totalDuration != 0)
        {
            stringBuilder.AppendFormat("<color=#8dccff>  $se_duration_ah:</color> <color=orange>{0}s</color>\n", totalDuration.ToString("F2"));
        }
        
        if (interval != 0)
        {
            stringBuilder.AppendFormat("<color=#8dccff>  $se_tickinterval_ah:</color> <color=orange>{0}s</color>\n", interval.ToString("F2"));
        }
        
        if (totalStatAmount != 0)
        {
            stringBuilder.AppendFormat("<color=#8dccff>  $se_stamina:</color> <color=#40fe53>{0}</color>\n", totalStatAmount.ToString("F2"));
        }

        if (tickHP != 0)
        {
            stringBuilder.AppendFormat("<color=#8dccff>  $se_stamina_ah:</color> <color=#40fe53>{0}</color>\n", tickHP.ToString("F2"));
        }

        if (cooldown != 0)
        {
            stringBuilder.AppendFormat("<color=#8dccff>  $se_cooldown_ah:</color> <color=orange>{0}s</color>\n", cooldown.ToString("F2"));
        }
        
        return stringBuilder.ToString();
    }
}
