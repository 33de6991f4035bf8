/*
 * Moves the local player into and out of the pilot seat and points the player's hand and foot IK
 * at cockpit targets. VehicleManager calls EnterVehicle and ExitVehicle; the passenger seats are
 * only declared here.
 */
using UnityEngine;

public class VehicleSeating : MonoBehaviour 
{
	[System.Serializable]
	public class Pilot
	{
		public Transform player;
		public Transform seatTarget;
		public Transform exitTarget;

		[Header("Player IK")]
		public Transform handRTarget;
		public Transform handLTarget;
		public Transform footRTarget;
		public Transform footLTarget;
	}

	[System.Serializable]
	public class Passenger
	{
		public Transform passenger;
		public Transform seatTarget;
		public Transform exitTarget;
	}

	public Pilot pilot;
	public Passenger[] passenger;

	public void EnterVehicle ()
	{
		#region Player Attachment
		// The seat pose is sent together with the view id of the PhotonView found on this object
		// or a parent.
		PlayerControl.Me.TeleportToPosition (
			pilot.seatTarget.position,
			pilot.seatTarget.rotation,
			this.GetComponentInParent<PhotonView>().viewID);
		#endregion

		#region Player IK
		PlayerIKManager.Me.SetCockpitIK (
			pilot.seatTarget,
			pilot.handRTarget,
			pilot.handLTarget,
			pilot.footRTarget,
			pilot.footLTarget);
		#endregion
		
		// Records who is piloting; ExitVehicle clears it again.
		pilot.player = Player.Transform;
	}

	public void ExitVehicle ()
	{
		#region Player Teleport
		// Places the player at the exit pose and passes -1 where EnterVehicle passed a view id.
		PlayerControl.Me.TeleportToPosition (
			pilot.exitTarget.position,
			pilot.exitTarget.rotation,
			-1);
		#endregion

		pilot.player = null;
	}
}
