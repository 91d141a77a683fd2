/*
 * Status effect that, every m_pukeInterval seconds, takes one food from the affected player, plays
 * the puke effects if a food was removed, and deals damage scaled by m_itemLevel.
 */
using UnityEngine;
using Valheim;
using Jotunn.Configs;
using Jotunn.Entities;
using Jotunn.Extensions;
using Jotunn.Managers;
using Jotunn.Utils;
using System.IO;

using AssemblyUtils;

namespace Assembly_Cynerel
{
    public class SE_ThrowUp_HS : StatusEffect
    {
        [Header("__Throw Up__")]
        public EffectList m_pukeEffects = new EffectList();
        public float m_pukeInterval = 1f;
        public int m_itemLevel = 1;
        public HitData.DamageTypes m_damagePerTick;
        public HitData.DamageTypes m_tickDamagePerLevel;
        public float m_damageModifier;

        private float m_pukeTimer;

        public override void Setup(Character character)
        {
            base.Setup(character);
        }

        private HitData.DamageTypes GetDamage()
        {
            return GetDamage(m_itemLevel);
        }

        /// <summary>
        /// Damage is the per-tick base plus the per-level amount times the quality, floored at 1,
        /// then scaled by m_damageModifier. For example, base 5, per level 2, quality 3 and
        /// modifier 1 give 11.
        /// </summary>
        private HitData.DamageTypes GetDamage(int itemQuality)
        {
            if (itemQuality <= 1) itemQuality = 1;

            var damage = m_damagePerTick;
            damage.Add(m_tickDamagePerLevel, itemQuality);
            damage.Modify(m_damageModifier);

            return damage;
        }

        public override void UpdateStatusEffect(float dt)
        {
            base.UpdateStatusEffect(dt);
            m_pukeTimer += dt;

            if (m_pukeTimer > m_pukeInterval)
            {
                // Resetting to zero drops any time past the interval, so ticks come slightly less
                // often than each interval.
                m_pukeTimer = 0;

                if ((m_character as Player).RemoveOneFood())
                {
                    m_pukeEffects.Create(m_character.transform.position, m_character.transform.rotation, null, 1f, -1);
                }

                var hitData = new HitData();
                hitData.m_point = m_character.GetCenterPoint();
                hitData.m_damage = GetDamage();
                m_character.ApplyDamage(hitData, true, true);
            }
        }
    }
}
