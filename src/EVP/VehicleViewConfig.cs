/*
 * Holds Inspector-set camera view settings for a vehicle, such as look-at point, driver view,
 * distances, heights and damping, with no logic of its own.
 */
using UnityEngine;

namespace EVP
{
    public class VehicleViewConfig : MonoBehaviour
    {
        public Transform lookAtPoint;
        public Transform driverView;
        public float viewMinHeight;
        public float viewDistance = 10f;
        public float viewHeight = 3.5f;
        public float viewDamping = 3f;
        public float viewMinDistance = 3.8f;
    }
}
