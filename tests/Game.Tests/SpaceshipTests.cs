using System.Linq;
using UnityEngine.UI;
using UnityEngine;
using Xunit;
using static MachineWorld;

// The spaceship's flight from hover to orbit and back, and the escape pod's fall.
public class SpaceshipTests
{
	[Fact]
	public void TheSpaceshipHoversCruisesLeavesForLowOrbitAndReenters()
	{
		EnterLevel();
		VehicleManager ship = Spawn("SpaceShip");
		StandIn.Run(1f);
		ship.SendMessage("BoardVehicle");
		Assert.Equal(VehicleState.Flighting, Player.VehicleState);
		var input = ship.GetComponent<VehicleInput>();
		var body = ship.GetComponent<Rigidbody>();
		GameObject gear = ship.GetComponent<SpaceshipControl>().vehicleLandingGear.gameObject;
		Text extra = ship.vehicleGUI.textExtra;
		Assert.Equal(0f, input.Throttle);
		Assert.True(gear.activeSelf);

		// Fire steps the throttle up, Zoom down, ten a second.
		StandIn.SetButton("Fire", true);
		StandIn.Run(1f);
		Assert.Equal(10f, input.Throttle, 0);
		StandIn.SetButton("Fire", false);
		StandIn.SetButton("Zoom", true);
		StandIn.Run(0.5f);
		StandIn.SetButton("Zoom", false);
		Assert.Equal(5f, input.Throttle, 0);
		Assert.Equal(0.05f, ship.vehicleGUI.sliderThrottle.value, 2);

		// At a third of the throttle it hovers on its stabilizers, gear down.
		StandIn.SetButton("Fire", true);
		StandIn.Run(2.5f);
		StandIn.SetButton("Fire", false);
		StandIn.Run(1f);
		Assert.InRange(ship.transform.position.y, 1f, 8f);
		Assert.True(gear.activeSelf);
		Assert.True(body.useGravity);
		Assert.True(ship.vehicleGUI.sliderHover.value > 0.5f);

		// Full throttle turns the engines back to cruise: gear up, and on it goes.
		StandIn.SetButton("Fire", true);
		StandIn.Run(8f);
		StandIn.SetButton("Fire", false);
		Assert.Equal(100f, input.Throttle);
		Assert.False(gear.activeSelf);
		Assert.False(body.useGravity);
		Assert.True(Speed(ship) > 60f);
		// The exhaust's light burns brightest at full throttle.
		LightColorAnimation exhaust = ship.GetComponentInChildren<VehicleEngine>().exhaustLight;
		Assert.True(exhaust.light.enabled);
		Assert.InRange(exhaust.light.intensity, 5f, 7f);
		Press("Activate");
		Assert.Equal(VehicleState.Flighting, Player.VehicleState);

		// Nose up, it offers to leave the planet; Jump climbs out of the atmosphere, whose top
		// loads low orbit on top of the level, the ship and its pilot carried over.
		StandIn.SetAxis("Move Vertical", -1f);
		Assert.True(LevelWorld.RunUntil(() => extra.text == "Press [space] to Exit Planet", 20f));
		StandIn.SetButton("Jump", true);
		StandIn.Step(StandIn.FrameTime);
		Assert.Equal(LocationType.SpaceEscape, Player.LocationType);
		Assert.True(LevelWorld.RunUntil(() => Player.LocationType == LocationType.LowOrbit, 60f));
		StandIn.SetButton("Jump", false);
		Assert.Equal(LocationType.LowOrbit, World.CurrentWorld.locationType);
		Assert.Same(ship.transform, Player.Vehicle);
		Assert.True(ship.transform.position.y > World.CurrentWorld.atmosphereHeight);

		// Nose down, it offers to enter; Jump takes it through the fire of re-entry, which ends
		// below the entry altitude, back in the planet's air.
		StandIn.SetAxis("Move Vertical", 1f);
		Assert.True(LevelWorld.RunUntil(() => extra.text == "Press [space] to Enter Planet", 30f));
		StandIn.SetButton("Jump", true);
		StandIn.Step(StandIn.FrameTime);
		StandIn.SetButton("Jump", false);
		StandIn.SetAxis("Move Vertical", 0f);
		Assert.Equal(LocationType.PlanetEscape, Player.LocationType);
		ParticleSystem fire = ship.GetComponent<SpaceshipControl>().ReEntryFire;
		Assert.True(fire.isPlaying);
		Assert.True(LevelWorld.RunUntil(() => Player.LocationType == LocationType.Planet, 60f));
		Assert.True(ship.transform.position.y < World.CurrentWorld.entryAltitude);
		Assert.False(fire.isPlaying);
		Assert.Equal(string.Empty, extra.text);
	}

	[Fact]
	public void TheEscapePodDivesNoseFirstCratersTheGroundAndTheCrashSiteLoads()
	{
		EnterLevel();
		World world = World.CurrentWorld;
		TerrainDeformer ground = TerrainDeformer.Me;
		Vector3 target = Player.Transform.position + new Vector3(0f, 0f, 40f);
		Assert.Equal(0f, ground.GetMinMaxHeights(target, 30f).x, 3);

		// Launched 200 m up, its nose (the up axis) pointing down at the ground ahead, its front
		// (forward) looking out a little below the horizon.
		Quaternion rotation = Quaternion.Euler(175f, 0f, 0f);
		God.Me.SpawnNewVehicleSceneObject("EscapePod", target - (rotation * Vector3.up) * 200f, rotation);
		StandIn.Step(StandIn.FrameTime);
		VehicleManager pod = World.VehicleParent.GetComponentsInChildren<VehicleManager>().Single();
		pod.SendMessage("BoardVehicle");
		Assert.Equal(VehicleState.Flighting, Player.VehicleState);

		Vector3 start = pod.transform.position;
		StandIn.Run(0.5f);
		Vector3 flown = pod.transform.position - start;
		Assert.Equal(1f, Vector3.Dot(flown.normalized, pod.transform.up), 3);
		Assert.Equal(50f, flown.magnitude, 0);

		// Where it strikes, the ground is lowered; the screen fades and the crash site loads.
		Assert.True(LevelWorld.RunUntil(() => ground.GetMinMaxHeights(target, 30f).x < -0.5f, 3f));
		Assert.True(PlayerGUI.Me.fadePanel.gameObject.activeSelf);
		Assert.True(LevelWorld.RunUntil(() => World.CurrentWorld != world && Player.Transform != null, 30f));
		Assert.Equal("Proteus2", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
		Assert.Equal(VehicleState.ON_FOOT, Player.VehicleState);
		Assert.True(God.Me.enterAtCrashSite);
		Assert.Contains(World.CurrentWorld.playerUNESpawnPoint, p => Flat(p.position, Player.Transform.position) <= 10.01f);
	}

	[Fact]
	public void ANewAvatarsPodSentFromTheMenuBringsItToTheCrashSite()
	{
		// Straight after the avatar is made, the menu's GoToLevel sends it to the pod's level with
		// no room chosen yet; the pod's front is steered down to the ground before it lands.
		MainMenu menu = MenuWorld.Open();
		menu.BringInGameMode("LocalSinglePlayer");
		MenuWorld.CreateAvatar("Ana");
		menu.GoToLevel(LevelScenes.PodLevel);
		Assert.True(LevelWorld.RunUntil(() => Player.Vehicle != null && Player.Vehicle.position.y < 400f, 40f));
		Assert.False(PlayerGUI.Me.fadePanel.gameObject.activeSelf);
		StandIn.SetAxis("Move Vertical", 1f);
		// The crash fades the screen out; the crash site's HUD starts with no fade panel.
		Assert.True(LevelWorld.RunUntil(() => PlayerGUI.Me.fadePanel.gameObject.activeSelf, 40f));
		Assert.True(LevelWorld.RunUntil(() => World.CurrentWorld.locationName == "Proteus2" && Player.Transform != null, 40f));

		StandIn.Run(5f);
		Assert.False(PlayerGUI.Me.fadePanel.gameObject.activeSelf);
		Assert.True(God.Me.enterAtCrashSite);
		Assert.Contains(World.CurrentWorld.playerOutlanderSpawnPoint, p => Flat(p.position, Player.Transform.position) <= 10.01f);
		Assert.Equal(0f, Player.Transform.position.y, 1);
		Assert.NotEmpty(World.PickupParent.GetComponentsInChildren<InventoryPickup>());
	}

	[Fact]
	public void TheLevelGameStartsInTheEscapePodWhichLandsInItsCraterAndIsLeftOnFoot()
	{
		// A local game whose loading screen is sent to the pod's level, as MainMenu.GoToLevel does,
		// for an avatar that has played on the planet: the pod's level keeps its place.
		TestWorld.Reset();
		var avatar = new AvatarSettings(AvatarID, "Rook");
		avatar.SetLastPlayedLocation(LevelWorld.Universe + "_Proteus2", PlayerWorld.StandingPoint, Quaternion.identity, true);
		LevelWorld.LaunchLocal(avatar);
		LoadLevel.LevelToLoad = LevelScenes.PodLevel;
		Assert.True(LevelWorld.RunUntil(() => Player.Transform != null, 30f));
		StandIn.Step(StandIn.FrameTime);
		var pod = Player.Vehicle.GetComponent<VehicleCapsuleController>();
		Assert.Equal(VehicleState.Flighting, Player.VehicleState);
		Assert.True(pod.transform.position.y > World.CurrentWorld.atmosphereHeight);

		// It falls from above the atmosphere and stops where it craters the ground.
		Assert.True(LevelWorld.RunUntil(() => !pod.enabled, 20f));
		Vector3 landed = pod.transform.position;
		StandIn.Run(2f);
		Assert.Equal(landed, pod.transform.position);
		Assert.InRange(landed.y, 0f, 4f);
		Assert.InRange(TerrainDeformer.Me.GetTerrainPosition(landed).y, -1.01f, -0.5f);
		Assert.Equal(LevelScenes.PodLevel, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);

		Press("Activate");
		Assert.Equal(VehicleState.ON_FOOT, Player.VehicleState);
		StandIn.Run(2f);
		Assert.InRange(Flat(Player.Transform.position, landed), 2f, 4f);
		Assert.InRange(Player.Transform.position.y, -1f, 0.5f);
		Assert.Equal(PlayerWorld.StandingPoint, UserStats.PlayerAvatar.position);
	}

	[Fact]
	public void TheRocketRestsOnItsPadUntilLitThenLiftsOff()
	{
		EnterLevel();
		RocketController rocket = Object.FindObjectOfType<RocketController>();
		Vector3 pad = rocket.transform.position;
		StandIn.Run(1f);
		Assert.Equal(pad, rocket.transform.position);
		Assert.False(rocket.light[0].enabled);

		AroundWorld.Press(KeyCode.L);
		Assert.True(rocket.isIgnited);
		Assert.True(rocket.light[0].enabled);
		Assert.True(rocket.exhaustParticle[0].isPlaying);
		StandIn.Run(3f);
		Assert.InRange(rocket.transform.position.y - pad.y, 50f, 150f);
	}

	// L pressed on a short frame that runs no physics step still lights the rocket.
	[Fact]
	public void TheRocketLightsWhenLIsPressedOnAFrameWithoutAPhysicsStep()
	{
		EnterLevel();
		RocketController rocket = Object.FindObjectOfType<RocketController>();
		StandIn.Step(Time.fixedTime + Time.fixedDeltaTime - Time.time);
		StandIn.SetKey(KeyCode.L, true);
		StandIn.Step(0.005f);
		StandIn.SetKey(KeyCode.L, false);
		StandIn.Step(StandIn.FrameTime);
		Assert.True(rocket.isIgnited);
	}
}
