using System;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

// Helpers for the weapon and HUD jobs: a returning avatar with its saved inventory in the level,
// presses that last one frame, aiming the view at a collider, a droid to look at or shoot, and the
// popups shown.
public static class CombatWorld
{
	public const string Scene = "Debug_PlanetSurface";
	public static readonly Vector3 Spawn = new Vector3(-1590f, 0f, 2910f);

	// A local avatar (as the menu makes one) that last stood at Spawn carrying these items
	// ("slot|type|amount|durability|storage;" as the inventory saves them: 100 and up are the
	// equip slots, 0 and up the backpack), playing in first person.
	public static string Launch(string inventory)
	{
		PlayerPrefs.SetInt("Preference:ControlType", 0);
		var avatar = new AvatarSettings(1, "Rook");
		avatar.SetLastPlayedLocation(LevelWorld.Universe + "_" + Scene, Spawn, Quaternion.identity, true);
		avatar.profile.inventory = inventory;
		return LevelWorld.Log(() =>
		{
			LevelWorld.LaunchLocal(avatar);
			if (!LevelWorld.RunUntil(() => Player.Transform != null, 30f)) throw new Exception("The player did not spawn");
			StandIn.Run(2f);
		});
	}

	public static void Press(KeyCode key)
	{
		AroundWorld.Press(key);
	}

	public static void Press(string action)
	{
		AroundWorld.Press(action);
	}

	// Takes the equip slot's weapon in hand and waits until it is at the ready.
	public static PlayerWeapon Wield(KeyCode slotKey)
	{
		Press(slotKey);
		StandIn.Run(1f);
		return PlayerWeaponController.Me.currentWeapon;
	}

	// The point this far straight ahead of the player at the height of its eyes.
	public static Vector3 Ahead(float distance)
	{
		return Player.Camera.transform.position + Player.Transform.forward * distance;
	}

	// Tilts the view with the mouse until it rests on the collider; the point it looks at.
	public static Vector3 AimAt(Collider target)
	{
		RaycastHit hit = new RaycastHit();
		LevelWorld.RunUntil(() =>
		{
			Transform view = Player.Camera.transform;
			bool on = Physics.Raycast(view.position, view.forward, out hit, 100f) && hit.collider == target;
			float above = target.bounds.center.y - (view.position + view.forward * Vector3.Distance(view.position, target.bounds.center)).y;
			StandIn.SetAxis("Mouse Look Vertical", on ? 0f : Mathf.Sign(above) * 0.02f);
			return on;
		}, 5f);
		StandIn.SetAxis("Mouse Look Vertical", 0f);
		StandIn.Run(0.2f);
		return hit.point;
	}

	// A droid of that avatar hovering this far ahead of the player.
	public static DroidHealth DroidAhead(float distance, ulong owner = 2, string ownerName = "Vega")
	{
		God.Me.InstantiateDroid("RepairDroid", Ahead(distance), Quaternion.identity, owner, 0, ownerName, AvatarFaction.OUTLANDER);
		DroidHealth droid = Object.FindObjectsOfType<DroidHealth>().Last(d => d.avatarID == owner);
		StandIn.Run(0.5f);
		return droid;
	}

	public static string[] Popups()
	{
		return Object.FindObjectsOfType<PopupMessage>().Select(p => p.text.text).ToArray();
	}
}
