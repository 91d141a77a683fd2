using System.Linq;
using UnityEngine;

namespace DalvoRa
{
	// Added by BossStage_Controller_HS to each wave creature and boss effect it spawns.
	// Ties this object to the boss whose active BossStage_Controller_HS has the same unique ID.
	public class BossStage_Object_HS : MonoBehaviour
	{
		public int m_spawnedUniqueID;

		public bool m_healsBoss;

		public bool m_killSelf;

		// Touching its own boss: heals it to full, then destroys itself when set to.
		private void OnTriggerEnter(Collider other)
		{
			var character = other.GetComponentInParent<Character>();
			// Only a character carrying a BossStage_Controller_HS with this object's ID counts;
			// other bosses and players pass through untouched.
			if (!character || !character.GetSEMan().GetStatusEffects().OfType<BossStage_Controller_HS>().Any(controller => controller.m_uniqueID == m_spawnedUniqueID))
			{
				return;
			}
			if (m_healsBoss)
			{
				character.Heal(character.GetMaxHealth());
				// m_killSelf only applies when m_healsBoss is set; on its own it never destroys
				// the object.
				if (m_killSelf)
				{
					Destroy(gameObject);
				}
			}
		}
	}
}
