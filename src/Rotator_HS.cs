/*
 * Turns this object by adding x, y and z degrees to its local Euler angles on a timer started on
 * enable and stopped on disable.
 */
using UnityEngine;
using Valheim;
using Jotunn.Configs;
using Jotunn.Entities;
using Jotunn.Extensions;
using Jotunn.Managers;
using Jotunn.Utils;


namespace Assembly_Cynerel
{
    public class Rotator_HS : MonoBehaviour
    {
        public float x = 0;
        public float y = 0;
        public float z = 0;

        void OnEnable()
        {
            // About sixty steps per second.
            InvokeRepeating("Rotate", 0f, 0.0167f);
        }

        void OnDisable()
        {
            CancelInvoke();
        }

        void Rotate()
        {
            transform.localEulerAngles += new Vector3(x, y, z);
        }
    }
}
