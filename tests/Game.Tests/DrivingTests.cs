/*
 * Drives vehicles through the player's own inputs. Tests spawn or build a vehicle and board it by
 * its BoardVehicle message or the F key. They then set axes and buttons through StandIn and run
 * time before reading position, speed, vehicle state and HUD. Leaving with Activate returns the
 * player ON_FOOT and brings back the vehicle's interact options; the hovercraft test then reads
 * its saved Vehicles.txt line. The rover and mech tests check the controller inputs and leg
 * positions that the same axes feed.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static MachineWorld;

// Boarding, driving and leaving a vehicle.
public class DrivingTests
{
	[Fact]
	public void TheHovercraftIsBoardedDrivenAndParkedWhereItIsSaved()
	{
		EnterLevel();
		VehicleManager hovercraft = Spawn("Hovercraft");
		StandIn.Run(8f);
		// After 8 seconds the hovercraft offers boarding with the BoardVehicle message.
		Assert.Contains(hovercraft.interactOptions, o => o.menuName == "Board Vehicle" && o.msgName == "BoardVehicle");

		// The flashlight's state carries over to the headlights.
		Press("Light");
		// The flashlight is on before boarding, and the headlight checked after boarding takes
		// that state.
		Assert.True(Player.FlashLightState);
		hovercraft.SendMessage("BoardVehicle");
		Assert.Equal(VehicleState.Hovering, Player.VehicleState);
		Assert.Same(hovercraft.transform, Player.Vehicle);
		Assert.True(hovercraft.vehicleGUI.gameObject.activeInHierarchy);
		Light headlight = hovercraft.vehicleHeadlight.light[0];
		Assert.True(headlight.enabled);
		// While boarded the hovercraft has no interact options.
		Assert.Null(hovercraft.interactOptions);
		StandIn.Run(2f);
		// After 2 seconds the player sits within half a unit of the pilot seat.
		Assert.InRange(Vector3.Distance(Player.Transform.position, hovercraft.vehicleSeating.pilot.seatTarget.position), 0f, 0.5f);

		// Forward on the move axis drives it; the cockpit shows the speed and the camera follows.
		Vector3 start = hovercraft.transform.position;
		StandIn.SetAxis("Move Vertical", 1f);
		StandIn.Run(6f);
		// The cruising speed is taken after 6 seconds of full forward input, and the turbo speed
		// after 3 more seconds with Sprint held.
		float cruising = Speed(hovercraft);
		StandIn.SetButton("Sprint", true);
		StandIn.Run(3f);
		float turbo = Speed(hovercraft);
		StandIn.SetButton("Sprint", false);
		StandIn.SetAxis("Move Vertical", 0f);
		Assert.True(cruising > 20f);
		// Both speeds go into the failure message so a miss shows them.
		Assert.True(turbo > 1.5f * cruising, cruising + " " + turbo);
		Assert.True(Flat(hovercraft.transform.position, start) > 20f);
		// The camera's target follows within 3 units, measured flat.
		Assert.InRange(Flat(ThirdPersonCamera.Me.positionTarget.position, hovercraft.transform.position), 0f, 3f);
		Assert.InRange(Vector3.Distance(Player.Transform.position, hovercraft.vehicleSeating.pilot.seatTarget.position), 0f, 0.5f);

		// Light toggles the headlight and the flashlight state together.
		Press("Light");
		Assert.False(headlight.enabled);
		Assert.False(Player.FlashLightState);
		Press("Light");
		Assert.True(headlight.enabled);

		StandIn.Run(10f);
		// Activate leaves the vehicle, which turns the headlight off and puts the player at the
		// exit point.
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
		// The file is searched for under all folders, and Single requires exactly one such file
		// and, below, one line in it.
		string[] saved = File.ReadAllLines(Directory.GetFiles(TestWorld.DataPath, "Vehicles.txt", SearchOption.AllDirectories).Single());
		string[] fields = Assert.Single(saved).Split(':');
		Assert.Equal("Hovercraft", fields[0]);
		// The line is split on ':' into the type and a '|'-separated x, y and z, compared with the
		// parked position to 1 decimal place.
		float[] position = fields[1].Split('|').Select(float.Parse).ToArray();
		Assert.Equal(0f, Vector3.Distance(new Vector3(position[0], position[1], position[2]), parked), 1);
		Assert.True(Flat(parked, start) > 20f);
	}

	[Fact]
	public void TheLaboratoryFromTheUtilitiesTabMakesARoverThatIsBoardedAndDriven()
	{
		TestWorld.Reset();
		BuildWorld.Play();
		BuildWorld.Give("Iron", 5);
		BuildWorld.Give("Copper", 1);
		BuildWorld.BuildUtility("Laboratory");
		Laboratory lab = World.UtilityParent.GetComponentInChildren<Laboratory>();
		// The laboratory took 3 of the 5 Iron, leaving 2.
		Assert.Equal(2, BuildWorld.Count("Iron"));

		// Its menu opens the build carousel at the rover; Activate pays for it and plays the
		// mini-game, at whose end the rover stands before the laboratory.
		BuildWorld.Choose(lab, "Build Vehicle");
		Assert.True(BuildTreePanel.Me.isShowing);
		Press("Activate");
		Assert.Equal("Build Rover", MiniGameController.Me.textTitle.text);
		// The rover took the remaining 2 Iron and 1 Copper as soon as Activate chose it.
		Assert.Equal(0, BuildWorld.Count("Iron") + BuildWorld.Count("Copper"));
		BuildWorld.PlayMiniGame(0.1f);
		VehicleManager rover = World.VehicleParent.GetComponentInChildren<VehicleManager>();
		Assert.Equal("Rover", rover.GetComponent<DatabaseVehicle>().type);
		// The finished rover stands 7 to 9 units from the laboratory, measured flat.
		Assert.InRange(Flat(rover.transform.position, lab.transform.position), 7f, 9f);

		rover.SendMessage("BoardVehicle");
		Vector3 start = rover.transform.position;
		StandIn.SetAxis("Move Vertical", 1f);
		StandIn.Run(3f);
		StandIn.SetAxis("Move Vertical", 0f);
		Assert.True(Flat(rover.transform.position, start) > 10f);
	}

	[Fact]
	public void TheRoverTakesThePlayersAxesAndIsFlippedBackUpright()
	{
		EnterLevel();
		VehicleManager rover = Spawn("Rover");
		StandIn.Run(1f);
		rover.SendMessage("BoardVehicle");
		Assert.Equal(VehicleState.Driving, Player.VehicleState);

		var wheels = rover.GetComponent<EVP.VehicleController>();
		StandIn.SetAxis("Move Vertical", 1f);
		StandIn.SetAxis("Move Horizontal", 1f);
		StandIn.Run(1f);
		// Full forward and right give a throttle of 1, a steer of 1 and no brake.
		Assert.Equal((1f, 1f, 0f), (wheels.throttleInput, wheels.steerInput, wheels.brakeInput));
		// Back on the axis while rolling forward brakes rather than reverses.
		StandIn.SetAxis("Move Vertical", -1f);
		StandIn.SetAxis("Move Horizontal", 0f);
		StandIn.Step(StandIn.FrameTime);
		// After one frame of back input while still rolling, the throttle is 0 and the brake is 1.
		Assert.Equal((0f, 0f, 1f), (wheels.throttleInput, wheels.steerInput, wheels.brakeInput));
		StandIn.SetAxis("Move Vertical", 0f);
		Press("Activate");
		Assert.Equal(VehicleState.ON_FOOT, Player.VehicleState);

		// Rolled over, it offers to be flipped, and flipping sets it upright a little higher.
		rover.transform.rotation = Quaternion.Euler(0f, 30f, 180f);
		// The rolled position is kept to measure the lift that flipping gives.
		Vector3 rolled = rover.transform.position;
		Assert.Contains(rover.interactOptions, o => o.menuName == "Flip" && o.msgName == "FlipVehicle");
		rover.SendMessage("FlipVehicle");
		Assert.False(rover.isUpsideDown);
		Assert.Equal(1f, Vector3.Dot(rover.transform.up, Vector3.up), 3);
		// Flipping sets the rover upright, 2 units higher than where it lay.
		Assert.Equal(2f, rover.transform.position.y - rolled.y, 2);
		Assert.DoesNotContain(rover.interactOptions, o => o.msgName == "FlipVehicle");
	}

	[Fact]
	public void TheMechWalksOnItsLegs()
	{
		EnterLevel();
		VehicleManager mech = Spawn("Mech");
		StandIn.Run(1f);
		mech.SendMessage("BoardVehicle");
		Assert.Equal(VehicleState.WalkerFrame, Player.VehicleState);
		Assert.True(mech.GetComponent<MechController>().enabled);

		ProceduralLegManager[] legs = mech.GetComponent<MechController>().legs;
		Vector3[] feet = legs.Select(l => l.position).ToArray();
		Vector3 start = mech.transform.position;
		StandIn.SetAxis("Move Vertical", 1f);
		StandIn.Run(6f);
		StandIn.SetAxis("Move Vertical", 0f);
		// The walked distance is measured along the mech's forward, so sideways drift doesn't
		// count.
		float walked = Vector3.Dot(mech.transform.position - start, mech.transform.forward);
		Assert.True(walked > 3f, "walked " + walked);
		// The mech stays at ground height, 0 to 1 decimal place.
		Assert.Equal(0f, mech.transform.position.y, 1);
		// Every foot has stepped forward, onto the ground.
		for (int i = 0; i < legs.Length; i++)
		{
			// Every foot must have moved more than 1 unit forward from its start and rest between
			// 0 and 0.5 high.
			Assert.True(Vector3.Dot(legs[i].position - feet[i], mech.transform.forward) > 1f);
			Assert.InRange(legs[i].position.y, 0f, 0.5f);
		}
		Assert.InRange(Vector3.Distance(Player.Transform.position, mech.vehicleSeating.pilot.seatTarget.position), 0f, 0.5f);
	}

	[Fact]
	public void TheHovercraftLookedAtIsRepairedWithTheToolAndBoardedWithF()
	{
		EnterLevel();
		VehicleManager hovercraft = Spawn("Hovercraft");
		StandIn.Run(3f);
		Collider hull = hovercraft.transform.Find("Hull").GetComponent<Collider>();
		VehicleSystem part = hull.GetComponent<VehicleCollisionObject>().damageableSystem;
		// Setting 50 hit points lets the repair show as a rise above 50.
		part.systemCondition.hitPoints = 50f;
		// The player is put 4 units back from the hull's centre at ground height, keeping their
		// heading.
		MovePlayer(new Vector3(hull.bounds.center.x, 0f, hull.bounds.center.z) - Player.Transform.forward * 4f, Player.Transform.eulerAngles.y);
		// With slot 1 wielded, the hull's first option is Repair.
		InventoryWorld.Wield(1);
		CombatWorld.AimAt(hull);
		StandIn.Run(1f);
		Assert.Equal("Repair", PlayerTargetHUDDisplay.Me.options[0].name.text);
		// F is held rather than pressed, and the test waits up to 3 seconds for the hit points to
		// rise.
		StandIn.SetKey(KeyCode.F, true);
		Assert.True(LevelWorld.RunUntil(() => part.systemCondition.hitPoints > 50f, 3f));
		StandIn.SetKey(KeyCode.F, false);

		// With slot 2 wielded, the first option becomes Board Vehicle, and F boards.
		InventoryWorld.Wield(2);
		StandIn.Run(1f);
		Assert.Equal("Board Vehicle", PlayerTargetHUDDisplay.Me.options[0].name.text);
		CombatWorld.Press(KeyCode.F);
		Assert.Same(hovercraft.transform, Player.Vehicle);
	}
}
