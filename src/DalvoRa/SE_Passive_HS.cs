/*
 * A configurable passive status effect whose inspector fields drive its behaviour. OnEnable caches
 * names and stable hashes of the referenced bonus and on-damaged effects, and CanAdd refuses a
 * second copy by this asset's name. UpdateStatusEffect runs two independent timers: one adds flat
 * health, stamina and eitr, and the other rolls a percentage to add the bonus effect. OnDamaged
 * rolls once per hit to put an effect on the attacker and scale the hit, while the remaining
 * overrides fold the configured modifiers into values passed by reference. GetTooltipString lists
 * only fields that differ from their neutral values and reads names cached in OnEnable, so
 * OnEnable has to run first.
 */
using System.Text;
using UnityEngine;
using System.Collections.Generic;

namespace DalvoRa
{
  public class SE_Passive_HS : StatusEffect
  // :: OnEnable() :: defines the tooltip, the names and hashes of the bonus effect and the on damaged effect, and this effect's prefab name to prevent re-adding it.
  // :: Setup() :: Sets the Player up.
  // :: UpdateStatusEffect() :: Applies regeneration over time on an interval. Rolls on an interval to apply the bonus effect.
  // :: OnDamaged() :: Rolls to add an effect to the attacker and to modify the damage taken. Does nothing when m_onDamagedRemoveThisEffect is set.
  // :: All the rest :: are irrelevant modifiers. Those are simply added sequentially going through the array if they are present on source.
  // :: GetToolTip :: displays data on hover
  {
    // Header Properties
    [Header("__Passive__")]
    [Header("Gods Favour")]
    public StatusEffect m_bonusEffect = null;
    /// <summary>
    /// Percent chance compared against a roll from 1 to 100; the bonus roll only runs when both
    /// this and the interval are nonzero.
    /// </summary>
    public int m_bonusHitChance = 0;
    /// <summary>
    /// Seconds between bonus rolls, compared against accumulated dt; being an int, only
    /// whole-second intervals can be set.
    /// </summary>
    public int m_tryApplyBonusInterval = 0;
    public string m_bonusMessage;
    [Header("On Damaged")]
    public float m_onDamagedDamageModifier = 1f;
    /// <summary>
    /// Percent chance from 0 to 100; 0 never succeeds and 100 succeeds on every hit.
    /// </summary>
    public int m_onDamageHitChance = 0;
    public StatusEffect m_attackerOnDamagedEffect = null;
    /// <summary>
    /// When true, OnDamaged returns before rolling, so neither the attacker effect nor the damage
    /// modifier applies.
    /// </summary>
    public bool m_onDamagedRemoveThisEffect;
    [Header("Character Stats")]
    public float m_additonalCarryWeight = 0f;
    [Header("Regeneration Over Time")]
    public float m_regenOverTimeInterval = 0f;
    public float m_healthRegenOverTime = 0f;
    public float m_staminaRegenOverTime = 0f;
    public float m_eitrRegenOverTime = 0f;
    [Header("Natural Regeneration Modifiers")]
    public float m_healthRegenMultiplier = 1f;
    public float m_staminaRegenMultiplier = 1f;
    public float m_eitrRegenMultiplier = 1f;
    [Header("Modify Raise Skill")]
    public Skills.SkillType m_raiseSkill = Skills.SkillType.None;
    public float m_raiseSkillModifier = 0f;
    [Header("Modify Skill Level")]
    public Skills.SkillType m_skillLevel = Skills.SkillType.None;
    public float m_skillLevelModifier = 0f;
    public Skills.SkillType m_skillLevel2 = Skills.SkillType.None;
    public float m_skillLevelModifier2 = 0f;
    public Skills.SkillType m_skillLevel3 = Skills.SkillType.None;
    public float m_skillLevelModifier3 = 0f;
    [Header("Damage Weakness and Resistance")]
    public List<HitData.DamageModPair> m_damageMods = new List<HitData.DamageModPair>();
    [Header("Modify Attack")]
    public Skills.SkillType m_modifyAttackSkill = Skills.SkillType.None;
    /// <summary>
    /// Scales the hit's damage through m_damage.Modify; 1 is neutral and hidden from the tooltip.
    /// </summary>
    public float m_attackDamageModifier = 1f;
    [Header("Movement and Jump Speed")]
    public float m_speedModifier = 0f;
    /// <summary>
    /// Per-axis fractions of the base jump vector; only y is shown in the tooltip.
    /// </summary>
    public Vector3 m_jumpModifier = new Vector3(0f, 0f, 0f);
    [Header("Stealth")]
    public float m_noiseModifier = 0f;
    public float m_stealthModifier = 0f;
    [Header("Tooltips")]
    public bool m_autoTooltip = true;
    public bool m_displayBonusTooltip = false;
    public bool m_displayHiddenTooltip = false;
    /// <summary>
    /// Read in OnEnable when m_displayHiddenTooltip is set, to append its name and tooltip to this
    /// one.
    /// </summary>
    public StatusEffect m_projectileOrAoeEffect = null;
    // Optional loggers for trouble shooting. Set them to true in the inspector to debug to console
    [Header("Logging")]
    public bool m_enableLogging;
    
    // Property Variables
    private Player player;
    /// <summary>
    /// Accumulates dt between regen ticks and is reset to zero when a tick fires.
    /// </summary>
    private float regenTimer;
    private int bonusHitRoll;
    private string hiddenEffectName;
    private string hiddenEffectTooltip;
    /// <summary>
    /// Hash of the bonus effect's asset name, built in OnEnable; the effect is added by this hash
    /// rather than by the reference.
    /// </summary>
    private int bonusStatusEffectHash;
    private string bonusStatusEffect;
    private string bonusEffectName;
    private float bonusTimer; 
    private int onDamagedHitRoll;
    private string onDamagedStatusEffect;
    private string onDamagedEffectName;
    private int onDamagedStatusEffectHash;
    /// <summary>
    /// Asset name of this effect, used by CanAdd to find an already active copy.
    /// </summary>
    private string m_prefabNameOfThisScriptableObject;
    // On Load of the Prefab
    public void OnEnable()
    {
      // Cached here so CanAdd can look the effect up by name on the target character.
      m_prefabNameOfThisScriptableObject = this.name.ToString() ?? "";
      if (m_autoTooltip)
      {
        // Replaces whatever tooltip text the asset was given with a fixed token.
        m_tooltip = "$effect_effects_ah";
      }
      if (m_displayHiddenTooltip)
      {
        // Taken once at load, so later changes to the other effect's tooltip are not reflected
        // here.
        hiddenEffectName = m_projectileOrAoeEffect.m_name;
        hiddenEffectTooltip = m_projectileOrAoeEffect.GetTooltipString();
      }
      if (m_bonusEffect != null)
      {
        bonusEffectName = m_bonusEffect.m_name.ToString();
        bonusStatusEffect = m_bonusEffect.name.ToString();
        // UpdateStatusEffect adds the bonus through SEMan by this hash, not by the StatusEffect
        // object.
        bonusStatusEffectHash = bonusStatusEffect.GetStableHashCode();
      }
      if (m_attackerOnDamagedEffect != null)
      {
        // The display name feeds the tooltip; the asset name's hash is what OnDamaged adds to the
        // attacker.
        onDamagedEffectName = m_attackerOnDamagedEffect.m_name.ToString();
        onDamagedStatusEffect = m_attackerOnDamagedEffect.name.ToString();
        onDamagedStatusEffectHash = onDamagedStatusEffect.GetStableHashCode();
      }
    }
    // Ensures that there is no duplicate effects occuring on the character if effect gets readded
    public override bool CanAdd(Character character)
    {    
      // Refuses a second copy while one with this asset's name is active, so timers and modifiers
      // are not applied twice.
      if (character.GetSEMan().HaveStatusEffect(m_prefabNameOfThisScriptableObject))
      {
        if (m_enableLogging)
          Debug.Log("Effect already active: " + m_prefabNameOfThisScriptableObject);
        return false;
      }
      return base.CanAdd(character);
    }
    // On Setup will assign the Player
    public override void Setup(Character character)
    {
      base.Setup(character);
      // Null when the character is not a Player.
      player = character as Player;
    }
    //Handles EffectRegen, BonusEffect
    public override void UpdateStatusEffect(float dt)
    {
      base.UpdateStatusEffect(dt);
      if (m_regenOverTimeInterval > 0)
      {
        // The regen timer only advances while an interval is set.
        regenTimer += dt;
        if (regenTimer > m_regenOverTimeInterval)
        {
          // Resets to zero instead of subtracting the interval, so overshoot is dropped: with a 5
          // s interval and 0.4 s frames the tick fires at 5.2 s and counting restarts from zero.
          regenTimer = 0f;
          // Only positive amounts are applied; zero or negative values skip the call.
          if (m_healthRegenOverTime > 0)
          {
            m_character.Heal(m_healthRegenOverTime);
          }
          if (m_staminaRegenOverTime > 0)
          {
            m_character.AddStamina(m_staminaRegenOverTime);
          }
          if (m_eitrRegenOverTime > 0)
          {
            m_character.AddEitr(m_eitrRegenOverTime);
          }
        }
      }
      // Both settings must be nonzero; otherwise the bonus timer never advances.
      if (m_bonusHitChance != 0 && m_tryApplyBonusInterval != 0)
      {
        bonusTimer += dt;
        if (bonusTimer > m_tryApplyBonusInterval)
        {
          bonusTimer = 0f;
          
          // Integer Random.Range excludes the upper bound, so rolls run 1 through 100; a chance of
          // 30 succeeds on rolls 1 to 30, which is 30%.
          bonusHitRoll = Random.Range(1, 101);
          if (bonusHitRoll <= m_bonusHitChance)
          {
            if (!string.IsNullOrEmpty(m_bonusMessage))
            {
              // The message appears before the effect is added and only when text is configured.
              m_character.Message(MessageHud.MessageType.Center, m_bonusMessage);
            }
            // Adds by the hash cached in OnEnable, with resetTime passed as true.
            m_character.GetSEMan().AddStatusEffect(bonusStatusEffectHash, resetTime: true);
          }
        }
      }
    }    
    // On End stops the effect
    public override void Stop()
    {
      base.Stop();
    }
    // OnDamaged, will roll for any OnDamageProperties and apply any follow up effects
    public override void OnDamaged(HitData hit, Character attacker)
    {
      // This flag turns the whole on-damaged behaviour off.
      if (m_onDamagedRemoveThisEffect)
      {
        return;
      }
      // One roll per hit covers both outcomes, so the attacker effect and the damage scaling
      // succeed or fail together.
      onDamagedHitRoll = Random.Range(1, 101);
      if (onDamagedHitRoll <= m_onDamageHitChance)
      {
        if (m_attackerOnDamagedEffect != null)
        {
          // The attacker comes from the hit data, not from the attacker parameter; a hit without
          // one still gets its damage scaled.
          Character hitAttacker = hit.GetAttacker();
          if (hitAttacker != null)
          {
            hitAttacker.GetSEMan().AddStatusEffect(onDamagedStatusEffectHash, resetTime: true);
          }
        }
        // A neutral modifier of 1 is not applied.
        if (m_onDamagedDamageModifier != 1)
        {
          hit.ApplyModifier(m_onDamagedDamageModifier);
        }
      }
    }
    // The next 5 Modify and Add to the properties
    public override void ModifyHealthRegen(ref float regenMultiplier)
    {
      // Above 1, only the excess is added, so stacked effects sum: a multiplier of 1 with two 1.5
      // effects becomes 1 + 0.5 + 0.5 = 2.0 rather than 2.25. At or below 1 it multiplies, so 0.8
      // turns 2.0 into 1.6.
      if (m_healthRegenMultiplier > 1)
      {
        regenMultiplier += m_healthRegenMultiplier - 1f;
        if (m_enableLogging)
          Debug.Log("Health Regen Modifier = " + regenMultiplier);
      }
      else
      {
        regenMultiplier *= m_healthRegenMultiplier;
        if (m_enableLogging)
          Debug.Log("Health Regen Modifier = " + regenMultiplier);
      }
    }
    /// <summary>
    /// Same add-the-excess or multiply rule as health regen.
    /// </summary>
    public override void ModifyStaminaRegen(ref float staminaRegen)
    {
      if (m_staminaRegenMultiplier > 1)
      {
        staminaRegen += m_staminaRegenMultiplier - 1f;
        if (m_enableLogging)
          Debug.Log("Stamina Regen Modifier = " + staminaRegen);
      }
      else
      {
        staminaRegen *= m_staminaRegenMultiplier;
        if (m_enableLogging)
          Debug.Log("Stamina Regen Modifier = " + staminaRegen);
      }
    }
    /// <summary>
    /// Same add-the-excess or multiply rule as health regen.
    /// </summary>
    public override void ModifyEitrRegen(ref float eitrRegen)
    {
      if (m_eitrRegenMultiplier > 1)
      {
        eitrRegen += m_eitrRegenMultiplier - 1f;
        if (m_enableLogging)
          Debug.Log("Eitr Regen Modifier = " + eitrRegen);
      }
      else
      {
        eitrRegen *= m_eitrRegenMultiplier;
        if (m_enableLogging)
          Debug.Log("Eitr Regen Modifier = " + eitrRegen);
      }
    }
    public override void ModifyMaxCarryWeight(float baseLimit, ref float limit)
    {
      // A negative bonus can lower the limit but not below zero: 300 plus -400 is clamped to 0.
      limit += m_additonalCarryWeight;
      if (limit < 0f)
      {
        limit = 0f;
      }
    }
    public override void ModifyAttack(Skills.SkillType skill, ref HitData hitData)
    {
      // All matches every skill type, otherwise only the configured one.
      if (skill == m_modifyAttackSkill || m_modifyAttackSkill == Skills.SkillType.All)
      {
        hitData.m_damage.Modify(m_attackDamageModifier);
        if (m_enableLogging)
          Debug.Log("Attack Damage Modifier = " + m_attackDamageModifier);
      }
    }
    // Raise Skill
    public override void ModifyRaiseSkill(Skills.SkillType skill, ref float value)
    {
      // Adds a flat amount to the skill gain; the tooltip shows it times 100, so 0.25 reads as
      // +25%.
      if (m_raiseSkill != Skills.SkillType.None && (m_raiseSkill == Skills.SkillType.All || m_raiseSkill == skill)) {
			  value += m_raiseSkillModifier;
			}
    }
    // Skill Level, we chain it with + SkillLevelTypes
    public override void ModifySkillLevel(Skills.SkillType skill, ref float value)
    {
      // The outer check skips the work when all three slots are None; each slot then adds on its
      // own, so two slots naming the same skill stack, 10 plus 5 giving 15.
      if (m_skillLevel != Skills.SkillType.None || m_skillLevel2 != Skills.SkillType.None || m_skillLevel3 != Skills.SkillType.None)
      {
        if (m_skillLevel == Skills.SkillType.All || m_skillLevel == skill)
        {
          value += m_skillLevelModifier;
        }
        if (m_skillLevel2 == Skills.SkillType.All || m_skillLevel2 == skill)
        {
          value += m_skillLevelModifier2;
        }
        if (m_skillLevel3 == Skills.SkillType.All || m_skillLevel3 == skill)
        {
          value += m_skillLevelModifier3;
        }
      }
    }
    // Increase Noise, and Stealth!
    public override void ModifyNoise(float baseNoise, ref float noise)
    {
      // Adds a share of the base value: base 10 with a modifier of 0.5 adds 5, and a negative
      // modifier lowers it.
      noise += baseNoise * m_noiseModifier;
    }
    public override void ModifyStealth(float baseStealth, ref float stealth)
    {
      stealth += baseStealth * m_stealthModifier;
    }
    // Increase Speed, has Logger
    public override void ModifySpeed(float baseSpeed, ref float speed)
    {
      // Swimming halves the bonus: base 5 with a modifier of 0.2 adds 1 on land but 0.5 in water.
      if (m_character.IsSwimming())
      {
        speed += baseSpeed * m_speedModifier * 0.5f;
          if (m_enableLogging)
            Debug.Log("Speed changed = " + speed);
      }
      else
      {
        speed += baseSpeed * m_speedModifier;
          if (m_enableLogging)
            Debug.Log("Speed changed = " + speed);
      }
      // Keeps a negative modifier from producing a negative speed.
      if (speed < 0f)
      {
        speed = 0f;
          if (m_enableLogging)
            Debug.Log("Speed changed = " + speed);
      }
    }
    // Jump Height modifier, also has Logger
    public override void ModifyJump(Vector3 baseJump, ref Vector3 jump)
    {
      // Scales each axis separately: a base y of 8 with a y modifier of 0.25 adds 2.
      jump += new Vector3(baseJump.x * m_jumpModifier.x, baseJump.y * m_jumpModifier.y, baseJump.z * m_jumpModifier.z);
        if (m_enableLogging)
          Debug.Log("Jump changed = " + jump);
    }
    // Change Physical and Elemental defenses!
    public override void ModifyDamageMods(ref HitData.DamageModifiers modifiers)
    {
      // Merges the whole configured list of resistances and weaknesses into the character's
      // modifiers.
      modifiers.Apply(m_damageMods);
      if (m_enableLogging)
        Debug.Log("Damage Modifiers added");
    }
    // Tooltip displayer
    public override string GetTooltipString()
    {
      StringBuilder stringBuilder = new StringBuilder(256);
      // The base tooltip comes first; with m_autoTooltip set it is the fixed token from OnEnable.
      if (m_tooltip.Length > 0)
        stringBuilder.AppendFormat("{0}\n", m_tooltip);

        // The bonus lines need both a nonzero chance and m_displayBonusTooltip.
        if (m_bonusHitChance != 0 && m_displayBonusTooltip)
        {
        stringBuilder.AppendFormat("<color=#00a3ff>  $se_bonuseffect_ah:</color>");
        // Uses the display name cached in OnEnable.
        stringBuilder.AppendFormat("<color=#3a5bca> {0}</color>\n", bonusEffectName.ToString());
        stringBuilder.AppendFormat("<color=#00a3ff>   $se_bonuseffectchance_ah:</color> <color=orange>{0}%</color>\n", m_bonusHitChance.ToString());
        }

        // The on-damaged section is shown only when its chance is nonzero, even if a modifier or
        // an attacker effect is set.
        if (m_onDamageHitChance != 0)
        {
        stringBuilder.AppendFormat("<color=#8dccff>  $se_ondamaged_ah:\n");
        stringBuilder.AppendFormat("<color=#8dccff>   $se_hitchance_ah:</color> <color=orange>{0}%</color>\n", m_onDamageHitChance.ToString());
        if (m_onDamagedDamageModifier != 1f)
        {
          // Shown as (modifier - 1) * 100 with default formatting, so 1.5 reads as 50%.
          stringBuilder.AppendFormat("<color=#8dccff>   $se_ondamagemodifier_ah:</color> <color=orange>{0}%</color>\n", ((m_onDamagedDamageModifier - 1f) * 100f).ToString());
        }
        if (m_attackerOnDamagedEffect != null)
        {
          stringBuilder.AppendFormat("<color=#8dccff>   $se_ondamagedeffect_ah:</color> <color=#3a5bca>{0}</color>\n", onDamagedEffectName.ToString());
        }
      }
      if (m_raiseSkillModifier != 0)
			{
				// Builds the skill token from the lowercased enum name prefixed with "$skill_".
				stringBuilder.AppendFormat("<color=#8dccff>  $se_raiseskill_ah: {0}</color> <color=orange>{1}%</color>\n", "$skill_" + m_raiseSkill.ToString().ToLower(), (m_raiseSkillModifier * 100f).ToString("+0;-0"));
			}
      if (m_attackDamageModifier != 1)
      {
        stringBuilder.AppendFormat("<color=#8dccff>  $se_damage_ah:</color> <color=orange>{0}%</color>\n", ((m_attackDamageModifier - 1f) * 100f).ToString("+0;-0"));
      }
			if (m_additonalCarryWeight != 0)
			{
				// Shown as a plain signed number, not a percentage.
				stringBuilder.AppendFormat("<color=#8dccff>  $se_max_carryweight:</color> <color=orange>{0}</color>\n", m_additonalCarryWeight.ToString("+0;-0"));
			}
			if (m_healthRegenOverTime != 0)
      {
        stringBuilder.AppendFormat("<color=#8dccff>  $se_health_ah:</color> <color=orange>{0}</color>\n", m_healthRegenOverTime.ToString("+0;-0"));
      }
      if (m_staminaRegenOverTime != 0)
      {
        stringBuilder.AppendFormat("<color=#8dccff>  $se_stamina_ah:</color> <color=orange>{0}</color>\n", m_staminaRegenOverTime.ToString("+0;-0"));
      }
      if (m_eitrRegenOverTime != 0)
      {
        stringBuilder.AppendFormat("<color=#8dccff>  $se_eitr_ah:</color> <color=orange>{0}</color>\n", m_eitrRegenOverTime.ToString("+0;-0"));
      }
      if (m_regenOverTimeInterval != 0)
      {
        // The interval is shown in seconds with default formatting.
        stringBuilder.AppendFormat("<color=#8dccff>  $se_regenovertime_ah:</color> <color=orange>{0}s</color>\n", m_regenOverTimeInterval.ToString());
      }
			if (m_healthRegenMultiplier != 1)
			{
				// Shown as the difference from 1, so 1.25 reads as +25%.
				stringBuilder.AppendFormat("<color=#8dccff>  $se_healthregen_ah:</color> <color=orange>{0}%</color>\n", ((m_healthRegenMultiplier - 1f) * 100f).ToString("+0;-0"));
			}
			if (m_staminaRegenMultiplier != 1)
			{
			  stringBuilder.AppendFormat("<color=#8dccff>  $se_staminaregen_ah:</color> <color=orange>{0}%</color>\n", ((m_staminaRegenMultiplier - 1f) * 100f).ToString("+0;-0"));
			}
			if (m_eitrRegenMultiplier != 1)
			{
				stringBuilder.AppendFormat("<color=#8dccff>  $se_eitrregen_ah:</color> <color=orange>{0}%</color>\n", ((m_eitrRegenMultiplier - 1f) * 100f).ToString("+0;-0"));
			}
			if (m_skillLevel != Skills.SkillType.None)
			{
				stringBuilder.AppendFormat("<color=#8dccff>  {0}:</color> <color=orange>{1}</color>\n", "$skill_" + m_skillLevel.ToString().ToLower(), m_skillLevelModifier.ToString("+0;-0"));
			}
			if (m_skillLevel2 != Skills.SkillType.None)
			{
				stringBuilder.AppendFormat("<color=#8dccff>  {0}</color> <color=orange>{1}</color>\n", "$skill_" + m_skillLevel2.ToString().ToLower(), m_skillLevelModifier2.ToString("+0;-0"));
			}
			if (m_skillLevel3 != Skills.SkillType.None)
			{
				stringBuilder.AppendFormat("<color=#8dccff>  {0}</color> <color=orange>{1}</color>\n", "$skill_" + m_skillLevel3.ToString().ToLower(), m_skillLevelModifier3.ToString("+0;-0"));
			}
			if (m_noiseModifier != 0)
      {
        stringBuilder.AppendFormat("<color=#8dccff>  $se_noisemod:</color> <color=orange>{0}%</color>\n", (m_noiseModifier * 100f).ToString("+0;-0"));
      }
      if (m_stealthModifier != 0)
      {
        stringBuilder.AppendFormat("<color=#8dccff>  $se_sneakmod:</color> <color=orange>{0}%</color>\n", (m_stealthModifier * 100f).ToString("+0;-0"));
      }
      if (m_speedModifier != 0f)
      {
        stringBuilder.AppendFormat("<color=#8dccff>  $item_movement_modifier:</color> <color=orange>{0}%</color>\n", (m_speedModifier * 100f).ToString("+0;-0"));
      }
      // Only the vertical component is listed.
      if (m_jumpModifier.y != 0f)
      {
        stringBuilder.AppendFormat("<color=#8dccff>  $se_jumpmodifier_ah:</color> <color=orange>{0}%</color>\n", (m_jumpModifier.y * 100f).ToString("+0;-0"));
      }
      if (m_damageMods.Count > 0)
      {
        // The shared static helper builds the resistance block.
        stringBuilder.Append(GetDamageModifiersTooltipString(m_damageMods));
        stringBuilder.Append("\n");
      }
        // Uses the name and tooltip taken from m_projectileOrAoeEffect in OnEnable.
        if (m_displayHiddenTooltip)
        {
          stringBuilder.AppendFormat("<color=orange>$se_secondaryTooltip_ah</color>");
          stringBuilder.AppendFormat("\n<color=#00a3ff>{0}</color>\n", hiddenEffectName.ToString());
          stringBuilder.AppendFormat("{0}", hiddenEffectTooltip);
        }    
      return stringBuilder.ToString();
    }
    // Prints Damage Resits for the Tooltip
    public static string GetDamageModifiersTooltipString(List<HitData.DamageModPair> mods)
    {
      // An empty list yields an empty string, with no header.
      if (mods.Count == 0)
        return "";
      string str = "  <color=#8dccff>$se_fortitude_ah:</color>";
      foreach (HitData.DamageModPair mod in mods)
      {
        // Ignore and Normal pairs are skipped, so a list holding only those returns the header
        // alone.
        if (mod.m_modifier != HitData.DamageModifier.Ignore && mod.m_modifier != HitData.DamageModifier.Normal)
        {
          switch (mod.m_modifier)
          {
            case HitData.DamageModifier.Immune:
              str += "\n   <color=#0142bb>$inventory_immune</color><color=#8dccff> Vs</color>";
              break;
            case HitData.DamageModifier.Resistant:
              str += "\n   <color=#0059ff>$inventory_resistant</color><color=#8dccff> Vs</color>";
              break;
            case HitData.DamageModifier.VeryResistant:
              str += "\n   <color=#004ddd>$inventory_veryresistant</color><color=#8dccff> Vs</color>";
              break;
            case HitData.DamageModifier.Weak:
              str += "\n   <color=#ff3800>$inventory_weak</color><color=#8dccff> Vs</color>";
              break;
            case HitData.DamageModifier.VeryWeak:
              str += "\n   <color=#d83000>$inventory_veryweak</color><color=#8dccff> Vs</color>";
              break;
          }
          // A damage type not named in the switch below leaves this span empty.
          str += "  <color=orange>";
          switch (mod.m_type)
          {
            case HitData.DamageType.Blunt:
              str += "$inventory_blunt";
              break;
            case HitData.DamageType.Slash:
              str += "$inventory_slash";
              break;
            case HitData.DamageType.Pierce:
              str += "$inventory_pierce";
              break;
            case HitData.DamageType.Chop:
              str += "$inventory_chop";
              break;
            case HitData.DamageType.Pickaxe:
              str += "$inventory_pickaxe";
              break;
            case HitData.DamageType.Fire:
              str += "$inventory_fire";
              break;
            case HitData.DamageType.Frost:
              str += "$inventory_frost";
              break;
            case HitData.DamageType.Lightning:
              str += "$inventory_lightning";
              break;
            case HitData.DamageType.Poison:
              str += "$inventory_poison";
              break;
            case HitData.DamageType.Spirit:
              str += "$inventory_spirit";
              break;
          }
          str += "</color>";
        }
      }
      // Each listed pair adds its own line, for example a Resistant Fire pair gives the resistant
      // label, "Vs", then the fire token.
      return str;
    }
  }
}
