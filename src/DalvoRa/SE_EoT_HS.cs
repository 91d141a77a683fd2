/*
 * Restores eitr to its holder in equal ticks over a computed duration. Setup turns the configured
 * base, per-level and per-skill values into an interval, a tick count and an amount per tick, and
 * UpdateStatusEffect spends those ticks. SetAttacker supplies the caster that Setup uses when
 * m_useCasterSkillLevel is set, so the caster only counts if SetAttacker is called before Setup.
 * GetTooltipString prints the values Setup computed.
 */
using System.Text;
using BepInEx.Configuration;
using UnityEngine;


namespace DalvoRa
{
  public class SE_EoT_HS : StatusEffect
  {

    [Header("__Eitr Over Time__")]
     
    public bool m_autoTooltip = true;

    [Header("Effect Quantity")]
    
    public float m_amount = 10f;
    public float m_amountPerLevel = 1f;
    public float m_amountPerSkillLevel = 0.25f;
    public Skills.SkillType m_skill;
    public bool m_useAmountsAsPercent;
    public bool m_useCasterSkillLevel;
    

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
    
    public bool m_isBoss;
    public int m_bossExtraLevelsPerStar = 10;

    [Header("Overides")]
    public int m_characterLevel;
    public float m_skillLevel;
    public float m_durationLevel;

    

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
      // Nothing is computed unless amount and interval are positive, which leaves every tick field
      // at zero so no eitr is added.
      if(m_amount > 0 && m_interval > 0)
      {
        if(m_duration <= 0) m_duration = m_ttl;
        if(m_characterLevel <= 0)
        {
          m_characterLevel = m_character.GetLevel();
          if (m_useCasterSkillLevel && m_attacker)
          {
              m_characterLevel = m_attacker.GetLevel();
          }
        }
        // Non-players get their level multiplied by a star factor: level 2 becomes 10 normally, or
        // 20 with m_isBoss.
        if(m_character as Player) characterLevel = m_characterLevel;
        else if(m_isBoss) characterLevel = m_characterLevel * m_bossExtraLevelsPerStar;
        else characterLevel = m_characterLevel * m_creatureExtraLevelsPerStar;
        if(characterLevel <= 0) characterLevel = 1;
        if(m_durationLevel <= 0) m_durationLevel = m_characterLevel;
        if(m_skillLevel <= 0)
        {
          // Skill level comes from the caster or holder only for players with a skill chosen;
          // other characters reuse the star-scaled level.
          if((m_character as Player) && m_skill != 0)
          {
              if (m_useCasterSkillLevel && m_attacker) m_skillLevel = m_attacker.GetSkillLevel(m_skill);
              else m_skillLevel = m_character.GetSkillLevel(m_skill);
          }
          else if(m_isBoss) m_skillLevel = m_character.GetLevel() * m_bossExtraLevelsPerStar; else m_skillLevel = m_character.GetLevel() * m_creatureExtraLevelsPerStar;
          if(m_skillLevel <= 0) m_skillLevel = 1;
            
            
        }
        if (m_useAmountsAsPercent)
        {
          // Percent mode overwrites the base and per-level fields with absolute values: 10 with
          // 200 max eitr becomes 20.
          m_amount = (m_character.GetMaxEitr() / 100) * m_amount;
          m_amountPerLevel = (m_character.GetMaxEitr() / 100) * m_amountPerLevel;
        }
        intervalLevelReduction = m_intervalReductionPerLevel * characterLevel;
        intervalSkillReduction = m_intervalReductionPerSkillLevel * m_skillLevel;
        // Example with level 1, skill 20 and default values: interval 2 − (0.025 + 0.5) = 1.475s,
        // amount 10 + 1 + 5 = 16, duration 10 + 0.1 + 2 = 12.1s. That gives about 8.2 ticks of
        // about 1.95 eitr each.
        interval = m_interval - (intervalLevelReduction + intervalSkillReduction);
        // This floor keeps at least a quarter second between ticks.
        if(interval <= 0.25f) interval = 0.25f;
        levelStatAmount = m_amount + (m_amountPerLevel * characterLevel);
        totalStatAmount = levelStatAmount + (m_amountPerSkillLevel * m_skillLevel);
        levelDuration = m_duration + (m_durationPerLevel * m_durationLevel);
        totalDuration = levelDuration + (m_durationPerSkillLevel * m_skillLevel);
        tickAmount = totalDuration / interval;
        tickHP = totalStatAmount / tickAmount;
        // Cooldown is whatever lifetime remains after the eitr phase, never negative. It is only
        // displayed.
        cooldown = m_ttl - totalDuration;
        if(cooldown <= 0) cooldown = 0;
      }
    }

    public override void SetAttacker(Character attacker)
    {
      base.SetAttacker(attacker);
      m_attacker = attacker;
    }

    public override void UpdateStatusEffect(float dt)
    {
      base.UpdateStatusEffect(dt);
      if (tickAmount > 0)
      {
        m_timer += dt;
        // A tick fires once the timer passes the interval and takes one off the fractional count,
        // so a count like 8.2 still gives nine ticks.
        if (m_timer > interval)
        {
          m_timer = 0;
          tickAmount--;
          m_character.AddEitr(tickHP);
        }
      }
    }

    public override string GetTooltipString()
    {
      var stringBuilder = new StringBuilder(256);
      if (m_tooltip.Length > 0) stringBuilder.AppendFormat("{0}\n", m_tooltip);
      if (m_characterLevel != 0) stringBuilder.AppendFormat("<color=#8dccff>  $se_characterlevel_ah:</color> <color=orange>{0}</color>\n", m_characterLevel.ToString("F2"));
      if (m_skillLevel != 0.0) stringBuilder.AppendFormat("<color=#8dccff>  $se_characterskilllevel_ah:</color> <color=orange>{0}</color>\n", m_skillLevel.ToString("F2"));
      if (totalDuration != 0.0) stringBuilder.AppendFormat("<color=#8dccff>  $se_duration_ah:</color> <color=orange>{0}s</color>\n", totalDuration.ToString("F2"));
      if (interval != 0.0) stringBuilder.AppendFormat("<color=#8dccff>  $se_tickinterval_ah:</color> <color=orange>{0}s</color>\n", interval.ToString("F2"));
      if (totalStatAmount != 0.0) stringBuilder.AppendFormat("<color=#8dccff>  $se_eitr:</color> <color=#40fe53>{0}</color>\n", totalStatAmount.ToString("F2"));
      if (tickHP != 0.0) stringBuilder.AppendFormat("<color=#8dccff>  $se_eitr_ah:</color> <color=#40fe53>{0}</color>\n", tickHP.ToString("F2"));
      if (cooldown != 0.0) stringBuilder.AppendFormat("<color=#8dccff>  $se_cooldown_ah:</color> <color=orange>{0}s</color>\n", cooldown.ToString("F2"));
      return stringBuilder.ToString();
    }
  }
}
