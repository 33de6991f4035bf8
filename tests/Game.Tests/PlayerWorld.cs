using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

// Helpers for the jobs of the spawned player: a local game launched from the menu's hand-over and
// run until the player stands in the level, and a pressurised dome to stand in.
public static class PlayerWorld
{
	public static readonly Vector3 StandingPoint = new Vector3(-1590f, 0f, 2910f);

	// A returning avatar (its first play is over: no crash-site opening, its chosen view applies)
	// spawned in the level and left to settle on the ground.
	public static void Spawn(AvatarSettings avatar = null)
	{
		avatar = avatar ?? new AvatarSettings(0, "Rook");
		avatar.SetLastPlayedLocation(LevelWorld.Universe + "_Debug_PlanetSurface", StandingPoint, Quaternion.identity, true);
		LevelWorld.LaunchLocal(avatar);
		if (!LevelWorld.RunUntil(() => Player.Transform != null, 30f))
			throw new InvalidOperationException("the player did not spawn");
		StandIn.Run(3f);
	}

	// An online campaign game as the menu starts one (the backend must be up): the signed-in user
	// makes a new avatar, joins the first server of the list and the player spawns in its level.
	public static void SpawnOnline(string avatarName = "Ana")
	{
		MainMenu menu = MenuWorld.Load();
		StandIn.Run(0.1f);
		menu.BringInGameMode("OnlineCampaign");
		MenuWorld.Until(() => menu.CustomizePlayerPanel.activeSelf, "avatar creation");
		MenuWorld.CreateAvatar(avatarName);
		MenuWorld.Until(() => menu.ExplorePanel.activeSelf, "the server list");
		StandIn.Step(StandIn.FrameTime);
		ServerManager servers = menu.ExplorePanel.GetComponent<ServerManager>();
		servers.serverListContainer.GetComponentsInChildren<NetworkRoomButton>().Single(r => r.roomName == "Server1").SelectRoom();
		menu.JoinServer();
		if (!LevelWorld.RunUntil(() => Player.Transform != null, 30f))
			throw new InvalidOperationException("the player did not spawn");
		StandIn.Run(3f);
	}

	// The distance walked over the ground.
	public static float Flat(Vector3 a, Vector3 b)
	{
		return Vector3.Distance(new Vector3(a.x, 0f, a.z), new Vector3(b.x, 0f, b.z));
	}

	// A pressurised inflatable dome whose floor (on the structures' layer, 5 cm above the ground)
	// is centred at the point.
	public static StructureObject Dome(Vector3 at)
	{
		var go = new GameObject("InflatableDome");
		go.layer = LayerMask.NameToLayer("Structure");
		go.transform.position = at;
		var floor = go.AddComponent<BoxCollider>();
		floor.size = new Vector3(10f, 0.1f, 10f);
		var dome = go.AddComponent<StructureObject>();
		dome.type = "InflatableDome";
		dome.pressurized = true;
		dome.structureFragment = new StructureFragment[0];
		dome.structureDoor = new StructureDoor[0];
		dome.pressurizedSegment = new StructureObject.PressurizedSegment
		{
			flashRenderers = new FlashRenderer[0],
			pressurizedFragments = new StructureFragment[0],
			pressureRelatedGameObjects = new StructureObject.PressurizedSegment.StructureMessager[0],
			pressureRelatedTriggers = new Collider[0],
		};
		return dome;
	}

	// The popup messages on the player's HUD now, oldest first.
	public static string[] Popups()
	{
		return PlayerGUI.Me.popupContainer.GetComponentsInChildren<PopupMessage>().Select(p => p.text.text).ToArray();
	}

	// The second lines of the popup messages now (a centre message's detail).
	public static string[] PopupDetails()
	{
		return PlayerGUI.Me.popupContainer.GetComponentsInChildren<PopupMessage>().Select(p => p.textDetail.text).ToArray();
	}

	// The texts of the vital warnings that show on the HUD.
	public static string[] VitalWarnings()
	{
		return PlayerGUI.Me.vitalWarnings.Where(w => w.textComponent.gameObject.activeSelf).Select(w => w.textComponent.text).ToArray();
	}

	// A station beside the player that fills oxygen and thirst, then needs a minute before it
	// works again; its panel shows what it gives and when it is ready.
	public static PlayerReplenishTrigger Station()
	{
		var go = new GameObject("ReplenishStation");
		go.transform.position = Player.Transform.position + Player.Transform.forward;
		var station = go.AddComponent<PlayerReplenishTrigger>();
		var panel = new GameObject("Panel");
		panel.transform.SetParent(go.transform, false);
		panel.SetActive(false);
		station.worldSpaceUI = panel;
		station.textDetails = new GameObject("Details").AddComponent<Text>();
		station.textStatus = new GameObject("Status").AddComponent<Text>();
		station.textDetails.transform.SetParent(panel.transform, false);
		station.textStatus.transform.SetParent(panel.transform, false);
		station.replenishFreshOxygen = true;
		station.fillFreshOxygenCompletely = true;
		station.freshOxygenReplenishAmount = 99;
		station.replenishThirst = true;
		station.thirstReplenishAmount = 20;
		station.delayOnTrigger = true;
		station.delayBeforeReactivation = 60;
		station.enabled = false;
		return station;
	}
}
