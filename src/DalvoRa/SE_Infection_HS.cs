/*
 * Defines a configurable status effect that deals periodic damage to its host once it passes a
 * chain of admission checks and a percentage roll. It can also change regeneration, damage
 * resistances, outgoing attack damage, movement and jump. Tick damage is scaled by a level value.
 * SetAttacker derives that level from the attacker's skill or creature level and sets a damage
 * multiplier from it, while SetLevel can overwrite the multiplier when m_useSEManLevelValues is
 * set, so whichever of the two runs last decides the scaling. UpdateStatusEffect adds up frame
 * time and, each time the interval is exceeded, builds a hit from GetDamage and applies it to the
 * host; the other overrides are base-class hooks that adjust stats.
 */
using System;
using System.Collections.Generic;
using System.Text;
using BepInEx;
using Jotunn.Extensions;
using UnityEngine;
using UnityEngine.SceneManagement;
using Jotunn.Entities;
using static Skills;
using System.Linq;

namespace DalvoRa
{
    public class SE_Infection_HS : StatusEffect
    {
        /// <summary>
        /// Percentage chance that CanAdd lets the effect land: 100 or more always passes the roll,
        /// and 0 or less always fails it.
        /// </summary>
        [Header("__Infections__")]
        public int m_hitChance;
        public bool m_canBeBlocked;

        /// <summary>
        /// Each level point adds this fraction to the tick damage multiplier, so the default 0.05
        /// at level 10 gives a multiplier of 1.5.
        /// </summary>
        [Header("Damage Over Time")]
        public float m_skillDamageModifier = 0.05f;
        /// <summary>
        /// Skill read from a player attacker in SetAttacker; when this is None, or the attacker is
        /// not a player, the attacker's creature level is used instead.
        /// </summary>
        public SkillType m_attackersSkill;
        /// <summary>
        /// Base damage of each tick, before the per-level addition and the multiplier from
        /// m_damageModifier.
        /// </summary>
        public HitData.DamageTypes m_damagePerTick;
        /// <summary>
        /// Added to the base once per level, with a minimum of one level, each time GetDamage
        /// builds a tick.
        /// </summary>
        public HitData.DamageTypes m_tickDamagePerLevel;
        /// <summary>
        /// Seconds of accumulated update time that must be exceeded before a tick is applied.
        /// </summary>
        public float m_tickInterval = 1f;
        private Character m_attacker;
        /// <summary>
        /// Time since the last tick; it is reset to zero on each tick, so any overshoot past the
        /// interval is dropped.
        /// </summary>
        private float m_timer;

        [Header("Modify Attack")]
        public SkillType m_modifyAttackSkill;
        /// <summary>
        /// Fraction added to 1 when scaling tick damage; SetAttacker writes it, and so does
        /// SetLevel when m_useSEManLevelValues is set.
        /// </summary>
        private float m_damageModifier;

        /// <summary>
        /// Each multiplier above 1 adds only its excess to the incoming regen value, while 1 or
        /// below scales that value; see ModifyHealthRegen.
        /// </summary>
        [Header("Regen Modifiers")]
        public float m_healthRegenMultiplier = 1f;
        public float m_staminaRegenMultiplier = 1f;
        public float m_eitrRegenMultiplier = 1f;

        /// <summary>
        /// Resistance and weakness pairs merged into the host's damage modifiers and listed in the
        /// tooltip.
        /// </summary>
        [Header("Damage Weakness and Resistance")]
        public List<HitData.DamageModPair> m_damageMods = new List<HitData.DamageModPair>();

        /// <summary>
        /// Multiplier for outgoing hits of m_modifyAttackSkill; 1 leaves attacks unchanged and
        /// hides the tooltip line.
        /// </summary>
        public float m_attackDamageModifier = 1f;
        /// <summary>
        /// Fraction of base speed added to the host's speed, for example -0.3 for a 30% slowdown;
        /// it is halved while the host swims.
        /// </summary>
        [Header("Movement and Jump Speed")]
        public float m_speedModifier;
        /// <summary>
        /// Per-axis fraction of the base jump that is added to the jump vector.
        /// </summary>
        public Vector3 m_jumpModifier;

        /// <summary>
        /// A status effect on the target with this name makes CanAdd reject this one; if
        /// m_immunitymessage is not empty, players rejected this way are shown it.
        /// </summary>
        [Header("Immunity")]
        public string m_immunityStatusEffect;
        public string m_immunitymessage;

        [Header("Overides")]
        public bool m_useAttackerLevel;
        /// <summary>
        /// Level used for damage scaling. A positive value on the asset stops SetAttacker from
        /// deriving one, and SetAttacker writes any level it derives back here, so later calls on
        /// the same instance keep it unless m_useAttackerLevel is set.
        /// </summary>
        public float m_attackersSkillLevel;       
        public int m_itemLevel;
        /// <summary>
        /// When set, SetLevel overwrites the damage multiplier from the item and skill levels it
        /// receives; when clear, SetLevel does nothing, not even the base call.
        /// </summary>
        public bool m_useSEManLevelValues;

        [Header("Tooltips")]
        public bool m_autoTooltip = true;
        public bool showDamageTooltip = true;
        /// <summary>
        /// When set, OnEnable caches the name and tooltip of m_projectileOrAoeEffect, which must
        /// then be assigned, and the tooltip shows them as a secondary section.
        /// </summary>
        public bool m_displayHiddenTooltip;
        private string hiddenEffectName;
        private string hiddenEffectTooltip;
        public StatusEffect m_projectileOrAoeEffect;
        /// <summary>
        /// Asset name captured in OnEnable; CanAdd uses it to detect an active copy of this effect.
        /// </summary>
        private string m_prefabNameOfThisScriptableObject;
        /// <summary>
        /// Last roll made by CanAdd, from 1 to 100.
        /// </summary>
        private float m_hitRoll;

        [Header("Logging")]
        public bool m_enableLogging = true;

        /// <summary>
        /// Captures the asset name and the secondary tooltip data when the object is enabled, so
        /// CanAdd and GetTooltipString can use them without looking them up again.
        /// </summary>
        public void OnEnable()
        {
            m_prefabNameOfThisScriptableObject = name.ToString();

            if (m_autoTooltip)
            {
                // Replaces any tooltip text on the asset with a localization token whenever auto
                // tooltips are on.
                m_tooltip = "$effect_effects_ah";
            }

            if (m_displayHiddenTooltip)
            {
                hiddenEffectName = m_projectileOrAoeEffect.m_name;
                hiddenEffectTooltip = m_projectileOrAoeEffect.GetTooltipString();
            }
        }

        /// <summary>
        /// Uses the stored level, rounded to the nearest integer, as the per-level count for a
        /// tick; for example 7.6 becomes 8.
        /// </summary>
        private HitData.DamageTypes GetDamage()
        {
            return GetDamage((int)Mathf.Round(m_attackersSkillLevel));
        }
        /// <summary>
        /// Builds one tick of damage: base damage plus the per-level damage times the level, all
        /// scaled by 1 plus m_damageModifier. With fire 2 per tick, fire 0.5 per level, level 10
        /// and a modifier of 0.5, the tick is (2 + 5) × 1.5 = 10.5 fire.
        /// </summary>
        private HitData.DamageTypes GetDamage(int itemQuality)
        {
            // Trick to make 1 and lower 1
            if (itemQuality <= 1)
            {
                itemQuality = 1;
            }

            HitData.DamageTypes damage = m_damagePerTick;
            damage.Add(m_tickDamagePerLevel, itemQuality);
            damage.Modify(1.0f + m_damageModifier);
            return damage;
        }
        /// <summary>
        /// Runs the admission checks in a fixed order and stops at the first one that rejects: an
        /// active copy with the same asset name, a block when blocking can stop the effect, the
        /// immunity effect, and last the hit roll. The base class decides only when all of them
        /// pass, and hits rejected earlier use no roll.
        /// </summary>
        public override bool CanAdd(Character character)
        {
            if (character.GetSEMan().HaveStatusEffect(m_prefabNameOfThisScriptableObject))
            {
                if (m_enableLogging)
                {
                    Debug.Log("Effect already active: " + m_prefabNameOfThisScriptableObject);
                }
                return false;
            }
            else if (m_canBeBlocked && character.IsBlocking())
            {
                if (m_enableLogging)
                {
                    Debug.Log("Effect blocked");
                }
                return false;
            }            
            else if (character.GetSEMan().HaveStatusEffect(m_immunityStatusEffect))
            {
                Player player = character as Player;
                // Only players see the on-screen immunity message; other characters are rejected
                // with at most a log line.
                if (player && !string.IsNullOrEmpty(m_immunitymessage))
                {
                    character.Message(MessageHud.MessageType.Center, m_immunitymessage, 0, null);
                }
                if (m_enableLogging)
                {
                    Debug.Log("Character is immune due to having effect: " + m_immunityStatusEffect);
                }
                return false;
            }
            else
            {
                // Integer Range leaves out its upper bound, so the roll runs from 1 to 100; with
                // m_hitChance 25, rolls 1 to 25 succeed, a 25% chance.
                m_hitRoll = UnityEngine.Random.Range(1, 101);
                if (m_enableLogging)
                {
                    Debug.Log("Hit Roll = " + m_hitRoll);
                }
                if (m_hitRoll > m_hitChance)
                {
                    if (m_enableLogging)
                    {
                        Debug.Log("Hit Roll failed with a roll of: " + m_hitRoll);
                    }
                    return false;
                }
            }
             return base.CanAdd(character);
        }

        public override void Setup(Character character)
        {
            base.Setup(character);
        }

        /// <summary>
        /// Records the attacker and derives the damage multiplier from a level. For a player whose
        /// configured skill is at level 20, the default 0.05 gives a modifier of 1.0, which doubles
        /// tick damage.
        /// </summary>
        public override void SetAttacker(Character attacker)
        {
            if (m_enableLogging)
            {
                Debug.Log("Setting up attacker: " + attacker.m_name);
            }

            m_attacker = attacker;
            // A level is derived only when none is stored; a positive value from the asset or from
            // an earlier call is kept.
            if (m_attackersSkillLevel <= 0f)
            {
                if ((attacker as Player) && m_attackersSkill != SkillType.None)
                {
                    m_attackersSkillLevel = attacker.GetSkillLevel(m_attackersSkill);
                    if (m_enableLogging)
                    {
                        Debug.Log("Attacker Skill Level = " + m_attackersSkillLevel);
                    }
                }
                else
                {
                    m_attackersSkillLevel = attacker.GetLevel();
                    if (m_enableLogging)
                    {
                        Debug.Log("Attacker Skill Level = " + m_attackersSkillLevel);
                    }
                }
            }


            // Replaces any stored or skill-derived level with the attacker's creature level.
            if (m_useAttackerLevel)
            {
                m_attackersSkillLevel = attacker.GetLevel();
                if (m_enableLogging)
                {
                    Debug.Log("Attacker Level = " + m_itemLevel);
                }
            }

            // The multiplier fraction grows linearly with level and has no cap.
            m_damageModifier = m_skillDamageModifier * m_attackersSkillLevel;
            if (m_enableLogging)
            {
                Debug.Log("Damage Modifier = " + m_damageModifier);
            }

            if (m_enableLogging)
            {
                Debug.Log("Setting up attacker complete: " + attacker.m_name);
            }
        }
        /// <summary>
        /// Applies tick damage to the host once the accumulated time passes the interval; the hit
        /// carries only a point and damage, with no attacker. With the default interval of 1 and
        /// updates of 0.3 seconds, the timer reaches 1.2 on the fourth update and the tick fires.
        /// </summary>
        public override void UpdateStatusEffect(float dt)
        {
            base.UpdateStatusEffect(dt);
            m_timer += dt;
            if (m_enableLogging)
            {
                Debug.Log("Timer = " + m_timer);
            }
            // The comparison is strict, so a timer exactly equal to the interval waits one more
            // update.
            if (m_timer > m_tickInterval)
            {
                m_timer = 0f;
                HitData hitData = new HitData();
                hitData.m_point = m_character.GetCenterPoint();
                hitData.m_damage = GetDamage();
                m_character.ApplyDamage(hitData, true, true);
            }
        }
        /// <summary>
        /// A multiplier above 1 adds only its excess, so two effects of 1.5 on a base of 1 give 2.0
        /// rather than 2.25; a multiplier of 1 or below scales the value, so 0.5 halves it.
        /// </summary>
        public override void ModifyHealthRegen(ref float regenMultiplier)
        {
            if (m_healthRegenMultiplier > 1f)
            {
                regenMultiplier += m_healthRegenMultiplier - 1f;
                if (m_enableLogging)
                {
                    Debug.Log("Health Regen Modifier = " + regenMultiplier);
                }
            }
            else
            {
                regenMultiplier *= m_healthRegenMultiplier;
                if (m_enableLogging)
                {
                    Debug.Log("Health Regen Modifier = " + regenMultiplier);
                }
            }
        }

        /// <summary>
        /// Stamina follows the same rule as ModifyHealthRegen: an excess above 1 is added, and
        /// anything else scales the value.
        /// </summary>
        public override void ModifyStaminaRegen(ref float staminaRegen)
        {
            if (m_staminaRegenMultiplier > 1f)
            {
                staminaRegen += m_staminaRegenMultiplier - 1f;
                if (m_enableLogging)
                {
                    Debug.Log("Stamina Regen Modifier = " + staminaRegen);
                }
            }
            else
            {
                staminaRegen *= m_staminaRegenMultiplier;
                if (m_enableLogging)
                {
                    Debug.Log("Stamina Regen Modifier = " + staminaRegen);
                }
            }
        }

        /// <summary>
        /// Eitr follows the same rule as ModifyHealthRegen: an excess above 1 is added, and
        /// anything else scales the value.
        /// </summary>
        public override void ModifyEitrRegen(ref float eitrRegen)
        {
            if (m_eitrRegenMultiplier > 1f)
            {
                eitrRegen += m_eitrRegenMultiplier - 1f;
                if (m_enableLogging)
                {
                    Debug.Log("Stamina Regen Modifier = " + eitrRegen);
                }
            }
            else
            {
                eitrRegen *= m_eitrRegenMultiplier;
                if (m_enableLogging)
                {
                    Debug.Log("Stamina Regen Modifier = " + eitrRegen);
                }
            }
        }

        /// <summary>
        /// Merges the configured resistance pairs into the host's damage modifiers.
        /// </summary>
        public override void ModifyDamageMods(ref HitData.DamageModifiers modifiers)
        {
            modifiers.Apply(m_damageMods);
            if (m_enableLogging)
            {
                Debug.Log("Damage Modifiers added");
            }
        }

        /// <summary>
        /// Scales outgoing hit damage when the skill matches m_modifyAttackSkill, or for every
        /// skill when that is All; a modifier of 1.2 raises damage by 20%.
        /// </summary>
        public override void ModifyAttack(SkillType skill, ref HitData hitData)
        {
            if (skill == m_modifyAttackSkill || m_modifyAttackSkill == SkillType.All)
            {
                hitData.m_damage.Modify(m_attackDamageModifier);
                if (m_enableLogging)
                {
                    Debug.Log("Attack Damage Modifier = " + m_attackDamageModifier);
                }
            }
        }
        /// <summary>
        /// Adds a fraction of base speed, halved while swimming, then clamps at zero. With base 5
        /// and modifier -0.3, speed drops by 1.5 on land and by 0.75 in water; enough stacked
        /// slowdown stops the host instead of reversing it.
        /// </summary>
        public override void ModifySpeed(float baseSpeed, ref float speed)
        {
            if (m_character.IsSwimming())
            {
                speed += baseSpeed * m_speedModifier * 0.5f;
                if (m_enableLogging)
                {
                    Debug.Log("Speed changed = " + speed);
                }
            }
            else
            {
                speed += baseSpeed * m_speedModifier;
                if (m_enableLogging)
                {
                    Debug.Log("Speed changed = " + speed);
                }
            }
            if (speed < 0f)
            {
                speed = 0f;
                if (m_enableLogging)
                {
                    Debug.Log("Speed changed = " + speed);
                }
            }
        }
        /// <summary>
        /// Multiplies each axis of the base jump by the matching axis of m_jumpModifier and adds
        /// the result, so (0, 0.2, 0) raises only the vertical jump, by 20% of base.
        /// </summary>
        public override void ModifyJump(Vector3 baseJump, ref Vector3 jump)
        {
            jump += new Vector3(baseJump.x * m_jumpModifier.x, baseJump.y * m_jumpModifier.y, baseJump.z * m_jumpModifier.z);
            if (m_enableLogging)
            {
                Debug.Log("Jump changed = " + jump.ToString());
            }
        }
        /// <summary>
        /// Assembles the tooltip from localization tokens in colour tags and writes a line only for
        /// values that differ from their neutral setting. Damage lines show the configured base and
        /// per-level values, not the scaled tick damage.
        /// </summary>
        public override string GetTooltipString()
        {
            StringBuilder stringBuilder = new StringBuilder(256);
            // Length is read directly, so m_tooltip must be set before this runs.
            if (m_tooltip.Length > 0)
            {
                stringBuilder.AppendFormat("{0}\n", m_tooltip);
            }

            if (m_hitChance != 0f)
            {
                stringBuilder.AppendFormat("<color=#8dccff>  $se_hitchance_ah:</color> <color=orange>{0}%</color>\n", m_hitChance.ToString());
            }
            if (showDamageTooltip) {
                // The damage headings are written whenever showDamageTooltip is on, even when
                // every component is zero.
                stringBuilder.AppendFormat("<color=#8dccff>  $se_damage_ah:</color>\n");
                if (m_damagePerTick.m_blunt != 0f)
                {
                    stringBuilder.AppendFormat("<color=#8dccff>   $inventory_blunt:</color> <color=orange>{0}</color>\n", m_damagePerTick.m_blunt.ToString("F2"));
                }
                if (m_damagePerTick.m_pierce != 0f)
                {
                    stringBuilder.AppendFormat("<color=#8dccff>   $inventory_pierce:</color> <color=orange>{0}</color>\n", m_damagePerTick.m_pierce.ToString("F2"));
                }
                if (m_damagePerTick.m_slash != 0f)
                {
                    stringBuilder.AppendFormat("<color=#8dccff>   $inventory_slash:</color> <color=orange>{0}</color>\n", m_damagePerTick.m_slash.ToString("F2"));
                }
                if (m_damagePerTick.m_fire != 0f)
                {
                    stringBuilder.AppendFormat("<color=#8dccff>   $inventory_fire:</color> <color=orange>{0}</color>\n", m_damagePerTick.m_fire.ToString("F2"));
                }
                if (m_damagePerTick.m_frost != 0f)
                {
                    stringBuilder.AppendFormat("<color=#8dccff>   $inventory_frost:</color> <color=orange>{0}</color>\n", m_damagePerTick.m_frost.ToString("F2"));
                }
                if (m_damagePerTick.m_lightning != 0f)
                {
                    stringBuilder.AppendFormat("<color=#8dccff>   $inventory_lightning:</color> <color=orange>{0}</color>\n", m_damagePerTick.m_lightning.ToString("F2"));
                }
                if (m_damagePerTick.m_poison != 0f)
                {
                    stringBuilder.AppendFormat("<color=#8dccff>   $inventory_poison:</color> <color=orange>{0}</color>\n", m_damagePerTick.m_poison.ToString("F2"));
                }
                if (m_damagePerTick.m_spirit != 0f)
                {
                    stringBuilder.AppendFormat("<color=#8dccff>   $inventory_spirit:</color> <color=orange>{0}</color>\n", m_damagePerTick.m_spirit.ToString("F2"));
                }
                stringBuilder.AppendFormat("<color=#8dccff>  $se_damageperlevel_ah:</color>\n");
                if (m_tickDamagePerLevel.m_blunt != 0f)
                {
                    stringBuilder.AppendFormat("<color=#8dccff>   $inventory_blunt:</color> <color=orange>{0}</color>\n", m_tickDamagePerLevel.m_blunt.ToString("F2"));
                }
                if (m_tickDamagePerLevel.m_pierce != 0f)
                {
                    stringBuilder.AppendFormat("<color=#8dccff>   $inventory_pierce:</color> <color=orange>{0}</color>\n", m_tickDamagePerLevel.m_pierce.ToString("F2"));
                }
                if (m_tickDamagePerLevel.m_slash != 0f)
                {
                    stringBuilder.AppendFormat("<color=#8dccff>   $inventory_slash:</color> <color=orange>{0}</color>\n", m_tickDamagePerLevel.m_slash.ToString("F2"));
                }
                if (m_tickDamagePerLevel.m_fire != 0f)
                {
                    stringBuilder.AppendFormat("<color=#8dccff>   $inventory_fire:</color> <color=orange>{0}</color>\n", m_tickDamagePerLevel.m_fire.ToString("F2"));
                }
                if (m_tickDamagePerLevel.m_frost != 0f)
                {
                    stringBuilder.AppendFormat("<color=#8dccff>   $inventory_frost:</color> <color=orange>{0}</color>\n", m_tickDamagePerLevel.m_frost.ToString("F2"));
                }
                if (m_tickDamagePerLevel.m_lightning != 0f)
                {
                    stringBuilder.AppendFormat("<color=#8dccff>   $inventory_lightning:</color> <color=orange>{0}</color>\n", m_tickDamagePerLevel.m_lightning.ToString("F2"));
                }
                if (m_tickDamagePerLevel.m_poison != 0f)
                {
                    stringBuilder.AppendFormat("<color=#8dccff>   $inventory_poison:</color> <color=orange>{0}</color>\n", m_tickDamagePerLevel.m_poison.ToString("F2"));
                }
                if (m_tickDamagePerLevel.m_spirit != 0f)
                {
                    stringBuilder.AppendFormat("<color=#8dccff>   $inventory_spirit:</color> <color=orange>{0}</color>\n", m_tickDamagePerLevel.m_spirit.ToString("F2"));
                }
            }
            if (m_ttl != 0f)
            {
                stringBuilder.AppendFormat("<color=#8dccff>  $se_duration_ah:</color> <color=orange>{0}s</color>\n", m_ttl.ToString());
            }
            if (m_attackDamageModifier != 1f)
            {
                // The skill token is built from the lowercased enum name, and the percentage is
                // the change from 1, so 0.8 shows as -20.00%.
                stringBuilder.AppendFormat("<color=#8dccff>  {0} $se_damagemodifier_ah:</color> <color=orange>{1}%</color>\n", "$skill_" + m_modifyAttackSkill.ToString().ToLower(), ((m_attackDamageModifier - 1f) * 100f).ToString("F2"));
            }
            if (m_tickInterval != 0f)
            {
                stringBuilder.AppendFormat("<color=#8dccff>  $se_tickinterval_ah:</color> <color=orange>{0}s</color>\n", m_tickInterval.ToString());
            }
            if (m_healthRegenMultiplier != 1f)
            {
                // The "+0;-0" format rounds to a whole number with a sign, so 1.5 shows as +50%
                // and 0.75 as -25%.
                stringBuilder.AppendFormat("<color=#8dccff>  $item_healthregen:</color> <color=orange>{0}%</color>\n", ((m_healthRegenMultiplier - 1f) * 100f).ToString("+0;-0"));
            }
            if (m_staminaRegenMultiplier != 1f)
            {
                stringBuilder.AppendFormat("<color=#8dccff>  $item_staminaregen:</color> <color=orange>{0}%</color>\n", ((m_staminaRegenMultiplier - 1f) * 100f).ToString("+0;-0"));
            }
            if (m_eitrRegenMultiplier != 1f)
            {
                stringBuilder.AppendFormat("<color=#8dccff>  $item_eitrregen:</color> <color=orange>{0}%</color>\n", ((m_eitrRegenMultiplier - 1f) * 100f).ToString("+0;-0"));
            }
            if (m_speedModifier != 0f)
            {
                // The speed modifier is already a fraction, so -0.3 shows as -30%.
                stringBuilder.AppendFormat("<color=#8dccff>  $item_movement_modifier:</color> <color=orange>{0}%</color>\n", (m_speedModifier * 100f).ToString("+0;-0"));
            }
            if (m_damageMods.Count > 0)
            {
                stringBuilder.Append(GetDamageModifiersTooltipString(m_damageMods));
                stringBuilder.Append("\n");
            }
            // Uses the name and tooltip cached in OnEnable, so later changes to the secondary
            // effect do not appear here.
            if (m_displayHiddenTooltip)
            {
                stringBuilder.AppendFormat("\n<color=orange>$se_secondaryTooltip_ah</color>");
                stringBuilder.AppendFormat("\n<color=#00a3ff>{0}</color>\n", hiddenEffectName.ToString());
                stringBuilder.AppendFormat("{0}", hiddenEffectTooltip);
            }
            
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Writes a fortitude heading, a coloured modifier label and a damage type token for each
        /// pair whose modifier is neither Ignore nor Normal. An empty list returns an empty string,
        /// and modifier or type values not named in the switches add no label.
        /// </summary>
        public static string GetDamageModifiersTooltipString(List<HitData.DamageModPair> mods)
        {
            if (mods.Count == 0)
            {
                return "";
            }
            string text = "";
            foreach (HitData.DamageModPair damageModPair in mods)
            {
                if (damageModPair.m_modifier != HitData.DamageModifier.Ignore && damageModPair.m_modifier != HitData.DamageModifier.Normal)
                {
                    text += "  <color=#8dccff>$se_fortitude_ah:</color>";
                    switch (damageModPair.m_modifier)
                    {
                        case HitData.DamageModifier.Immune:
                            text += "\n   <color=#0142bb>$inventory_immune</color><color=#8dccff> VS</color>";
                            break;
                        case HitData.DamageModifier.Resistant:
                            text += "\n   <color=#0059ff>$inventory_resistant</color><color=#8dccff> VS</color>";
                            break;
                        case HitData.DamageModifier.VeryResistant:
                            text += "\n   <color=#004ddd>$inventory_veryresistant</color><color=#8dccff> VS</color>";
                            break;
                        case HitData.DamageModifier.Weak:
                            text += "\n   <color=#ff3800>$inventory_weak</color><color=#8dccff> VS</color>";
                            break;
                        case HitData.DamageModifier.VeryWeak:
                            text += "\n   <color=#d83000>$inventory_veryweak</color><color=#8dccff> VS</color>";
                            break;
                    }
                    text += "  <color=orange>";
                    switch (damageModPair.m_type)
                    {
                        case HitData.DamageType.Blunt:
                            text += "$inventory_blunt";
                            break;
                        case HitData.DamageType.Slash:
                            text += "$inventory_slash";
                            break;
                        case HitData.DamageType.Pierce:
                            text += "$inventory_pierce";
                            break;
                        case HitData.DamageType.Chop:
                            text += "$inventory_chop";
                            break;
                        case HitData.DamageType.Pickaxe:
                            text += "$inventory_pickaxe";
                            break;
                        case HitData.DamageType.Fire:
                            text += "$inventory_fire";
                            break;
                        case HitData.DamageType.Frost:
                            text += "$inventory_frost";
                            break;
                        case HitData.DamageType.Lightning:
                            text += "$inventory_lightning";
                            break;
                        case HitData.DamageType.Poison:
                            text += "$inventory_poison";
                            break;
                        case HitData.DamageType.Spirit:
                            text += "$inventory_spirit";
                            break;
                    }
                    text += "</color>";
                }
            }
            return text;
        }

        /// <summary>
        /// Acts only when m_useSEManLevelValues is set. The fraction is then item level × skill
        /// level × m_skillDamageModifier, so item level 2 and skill level 10 at 0.05 give 1.0, and
        /// the base SetLevel is called. Otherwise the call is ignored and the level from
        /// SetAttacker stands.
        /// </summary>
        public override void SetLevel(int itemLevel, float skillLevel)
        {
            if (m_useSEManLevelValues) {            
                m_damageModifier = itemLevel * skillLevel * m_skillDamageModifier;
                if (m_enableLogging)
                {
                    Debug.Log("Damage Modifier = " + m_damageModifier);
                } 
                // Writes to the in-game console on every call in this branch, whatever the value
                // of m_enableLogging.
                Terminal.Log($"Infection setting itemlevel: {itemLevel} = itemlevel: {m_itemLevel}, skilllevel: {skillLevel} = itemLevelDamageModifier: {m_skillDamageModifier}");
                base.SetLevel(itemLevel, skillLevel);
            }  
        }        
    }
}
