using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The World keeps only the scenery around the player active (the 10 x 10 grid of 200 m
// cells), and online it asks the backend for the latest build every five minutes.
public class RegionStreamingTests
{
	// The grid cells whose outcrops are shown, as "x_z".
	static string[] ActiveCells()
	{
		return Object.FindObjectsOfType<RegionObject>().Select(r => r.name.Substring("Outcrop_".Length)).OrderBy(n => n).ToArray();
	}

	static void MoveTo(float x, float z)
	{
		PlayerControl.Me.TeleportToPosition(new Vector3(x, 0f, z), Quaternion.identity);
		StandIn.Run(1.5f);
	}

	[Fact]
	public void OnlyThePlayersCellAndItsNeighboursStayActiveAsThePlayerMoves()
	{
		TestWorld.Reset();
		var avatar = new AvatarSettings(0, PersistenceWorld.Avatar);
		avatar.SetLastPlayedLocation(LevelWorld.Universe + "_Debug_PlanetSurface", new Vector3(-1590f, 0f, 2910f), Quaternion.identity, true);
		LevelWorld.LaunchLocal(avatar);
		PersistenceWorld.WaitForPlayer();
		Assert.Equal(new[] { "4_4", "4_5", "4_6", "5_4", "5_5", "5_6", "6_4", "6_5", "6_6" }, ActiveCells());

		// 230 m east: still nearest to the same row of points, one column on.
		MoveTo(-1360f, 2910f);
		Assert.Equal(new[] { "5_4", "5_5", "5_6", "6_4", "6_5", "6_6", "7_4", "7_5", "7_6" }, ActiveCells());

		// At the grid's corner only the corner cell and its three neighbours remain.
		MoveTo(-2480f, 2010f);
		Assert.Equal(new[] { "0_0", "0_1", "1_0", "1_1" }, ActiveCells());

		// Beyond the last column and row the nearest cell is the far corner.
		MoveTo(-400f, 3810f);
		Assert.Equal(new[] { "8_8", "8_9", "9_8", "9_9" }, ActiveCells());
		Assert.Equal(99, World.CurrentWorld.currentActiveRegion);
	}

	[Fact]
	public void OnlineTheBuildIsCheckedEveryFiveMinutesAndANewerOneStopsPersistentPlay()
	{
		MenuWorld.Reset();
		var server = new MenuWorld.Server("0.976");
		try
		{
			// The world checks once as it starts, some seconds before the player is in.
			string log = LevelWorld.Log(() => PersistenceWorld.StartNewGame(MenuWorld.Load(), "OnlineCampaign"));
			Assert.Contains("Returned 0.976", log);
			float started = Time.time;
			Text warning = PlayerGUI.Me.oldBuildWarning;
			Assert.False(World.IsPlayingOldBuild);

			// A newer build is published; the game learns of it at the next check, five minutes
			// after the first. The physics step is coarser while the minutes pass.
			server.Dispose();
			server = new MenuWorld.Server("0.980");
			Time.fixedDeltaTime = 0.1f;
			// Five minutes outside wear the vitals down; the player is patched up meanwhile.
			log = LevelWorld.Log(() =>
			{
				while (Time.time < started + 280f) { PlayerHealth.Me.hitPoints = PlayerHealth.Me.maxHitPoints; StandIn.Step(0.1f); }
			});
			Assert.DoesNotContain("Returned", log);
			Assert.False(warning.gameObject.activeSelf);

			MenuWorld.Until(() => { PlayerHealth.Me.hitPoints = PlayerHealth.Me.maxHitPoints; return World.IsPlayingOldBuild; }, "the next check");
			Assert.InRange(Time.time, started + 280f, started + 300.5f);
			StandIn.Step(StandIn.FrameTime);
			Assert.True(warning.gameObject.activeSelf);
			Assert.Equal("New version available. Update to version 0.980 to continue interacting with persistent objects.", warning.text);

			// No more checks once the build is known to be old.
			log = LevelWorld.Log(() =>
			{
				while (Time.time < started + 620f) StandIn.Step(0.1f);
			});
			Assert.DoesNotContain("Returned", log);
		}
		finally
		{
			server.Dispose();
		}
	}
}
