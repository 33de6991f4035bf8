/*
 * Each test resets the world, launches a local game through CreatureWorld and places the player
 * and a crab, either from a level zone or the spawner. It then advances simulated time with
 * StandIn, in fixed frames or until a condition holds within a limit. Launch must run before any
 * lookup of the player, zone or creatures. Distances go through CreatureWorld.Flat, so terrain
 * height and hovering do not count. Player hit points serve as the bite check: the zone test
 * expects all 5 left, the hunter test waits for fewer.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Behaviour = LandCreatureBrain.EBehaviourState;

// What a creature does by itself: idle and wander in its zone, hunt and bite the player,
// flee when hurt, stalk from behind a hiding spot, walk around an obstacle cluster; its legs step
// as it walks; a flying creature wanders in its height band.
public class CreatureAITests
{
	[Fact]
	public void AZoneCrabIdlesAndWandersAboutItsZone()
	{
		TestWorld.Reset();
		CreatureWorld.Launch();
		var zone = Object.FindObjectOfType<CreatureZone>();
		CreatureWorld.Teleport(zone.transform.position + new Vector3(0f, 0f, -58f));
		// The wait skips the underground rising state, so the states recorded below begin once the
		// crab stands.
		Assert.True(LevelWorld.RunUntil(() => zone.liveCreature != null && zone.liveCreature.eBehaviourState != Behaviour.SPAWN_UNDERGROUND, 5f));
		LandCreatureBrain crab = zone.liveCreature;

		var states = new HashSet<Behaviour>();
		// walked adds the flat distance moved each frame, so 300 frames of 0.1 m give 30 m.
		float farthest = 0f, walked = 0f;
		Vector3 last = crab.transform.position;
		for (float t = 0f; t < 120f; t += StandIn.FrameTime)
		{
			StandIn.Step(StandIn.FrameTime);
			states.Add(crab.eBehaviourState);
			farthest = Mathf.Max(farthest, CreatureWorld.Flat(crab.transform.position, zone.transform.position));
			walked += CreatureWorld.Flat(crab.transform.position, last);
			last = crab.transform.position;
		}

		Assert.Equal(new HashSet<Behaviour> { Behaviour.IDLE, Behaviour.WANDER }, states);
		Assert.True(walked > 30f, "walked " + walked);
		// With a zone radius of 20 m the crab may stray at most 30 m from the centre.
		Assert.True(farthest < zone.zoneRadius * 1.5f, "farthest " + farthest);
		Assert.Equal(5, CreatureWorld.Health.hitPoints);
	}

	[Fact]
	public void AHunterWalksUpToThePlayerOnSteppingLegsAndBitesHim()
	{
		TestWorld.Reset();
		CreatureWorld.Launch();
		Vector3 player = Player.Transform.position;
		LandCreatureBrain crab = CreatureWorld.Spawn(player + new Vector3(0f, 0f, 60f), Player.GameObject);
		ProceduralLegManager[] legs = crab.GetComponentsInChildren<ProceduralLegManager>();
		// Foot positions are taken before any walking so each can be compared with where it
		// started.
		Vector3[] feet = legs.Select(l => l.position).ToArray();

		Assert.Equal(Behaviour.HUNT, crab.eBehaviourState);
		StandIn.Run(5f);
		// How much the 60 m gap shrank; 42 m left gives 18, inside the 15 to 25 range.
		float walked = 60f - CreatureWorld.Flat(crab.transform.position, player);
		Assert.InRange(walked, 15f, 25f);
		// Each foot has stepped on from where it stood and keeps up with the body, on the ground.
		for (int i = 0; i < legs.Length; i++)
		{
			Assert.True(CreatureWorld.Flat(legs[i].position, feet[i]) > 10f);
			Assert.InRange(CreatureWorld.Flat(legs[i].position, crab.transform.position), 0.5f, 5f);
			Assert.InRange(legs[i].position.y, 0f, 1f);
		}

		Assert.True(LevelWorld.RunUntil(() => crab.eBehaviourState == Behaviour.ENGAGE, 10f));
		Assert.True(LevelWorld.RunUntil(() => CreatureWorld.Health.hitPoints < 5, 30f));
		Assert.True(crab.hasAttacked);
	}

	[Fact]
	public void BadlyHurtItBreaksOffAndFlees()
	{
		TestWorld.Reset();
		CreatureWorld.Launch();
		LandCreatureBrain crab = CreatureWorld.Spawn(Player.Transform.position + new Vector3(0f, 0f, 25f), Player.GameObject);
		Assert.True(LevelWorld.RunUntil(() => crab.eBehaviourState == Behaviour.ENGAGE, 10f));
		// A 75-point shot into the body segment, dealt while it is engaged, is what turns it to
		// hiding.
		CreatureWorld.Shoot(CreatureWorld.Segment(crab, "Body"), 75);

		Assert.True(LevelWorld.RunUntil(() => crab.eBehaviourState == Behaviour.HIDE, 10f));
		Assert.True(LevelWorld.RunUntil(() => Vector3.Distance(crab.transform.position, Player.Transform.position) > 60f, 60f));
	}

	[Fact]
	public void AHidingSpotOnTheWayMakesItStalkFromBehindIt()
	{
		TestWorld.Reset();
		CreatureWorld.Launch();
		Vector3 spot = LevelCreatures.HidingSpotCentre;
		CreatureWorld.Teleport(spot + new Vector3(0f, 0f, 100f));
		// The crab starts 30 m on the near side of the spot and 5 m off the line, with the player
		// 100 m beyond it, so the spot stands between them.
		LandCreatureBrain crab = CreatureWorld.Spawn(spot + new Vector3(5f, 0f, -30f), Player.GameObject);

		Assert.True(LevelWorld.RunUntil(() => crab.eHuntState == LandCreatureBrain.EHuntState.UPDATE_HIDE, 20f));
		// It waits hideRadius behind the spot, on the side away from the player.
		Vector3 behind = spot + (spot - Player.Transform.position).normalized * crab.currentHidingSpot.hideRadius;
		// Within 1 m of that point on the ground plane.
		Assert.InRange(CreatureWorld.Flat(crab.transform.position, behind), 0f, 1f);
		Assert.Equal(Behaviour.HUNT, crab.eBehaviourState);
	}

	[Fact]
	public void AnObstacleClusterOnTheWayIsWalkedAround()
	{
		TestWorld.Reset();
		CreatureWorld.Launch();
		Vector3 centre = LevelCreatures.ObstacleCentre;
		CreatureWorld.Teleport(centre + new Vector3(0f, 0f, 60f));
		LandCreatureBrain crab = CreatureWorld.Spawn(centre + new Vector3(0f, 0f, -50f), Player.GameObject);

		// nearest starts at the largest float so the first frame sets it; the run ends once the
		// crab is 25 m past the centre.
		float nearest = float.MaxValue;
		Assert.True(LevelWorld.RunUntil(() =>
		{
			nearest = Mathf.Min(nearest, CreatureWorld.Flat(crab.transform.position, centre));
			return crab.transform.position.z > centre.z + 25f;
		}, 60f));
		// The ring of nodes has a radius of 20 m; the straight way runs through its centre.
		Assert.True(nearest > 20f, "nearest " + nearest);
	}

	[Fact]
	public void APathToATargetInsideAnObstacleClusterEndsOutsideIt()
	{
		TestWorld.Reset();
		CreatureWorld.Launch();
		Vector3 centre = LevelCreatures.ObstacleCentre;
		// From 50 m south of the centre to a target 5 m north of it, inside the ring.
		List<Vector3> path = AINodeControl.Instance.GetPathToTarget(centre + new Vector3(0f, 0f, -50f), centre + new Vector3(0f, 0f, 5f), new IOAS_struct());
		Assert.True(CreatureWorld.Flat(path[path.Count - 1], centre) > 20f);
	}

	[Fact]
	public void AFlyingCreatureWandersWithinItsHeightBand()
	{
		TestWorld.Reset();
		CreatureWorld.Launch();
		var flyer = Object.FindObjectOfType<FlyingCreatureController>();
		Vector3 start = flyer.transform.position;
		// Both start at the opposite extreme so the first frame sets them.
		float low = float.MaxValue, high = float.MinValue;
		var states = new HashSet<State>();
		for (float t = 0f; t < 60f; t += StandIn.FrameTime)
		{
			StandIn.Step(StandIn.FrameTime);
			low = Mathf.Min(low, flyer.transform.position.y);
			high = Mathf.Max(high, flyer.transform.position.y);
			states.Add(flyer.state);
		}

		Assert.Contains(State.Wander, states);
		Assert.True(CreatureWorld.Flat(flyer.transform.position, start) > 20f);
		// Each limit gets 10 m of slack; the range bounds also require low not to exceed high.
		Assert.InRange(low, flyer.heightWanderLimits.x - 10f, high);
		Assert.InRange(high, low, flyer.heightWanderLimits.y + 10f);
	}
}
