/*
 * Copies TargetObj's rotation every frame, either as local Euler angles relative to each parent or
 * as world rotation.
 */
using UnityEngine;

public class FollowRotation : MonoBehaviour
{
    public Transform TargetObj;

    public bool localSpace;

    public void Update()
    {
        if (localSpace)
        {
            base.transform.localEulerAngles = TargetObj.localEulerAngles;
        }
        else
        {
            base.transform.rotation = TargetObj.rotation;
        }
    }
}
