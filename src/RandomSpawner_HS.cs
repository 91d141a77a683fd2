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
            if (m_nview.IsValid() && m_nview.IsOwner())
            {
                string text = "RandomSpawner_HS_" + gameObject.name;
                if (!m_nview.GetZDO().GetBool(text))
                {
                    selecter = UnityEngine.Random.Range(0, randomArrayLength);
                    m_prefab = m_prefabList[selecter];

                    GameObject gameObject = UnityEngine.Object.Instantiate(m_prefab, base.transform.position, base.transform.rotation);

                    BaseAI component2 = gameObject.GetComponent<BaseAI>();
                    if (component2 != null && m_setPatrolSpawnPoint)
                    {
                        component2.SetPatrolPoint();
                    }


                    int minLevel = m_minLevel;
                    int maxLevel = m_maxLevel;
                    float levelupChance = m_levelupChance;
                    if (maxLevel > 1)
                    {
                        Character component = gameObject.GetComponent<Character>();
                        if ((bool)component)
                        {
                            int i = minLevel;
                            for (; i < maxLevel; i++)
                            {
                                if (UnityEngine.Random.Range(0f, 100f) > levelupChance)
                                {
                                    break;
                                }
                            }

                            if (i > 1)
                            {
                                component.SetLevel(i);
                            }
                        }
                        else
                        {
                            ItemDrop component3 = gameObject.GetComponent<ItemDrop>();

                            if ((bool)component3)
                            {
                                int j = minLevel;
                                for (; j < maxLevel; j++)
                                {
                                    if (UnityEngine.Random.Range(0f, 100f) > levelupChance)
                                    {
                                        break;
                                    }
                                }

                                if (j > 1)
                                {
                                    component3.SetQuality(j);
                                }
                            }
                        }
                    }

                    m_nview.GetZDO().Set(text, true);
                }
                CancelInvoke("DoSpawn");
            }
        }
    }
}
