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

	// A vehicle made as the laboratory makes one, 10 m ahead of the player.
	public static VehicleManager Spawn(string type)
	{
		Vector3 at = Player.Transform.position + Player.Transform.forward * 10f;
		God.Me.SpawnNewVehicleSceneObject(type, at, Player.Transform.rotation);
		StandIn.Step(StandIn.FrameTime);
		return World.VehicleParent.GetComponentsInChildren<VehicleManager>().Single(v => v.GetComponent<DatabaseVehicle>().type == type);
	}

	// The speed that the cockpit shows.
	public static float Speed(VehicleManager vehicle)
	{
		return float.Parse(vehicle.vehicleGUI.textSpeed.text);
	}

	public static void Press(string button)
	{
		AroundWorld.Press(button);
	}

	// A structure with one panel (on the Structure layer) of the given size and health, facing
	// -z, owned by the given avatar (the player's by default).
	public static StructureFragment Structure(string name, Vector3 position, int hitPoints, ulong owner = AvatarID, float width = 3f, float height = 3f)
	{
		var root = new GameObject(name);
		root.transform.position = position;
		root.AddComponent<PhotonView>();
		GameObject panelObject = new GameObject("Panel");
		panelObject.layer = LayerMask.NameToLayer("Structure");
		panelObject.transform.SetParent(root.transform, false);
		panelObject.transform.localPosition = new Vector3(0f, height / 2f, 0f);
		panelObject.AddComponent<BoxCollider>().size = new Vector3(width, height, 0.3f);
		var panel = panelObject.AddComponent<StructureFragment>();
		panel.fragmentVariations = new StructureFragment.FragmentVariation[0];
		panel.maxHitPoints = Mathf.Max(10, hitPoints);
		panel.hitPoints = hitPoints;
		panel.seekTargetPosition = new Vector3(0f, -height / 2f, -3f);
		panel.targetPositions = new[] { new Vector3(-1f, 0f, -1f), new Vector3(1f, 0f, -1f) };
		panel.targetForwardDirection = Vector3.back;

		var structure = root.AddComponent<StructureObject>();
		structure.type = name;
		structure.dontSaveToDatabase = true;
		structure.structureFragment = new[] { panel };
		structure.structureDoor = new StructureDoor[0];
		structure.pressurizedSegment = new StructureObject.PressurizedSegment();
		structure.InitializeBuildable(false, 0, owner, 0, owner == AvatarID ? "Rook" : "Vesper", AvatarFaction.UNE, string.Empty);
		return panel;
	}
}
