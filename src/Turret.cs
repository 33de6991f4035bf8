/*
 * Each frame, points every configured part straight at one target, then lets that part's rotation
 * limit clamp the result.
 */
using UnityEngine;

public class Turret : MonoBehaviour
{
    public Transform target;
    public Part[] parts;

    void Update()
    {
        foreach (Part part in parts)
            part.AimAt(target);
    }

    [System.Serializable]
    public class Part
    {
        public Transform transform;

        RootMotion.FinalIK.RotationLimit rotationLimit;

        public void AimAt(Transform target)
        {
            transform.LookAt(target.position, transform.up);
            if (rotationLimit == null)
            {
                rotationLimit = transform.GetComponent<RootMotion.FinalIK.RotationLimit>();
                // Disabled once so the limit runs only through Apply, right after LookAt.
                rotationLimit.Disable();
            }
            rotationLimit.Apply();
        }
    }
}
