/*
 * Data-only Unity component holding a flag, false by default, and a GameObject reference.
 */
using BepInEx;
using Jotunn.Configs;
using Jotunn.Entities;
using Jotunn.Extensions;
using UnityEngine;

namespace Assembly_Cynerel
{
    class OreIdentifier_HS : MonoBehaviour
    {
        public bool m_canBeReset = false;
        /// <summary>
        /// Stays null until assigned in the Inspector or by other code.
        /// </summary>
        public GameObject m_originalPrefab;
    }
}
