using UnityEngine;
using Xunit;

// Dropping through the hole into the hive is entering a cave (the surface switched off, the
// cave switched on), climbing back out is leaving it; the hive's exit shows it infested until the
// crabs of its nest are killed, then cleared, and brings the player back up to the surface.
public class CaveAndHiveTests
{
	// The player carried up the shaft (as on a ladder) a little each frame and stepped aside onto
	// the ground.
	static void ClimbOut(Vector3 hole)
	{
		var body = Player.Transform.GetComponent<Rigidbody>();
		for (int i = 0; i < 1000 && Player.Transform.position.y < 1f; i++)
		{
			Player.Transform.position += Vector3.up * 0.1f;
			body.velocity = Vector3.zero;
			StandIn.Step(StandIn.FrameTime);
		}
		CreatureWorld.Teleport(hole + new Vector3(0f, 0f, -10f));
		StandIn.Run(1f);
	}

	static string HUDText(HiveTrigger hive)
	{
		return hive.HUD.GetComponent<WorldObjectHUD>().text.text;
	}

	[Fact]
	public void DroppingIntoTheHiveEntersACaveAndClimbingOutLeavesIt()
	{
		TestWorld.Reset();
		CreatureWorld.Launch();
		var hive = Object.FindObjectOfType<HiveManager>();
		GameObject surface = hive.GetComponent<CaveEvent>().objectsToTurnOffInCave[0];
		GameObject chamber = hive.transform.Find("Chamber").gameObject;
		Assert.False(chamber.activeSelf);

		// Standing beside the hole the ground holds; on it the player falls to the cave floor.
		CreatureWorld.Teleport(hive.transform.position + new Vector3(0f, 0f, -10f));
		StandIn.Run(1f);
		Assert.Equal(0f, Player.Transform.position.y, 1);
		CreatureWorld.Teleport(hive.transform.position);
		Assert.True(LevelWorld.RunUntil(() => Player.Transform.position.y < LevelCreatures.HiveFloor + 0.1f, 5f));
		Assert.True(Player.IsInCave);
		Assert.False(surface.activeSelf);
		Assert.True(chamber.activeSelf);

		ClimbOut(hive.transform.position);
		Assert.False(Player.IsInCave);
		Assert.True(surface.activeSelf);
		Assert.False(chamber.activeSelf);
		Assert.Equal(0f, Player.Transform.position.y, 1);
	}

	[Fact]
	public void TheHiveIsInfestedUntilTheCrabsOfItsNestAreKilled()
	{
		TestWorld.Reset();
		CreatureWorld.Launch();
		var hive = Object.FindObjectOfType<HiveManager>();
		Assert.Equal("HIVE ENTRANCE", HUDText(hive.hiveTrigger));

		CreatureWorld.Teleport(hive.transform.position);
		Assert.True(LevelWorld.RunUntil(() => CreatureWorld.Creatures().Count == 2, 5f));
		StandIn.Step(StandIn.FrameTime);
		Assert.Equal("HIVE EXIT\nstatus: INFESTED", HUDText(hive.hiveTrigger));

		foreach (LandCreatureBrain crab in CreatureWorld.Creatures())
		{
			StandIn.Run(1f);
			Assert.Equal("HIVE EXIT\nstatus: INFESTED", HUDText(hive.hiveTrigger));
			CreatureWorld.Shoot(CreatureWorld.Segment(crab, "Body"), 100);
		}
		StandIn.Step(StandIn.FrameTime);
		Assert.Equal("HIVE EXIT\nstatus: CLEARED", HUDText(hive.hiveTrigger));

		// The exit brings the player up to the hole's rim, out of the cave; walking on leaves the
		// hole behind, on the ground.
		CreatureWorld.Teleport(hive.hiveTrigger.transform.position);
		Assert.False(Player.IsInCave);
		Assert.True(hive.GetComponent<CaveEvent>().objectsToTurnOffInCave[0].activeSelf);
		Assert.Equal(0f, Vector3.Distance(hive.hiveTrigger.TeleportPoint.position, Player.Transform.position), 1);
		StandIn.SetAxis("Move Vertical", 1f);
		StandIn.Run(4f);
		StandIn.SetAxis("Move Vertical", 0f);
		StandIn.Run(1f);
		Assert.False(Player.IsInCave);
		Assert.True(CreatureWorld.Flat(Player.Transform.position, hive.transform.position) > 10f);
		Assert.Equal(0f, Player.Transform.position.y, 1);
	}

	[Fact]
	public void APlayerWhoDiesInTheHiveLeavesItInfested()
	{
		TestWorld.Reset();
		CreatureWorld.Launch();
		var hive = Object.FindObjectOfType<HiveManager>();
		CreatureWorld.Teleport(hive.transform.position);
		Assert.True(LevelWorld.RunUntil(() => CreatureWorld.Creatures().Count == 2, 5f));

		// Without their prey the crabs wander, and in time they are removed unkilled.
		CreatureWorld.Health.KillPlayer();
		Assert.True(LevelWorld.RunUntil(() => CreatureWorld.Creatures().Count == 0, 180f));
		Assert.Equal("HIVE EXIT\nstatus: INFESTED", HUDText(hive.hiveTrigger));
	}
}
