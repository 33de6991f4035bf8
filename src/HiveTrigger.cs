/*
 * Sends the player to TeleportPoint and sets their location type when they enter the trigger.
 * Terrain drawing is restored and the cave flag cleared when they leave it. The HUD object's label
 * is driven through named messages: it shows the entrance at start, then an infested exit, then a
 * cleared exit. HiveCleared is the one step that also turns the teleport off, by disabling the
 * collider.
 */
using UnityEngine;

public class HiveTrigger : MonoBehaviour {
	public int HiveID;
	public Transform TeleportPoint;
	public LocationType TeleportLocation;

	public GameObject HUD;

	public bool Cleared;
	public Collider HiveTriggercollider;

	// Use this for initialization
	public void Start () 
	{
			// RequireReceiver makes Unity log an error when nothing on the HUD object handles the
			// message, so the HUD must carry these three handlers.
			HUD.SendMessage("SetHUDState", HUDState.MAP, SendMessageOptions.RequireReceiver);
			HUD.SendMessage("SetHUDText", "HIVE ENTRANCE", SendMessageOptions.RequireReceiver);
			HUD.SendMessage("SetAdditionalData", HUDAdditionalData.NONE, SendMessageOptions.RequireReceiver);
			HiveTriggercollider = GetComponent<Collider>();
	}
	
	public void OnTriggerEnter(Collider other) 
	{
		// Only the player's own transform triggers the teleport; any other collider entering is
		// ignored.
		if (other.transform == Player.Transform)
		{
			PlayerControl.Me.TeleportToPosition(TeleportPoint.position, TeleportPoint.rotation, -1);
			Player.LocationType = TeleportLocation;
		}
	}
	
	public void OnTriggerExit(Collider other) 
	{
		if (other.transform == Player.Transform)
		{
			new MessageExitCave();
			Player.IsInCave = false;

			foreach (Terrain terrain in Terrain.activeTerrains)
			{
				terrain.drawHeightmap = true;
				terrain.drawTreesAndFoliage = true;
			}
		}
	}

	public void OuterTriggerEnter()
	{

	}

	public void OuterTriggerExit()
	{

	}

	/// <summary>
	/// Only changes the HUD; the collider stays enabled, so entering still teleports.
	/// </summary>
	public void SetHiveExit()
	{
		HUD.SendMessage("SetHUDText", "HIVE EXIT\nstatus: INFESTED", SendMessageOptions.RequireReceiver);
		HUD.SendMessage("SetAdditionalData", HUDAdditionalData.NONE, SendMessageOptions.RequireReceiver);
		HUD.SendMessage("SetHUDState", HUDState.OFFENSE, SendMessageOptions.RequireReceiver);
	}

	public void SetHiveCleared()
	{
		HUD.SendMessage("SetHUDText", "HIVE EXIT\nstatus: CLEARED", SendMessageOptions.RequireReceiver);
		HUD.SendMessage("SetAdditionalData", HUDAdditionalData.NONE, SendMessageOptions.RequireReceiver);
		HUD.SendMessage("SetHUDState", HUDState.NORMAL, SendMessageOptions.RequireReceiver);
	}

	public void HiveCleared()
	{
		// With the collider disabled, OnTriggerEnter and OnTriggerExit no longer fire, so the hive
		// stops teleporting. Unlike SetHiveCleared, this also switches the HUD's extra data to the
		// minimap.
		HiveTriggercollider.enabled = false;
		Cleared = true;
		HUD.SendMessage("SetHUDText", "HIVE EXIT\nstatus: CLEARED", SendMessageOptions.RequireReceiver);
		HUD.SendMessage("SetAdditionalData", HUDAdditionalData.MINIMAP, SendMessageOptions.RequireReceiver);
		HUD.SendMessage("SetHUDState", HUDState.NORMAL, SendMessageOptions.RequireReceiver);
	}
}
