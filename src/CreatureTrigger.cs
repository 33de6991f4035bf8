using UnityEngine;

[RequireComponent(typeof(SphereCollider))]
public class CreatureTrigger : MonoBehaviour
{
    public LandCreature creature;

    void OnTriggerEnter(Collider other)
    {
        // Only the master client runs target and hiding-spot logic, which keeps creature AI
        // decisions in one place.
        if (!PhotonNetwork.isMasterClient)  //host only
        {
            return;
        }

        if (creature.state == State.Ragdoll)
        {
            //dont do anything else here...
            return;
        }

        //a valid prey...
        if (other.CompareTag("Player"))  
        {
            // A tamed creature never takes a player as prey; while it is not in the
            // UnderPlayerControl state it only notifies the player.
            if (creature.isTamed)
            {
                //if creature is not in tamed state, notify the player
                if (creature.state != State.UnderPlayerControl)
                {
                    other.gameObject.SendMessage("OnEnterTamedCreatureTrigger", creature.gameObject, SendMessageOptions.DontRequireReceiver);
                }
            }
            else if(creature.prey == null)
            {
                creature.AssignPrey(other.gameObject, true);
            }
        }
        else if(creature.hideEnabled)  //add hiding spot
        {
            //add a nearby safespot to safespot list
            HidingSpot newSpot = other.GetComponent<HidingSpot>();

            //if null then ignore the gameObject
            if (newSpot != null)
            {
                creature.AddHidingSpot(newSpot);
            }
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (!PhotonNetwork.isMasterClient) //host only
        {
            return;
        }

        if (creature.state == State.Ragdoll)
        {
            //dont do anything else here...
            return;
        }

        // Leaving does not clear prey, so a chase continues past the trigger radius.
        if (other.CompareTag("Player"))
        {
            if (creature.isTamed)
            {
                //if player exits taming mode, send to owner 
                if (creature.state != State.UnderPlayerControl)
                {
                    other.gameObject.SendMessage("OnExitTamedCreatureTrigger", SendMessageOptions.DontRequireReceiver);
                }
            }
        }
        else if (creature.hideEnabled)  //hide spot 
        {
            //remove a safespot
            HidingSpot newSpot = other.GetComponent<HidingSpot>();

            //if null then ignore the gameObject
            if (newSpot != null)
            {
                creature.RemoveHidingSpot(newSpot);
            }
        }
    }
}
