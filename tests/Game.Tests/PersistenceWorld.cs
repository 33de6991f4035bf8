using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

// Helpers for the world jobs (saves, transitions, regions, respawn): entering a game from the main
// menu as the player does, building and dropping things, what the world and the HUD show.
public static class PersistenceWorld
{
	public const string Avatar = "Ana";

	// The menu's way into a game with a new avatar: local single player launches the universe
	// settings; the online campaign saves the avatar to the backend and joins the "Osiris"
	// universe (the server list's choice) on the avatar's planet.
	public static void StartNewGame(MainMenu menu, string mode)
	{
		menu.BringInGameMode(mode);
		if (mode == "OnlineCampaign")
		{
			MenuWorld.Until(() => menu.CustomizePlayerPanel.activeSelf, "avatar creation");
			MenuWorld.CreateAvatar(Avatar);
			MenuWorld.Until(() => menu.ExplorePanel.activeSelf, "the saved avatar");
			MultiplayerController.Me.universe = LevelWorld.Universe;
			menu.JoinServer();
		}
		else
		{
			MenuWorld.CreateAvatar(Avatar);
			menu.UniverseOptionsPanel.GetComponent<UniverseOptionsManager>().Launch();
		}
		WaitForPlayer();
	}

	// Back in the menu: choose the saved avatar and play it again.
	public static void ContinueGame(string mode)
	{
		MainMenu menu = MainMenu.Me;
		menu.BringInLogin();
		StandIn.Step(StandIn.FrameTime);
		menu.BringInGameMode(mode);
		MenuWorld.Until(() => MenuWorld.Find<AvatarSelection>() != null, "the avatar list");
		MenuWorld.Find<AvatarSelection>().SelectAvatar();
		menu.SelectPlayer();
		if (mode == "OnlineCampaign")
		{
			menu.JoinServer();
		}
		else
		{
			MenuWorld.Find<UniverseOptionsManager>().Launch();
		}
		WaitForPlayer();
	}

	// The level loads, the world is populated and the player spawns; the opening shot ends.
	public static void WaitForPlayer()
	{
		MenuWorld.Until(() => Player.Transform != null, "the player");
		StandIn.Run(8f);
	}

	// The pause menu's "quit to main menu", confirmed.
	public static void QuitToMainMenu()
	{
		PlayerGUI.Me.ConfirmQuitToMainMenu();
		MenuWorld.Until(() => SceneManager.GetActiveScene().name == "MainMenu" && MainMenu.Me != null, "the main menu");
	}

	// Where BuildAround drops its item, from the point it builds around.
	public static readonly Vector3 DropPoint = new Vector3(4f, 1f, 8f);

	// One of each thing a world keeps, built, parked or dropped around the point, as the build
	// menu, a vehicle bay and the inventory do it through God.
	public static void BuildAround(Vector3 at)
	{
		God.Me.SpawnNewPersistantStructureObject("InflatableDome", at, Quaternion.identity, 1f);
		God.Me.SpawnNewPersistantUtilityObject("Beacon", at + new Vector3(8f, 0f, 0f), Quaternion.Euler(0f, 45f, 0f), 1f);
		God.Me.SpawnNewPersistantFurnitureObject("Oxygenator", at + new Vector3(-8f, 0f, 0f), Quaternion.identity, 1f);
		God.Me.SpawnNewVehicleSceneObject("Rover", at + new Vector3(0f, 0f, -12f), Quaternion.Euler(0f, 90f, 0f));
		God.Me.SpawnNewItem("InflatableDomeKit", at + DropPoint, Quaternion.identity, 1);
	}

	// What the world holds under its parents that it keeps: "Parent/type (x, z) yaw"; items, which
	// roll away where they are thrown, by type and count only.
	public static List<string> WorldObjects()
	{
		var found = new List<string>();
		foreach (var b in World.StructureParent.GetComponentsInChildren<StructureObject>()) found.Add(Describe("Structures", b.type, b.transform));
		foreach (var b in World.UtilityParent.GetComponentsInChildren<StructureObject>().Where(s => s.isUtilityObject)) found.Add(Describe("Utilities", b.type, b.transform));
		foreach (var b in World.FurnitureParent.GetComponentsInChildren<Furniture>()) found.Add(Describe("Furniture", b.type, b.transform));
		foreach (var v in World.VehicleParent.GetComponentsInChildren<DatabaseVehicle>()) found.Add(Describe("Vehicles", v.type, v.transform));
		foreach (var p in Pickups()) found.Add("Pickups/" + p.info.type + " x" + p.info.amount);
		found.Sort(StringComparer.Ordinal);
		return found;
	}

	// The items lying in the world that are kept.
	public static List<InventoryPickup> Pickups()
	{
		return World.PickupParent.GetComponentsInChildren<InventoryPickup>().Where(p => p.info.persistant).ToList();
	}

	static string Describe(string parent, string type, Transform t)
	{
		return string.Format("{0}/{1} ({2:F1}, {3:F1}) {4:F0}", parent, type, t.position.x, t.position.z, t.eulerAngles.y);
	}

	// The popup messages the HUD shows now.
	public static List<string> Popups()
	{
		return UnityEngine.Object.FindObjectsOfType<PopupMessage>().Select(p => p.text.text).ToList();
	}

	// Runs frames (for at most 10 s of wall time, as a web request may answer) until the HUD
	// shows the popup; true if it did.
	public static bool SawPopup(string text, float seconds)
	{
		var clock = System.Diagnostics.Stopwatch.StartNew();
		for (float t = 0f; t < seconds && clock.Elapsed.TotalSeconds < 10; t += StandIn.FrameTime)
		{
			if (Popups().Contains(text)) return true;
			StandIn.Step(StandIn.FrameTime);
			System.Threading.Thread.Sleep(1);
		}
		return Popups().Contains(text);
	}

	public static float Flat(Vector3 a, Vector3 b)
	{
		return Vector3.Distance(new Vector3(a.x, 0f, a.z), new Vector3(b.x, 0f, b.z));
	}
}
