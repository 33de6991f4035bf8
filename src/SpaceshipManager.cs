/*
 * Boards and unboards the local player. EnterVehicle stops collisions between player and hull,
 * moves the player into the cockpit, announces the player through SyncVehicle and enables itself
 * and the SpaceshipControl; ExitVehicle reverses each step, drops the player at the exit point and
 * saves through a DatabaseVehicle when one is present.
 */
using UnityEngine;

public class SpaceshipManager : MonoBehaviour 
{
	public SpaceshipControl spaceshipControl;
	public SyncVehicle sync;
	public Collider enterTrigger;
	public Transform playerExitTarget;
	public Transform playerCockpitTarget;
	public Collider collisionObject;
	public bool isBoarded = false;

	public void Start() 
	{
		// Both components stay off until a player boards.
		spaceshipControl.enabled = false;
		enabled = false;
	}
	
	public void EnterVehicle() 
	{
		enterTrigger.enabled = false;
		isBoarded = true;
		// Collisions with the hull are switched off before the teleport, so the player can be
		// placed in the cockpit inside it; this only happens while both colliders are enabled.
		if(collisionObject.enabled && PlayerControl.Me.GetComponent<Collider>().enabled)
		{
			Physics.IgnoreCollision(PlayerControl.Me.GetComponent<Collider>(), collisionObject, true);
		}
		PlayerControl.Me.TeleportToPosition(playerCockpitTarget.position, playerCockpitTarget.rotation, GetComponent<PhotonView>().viewID);
		sync.PlayerEnterVehicle(Player.PhotonOwnerId);
		spaceshipControl.enabled = true;		
		enabled = true;
	}

	public void ExitVehicle() 
	{
		enterTrigger.enabled = true;
		isBoarded = false;
		if(collisionObject.enabled && PlayerControl.Me.GetComponent<Collider>().enabled)
		{
			Physics.IgnoreCollision(PlayerControl.Me.GetComponent<Collider>(), collisionObject, false);
		}
		PlayerControl.Me.TeleportToPosition(playerExitTarget.position, playerExitTarget.rotation, -1);

		DatabaseVehicle database = GetComponent<DatabaseVehicle>();
		if(database != null)
		{
			database.UpdateDatabaseVehicle();
		}

		sync.PlayerExitVehicle(Player.PhotonOwnerId);
		spaceshipControl.enabled = false;
		enabled = false;
	}
}
