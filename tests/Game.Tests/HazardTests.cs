using System.Linq;
using UnityEngine;
using Xunit;

// The planet's hazards in the level: a meteor shower aimed near the player, and the worm
// that breaks out of the ground under whoever walks onto its ground, each with its shake.
public class HazardTests
{
	static float Flat(Vector3 a, Vector3 b) { return Vector2.Distance(new Vector2(a.x, a.z), new Vector2(b.x, b.z)); }

	[Fact]
	public void AMeteorShowerStrikesNearThePlayerAndPushesIt()
	{
		TestWorld.Reset();
		string log = AroundWorld.Launch();
		var messages = new CameraMessages();
		var hazards = Object.FindObjectOfType<PlanetHazardManager>();
		Vector3 target = Player.Transform.position;

		hazards.StartCoroutine("SummonMeteor");
		var meteors = AroundWorld.Collect<Meteor>(20f);

		// Three to five meteors, each aimed within 50 m of where the player stood and landing (with
		// its blast) on the ground beyond that point, within 250 m.
		Assert.InRange(meteors.Count, 3, 5);
		Assert.All(meteors, m => Assert.True(m == null));
		Assert.Equal(meteors.Count, messages.blasts.Count);
		Assert.All(messages.blasts, b =>
		{
			Assert.InRange(Flat(b.position, target), 0f, 250f);
			Assert.InRange(b.position.y, -0.1f, 0.1f);
			Assert.Equal(100f, b.impact);
		});
		// The blasts pushed the player off where it stood.
		Assert.True(Flat(Player.Transform.position, target) > 0.5f);
		Assert.DoesNotContain("Exception", log);
	}

	[Fact]
	public void WalkingOntoTheWormsGroundQuakesItThenTheWormBreaksOutAndGoes()
	{
		TestWorld.Reset();
		string log = AroundWorld.Launch();
		var messages = new CameraMessages();
		var summon = Object.FindObjectOfType<SummonWorm>();
		Assert.Empty(summon.GetComponentsInChildren<GiantWorm>());

		Player.Transform.position = summon.transform.position;
		StandIn.Run(0.1f);
		Assert.True(summon.audioSource.isPlaying);
		Assert.Single(messages.quakes);
		Assert.Equal(6f, messages.quakes[0].duration);

		// Five seconds later the worm bursts out of the ground about 200 m away and arcs over to
		// come down 7 m from where the player stood; it is gone when its tail has passed.
		StandIn.Run(4.8f);
		Assert.Empty(summon.GetComponentsInChildren<GiantWorm>());
		StandIn.Run(0.2f);
		GiantWorm worm = summon.GetComponentInChildren<GiantWorm>();
		Assert.NotNull(worm);
		Assert.True(worm.isRunning);
		Assert.InRange(Flat(worm.endTarget.position, summon.transform.position), 6.9f, 7.1f);
		var burst = Object.FindObjectsOfType<Transform>().Single(t => t.name == "WormBurst(Clone)");
		Assert.Equal(0f, Flat(burst.position, worm.startTarget.position), 2);
		Assert.InRange(Flat(burst.position, worm.endTarget.position), 189.9f, 210.1f);
		Assert.Equal(0f, burst.position.y, 2);
		Transform head = worm.bones[0];
		StandIn.Run(1f);
		Assert.True(head.position.y > 50f);
		StandIn.Run(3.5f);
		Assert.True(worm == null);

		// The ground rests before it can wake again.
		Player.Transform.position = summon.transform.position + new Vector3(0f, 0f, 200f);
		StandIn.Run(0.5f);
		Player.Transform.position = summon.transform.position;
		StandIn.Run(0.5f);
		Assert.Single(messages.quakes);
		Assert.DoesNotContain("Exception", log);
	}

	[Fact]
	public void TheWormBreakingOutUnderACrabHurtsIt()
	{
		TestWorld.Reset();
		string log = AroundWorld.Launch();
		log += LevelWorld.Log(() =>
		{
			// A crab rising on the worm's ground wakes it; the worm comes down through the crab.
			LandCreatureBrain crab = CreatureWorld.Spawn(Object.FindObjectOfType<SummonWorm>().transform.position, null);
			var health = crab.GetComponent<CreatureHealth>();
			Assert.Equal(1f, health.OverallHealthPercentage());
			Assert.True(LevelWorld.RunUntil(() => health.OverallHealthPercentage() < 1f, 10f));
		});
		Assert.DoesNotContain("Exception", log);
	}

	[Fact]
	public void TheWormsQuakeShakesTheView()
	{
		TestWorld.Reset();
		string log = AroundWorld.Launch();
		Transform view = Player.Camera.transform;
		Vector3 rest = view.position - Player.Transform.position;

		// Stepping onto the worm's ground throws the view about by up to the quake's magnitude.
		Player.Transform.position = Object.FindObjectOfType<SummonWorm>().transform.position;
		float shaken = 0f;
		for (int i = 0; i < 60; i++)
		{
			StandIn.Step(StandIn.FrameTime);
			shaken = Mathf.Max(shaken, Vector3.Distance(view.position - Player.Transform.position, rest));
		}
		Assert.InRange(shaken, 0.02f, 1f);
		Assert.DoesNotContain("Exception", log);
	}
}
