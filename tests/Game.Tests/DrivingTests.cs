using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static MachineWorld;

// J40: boarding, driving and leaving a vehicle.
public class DrivingTests
{
	[Fact]
	public void TheHovercraftIsBoardedDrivenAndParkedWhereItIsSaved()
	{
		EnterLevel();
		VehicleManager hovercraft = Spawn("Hovercraft");
		StandIn.Run(8f);
		Assert.Contains(hovercraft.interactOptions, o => o.menuName == "Board Vehicle" && o.msgName == "BoardVehicle");

		// The flashlight's state carries over to the headlights.
		Press("Light");
		Assert.True(Player.FlashLightState);
		hovercraft.SendMessage("BoardVehicle");
		Assert.Equal(VehicleState.Hovering, Player.VehicleState);
		Assert.Same(hovercraft.transform, Player.Vehicle);
		Assert.True(hovercraft.vehicleGUI.gameObject.activeInHierarchy);
		Light headlight = hovercraft.vehicleHeadlight.light[0];
		Assert.True(headlight.enabled);
		Assert.Null(hovercraft.interactOptions);
		StandIn.Run(2f);
		Assert.InRange(Vector3.Distance(Player.Transform.position, hovercraft.vehicleSeating.pilot.seatTarget.position), 0f, 0.5f);

		// Forward on the move axis drives it; the cockpit shows the speed and the camera follows.
		Vector3 start = hovercraft.transform.position;
		StandIn.SetAxis("Move Vertical", 1f);
		StandIn.Run(6f);
		float cruising = Speed(hovercraft);
		StandIn.SetButton("Sprint", true);
		StandIn.Run(3f);
		float turbo = Speed(hovercraft);
		StandIn.SetButton("Sprint", false);
		StandIn.SetAxis("Move Vertical", 0f);
		Assert.True(cruising > 20f);
		Assert.True(turbo > 1.5f * cruising, cruising + " " + turbo);
		Assert.True(Flat(hovercraft.transform.position, start) > 20f);
		Assert.InRange(Flat(ThirdPersonCamera.Me.positionTarget.position, hovercraft.transform.position), 0f, 3f);
		Assert.InRange(Vector3.Distance(Player.Transform.position, hovercraft.vehicleSeating.pilot.seatTarget.position), 0f, 0.5f);

		Press("Light");
		Assert.False(headlight.enabled);
		Assert.False(Player.FlashLightState);
		Press("Light");
		Assert.True(headlight.enabled);

		StandIn.Run(10f);
		Press("Activate");
		Assert.Equal(VehicleState.ON_FOOT, Player.VehicleState);
		Assert.Null(Player.Vehicle);
		Assert.False(hovercraft.vehicleGUI.gameObject.activeSelf);
		Assert.False(headlight.enabled);
		Assert.InRange(Vector3.Distance(Player.Transform.position, hovercraft.vehicleSeating.pilot.exitTarget.position), 0f, 0.5f);
		Assert.Contains(hovercraft.interactOptions, o => o.msgName == "BoardVehicle");

		// Once it has settled it is saved where it stands.
		StandIn.Run(3f);
		Vector3 parked = hovercraft.transform.position;
		string[] saved = File.ReadAllLines(Directory.GetFiles(TestWorld.DataPath, "Vehicles.txt", SearchOption.AllDirectories).Single());
		string[] fields = Assert.Single(saved).Split(':');
		Assert.Equal("Hovercraft", fields[0]);
		float[] position = fields[1].Split('|').Select(float.Parse).ToArray();
		Assert.Equal(0f, Vector3.Distance(new Vector3(position[0], position[1], position[2]), parked), 1);
		Assert.True(Flat(parked, start) > 20f);
	}

	static VehicleManager Spawn(string type)
	{
		Vector3 at = Player.Transform.position + Player.Transform.forward * 10f;
		God.Me.SpawnNewVehicleSceneObject(type, at, Player.Transform.rotation);
		StandIn.Step(StandIn.FrameTime);
		return World.VehicleParent.GetComponentsInChildren<VehicleManager>().Single(v => v.GetComponent<DatabaseVehicle>().type == type);
	}

	static float Speed(VehicleManager vehicle)
	{
		return float.Parse(vehicle.vehicleGUI.textSpeed.text);
	}

	static void Press(string button)
	{
		StandIn.SetButton(button, true);
		StandIn.Step(StandIn.FrameTime);
		StandIn.SetButton(button, false);
		StandIn.Step(StandIn.FrameTime);
	}
}
