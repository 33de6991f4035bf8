using UnityEngine;
using Xunit;

// The scenery helpers, run by the engine on the objects of a scene that use them.
public class SceneryHelpersTests
{
	static T Add<T>(string name, Vector3 position) where T : Component
	{
		var go = new GameObject(name);
		go.transform.position = position;
		return go.AddComponent<T>();
	}

	static Transform Point(float x, float z) { return Add<Transform>("Point", new Vector3(x, 0f, z)); }

	static void Near(Vector3 expected, Vector3 actual, float within)
	{
		Assert.True(Vector3.Distance(expected, actual) <= within, "expected " + expected + ", was " + actual);
	}

	[Fact]
	public void HelpersMoveRotateFadeAndDestroyTheirObjectsOverTime()
	{
		TestWorld.Reset();
		new GameObject("Messenger").AddComponent<Messenger>();

		// A fan turning at 30 degrees a second about Y.
		var fan = Add<Rotate>("Fan", Vector3.zero);
		fan.Direction = Vector3.up;

		// A drone carried along a path of three points at half of it a second, a light that follows
		// it and a lamp hung on springs below it.
		var drone = new GameObject("Drone").transform;
		var path = Add<AnimateOnPath>("Path", Vector3.zero);
		path.target = drone;
		path.path = new[] { Point(0f, 0f), Point(10f, 0f), Point(10f, 10f) };
		var light = Add<FollowObject>("Light", new Vector3(0f, 0f, -20f));
		light.Target = drone;
		light.offset = new Vector3(0f, 2f, 0f);
		var lamp = Add<SpringMovement>("Lamp", Vector3.zero);
		lamp.target = drone;
		lamp.PositionOffset = new Vector3(0f, -1f, 0f);

		// Sparks that last 2 s, with a smoke effect that follows them.
		var sparks = Add<TimedDestroy>("Sparks", new Vector3(5f, 0f, 0f));
		sparks.lifetime = 2f;
		var smoke = Add<ParticleSystem>("Smoke", Vector3.zero);
		smoke.gameObject.AddComponent<FXHelper>().SetTarget(sparks.gameObject, Vector3.up);
		// A marker that leaves the sparks at once to chase the drone, and goes when they go.
		var marker = Add<FollowObject>("Marker", new Vector3(5f, 0f, 0f));
		marker.transform.parent = sparks.transform;
		marker.Target = drone;
		marker.detachAtStart = true;
		marker.deleteOnOriginalParentDeath = true;

		// Debris that stays 1 s, then fades out over 2 s.
		var debris = Add<MeshRenderer>("Debris", Vector3.zero);
		debris.material = new Material(Shader.Find("Standard")) { color = new Color(1f, 0.5f, 0f, 1f) };
		var fade = debris.gameObject.AddComponent<FadeAndDestroyObject>();
		fade.lifeTimeDuration = 1f;
		fade.fadeDuration = 2f;

		StandIn.Run(1f);
		Assert.Equal(30f, fan.transform.eulerAngles.y, 0);
		Near(new Vector3(10f, 0f, 0f), drone.position, 0.1f);
		Assert.True(drone.forward.z > 0.7f, "the drone looks ahead along the path: " + drone.forward);
		Near(drone.position + light.offset, light.transform.position, 4f);
		Assert.True(Vector3.Angle(light.transform.forward, drone.position - light.transform.position) < 20f);
		Near(drone.position + lamp.PositionOffset, lamp.transform.position, 0.001f);
		Assert.Equal(new Vector3(5f, 1f, 0f), smoke.transform.position);
		Assert.True(smoke.particleCount > 0);
		Assert.Null(marker.transform.parent);
		Near(drone.position, marker.transform.position, 4f);
		Assert.Equal(1f, debris.material.color.a, 2);

		lamp.AddForce(0f, 0.2f, 0f);
		StandIn.Run(0.1f);
		Assert.True(lamp.transform.position.y - drone.position.y > -0.8f, "the kicked lamp swings up");
		StandIn.Run(0.4f);
		Color debrisColor = debris.material.color;
		Assert.InRange(debrisColor.a, 0.75f, 0.85f);
		Assert.Equal(new Vector3(1f, 0.5f, 0f), new Vector3(debrisColor.r, debrisColor.g, debrisColor.b));

		StandIn.Run(0.5f);                        // 2 s: the sparks' last moment
		Assert.Equal(60f, fan.transform.eulerAngles.y, 0);
		Assert.True(sparks != null);
		StandIn.Run(0.05f);
		Assert.True(sparks == null);
		Assert.True(marker == null);
		StandIn.Run(0.05f);
		Assert.False(smoke.enableEmission);
		Assert.True(smoke != null);
		Assert.True(drone.position.x < 2f, "past the end the drone starts the path again: " + drone.position);

		StandIn.Run(0.9f);                        // 3 s: the debris almost clear
		Assert.InRange(debris.material.color.a, 0f, 0.05f);
		Assert.True(debris != null);
		StandIn.Run(0.1f);
		Assert.True(debris == null);

		StandIn.Run(1.9f);                        // 5 s: the smoke still has its last particles
		Assert.True(smoke != null);
		StandIn.Run(0.1f);                        // 3 s after the sparks went
		Assert.True(smoke == null);
		Near(drone.position + lamp.PositionOffset, lamp.transform.position, 0.01f);
	}

	[Fact]
	public void BeltScrollsAndFanTurnsOnlyWhileACameraSeesThem()
	{
		TestWorld.Reset();
		var camera = Add<Camera>("Camera", Vector3.zero);
		var belt = Add<MeshRenderer>("Belt", new Vector3(-2f, 0f, 10f));
		belt.material = new Material(Shader.Find("Standard"));
		var scroll = belt.gameObject.AddComponent<ScrollUVs>();
		scroll.scrollSpeedX = 0.25f;
		scroll.scrollSpeedY = 0f;
		var fan = Add<MeshRenderer>("Fan", new Vector3(2f, 0f, 10f)).gameObject.AddComponent<Rotate>();
		fan.Direction = Vector3.up;

		StandIn.Run(1f);
		Assert.InRange(belt.material.GetTextureOffset("_MainTex").x, 0.23f, 0.255f);
		Assert.InRange(fan.transform.eulerAngles.y, 29f, 31f);

		camera.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
		StandIn.Run(0.1f);
		Vector2 offset = belt.material.GetTextureOffset("_MainTex");
		Quaternion turned = fan.transform.rotation;
		StandIn.Run(1f);
		Assert.Equal(offset, belt.material.GetTextureOffset("_MainTex"));
		Assert.Equal(turned, fan.transform.rotation);

		camera.transform.rotation = Quaternion.identity;
		StandIn.Run(0.5f);                        // 2.6 s
		Assert.InRange(belt.material.GetTextureOffset("_MainTex").x, 0.63f, 0.651f);
		Assert.InRange(fan.transform.eulerAngles.y, 44f, 46f);
	}

	[Fact]
	public void TimedSpinEasesDownAfterItsTimeAndTurnOffSelfRearmsOnEachEnable()
	{
		TestWorld.Reset();
		// A tool's spinner: it eases to a stop, spins at full speed for the timed spin, then eases down.
		var spinner = Add<Rotate>("Spinner", Vector3.zero);
		spinner.Direction = Vector3.up;
		spinner.useLerp = true;
		// A flash that turns itself off half a second after each time it is turned on.
		var flash = Add<TurnOffSelf>("Flash", Vector3.zero);

		StandIn.Run(3f);
		Assert.False(flash.gameObject.activeSelf);
		Quaternion before = spinner.transform.rotation;
		StandIn.Run(0.1f);
		Assert.True(Quaternion.Angle(before, spinner.transform.rotation) < 0.1f);

		spinner.StartTimedRotate(300f, 1f);
		flash.gameObject.SetActive(true);
		before = spinner.transform.rotation;
		StandIn.Run(0.4f);
		Assert.Equal(120f, Quaternion.Angle(before, spinner.transform.rotation), 0);
		Assert.True(flash.gameObject.activeSelf);
		StandIn.Run(0.2f);
		Assert.False(flash.gameObject.activeSelf);

		StandIn.Run(2.4f);
		before = spinner.transform.rotation;
		StandIn.Run(0.1f);
		Assert.True(Quaternion.Angle(before, spinner.transform.rotation) < 3f);
	}

	// In the level: a crab's legs step only while a camera sees them, the flyer's tail swings as
	// it flies, and the player's footprints clear from the ground after half a minute.
	[Fact]
	public void CrabLegsRestOutOfViewTailsSwayAndFootprintsClear()
	{
		TestWorld.Reset();
		CreatureWorld.Launch();
		StandIn.SetAxis("Move Vertical", 1f);
		Transform prints = FXManager.Me.transform.Find("FootSteps");
		Assert.True(LevelWorld.RunUntil(() => prints.childCount > 0, 5f));
		StandIn.SetAxis("Move Vertical", 0f);
		Transform footprint = prints.GetChild(0);

		// The player turned about to face a crab that rises behind, then turned back.
		PlayerControl.Me.TeleportToPosition(Player.Transform.position, Quaternion.LookRotation(Vector3.back));
		LandCreatureBrain crab = CreatureWorld.Spawn(Player.Transform.position + Vector3.back * 15f, Player.GameObject);
		var leg = crab.GetComponentInChildren<ProceduralLegManager>();
		CreatureWorld.Teleport(Player.Transform.position);
		Assert.False(leg.enabled);
		PlayerControl.Me.TeleportToPosition(Player.Transform.position, Quaternion.LookRotation(Vector3.back));
		StandIn.Run(0.5f);
		Assert.True(leg.enabled);

		Transform tail = Object.FindObjectOfType<FlyingCreatureController>().transform.Find("Tail");
		Assert.True(LevelWorld.RunUntil(() => Quaternion.Angle(tail.localRotation, Quaternion.identity) > 1f, 20f));
		Assert.True(footprint != null);
		StandIn.Run(30f);
		Assert.True(footprint == null);
	}
}
