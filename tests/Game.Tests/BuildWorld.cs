using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Helpers for the building jobs: a local game with the player in control, the HUD's popups, the
// inventory, the build mini-game, structures spawned as the build completion spawns them, and the
// local save file of the world's structures.
public static class BuildWorld
{
	// A local game with a new local avatar (local saves give every avatar the ID 1), run until the
	// player stands on the ground in control.
	public static void Play(AvatarSettings avatar = null)
	{
		LevelWorld.LaunchLocal(avatar ?? new AvatarSettings(1, "Ana"));
		Assert.True(LevelWorld.RunUntil(() => Player.Transform != null && Player.InputState == InputState.InPlayerControl, 30f));
		StandIn.Run(8f);
	}

	// The texts of the popups and centre messages the HUD shows now.
	public static List<string> Popups()
	{
		return PlayerGUI.Me.popupContainer.GetComponentsInChildren<PopupMessage>()
			.SelectMany(p => new[] { p.text.text, p.textDetail != null ? p.textDetail.text : null })
			.Where(t => !string.IsNullOrEmpty(t)).ToList();
	}

	public static void Give(string type, int amount)
	{
		Assert.True(PlayerInventory.Me.AddInventory(type, amount, false));
	}

	public static int Count(string type)
	{
		return PlayerInventory.Me.GetBuildReport(new[] { new ItemPair(type, 1) })[0];
	}

	// A press of a button for one frame.
	public static void Press(string button)
	{
		AroundWorld.Press(button);
	}

	// The build mini-game: hold Activate for the given time, then wait for the result.
	public static void PlayMiniGame(float hold)
	{
		StandIn.SetButton("Activate", true);
		StandIn.Run(hold);
		StandIn.SetButton("Activate", false);
		StandIn.Run(2f);
	}

	// Opens the character menu at a build tab ("StructuresTab", "UtilitiesTab", "FurnitureTab")
	// and gives its buttons in their order.
	public static List<UIBuildHint> OpenBuildTab(string tab)
	{
		if (!PlayerGUI.Me.isInCharacterMenu)
		{
			PlayerGUI.Me.CharacterMenu();
			StandIn.Run(1f);
		}
		var buildTab = PlayerGUI.Me.characterMenu.transform.Find(tab).GetComponent<BuildTab>();
		buildTab.Activate();
		StandIn.Step(StandIn.FrameTime);
		return buildTab.content.GetComponentsInChildren<UIBuildHint>().ToList();
	}

	// A utility of the Utilities tab, placed ahead and built with the mini-game.
	public static void BuildUtility(string title)
	{
		OpenBuildTab("UtilitiesTab").Single(b => b.title == title).ActivateBuildObject();
		StandIn.Run(1f);
		Press("Activate");
		PlayMiniGame(0.1f);
	}

	// A structure or utility as a finished build spawns it (God's RPC to the master), owned by
	// this player; null if nothing came.
	public static StructureObject SpawnStructure(string type, Vector3 position, float percentage = 1f, bool utility = false)
	{
		Transform parent = utility ? World.UtilityParent : World.StructureParent;
		var before = parent.GetComponentsInChildren<StructureObject>().ToList();
		if (utility) God.Me.SpawnNewPersistantUtilityObject(type, position, Quaternion.identity, percentage);
		else God.Me.SpawnNewPersistantStructureObject(type, position, Quaternion.identity, percentage);
		StandIn.Step(StandIn.FrameTime);
		return parent.GetComponentsInChildren<StructureObject>().FirstOrDefault(s => !before.Contains(s));
	}

	// Where the player stands, flat on the ground, plus an offset.
	public static Vector3 Ahead(float x, float z)
	{
		Vector3 p = Player.Transform.position;
		return new Vector3(Mathf.Round(p.x) + x, 0f, Mathf.Round(p.z) + z);
	}

	// Moves the player to a point and lets the triggers and the ground check see it.
	public static void Walk(Vector3 position, float seconds = 0.5f)
	{
		Player.Transform.position = position;
		Player.Transform.GetComponent<Rigidbody>().velocity = Vector3.zero;
		StandIn.Run(seconds);
	}

	// The local save file of the world's "Structures", "Utilities" or "Furniture".
	public static string Saved(string kind)
	{
		string path = LocalSaveLoadUtility.saveDirectory + "/" + UserStats.Name + "/" + World.CurrentWorld.locationName + "/" + kind + ".txt";
		return File.Exists(path) ? File.ReadAllText(path) : string.Empty;
	}

	// Chooses an option of an interactable's menu: its message goes to the target, as the
	// interaction menu sends it.
	public static void Choose(IInteractable target, string option)
	{
		MenuOption chosen = target.interactOptions.Single(o => o.menuName == option);
		target.messageObject.SendMessage(chosen.msgName);
		StandIn.Step(StandIn.FrameTime);
	}

	public static string[] Options(IInteractable target)
	{
		return target.interactOptions.Select(o => o.menuName).ToArray();
	}

	public static DamagePacket Hit(GameObject target, int damage, ulong avatarID, uint colonyID = 0)
	{
		return new DamagePacket(true, target, null, damage, target.transform.position, Vector3.up, Vector3.forward, avatarID, colonyID);
	}
}
