/*
 * Spins this object every frame by rotateVector scaled by frame time, so the vector's components
 * are degrees per second, about either its own axes or the world axes.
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
    public class GFXRotation_HS : MonoBehaviour
    {
        public enum spaceEnum
        {
            Local,
            World
        };

        public spaceEnum rotateSpace;
        [Header("Rotate by degrees per second")]
        public Vector3 rotateVector = Vector3.zero;

        void Update()
        {
            if (rotateSpace == spaceEnum.Local) {
                // Rotate without a Space argument turns about local axes.
                transform.Rotate(rotateVector * Time.deltaTime);
            }
            if (rotateSpace == spaceEnum.World)
            {
                transform.Rotate(rotateVector * Time.deltaTime, Space.World);
            }
        }
    }
}
