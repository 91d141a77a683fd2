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

		private int m_statusEffectHash;

		// Use this for initialization
		private void Start()
		{
			m_character = GetComponent<Character>();

			// apply to character
			if (m_character)
			{
				var character = m_character;
				var name = m_bossStatusEffect.name;

				bool seApplied = character.GetSEMan().HaveStatusEffect(name.ToString());

				var tBefore = character.GetHealthPercentage();
				var maxHealth = character.GetMaxHealth();

				if (!seApplied)
				{
					m_statusEffectHash = m_bossStatusEffect.name.GetStableHashCode();
					character.GetSEMan().AddStatusEffect(m_statusEffectHash);

					if (tBefore <= 1f) {
						character.Heal(maxHealth);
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
