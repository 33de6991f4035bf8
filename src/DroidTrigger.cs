/*
 * Keeps a steering controller's list of nearby flockmates in step with this sphere trigger. When a
 * collider with the flocking tag and its own DroidTrigger enters or leaves, that trigger's
 * steering controller transform is added to or removed from this controller's list.
 */
using UnityEngine;

[RequireComponent(typeof (SphereCollider))]
public class DroidTrigger : MonoBehaviour
{
    public RepairDroidController droid;
    public SteeringBehaviours steerController;

    /// <summary>
    /// When someone enters the trigger
    /// </summary>
    /// <param name="other"></param>
    void OnTriggerEnter (Collider other)
    {
        if (other.CompareTag(steerController.flockingTag))
        {
            if (other.GetComponent<DroidTrigger>() != null)
            {
                // Registers the other droid's steering transform, not the collider's, so exits
                // remove the same entry.
                steerController.AddToNearbyCharactersList(other.GetComponent<DroidTrigger>().steerController.transform);
            }
        }
    }

    /// <summary>
    /// When someone exits the trigger
    /// </summary>
    /// <param name="other"></param>
    void OnTriggerExit (Collider other)
    {
        if (other.CompareTag(steerController.flockingTag))
        {
            if (other.GetComponent<DroidTrigger>() != null)
            {
                steerController.RemoveFromNearbyCharactersList(other.GetComponent<DroidTrigger>().steerController.transform);
            }
        }
    }
}
