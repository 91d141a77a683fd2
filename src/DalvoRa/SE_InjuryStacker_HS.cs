/*
 * Escalates a chain of injury status effects on its host. On each update it rolls against
 * m_hitChance, and on success it adds the stage after the first stage found on the host, or the
 * minor injury when none is present. Stages are looked up by name and added by their cached stable
 * hashes, so OnEnable must run first.
 */
using System;
using BepInEx;
using Jotunn.Extensions;
using UnityEngine;
using UnityEngine.SceneManagement;
using Jotunn.Entities;

namespace DalvoRa
{
    public class SE_InjuryStacker_HS : StatusEffect
    {
        /// <summary>
        /// Percentage for each update's roll; with 25, rolls 1 to 25 escalate.
        /// </summary>
        public int m_hitChance = 25;

        [Header("__Injury Effects__")]
        public string m_minorInjuryEffect;
        public string m_injuryEffect;
        public string m_majorInjuryEffect;
        public string m_criticalInjuryEffect;
        public string m_dyingInjuryEffect;
        public string m_deathEffect;

        private int m_hitRoll;
        /// <summary>
        /// Hashes of the stage names; a stage left empty keeps a hash of 0.
        /// </summary>
        private int m_minorInjuryEffectHash;
        private int m_injuryEffectHash;
        private int m_majorInjuryEffectHash;
        private int m_criticalInjuryEffectHash;
        private int m_dyingInjuryEffectHash;
        private int m_deathEffectHash;
        private float m_addTimer;

     
        private void OnEnable()
        {
            if (!string.IsNullOrEmpty(m_minorInjuryEffect)) {
                m_minorInjuryEffectHash = m_minorInjuryEffect.GetStableHashCode();            
            }
            if (!string.IsNullOrEmpty(m_injuryEffect)) {
                m_injuryEffectHash = m_injuryEffect.GetStableHashCode();
            }
            if (!string.IsNullOrEmpty(m_majorInjuryEffect)) {
                m_majorInjuryEffectHash = m_majorInjuryEffect.GetStableHashCode();
            }
            if (!string.IsNullOrEmpty(m_criticalInjuryEffect)) {
                m_criticalInjuryEffectHash = m_criticalInjuryEffect.GetStableHashCode();
            }
            if (!string.IsNullOrEmpty(m_dyingInjuryEffect)) {
                m_dyingInjuryEffectHash = m_dyingInjuryEffect.GetStableHashCode();
            }
            if (!string.IsNullOrEmpty(m_deathEffect)) {
                m_deathEffectHash = m_deathEffect.GetStableHashCode();
            }
        }

        public override bool CanAdd(Character character)
        {   
            return base.CanAdd(character);
        }

        public override void Setup(Character character)
        {     
            base.Setup(character);
        }

        /// <summary>
        /// The roll happens on every update call, so escalation gets more likely as the number of
        /// updates per second rises. Checks run from minor upward and the first stage found
        /// decides, so a host holding both a minor and a major injury gets the injury stage added,
        /// not the critical one.
        /// </summary>
        public override void UpdateStatusEffect(float dt)
        {
            base.UpdateStatusEffect(dt);
            m_addTimer += dt;

            m_hitRoll = UnityEngine.Random.Range(1, 101);
            if (m_hitRoll > m_hitChance)
            {
                return;
            }
            else
            {
                m_addTimer = 0f;
                if (m_character.GetSEMan().HaveStatusEffect(m_minorInjuryEffect))
                {
                    m_character.GetSEMan().AddStatusEffect(m_injuryEffectHash, true);
                } else if (m_character.GetSEMan().HaveStatusEffect(m_injuryEffect)) {
                    m_character.GetSEMan().AddStatusEffect(m_majorInjuryEffectHash, true);
                } else if (m_character.GetSEMan().HaveStatusEffect(m_majorInjuryEffect)) {
                    m_character.GetSEMan().AddStatusEffect(m_criticalInjuryEffectHash, true);
                } else if (m_character.GetSEMan().HaveStatusEffect(m_criticalInjuryEffect)) {
                    m_character.GetSEMan().AddStatusEffect(m_dyingInjuryEffectHash, true);
                } else if (m_character.GetSEMan().HaveStatusEffect(m_dyingInjuryEffect)) {
                    m_character.GetSEMan().AddStatusEffect(m_deathEffectHash, true);
                } else {
                    // No stage is present, so the chain starts with the minor injury.
                    m_character.GetSEMan().AddStatusEffect(m_minorInjuryEffectHash, true);
                }
            }      
        }
    }
}
