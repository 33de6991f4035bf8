/*
 * Checks when and where crabs appear: the spawner's night hunters, a creature zone's single crab
 * and its respawn, and a trap's pair of crabs and its rest. RunHours sets the sky clock hour by
 * hour and steps frames, recording each new live crab with its flat distance from the player when
 * first seen. The other tests teleport the player near zones and traps and count live crabs with
 * CreatureWorld.Creatures. The universe's alien amount is set before Launch in the tests that
 * change it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The spawner's night hunters, a creature zone's crab and its respawn, a trap's crabs and
// its wait.
public class CreatureSpawnTests
{
	// Runs the clock through the hours from the given one, two seconds each, and gives the crabs
	// that appeared with the player's distance when each came up.
	static Dictionary<LandCreatureBrain, float> RunHours(int from, int count)
	{
		// Keyed by brain, so a crab seen again in later frames keeps the distance from its first
		// sighting.
		var found = new Dictionary<LandCreatureBrain, float>();
		for (int hour = from; hour < from + count; hour++)
		{
			// Each hour is set just short of the next one: hour 24 gives (24 + 23.99) % 24 =
			// 23.99, and hour 12 gives 11.99.
			TOD_Sky.Instance.Cycle.Hour = (hour + 23.99f) % 24f;
			// Two seconds of frames are run per hour at the fixed frame time.
			for (float t = 0f; t < 2f; t += StandIn.FrameTime)
			{
				StandIn.Step(StandIn.FrameTime);
				foreach (LandCreatureBrain crab in CreatureWorld.Creatures())
					if (!found.ContainsKey(crab)) found[crab] = CreatureWorld.Flat(crab.transform.position, Player.Transform.position);
			}
		}
		return found;
	}

	[Fact]
	public void TheNightHoursSendCrabsHuntingThePlayerFrom200To400MetresAway()
	{
		TestWorld.Reset();
		CreatureWorld.Launch();
		// Hours 12 to 17 cover daytime, when no hunters come.
		Assert.Empty(RunHours(12, 6));

		// Hours 24 to 31 wrap past midnight through 6.99.
		Dictionary<LandCreatureBrain, float> hunters = RunHours(24, 8);
		Assert.NotEmpty(hunters);
		foreach (var hunter in hunters)
		{
			// Each hunter's flat distance when it first appeared must fall between 200 and 400.
			Assert.InRange(hunter.Value, 200f, 400f);
			Assert.Same(Player.GameObject, hunter.Key.prey);
			Assert.Equal(LandCreatureBrain.EBehaviourState.HUNT, hunter.Key.eBehaviourState);
		}
	}

	// With the ground raised above height zero, the night hunters still come up on it.
	[Fact]
	public void OnGroundAboveHeightZeroTheNightHuntersComeUpOnIt()
	{
		TestWorld.Reset();
		CreatureWorld.Launch();
		// The terrain and the player are both raised by 30 so the player stands on the raised
		// ground.
		GameObject.Find("Terrain").transform.position += Vector3.up * 30f;
		CreatureWorld.Teleport(Player.Transform.position + Vector3.up * 30f);

		Dictionary<LandCreatureBrain, float> hunters = RunHours(24, 8);
		Assert.NotEmpty(hunters);
		// After 5 more seconds each hunter must stand above 28, within 2 units of the raised
		// ground.
		StandIn.Run(5f);
		foreach (LandCreatureBrain hunter in hunters.Keys)
			Assert.True(hunter.transform.position.y > 28f);
	}

	[Fact]
	public void AUniverseWithFewAliensSendsNoNightHunters()
	{
		TestWorld.Reset();
		// An alien amount of 1 is set before Launch, and the eight night hours then bring no
		// crabs.
		UniverseOptionsManager.AlienAmount = 1;
		CreatureWorld.Launch();
		Assert.Empty(RunHours(24, 8));
	}

	[Fact]
	public void AZoneSpawnsItsCrabNearbyAndAnotherOneToTwoMinutesAfterTheKill()
	{
		TestWorld.Reset();
		CreatureWorld.Launch();
		var zone = Object.FindObjectOfType<CreatureZone>();
		Assert.Empty(CreatureWorld.Creatures());

		// Standing 50 units from the zone brings its crab up.
		CreatureWorld.Teleport(zone.transform.position + new Vector3(0f, 0f, -50f));
		LandCreatureBrain first = Assert.Single(CreatureWorld.Creatures());
		Assert.Same(first, zone.liveCreature);
		// The crab stands within the zone's radius, measured flat.
		Assert.InRange(CreatureWorld.Flat(first.transform.position, zone.transform.position), 0f, zone.zoneRadius);

		CreatureWorld.Shoot(CreatureWorld.Segment(first, "Body"), 100);
		float killed = Time.time;
		// The first wait must see no crab for 59 seconds and the second must see one within 62
		// more, so the respawn lands between 60 and 121 seconds after the kill.
		Assert.False(LevelWorld.RunUntil(() => CreatureWorld.Creatures().Count > 0, 59f));
		Assert.True(LevelWorld.RunUntil(() => CreatureWorld.Creatures().Count > 0, 62f));
		Assert.InRange(Time.time - killed, 60f, 121f);
		Assert.Same(CreatureWorld.Creatures()[0], zone.liveCreature);

		// Once no player is near, the zone takes its crab away.
		CreatureWorld.Teleport(Player.Transform.position + new Vector3(0f, 0f, -300f));
		// Moving 300 units away makes the zone drop its crab within 5 seconds.
		Assert.True(LevelWorld.RunUntil(() => zone.liveCreature == null, 5f));
		Assert.Empty(CreatureWorld.Creatures());
	}

	[Fact]
	public void ATrapRaisesTwoCrabsAtItsSpawnPointsAndRestsTwoMinutes()
	{
		TestWorld.Reset();
		CreatureWorld.Launch();
		CreatureTrap trap = Object.FindObjectsOfType<CreatureTrap>().First(t => t.name == "Trap");
		// The trap's HelperSphere children give the spawn points.
		Vector3[] points = trap.GetComponentsInChildren<HelperSphere>().Select(p => p.transform.position).ToArray();
		CreatureWorld.Teleport(trap.transform.position + new Vector3(0f, 0f, -3f));

		List<LandCreatureBrain> crabs = CreatureWorld.Creatures();
		Assert.Equal(2, crabs.Count);
		foreach (LandCreatureBrain crab in crabs)
		{
			// Each crab must stand within 1 unit, measured flat, of one of the points.
			Assert.Contains(points, p => CreatureWorld.Flat(p, crab.transform.position) < 1f);
			Assert.Same(Player.GameObject, crab.prey);
		}
		// Both crabs are destroyed so the next visit counts only new ones.
		foreach (LandCreatureBrain crab in crabs) Object.Destroy(crab.gameObject);

		// Leaving to 30 units and coming back re-enters the trap, which raises nothing during its
		// rest.
		CreatureWorld.Teleport(trap.transform.position + new Vector3(0f, 0f, -30f));
		CreatureWorld.Teleport(trap.transform.position);
		Assert.Empty(CreatureWorld.Creatures());

		// After 120 seconds of rest the same visit raises two crabs again.
		StandIn.Run(120f);
		CreatureWorld.Teleport(trap.transform.position + new Vector3(0f, 0f, -30f));
		CreatureWorld.Teleport(trap.transform.position);
		Assert.Equal(2, CreatureWorld.Creatures().Count);
	}

	[Fact]
	public void TrapsNeedAUniverseWithManyAliens()
	{
		TestWorld.Reset();
		// With an alien amount of 2, standing on the trap for 2 seconds raises no crabs.
		UniverseOptionsManager.AlienAmount = 2;
		CreatureWorld.Launch();
		CreatureTrap trap = Object.FindObjectsOfType<CreatureTrap>().First(t => t.name == "Trap");
		CreatureWorld.Teleport(trap.transform.position);
		StandIn.Run(2f);
		Assert.Empty(CreatureWorld.Creatures());
	}
}
