/*
 * Heals its holder in equal ticks over a computed duration, using the same formulas as the eitr
 * version but deriving levels differently. Setup derives levels from the holder and sets the
 * interval, tick count and heal per tick, and UpdateStatusEffect applies them. GetTooltipString
 * shows mostly the configured base values rather than the computed totals.
 */
using System.Text;
using BepInEx.Configuration;
using UnityEngine;


namespace DalvoRa
{
  public class SE_HoT_HS : StatusEffect
  {

    [Header("__Health Over Time__")]
     
    public bool m_autoTooltip = true;

    [Header("Effect Quantity")]
    
    public float m_amount = 10f;
    public float m_amountPerLevel = 1f;
    public float m_amountPerSkillLevel = 0.25f;
    public Skills.SkillType m_skill;
    public bool m_useAmountsAsPercent;
    

    [Header("Length of Effect")]
    
    public float m_duration = 10f;
    public float m_durationPerLevel = 0.1f;
    public float m_durationPerSkillLevel = 0.1f;
    

    [Header("Interval of Effect")]
    
    public float m_interval = 2f;
    public float m_intervalReductionPerLevel = 0.025f;
    public float m_intervalReductionPerSkillLevel = 0.025f;
    

    [Header("Creature Settings")]
    
    public int m_creatureExtraLevelsPerStar = 5;
    

    [Header("Boss Settings")]
    
    public int m_bossExtraLevelsPerStar = 10;

    [Header("Overides")]
    public int m_characterLevel;
    public float m_skillLevel;
    public float m_durationLevel;

    

    private float levelHealthAmount;
    private float totalHealthAmount;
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


    public void OnEnable()
    {
      if(m_autoTooltip) m_tooltip = "$effect_effects_ah";
    }

    public override bool CanAdd(Character character)
    {
      return base.CanAdd(character);
    }

    public override void Setup(Character character)
    {
      base.Setup(character);
      // With a non-positive amount or interval nothing is computed, so tickAmount stays zero and
      // no healing happens.
      if(m_amount > 0 && m_interval > 0)
      {
        if(m_duration <= 0) m_duration = m_ttl;
        characterLevel = m_characterLevel;
        if(m_character as Player)
        {
          // Players without an override take their level, duration level and skill level all from
          // the chosen skill, with the level rounded.
          if(m_characterLevel <= 0)
          {
            m_skillLevel = m_character.GetSkillLevel(m_skill);
            m_characterLevel = Mathf.RoundToInt(m_skillLevel);
            m_durationLevel = m_characterLevel;
            characterLevel = m_characterLevel;
          }

        }
        else
        {
          if(m_characterLevel <= 0)
          {
            m_characterLevel = m_character.GetLevel();
            m_durationLevel = m_characterLevel;
            m_skillLevel = m_characterLevel;
            characterLevel = m_characterLevel;
          }
          // Non-players always have their skill level replaced by level times a star factor, so a
          // level 2 creature counts as skill 10, or 20 for a boss.
          if(m_character.m_boss) m_skillLevel = characterLevel * m_bossExtraLevelsPerStar;
          else m_skillLevel = characterLevel * m_creatureExtraLevelsPerStar;
        }
        if (m_useAmountsAsPercent)
        {
          // Percent mode overwrites the base and per-level fields with absolute health values.
          m_amount = (m_character.GetMaxHealth() / 100) * m_amount;
          m_amountPerLevel = (m_character.GetMaxHealth() / 100) * m_amountPerLevel;
        }
        intervalLevelReduction = m_intervalReductionPerLevel * characterLevel;
        intervalSkillReduction = m_intervalReductionPerSkillLevel * m_skillLevel;
        interval = m_interval - (intervalLevelReduction + intervalSkillReduction);
        // Example: a player with skill 40 gets interval 2 − (1 + 1) = 0, which is raised to 0.25s.
        // The amount is 10 + 40 + 10 = 60 over 10 + 4 + 4 = 18s, so 72 ticks of about 0.83 health
        // each.
        if(interval <= 0.25f) interval = 0.25f;
        levelHealthAmount = m_amount + (m_amountPerLevel * characterLevel);
        totalHealthAmount = levelHealthAmount + (m_amountPerSkillLevel * m_skillLevel);
        levelDuration = m_duration + (m_durationPerLevel * m_durationLevel);
        totalDuration = levelDuration + (m_durationPerSkillLevel * m_skillLevel);
        tickAmount = totalDuration / interval;
        tickHP = totalHealthAmount / tickAmount;
        cooldown = m_ttl - totalDuration;
        if(cooldown <= 0) cooldown = 0;
      }
    }

    public override void SetAttacker(Character attacker)
    {
      m_attacker = attacker;
    }

    public override void UpdateStatusEffect(float dt)
    {
      base.UpdateStatusEffect(dt);
      if (tickAmount > 0)
      {
        m_timer += dt;
        // Time left over past the interval is dropped on reset, and ticking stops once the
        // fractional count reaches zero or below.
        if (m_timer > interval)
        {
          m_timer = 0;
          tickAmount--;
          m_character.Heal(tickHP, true);
        }
      }
    }

    public override string GetTooltipString()
    {
      var stringBuilder = new StringBuilder(256);
      if (m_tooltip.Length > 0) stringBuilder.AppendFormat("{0}\n", m_tooltip);
      // Duration and amounts come from the configured fields, or their absolute values after
      // percent mode; only the interval is the computed one.
      if (m_duration != 0.0) stringBuilder.AppendFormat("<color=#8dccff>  $se_duration_ah:</color> <color=orange>{0}s</color>\n", m_duration.ToString("F2"));
      if (m_amount != 0.0) stringBuilder.AppendFormat("<color=#8dccff>  $se_health:</color> <color=#40fe53>{0}</color>\n", m_amount.ToString("F2"));
      if (m_amountPerLevel != 0.0) stringBuilder.AppendFormat("<color=#8dccff>  $se_healthperlevel_ah:</color> <color=#40fe53>{0}</color>\n", m_amountPerLevel.ToString("F2"));
      if (m_amountPerSkillLevel != 0.0) stringBuilder.AppendFormat("<color=#8dccff>  $se_healthperskilllevel_ah:</color> <color=#40fe53>{0}</color>\n", m_amountPerSkillLevel.ToString("F2"));
      if (interval != 0.0) stringBuilder.AppendFormat("<color=#8dccff>  $se_tickinterval_ah:</color> <color=orange>{0}s</color>\n", interval.ToString("F2"));
      return stringBuilder.ToString();
    }
  }
}
