/*
 * Deals repeating damage to the character it is applied to, and can heal whoever hits that
 * character. CanAdd filters each application through duplicate, block, immunity and random hit
 * checks. Setup or SetLevel then fix the level numbers and m_damageModifier, and GetDamage folds
 * these into each tick that UpdateStatusEffect applies. OnDamaged stores the last hit's damage and
 * leech amount in fields that GetTooltipString prints, so the tooltip reflects whatever has
 * already run on this instance.
 */
using System;
using System.Text;
using BepInEx.Configuration;
using UnityEngine;


namespace DalvoRa
{
  public class SE_DoT_HS : StatusEffect
  {
    


// ___Damage Over Time___
    [Header("__Damage Over Time__")]
    
    public bool m_useAttackerLevel = true;
    /// <summary>
    /// Seconds between ticks; UpdateStatusEffect ticks only once its timer is strictly above this
    /// value.
    /// </summary>
    public float m_tickInterval = 1f;
    /// <summary>
    /// Scale per level. Setup multiplies it by the skill or creature level, and SetLevel by item
    /// level times skill level. At zero, Setup does no level scaling.
    /// </summary>
    public float m_levelDamageModifier = 0.05f;

    /// <summary>
    /// Percent chance from 1 to 100 that CanAdd accepts the effect. Zero skips the roll so the
    /// effect always lands, and 100 or more can never fail.
    /// </summary>
    public int m_hitChance;
    public HitData.DamageTypes m_damagePerTick;
    /// <summary>
    /// GetDamage adds this on top of m_damagePerTick, using the item level (at least 1) as its
    /// factor.
    /// </summary>
    public HitData.DamageTypes m_tickDamagePerLevel;
    public Skills.SkillType m_damageModifierSkill;
    public float m_skillLevel;
    public bool m_canBeBlocked;
    
    
    [Header("Immunity")]
    public string m_immunityStatusEffect;
    public string m_immunitymessage;
    [Header("Life Drain")]
    public bool m_enableLifeDrain;
    public bool m_usePercentOfDamage = true;
    /// <summary>
    /// Percent of the hit's total damage returned as health; 100 returns the whole hit.
    /// </summary>
    public float m_percentOfDamage = 100f;
    public float m_healthReturned;
    public bool m_addAditionalLevelsForBoss;
    /// <summary>
    /// Multiplies m_percentOfDamage when the hitting character is a boss and
    /// m_addAditionalLevelsForBoss is set.
    /// </summary>
    public int m_additionalBossLevels = 10;
    
    [Header("Display Hidden Tooltips")]
    public bool m_autoTooltip = true;
    public bool m_displayHiddenTooltip;
    /// <summary>
    /// Must be assigned whenever m_displayHiddenTooltip is true, because OnEnable reads its name
    /// and tooltip.
    /// </summary>
    public StatusEffect m_projectileOrAoeEffect;
    public bool showDamageTooltip = true;

    [Header("Overides")]
    public int m_itemLevel;
    /// <summary>
    /// When set, SetLevel replaces the level values and the damage modifier with the values passed
    /// in.
    /// </summary>
    public bool m_useSEManLevelValues;
    [Header("Logging")]
    public bool m_enableLogging = true;

    
    
    /// <summary>
    /// Seconds accumulated since the last tick.
    /// </summary>
    private float m_timer;
    /// <summary>
    /// Extra damage fraction. GetDamage multiplies by 1 plus this value, so 0.5 means 150%.
    /// </summary>
    private float m_damageModifier;
    /// <summary>
    /// The last amount healed and the last hit's total damage are kept here so the tooltip can show
    /// them.
    /// </summary>
    private float m_leechAmount;
    private float totalDamage;
    private float fBossHealPercent;
    private float m_hitRoll;

    private string m_prefabNameOfThisScriptableObject;
    private string hiddenEffectName;
    private string hiddenEffectTooltip;


    public void OnEnable()
    {
      // The asset name is the key for the duplicate check in CanAdd.
      m_prefabNameOfThisScriptableObject = name.ToString() ?? "";
      if(m_autoTooltip) m_tooltip = "$effect_effects_ah";
      if (m_displayHiddenTooltip)
      {
        // These are captured once here, so later changes to that effect don't reach this tooltip.
        hiddenEffectName = m_projectileOrAoeEffect.m_name;
        hiddenEffectTooltip = m_projectileOrAoeEffect.GetTooltipString();
      }
    }
    
    private HitData.DamageTypes GetDamage() => GetDamage(m_itemLevel);

    /// <summary>
    /// Builds one tick's damage. It starts from the base per-tick set, adds m_tickDamagePerLevel
    /// with itemQuality as its factor, then scales every type by 1 + m_damageModifier. Quality
    /// below 1 is raised to 1. Example: a modifier of 0.25 makes the result 125% of the summed
    /// damage.
    /// </summary>
    private HitData.DamageTypes GetDamage(int itemQuality)
    {
      if (itemQuality <= 1) itemQuality = 1;
      var damage = m_damagePerTick;
      damage.Add(m_tickDamagePerLevel, itemQuality);
      damage.Modify(1f + m_damageModifier);
      return damage;
    }

    /// <summary>
    /// Rejects the effect in this order: already present under this asset's name, blocked while
    /// m_canBeBlocked, target holding the immunity effect, then a failed hit roll. Only when all of
    /// these pass does the base check decide.
    /// </summary>
    public override bool CanAdd(Character character)
    {
      if (character.GetSEMan().HaveStatusEffect(m_prefabNameOfThisScriptableObject))
      {
        if (m_enableLogging) Debug.Log("Effect already active: " + m_prefabNameOfThisScriptableObject);
        return false;
      }
      if (m_canBeBlocked && character.IsBlocking())
      {
        if (m_enableLogging) Debug.Log("Effect blocked");
        return false;
      }
      if (!string.IsNullOrEmpty(m_immunityStatusEffect) && character.GetSEMan().HaveStatusEffect(m_immunityStatusEffect))
      {
        if ((character as Player) && !string.IsNullOrEmpty(m_immunitymessage)) character.Message(MessageHud.MessageType.Center, m_immunitymessage);
        if (m_enableLogging) Debug.Log("Character is immune due to having effect: " + m_immunityStatusEffect);
        return false;
      }
      // The integer overload returns 1 through 100. With m_hitChance 30, rolls of 31–100 fail, so
      // 30 out of 100 rolls pass.
      m_hitRoll = UnityEngine.Random.Range(1, 101);
      if (m_enableLogging) Debug.Log("Hit Roll = " + m_hitRoll);
      if (m_hitChance != 0 && m_hitRoll > m_hitChance)
      {
        if (m_enableLogging) Debug.Log("Hit Roll failed with a roll of: " + m_hitRoll);
        return false;
      }
      return base.CanAdd(character);
    }

    /// <summary>
    /// Derives levels from the target itself, but only when level scaling is on and attacker levels
    /// aren't used.
    /// </summary>
    public override void Setup(Character character)
    {
      base.Setup(character);
      if (m_levelDamageModifier != 0.0 && !m_useAttackerLevel)
      {
        if (character as Player)
        {
          // Players use the chosen skill level, with item level set to a quarter of it. Skill 60
          // gives item level 15 and, with the default 0.05 scale, a modifier of 3.0, so each tick
          // deals four times its summed damage.
          m_skillLevel = character.GetSkillLevel(m_damageModifierSkill);
          m_itemLevel = Mathf.RoundToInt(m_skillLevel / 4f);
        }
        else
        {
          // Other characters use their own level for both values, so level 3 gives a modifier of
          // 0.15.
          m_skillLevel = character.GetLevel();
          m_itemLevel = character.GetLevel();
        }
        // Both floors keep at least one level of per-level damage and a positive modifier.
        if (m_itemLevel <= 1) m_itemLevel = 1;
        if (m_skillLevel <= 1) m_skillLevel = 1f;
        m_damageModifier = m_levelDamageModifier * m_skillLevel;
      }
    }

    /// <summary>
    /// Runs when the effect's holder is damaged. The character healed is the one who dealt the hit,
    /// not the holder. Nothing happens without an attacker or with life drain off.
    /// </summary>
    public override void OnDamaged(HitData hit, Character attacker)
    {
      var character = hit.GetAttacker();
      if(character != null && m_enableLifeDrain)
      {
        totalDamage = hit.GetTotalDamage();
        if (m_usePercentOfDamage)
        {
          if(m_addAditionalLevelsForBoss && character.IsBoss())
          {
            // Boss example: 40 damage at 100% with 10 extra levels gives 1000%, which heals 400. A
            // non-boss attacker heals 40.
            fBossHealPercent = m_percentOfDamage * m_additionalBossLevels;
            m_leechAmount = (totalDamage / 100) * fBossHealPercent;
          } else {
            m_leechAmount = (totalDamage / 100) * m_percentOfDamage;
          }
        } else {
          // Flat mode heals the same amount whatever the size of the hit.
          m_leechAmount = m_healthReturned;
        }
        character.Heal(m_leechAmount, true);
      }
    }

    public override void UpdateStatusEffect(float dt)
    {
      base.UpdateStatusEffect(dt);
      // Time left over past the interval is dropped when the timer resets, so ticks land slightly
      // later than every m_tickInterval seconds.
      m_timer += dt;
      if(m_timer > m_tickInterval)
      {
        m_timer = 0f;
        var hitData = new HitData();
        hitData.m_point = m_character.GetCenterPoint();
        // Damage is rebuilt each tick from the current m_itemLevel and m_damageModifier, so a
        // SetLevel call after Setup changes the later ticks.
        hitData.m_damage = GetDamage();
        m_character.ApplyDamage(hitData, true, true);
      }
    }

    /// <summary>
    /// Example: item level 2, skill 20 and scale 0.05 give a modifier of 2.0, which triples each
    /// tick.
    /// </summary>
    public override void SetLevel(int itemLevel, float skillLevel)
    {
      if (m_useSEManLevelValues)
      {
        if (m_enableLogging) Debug.Log("Using SEMan Values:");
        m_damageModifier = itemLevel * skillLevel * m_levelDamageModifier;
        if (m_enableLogging) Debug.Log("Damage Modifier = " + m_damageModifier);
        m_itemLevel = itemLevel;
        if (m_enableLogging) Debug.Log("Attacker Level = " + m_itemLevel);
        m_skillLevel = skillLevel;
        if (m_enableLogging) Debug.Log("Attacker Skill Level = " + m_skillLevel);
      }
    }

    /// <summary>
    /// Lists base and per-level damage as configured, not the scaled per-tick damage from
    /// GetDamage. Each damage type appears only when it is nonzero.
    /// </summary>
    public override string GetTooltipString()
    {
      var fStringBuilder = new StringBuilder(256);
      if (m_tooltip.Length > 0) fStringBuilder.AppendFormat("{0}\n", m_tooltip);
      if (m_hitChance != 0.0) fStringBuilder.AppendFormat("<color=#8dccff>  $se_hitchance_ah:</color> <color=orange>{0}%</color>\n", m_hitChance);
      if(showDamageTooltip)
      {
        fStringBuilder.AppendFormat("<color=#8dccff>  $se_damage_ah:</color>\n");
        if (m_damagePerTick.m_blunt != 0.0) fStringBuilder.AppendFormat("<color=#8dccff>   $inventory_blunt:</color> <color=orange>{0}</color>\n", m_damagePerTick.m_blunt.ToString("F2"));
        if (m_damagePerTick.m_pierce != 0.0) fStringBuilder.AppendFormat("<color=#8dccff>   $inventory_pierce:</color> <color=orange>{0}</color>\n", m_damagePerTick.m_pierce.ToString("F2"));
        if (m_damagePerTick.m_slash != 0.0) fStringBuilder.AppendFormat("<color=#8dccff>   $inventory_slash:</color> <color=orange>{0}</color>\n", m_damagePerTick.m_slash.ToString("F2"));
        if (m_damagePerTick.m_fire != 0.0) fStringBuilder.AppendFormat("<color=#8dccff>   $inventory_fire:</color> <color=orange>{0}</color>\n", m_damagePerTick.m_fire.ToString("F2"));
        if (m_damagePerTick.m_frost != 0.0) fStringBuilder.AppendFormat("<color=#8dccff>   $inventory_frost:</color> <color=orange>{0}</color>\n", m_damagePerTick.m_frost.ToString("F2"));
        if (m_damagePerTick.m_lightning != 0.0) fStringBuilder.AppendFormat("<color=#8dccff>   $inventory_lightning:</color> <color=orange>{0}</color>\n", m_damagePerTick.m_lightning.ToString("F2"));
        if (m_damagePerTick.m_poison != 0.0) fStringBuilder.AppendFormat("<color=#8dccff>   $inventory_poison:</color> <color=orange>{0}</color>\n", m_damagePerTick.m_poison.ToString("F2"));
        if (m_damagePerTick.m_spirit != 0.0) fStringBuilder.AppendFormat("<color=#8dccff>   $inventory_spirit:</color> <color=orange>{0}</color>\n", m_damagePerTick.m_spirit.ToString("F2"));
        fStringBuilder.AppendFormat("<color=#8dccff>  $se_damageperlevel_ah:</color>\n");
        if (m_tickDamagePerLevel.m_blunt != 0.0) fStringBuilder.AppendFormat("<color=#8dccff>   $inventory_blunt:</color> <color=orange>{0}</color>\n", m_tickDamagePerLevel.m_blunt.ToString("F2"));
        if (m_tickDamagePerLevel.m_pierce != 0.0) fStringBuilder.AppendFormat("<color=#8dccff>   $inventory_pierce:</color> <color=orange>{0}</color>\n", m_tickDamagePerLevel.m_pierce.ToString("F2"));
        if (m_tickDamagePerLevel.m_slash != 0.0) fStringBuilder.AppendFormat("<color=#8dccff>   $inventory_slash:</color> <color=orange>{0}</color>\n", m_tickDamagePerLevel.m_slash.ToString("F2"));
        if (m_tickDamagePerLevel.m_fire != 0.0) fStringBuilder.AppendFormat("<color=#8dccff>   $inventory_fire:</color> <color=orange>{0}</color>\n", m_tickDamagePerLevel.m_fire.ToString("F2"));
        if (m_tickDamagePerLevel.m_frost != 0.0) fStringBuilder.AppendFormat("<color=#8dccff>   $inventory_frost:</color> <color=orange>{0}</color>\n", m_tickDamagePerLevel.m_frost.ToString("F2"));
        if (m_tickDamagePerLevel.m_lightning != 0.0) fStringBuilder.AppendFormat("<color=#8dccff>   $inventory_lightning:</color> <color=orange>{0}</color>\n", m_tickDamagePerLevel.m_lightning.ToString("F2"));
        if (m_tickDamagePerLevel.m_poison != 0.0) fStringBuilder.AppendFormat("<color=#8dccff>   $inventory_poison:</color> <color=orange>{0}</color>\n", m_tickDamagePerLevel.m_poison.ToString("F2"));
        if (m_tickDamagePerLevel.m_spirit != 0.0) fStringBuilder.AppendFormat("<color=#8dccff>   $inventory_spirit:</color> <color=orange>{0}</color>\n", m_tickDamagePerLevel.m_spirit.ToString("F2"));
      }
      // The skill's localization key is built from the lowercased skill type name.
      if (m_damageModifier != 0.0) fStringBuilder.AppendFormat("<color=#8dccff>  {0} $se_damagemodifier_ah:</color> <color=orange>{1}%</color>\n", "$skill_" + m_damageModifierSkill.ToString().ToLower(), (m_damageModifier * 100).ToString("F2"));
      // Shows the last damage taken while holding the effect, so this line is absent until
      // OnDamaged has run with life drain on.
      if (totalDamage != 0.0) fStringBuilder.AppendFormat("<color=#8dccff>  $se_totaldamage_ah:</color> <color=orange>{0}%</color>\n", totalDamage.ToString("F2"));
      if (m_ttl != 0.0) fStringBuilder.AppendFormat("<color=#8dccff>  $se_duration_ah:</color> <color=orange>{0}s</color>\n", m_ttl);
      if (m_tickInterval != 0.0) fStringBuilder.AppendFormat("<color=#8dccff>  $se_tickinterval_ah:</color> <color=orange>{0}s</color>\n", m_tickInterval.ToString("F2"));
      if(m_enableLifeDrain)
      {
        // Percent mode shows the configured percent. Flat mode, or percent mode at zero, shows the
        // last healed amount, which stays zero until a drain has happened.
        if (m_usePercentOfDamage && m_percentOfDamage != 0.0) fStringBuilder.AppendFormat("<color=#8dccff>  $se_leechpercent_ah:</color> <color=#40fe53>{0}% of damage</color>\n", m_percentOfDamage.ToString());
        else fStringBuilder.AppendFormat("<color=#8dccff>  $se_leechamount_ah:</color> <color=#40fe53>{0}</color>\n", m_leechAmount.ToString());
      }
      if(m_displayHiddenTooltip)
      {
        fStringBuilder.AppendFormat("\n<color=orange>$se_secondaryTooltip_ah</color>");
        // Uses the name and tooltip captured in OnEnable.
        fStringBuilder.AppendFormat("\n<color=#00a3ff>{0}</color>\n", hiddenEffectName.ToString());
        fStringBuilder.AppendFormat("{0}", hiddenEffectTooltip);
      }
      return fStringBuilder.ToString();
    }

    /// <summary>
    /// Ends exactly when the base effect does.
    /// </summary>
    public override bool IsDone()
    {
      if(!base.IsDone()){
        return false;
      }
      return true;
    }
  }
}
