using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Helpers for the droid and vehicle jobs: a local game with the spawned player, what the HUD's
// popups show, and the things in the world that the droid works on.
public static class MachineWorld
{
	// A local avatar's id, as CreateAvatar gives it.
	public const ulong AvatarID = 1;

	// The avatar's planet with the player spawned and the opening done.
	public static void EnterLevel()
	{
		TestWorld.Reset();
		LevelWorld.LaunchLocal(new AvatarSettings(AvatarID, "Rook"));
		Assert.True(LevelWorld.RunUntil(() => Player.Transform != null, 30f));
		StandIn.Run(5f);
	}

	public static RepairDroidController Droid()
	{
		return World.DroidParent.GetComponentsInChildren<RepairDroidController>().Single();
	}

	// The texts of the popups on the HUD.
	public static List<string> Popups()
	{
		return PlayerGUI.Me.popupContainer.GetComponentsInChildren<PopupMessage>(true).Select(p => p.text.text).ToList();
	}

	public static float Flat(Vector3 a, Vector3 b)
	{
		return Vector3.Distance(new Vector3(a.x, 0f, a.z), new Vector3(b.x, 0f, b.z));
	}

	// Moves the player as a teleport does.
	public static void MovePlayer(Vector3 position, float yaw)
	{
		PlayerControl.Me.TeleportToPosition(position, Quaternion.Euler(0f, yaw, 0f));
		StandIn.Step(StandIn.FrameTime);
	}

	// A menu option of the droid, as the target HUD sends it once its menu is showing.
	public static void Command(RepairDroidController droid, string option)
	{
		PlayerControl.RequestInputControl(InputState.InDynamicMenuControl);
		droid.SendMessage(option);
		PlayerControl.RequestInputControl(InputState.InPlayerControl, true, InputState.InDynamicMenuControl);
		StandIn.Step(StandIn.FrameTime);
	}

	// A structure of the avatar's with one panel (on the Structure layer) at the given health.
	public static StructureFragment Structure(string name, Vector3 position, int hitPoints, bool utility = false)
	{
		var root = new GameObject(name);
		root.transform.position = position;
		root.AddComponent<PhotonView>();
		GameObject panelObject = new GameObject("Panel");
		panelObject.layer = LayerMask.NameToLayer("Structure");
		panelObject.transform.SetParent(root.transform, false);
		panelObject.transform.localPosition = new Vector3(0f, 1.5f, 0f);
		panelObject.AddComponent<BoxCollider>().size = new Vector3(3f, 3f, 0.3f);
		var panel = panelObject.AddComponent<StructureFragment>();
		panel.fragmentVariations = new StructureFragment.FragmentVariation[0];
		panel.maxHitPoints = 10;
		panel.hitPoints = hitPoints;
		panel.seekTargetPosition = new Vector3(0f, -1.5f, -3f);
		panel.targetPositions = new[] { new Vector3(-1f, 0f, -1f), new Vector3(1f, 0f, -1f) };
		panel.targetForwardDirection = Vector3.back;

		var structure = root.AddComponent<StructureObject>();
		structure.type = name;
		structure.isUtilityObject = utility;
		structure.structureFragment = new[] { panel };
		structure.structureDoor = new StructureDoor[0];
		structure.pressurizedSegment = new StructureObject.PressurizedSegment();
		structure.InitializeBuildable(false, 0, AvatarID, 0, "Rook", AvatarFaction.UNE, string.Empty);
		return panel;
	}
}
