/*
 * Gives the character on this object a boss status effect at start, unless one of that name is
 * already active, then heals it by its maximum health.
 */
using UnityEngine;
using Valheim;
using Jotunn.Configs;
using Jotunn.Entities;
using Jotunn.Extensions;
using Jotunn.Managers;
using Jotunn.Utils;



namespace DalvoRa
{
	[RequireComponent(typeof(Character))]
	public class BossStage_BossObject_HS : MonoBehaviour
	{
		public StatusEffect m_bossStatusEffect;

		private Character m_character;

		/// <summary>
		/// Set only when this component adds the effect.
		/// </summary>
		private int m_statusEffectHash;

		// Use this for initialization
		private void Start()
		{
			m_character = GetComponent<Character>();

			// apply to character
			if (m_character)
			{
				bool seApplied = m_character.GetSEMan().HaveStatusEffect(m_bossStatusEffect.name);

				// Health is read before the effect is added, so the heal uses the earlier maximum.
				var healthPercentageBefore = m_character.GetHealthPercentage();
				var maxHealth = m_character.GetMaxHealth();

				if (!seApplied)
				{
					m_statusEffectHash = m_bossStatusEffect.name.GetStableHashCode();
					m_character.GetSEMan().AddStatusEffect(m_statusEffectHash);

					if (healthPercentageBefore <= 1f) {
						m_character.Heal(maxHealth);
					}
				}
			}

		}

		// Update is called once per frame
		private void Update()
		{

		}
	}
}
