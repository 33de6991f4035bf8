/*
 * Handles the local player boarding and leaving the mech by toggling the entry trigger, the
 * boarded flag, collision between the player and the mech, the player's position, network sync and
 * whether the mech controller runs. Both this component and the controller start disabled and are
 * enabled only from EnterVehicle until ExitVehicle.
 */
using UnityEngine;

public class MechManager : MonoBehaviour
{
    public MechController mechController;
    public SyncVehicle sync;
    public Collider enterTrigger;
    public Transform playerExitTarget;
    public Transform playerCockpitTarget;

    public Collider collisionObject;

    public bool isBoarded = false;

    public void Start()
    {
        mechController.enabled = false;
        enabled = false;
    }

    public void EnterVehicle()
    {
        enterTrigger.enabled = false;
        isBoarded = true;

        // New multiplayer stuff
        if(collisionObject.enabled && PlayerControl.Me.GetComponent<Collider>().enabled)
        {
            // Passing isBoarded turns collision off while the player sits in the cockpit and back
            // on after exit; it changes only when both colliders are enabled.
            Physics.IgnoreCollision(PlayerControl.Me.GetComponent<Collider>(), collisionObject, isBoarded);
        }
        
        // The player is placed at the cockpit and given this vehicle's view ID; on exit -1 is
        // passed instead.
        PlayerControl.Me.TeleportToPosition(playerCockpitTarget.position, playerCockpitTarget.rotation, GetComponent<PhotonView>().viewID);
        sync.PlayerEnterVehicle(Player.PhotonOwnerId);
        mechController.enabled = true;
        enabled = true;
    }

    public void ExitVehicle()
    {
        enterTrigger.enabled = true;
        isBoarded = false;

        // New multiplayer stuff
        if (collisionObject.enabled && PlayerControl.Me.GetComponent<Collider>().enabled)
        {
            Physics.IgnoreCollision(PlayerControl.Me.GetComponent<Collider>(), collisionObject, isBoarded);
        }

        PlayerControl.Me.TeleportToPosition(playerExitTarget.position, playerExitTarget.rotation, -1);

        // Added in to save veh pos
        DatabaseVehicle vehD = GetComponent<DatabaseVehicle>();
        // Only vehicles that carry a DatabaseVehicle component save their state on exit.
        if (vehD != null)
        {
            vehD.UpdateDatabaseVehicle();
        }

        sync.PlayerExitVehicle(Player.PhotonOwnerId);
        mechController.enabled = false;
        enabled = false;
    }
}
