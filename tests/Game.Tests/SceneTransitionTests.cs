using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// Flying out of a level loads the next one on top of it; the vehicle and its pilot carry over
// into the new World and the player takes its location type.
public class SceneTransitionTests
{
	// Hears what the planet's atmosphere tells the craft that enters it.
	class AtmosphereProbe : MonoBehaviour
	{
		public readonly List<string> heard = new List<string>();
		void BeginEnterAtmosphere() { heard.Add("Begin in " + World.CurrentWorld.locationType); }
		void FinishEnterAtmosphere() { heard.Add("Finish in " + World.CurrentWorld.locationType); }
	}

	// A returning avatar on the scene's deck or ground, aboard a rover parked beside it.
	static VehicleManager BoardAt(string scene)
	{
		TestWorld.Reset();
		var avatar = new AvatarSettings(0, PersistenceWorld.Avatar);
		avatar.SetLastPlayedLocation(LevelWorld.Universe + "_" + scene, new Vector3(-1590f, 0f, 2910f), Quaternion.identity, true);
		LevelWorld.LaunchLocal(avatar);
		PersistenceWorld.WaitForPlayer();
		God.Me.SpawnNewVehicleSceneObject("Rover", Player.Transform.position + new Vector3(5f, 0f, 0f), Quaternion.identity);
		StandIn.Step(StandIn.FrameTime);
		VehicleManager rover = Object.FindObjectOfType<VehicleManager>();
		rover.BoardVehicle();
		StandIn.Step(StandIn.FrameTime);
		Assert.Equal(rover.transform, Player.Vehicle);
		return rover;
	}

	// Flies the vehicle in a straight line (60 m/s unless given) until it is there or the
	// condition holds.
	static bool Fly(VehicleManager vehicle, Vector3 to, System.Func<bool> until, float speed = 60f)
	{
		Vector3 from = vehicle.transform.position;
		int steps = Mathf.CeilToInt(Vector3.Distance(from, to) / (speed * StandIn.FrameTime));
		for (int i = 1; i <= steps; i++)
		{
			vehicle.transform.position = Vector3.Lerp(from, to, (float)i / steps);
			StandIn.Step(StandIn.FrameTime);
			if (until()) return true;
		}
		return until();
	}

	static bool InLowOrbit()
	{
		return World.CurrentWorld.locationType == LocationType.LowOrbit;
	}

	[Fact]
	public void LeavingTheSurfaceUpwardsLoadsLowOrbitOnTopAndThePilotFollows()
	{
		VehicleManager rover = BoardAt("Debug_PlanetSurface");
		Transform pilot = Player.Transform;
		Vector3 start = rover.transform.position;

		// Off the edge of the map low down is no way out.
		Assert.False(Fly(rover, new Vector3(0f, 50f, start.z), InLowOrbit, 300f));
		Assert.False(Fly(rover, start, InLowOrbit, 300f));
		Assert.Equal(1, SceneManager.sceneCount);

		Assert.True(Fly(rover, start + Vector3.up * 1300f, InLowOrbit));
		StandIn.Run(1f);
		Assert.Equal(2, SceneManager.sceneCount);
		Assert.Single(Object.FindObjectsOfType<World>());
		Assert.Single(Object.FindObjectsOfType<God>());
		Assert.Equal("Low Orbit", World.CurrentWorld.celestialBodyOrbit);
		Assert.Equal(LocationType.LowOrbit, TOD_WeatherManager.Me.locationType);

		// The rover left the surface's World with a new, local body for its pilot.
		Assert.True(rover != null);
		Assert.Null(rover.transform.parent);
		Assert.True(pilot == null);
		Assert.StartsWith("PlayerLocal", Player.Transform.name);
		Assert.Null(Player.GameObject.GetComponent<SyncPlayer>());
		Assert.Single(Object.FindObjectsOfType<PlayerControl>());
		Assert.Equal(rover.transform, Player.Transform.parent);
		Assert.Equal(rover.transform, Player.Vehicle);
		Assert.Equal(LocationType.LowOrbit, Player.LocationType);
		Assert.True(rover.vehicleGUI != null);
		Assert.True(ThirdPersonCamera.Me != null);
	}

	[Fact]
	public void FlyingIntoThePlanetFromSpaceLoadsLowOrbitOnceBetweenTheAtmosphereMessages()
	{
		VehicleManager ship = BoardAt("Debug_Space");
		var probe = ship.gameObject.AddComponent<AtmosphereProbe>();
		Transform planet = GameObject.Find("World/LevelDesign/Obdenia").transform;
		float far = planet.localScale.x;

		// The planet looms larger as the ship nears it.
		Vector3 edge = planet.position - new Vector3(0f, 0f, 3000f);
		Assert.False(Fly(ship, edge, InLowOrbit));
		Assert.True(planet.localScale.x > far);
		Assert.Empty(probe.heard);

		Assert.True(Fly(ship, planet.position, InLowOrbit));
		StandIn.Run(1f);
		Assert.Equal(new[] { "Begin in Space", "Finish in LowOrbit" }, probe.heard);
		Assert.Equal(2, SceneManager.sceneCount);
		Assert.Single(Object.FindObjectsOfType<World>());
		Assert.Equal(LocationType.LowOrbit, Player.LocationType);
		Assert.Equal(ship.transform, Player.Vehicle);
	}

	[Fact]
	public void LeavingLowOrbitUpwardsGoesOnToDeepSpace()
	{
		VehicleManager rover = BoardAt("Debug_LowOrbit_Obdenia");
		Vector3 start = rover.transform.position;
		System.Func<bool> inSpace = () => World.CurrentWorld.locationType == LocationType.Space;

		// Within the orbit's band nothing changes; above it the station's scene loads on top.
		Assert.False(Fly(rover, start + Vector3.up * 2550f, inSpace, 300f));
		Assert.True(Fly(rover, start + Vector3.up * 2700f, inSpace));
		StandIn.Run(1f);
		Assert.Equal("Debug_Space", World.CurrentWorld.locationName);
		Assert.Single(Object.FindObjectsOfType<World>());
		Assert.Equal(LocationType.Space, Player.LocationType);
		Assert.Equal(rover.transform, Player.Vehicle);
		Assert.NotEmpty(Object.FindObjectsOfType<SpaceStationModule>());
	}
}
