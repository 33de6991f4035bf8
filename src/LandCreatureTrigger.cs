/*
 * Routes colliders entering and leaving a creature's sphere trigger into its brain and steering.
 * Player-tagged objects become prey, other creatures with the flocking tag and their own trigger
 * become flocking neighbours via their steering transform, and anything else is checked for a
 * hiding spot. Exit mirrors Enter branch for branch, so each addition has a matching removal.
 */
using UnityEngine;

[RequireComponent (typeof(SphereCollider))]
public class LandCreatureTrigger : MonoBehaviour
{
    public LandCreatureBrain brain;
    public SteeringBehaviours steerController;

    void OnTriggerEnter( Collider other )
    {
        if (other.CompareTag( "Player" ))
        {
            brain.AddNearbyPrey( other.gameObject );
        }
        else if( other.CompareTag(steerController.flockingTag) && other.GetComponent<LandCreatureTrigger>() != null )
        {
            steerController.AddToNearbyCharactersList(other.GetComponent<LandCreatureTrigger>().steerController.transform);
        }else
        {
            HidingSpot hidingSpot = other.GetComponent<HidingSpot>();
            if(hidingSpot != null)
            {
                brain.AddHidingSpot(hidingSpot);
            }
        }
    }

    void OnTriggerExit( Collider other )
    {
        if (other.CompareTag( "Player" ))
        {
            brain.RemoveNearbyPrey( other.gameObject );
        }
        else if (other.CompareTag( steerController.flockingTag ) && other.GetComponent<LandCreatureTrigger>() != null)
        {
            steerController.RemoveFromNearbyCharactersList(other.GetComponent<LandCreatureTrigger>().steerController.transform);
        }else
        {
            HidingSpot hidingSpot = other.GetComponent<HidingSpot>();
            if(hidingSpot != null)
            {
                brain.RemoveHidingSpot(hidingSpot);
            }            
        }
    }
}
