using System.Linq;
using UnityEngine;
using Xunit;
using static MachineWorld;

// Crash damage to a vehicle's parts, their repair, and the vehicle weapons.
public class VehicleDamageTests
{
	[Fact]
	public void ACrashDamagesTheStruckPartAndAWornPartFailsUntilRepaired()
	{
		EnterLevel();
		VehicleManager rover = Spawn("Rover");
		Vector3 ahead = rover.transform.forward;
		Rock(rover.transform.position + ahead * 150f, ahead);
		Rock(rover.transform.position + ahead * 300f, ahead);
		StandIn.Run(1f);
		rover.SendMessage("BoardVehicle");
		VehicleSystem motor = rover.GetComponent<SyncVehicle>().systems.OfType<VehicleMotor>().Single();
		var wheels = rover.GetComponent<EVP.VehicleController>();

		// Into the first wall at its top speed: 0.01 v^2 / armour off the motor, whose hull struck.
		StandIn.SetAxis("Move Vertical", 1f);
		Assert.True(LevelWorld.RunUntil(() => motor.systemCondition.hitPoints < 100f, 10f));
		Assert.Equal(25f, wheels.speed, 0);
		Assert.Equal(100f - 0.01f * 25f * 25f / 10f, motor.systemCondition.hitPoints, 1);
		Assert.Equal(SystemState.Enabled, motor.systemCondition.state);
		StandIn.Step(StandIn.FrameTime);
		Assert.Equal(rover.GetComponent<SyncVehicle>().overallVehicleHealthPercentage, rover.vehicleGUI.meterOverallHealth.fillAmount, 4);
		Assert.True(rover.vehicleGUI.meterOverallHealth.fillAmount < 1f);

		// Worn down, the next crash takes it to nothing and it stops working.
		motor.systemCondition.hitPoints = 0.5f;
		Assert.True(LevelWorld.RunUntil(() => motor.systemCondition.hitPoints < 0.5f, 10f));
		StandIn.SetAxis("Move Vertical", 0f);
		Assert.Equal(0f, motor.systemCondition.hitPoints);
		Assert.Equal(SystemState.Disabled, motor.systemCondition.state);

		// Out again with the repair tool in hand, holding the part's Repair option gives back its
		// repair rate at each full charge of the tool, up to its maximum.
		Press("Activate");
		GameObject hull = rover.GetComponent<VehicleCollision>().colliders[0].gameObject;
		MenuOption repair = hull.GetComponent<VehicleCollisionObject>().interactOptions.Single(o => o.menuName == "Repair");
		Assert.True(repair.isHoldOption);
		InventoryWorld.Wield(1);
		Assert.True(PlayerWeaponController.Me.isInToolMode);
		Assert.True(LevelWorld.RunUntil(() =>
		{
			hull.SendMessage(repair.msgName);
			return motor.systemCondition.hitPoints > 0f;
		}, 3f));
		Assert.Equal(20f, motor.systemCondition.hitPoints);
		Assert.Equal(SystemState.Enabled, motor.systemCondition.state);
		LevelWorld.RunUntil(() =>
		{
			hull.SendMessage(repair.msgName);
			return false;
		}, 8f);
		Assert.Equal(100f, motor.systemCondition.hitPoints);
	}

	[Fact]
	public void TheHovercraftRidesOverFlatGroundUnharmedAndAWallDamagesIt()
	{
		EnterLevel();
		VehicleManager hovercraft = Spawn("Hovercraft");
		StandIn.Run(1f);
		hovercraft.SendMessage("BoardVehicle");
		SyncVehicle sync = hovercraft.GetComponent<SyncVehicle>();

		// Its hull clears the ground however it bobs and pitches, so driving costs it nothing.
		StandIn.SetAxis("Move Vertical", 1f);
		Assert.False(LevelWorld.RunUntil(() => sync.overallVehicleHealthPercentage < 1f, 30f));

		Vector3 ahead = hovercraft.transform.forward;
		Rock(hovercraft.transform.position + new Vector3(ahead.x, 0f, ahead.z).normalized * 30f, ahead);
		Assert.True(LevelWorld.RunUntil(() => sync.overallVehicleHealthPercentage < 1f, 6f));
		StandIn.SetAxis("Move Vertical", 0f);
	}

	[Fact]
	public void TheHovercraftCannonFiresAtTheCameraAimAndItsBoltDamagesWhatItHits()
	{
		EnterLevel();
		VehicleManager hovercraft = Spawn("Hovercraft");
		StandIn.Run(1f);
		hovercraft.SendMessage("BoardVehicle");
		StandIn.Run(2f);

		// A bunker of someone else's stands where the camera looks.
		Transform camera = Player.Camera.transform;
		LayerMask shootMask = hovercraft.vehicleModule.vehicleWeapon[0].shootMask;
		RaycastHit aim;
		Assert.True(Physics.Raycast(camera.position, camera.forward, out aim, 4000f, shootMask));
		StructureFragment wall = Bunker(hovercraft, aim.point);
		Assert.True(Physics.Raycast(camera.position, camera.forward, out aim, 4000f, shootMask));
		Assert.Same(wall.gameObject, aim.collider.gameObject);

		Press("Fire");
		EffectSettings bolt = Object.FindObjectsOfType<EffectSettings>().Single();
		Transform muzzle = hovercraft.vehicleModule.vehicleWeapon[0].bulletTarget;
		Assert.Equal(1f, Vector3.Dot(bolt.MoveVector, (aim.point - muzzle.position).normalized), 3);
		Assert.True(LevelWorld.RunUntil(() => bolt == null, 2f));
		Assert.Equal(95, wall.hitPoints);
		// The muzzle flashes while it fires.
		Assert.Contains(muzzle.GetComponentsInChildren<ParticleSystem>(true), f => f.gameObject.activeSelf);
	}

	[Fact]
	public void TheGavTurretFollowsTheAimAndHoldingFireKeepsShootingAtTheCameraAim()
	{
		EnterLevel();
		VehicleManager gav = Spawn("GAV");
		StandIn.Run(1f);
		Turret turret = gav.vehicleModule.turret;
		Assert.False(turret.enabled);

		gav.SendMessage("BoardVehicle");
		Assert.True(turret.enabled);
		Assert.Same(ThirdPersonCamera.Me.aimTarget, turret.target);
		StandIn.Run(2f);
		Transform barrel = turret.parts[1].transform;
		Assert.Equal(1f, Vector3.Dot(barrel.forward, (turret.target.position - barrel.position).normalized), 3);

		// With Zoom held the cannon fires at what the camera looks at, again and again while Fire is held.
		Transform camera = Player.Camera.transform;
		RaycastHit aim;
		Assert.True(Physics.Raycast(camera.position, camera.forward, out aim, 4000f, gav.vehicleModule.vehicleWeapon[0].shootMask));
		StructureFragment wall = Bunker(gav, aim.point);
		StandIn.SetButton("Zoom", true);
		StandIn.SetButton("Fire", true);
		StandIn.Run(1f);
		StandIn.SetButton("Fire", false);
		StandIn.SetButton("Zoom", false);
		StandIn.Run(1f);
		int shots = (100 - wall.hitPoints) / 10;
		Assert.InRange(shots, 4, 6);
		Assert.Equal(0, (100 - wall.hitPoints) % 10);

		Press("Activate");
		Assert.False(turret.enabled);
		Assert.Null(turret.target);
	}

	// Someone else's bunker, its wide wall across the way from the vehicle to the point, halfway.
	static StructureFragment Bunker(VehicleManager vehicle, Vector3 point)
	{
		Vector3 at = Vector3.Lerp(vehicle.transform.position, point, 0.5f);
		Vector3 way = point - vehicle.transform.position;
		StructureFragment wall = Structure("Bunker", new Vector3(at.x, 0f, at.z), 100, 7, 60f, 40f);
		if (Mathf.Abs(way.x) > Mathf.Abs(way.z)) wall.transform.parent.rotation = Quaternion.Euler(0f, 90f, 0f);
		return wall;
	}

	// A boulder across the way.
	static void Rock(Vector3 position, Vector3 facing)
	{
		var rock = new GameObject("Boulder");
		rock.transform.position = position + Vector3.up * 2f;
		rock.transform.rotation = Quaternion.LookRotation(facing);
		rock.AddComponent<BoxCollider>().size = new Vector3(20f, 4f, 4f);
	}
}
