/*
 * Spawns one prefab picked at random from a list at this object's spot, once per networked object.
 * Start finds the parent ZNetView and polls DoSpawn each second. Only the owner of a valid view
 * acts, and a ZDO flag keyed by this object's name records the spawn so later loads skip it.
 * Creatures get a rolled level and items a rolled quality.
 */
using System;


using UnityEngine;
using Valheim;
using Jotunn.Configs;
using Jotunn.Entities;
using Jotunn.Extensions;
using Jotunn.Managers;
using Jotunn.Utils;

namespace Assembly_Cynerel
{
    public class RandomSpawner_HS : MonoBehaviour
    {
        private int randomArrayLength = -1;
        public GameObject[] m_prefabList = new GameObject[0];

        [Header("Levels of Monsters or Items")]
        public int m_maxLevel = 3;
        public int m_minLevel = 1;
        public float m_levelupChance = 15f;

        [Header("Spawn settings")]
        public bool m_setPatrolSpawnPoint;

        private ZNetView m_nview;
        private GameObject m_prefab;
        private int selecter;

        private void Start()
        {
            // The length is read once here; the int overload of Random.Range excludes its upper
            // bound, so every index can be picked.
            randomArrayLength = m_prefabList.Length;
            m_nview = GetComponentInParent<ZNetView>();

            if (m_nview == null)
            {
                ZLog.LogWarning("RandomSpawner_HS cant find netview " + gameObject.name);
                return;
            }
            InvokeRepeating(nameof(DoSpawn), 1f, 1f);
        }

        private void DoSpawn()
        {
            // Non-owners keep polling each second until they own a valid view.
            if (m_nview.IsValid() && m_nview.IsOwner())
            {
                // Spawners under the same ZDO need distinct object names, or one flag covers both.
                string spawnedKey = "RandomSpawner_HS_" + gameObject.name;
                if (!m_nview.GetZDO().GetBool(spawnedKey))
                {
                    selecter = UnityEngine.Random.Range(0, randomArrayLength);
                    m_prefab = m_prefabList[selecter];

                    GameObject spawned = UnityEngine.Object.Instantiate(m_prefab, base.transform.position, base.transform.rotation);

                    BaseAI baseAI = spawned.GetComponent<BaseAI>();
                    if (baseAI != null && m_setPatrolSpawnPoint)
                    {
                        baseAI.SetPatrolPoint();
                    }


                    if (m_maxLevel > 1)
                    {
                        Character character = spawned.GetComponent<Character>();
                        if (character)
                        {
                            // Starting at m_minLevel, each pass rolls 0 to 100 and stops once a
                            // roll exceeds m_levelupChance. With min 1, max 3 and chance 15, the
                            // level stays 1 at 85%, becomes 2 at 12.75% and reaches 3 at 2.25%.
                            int i = m_minLevel;
                            for (; i < m_maxLevel; i++)
                            {
                                if (UnityEngine.Random.Range(0f, 100f) > m_levelupChance)
                                {
                                    break;
                                }
                            }

                            // Level 1 is left as the prefab's default.
                            if (i > 1)
                            {
                                character.SetLevel(i);
                            }
                        }
                        else
                        {
                            ItemDrop itemDrop = spawned.GetComponent<ItemDrop>();

                            if (itemDrop)
                            {
                                // Same roll as for creatures, giving item quality instead.
                                int j = m_minLevel;
                                for (; j < m_maxLevel; j++)
                                {
                                    if (UnityEngine.Random.Range(0f, 100f) > m_levelupChance)
                                    {
                                        break;
                                    }
                                }

                                if (j > 1)
                                {
                                    itemDrop.SetQuality(j);
                                }
                            }
                        }
                    }

                    // The flag is set after spawning, and the owner stops polling even when the
                    // flag was already set.
                    m_nview.GetZDO().Set(spawnedKey, true);
                }
                CancelInvoke("DoSpawn");
            }
        }
    }
}
