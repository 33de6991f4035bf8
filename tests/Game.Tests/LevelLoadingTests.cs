/*
 * Launches a local game as the menu does through LevelWorld, then steps frames until the level and
 * player exist, checking the loading screen, the spawn and the narrator's text. The loading bar
 * and overall percentage are sampled inside the RunUntil conditions once per frame and checked
 * after the log is closed. Flat measures distance ignoring height, and Droids finds the repair
 * droids under World.DroidParent. Every test asserts that the captured log holds no exception.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// From the menu's launch of a local game, the loading screen, the level, the player and the
// repair droid, and the narrator's zone and day text.
public class LevelLoadingTests
{
	/// <summary>
	/// Both heights are set to 0, so the distance is measured by x and z only.
	/// </summary>
	static float Flat(Vector3 a, Vector3 b) { return Vector3.Distance(new Vector3(a.x, 0f, a.z), new Vector3(b.x, 0f, b.z)); }

	static List<RepairDroidController> Droids()
	{
		return World.DroidParent.GetComponentsInChildren<RepairDroidController>().ToList();
	}

	[Fact]
	public void FirstPlayLoadsThroughTheLoadingScreenAndSpawnsAtTheCrashSiteWithTheDroid()
	{
		TestWorld.Reset();
		var slider = new List<float>();
		var overall = new List<string>();
		string log = LevelWorld.Log(() =>
		{
			LevelWorld.LaunchLocal(new AvatarSettings(0, "Rook"));
			// One frame lets the requested loading scene become active before it is asserted.
			StandIn.Step(StandIn.FrameTime);
			Assert.Equal(LevelScenes.LoadingScreen, SceneManager.GetActiveScene().name);
			var loading = Object.FindObjectOfType<LoadLevel>();
			Assert.True(LevelWorld.RunUntil(() =>
			{
				// Sampled once per frame while the loading screen exists; the loop gives it 2
				// seconds to hand over to Proteus2.
				if (loading != null) slider.Add(loading.Slider_Loading.value);
				return SceneManager.GetActiveScene().name == "Proteus2";
			}, 2f));

			LoadLevelManager progress = God.Me.loadLevelManager;
			Assert.True(LevelWorld.RunUntil(() =>
			{
				// The overall text is collected only while the manager reports itself active.
				if (progress.isActive) overall.Add(progress.percentageOverall.text);
				return Player.Transform != null;
			}, 30f));
			// Five more seconds let the droid and narrator settle before the position and text
			// asserts.
			StandIn.Run(5f);
		});

		// The loading screen's bar rises frame by frame to full, then the level replaces it.
		Assert.True(slider.Count >= 3);
		// Each reading must be no lower than the last, starting below half and ending at 1 to
		// three decimals.
		for (int i = 1; i < slider.Count; i++) Assert.True(slider[i] >= slider[i - 1]);
		Assert.True(slider[0] < 0.5f);
		Assert.Equal(1f, slider[slider.Count - 1], 3);
		Assert.Contains("100%", overall);
		// int.Parse runs on the text with its trailing percent sign stripped; at least one reading
		// must be under 50.
		Assert.Contains(overall, t => int.Parse(t.TrimEnd('%')) < 50);
		Assert.False(God.Me.loadLevelManager.isActive);

		// First play: the player stands on the ground within ten metres of a crash-site marker,
		// with the repair droid on the ground nearby.
		Vector3 player = Player.Transform.position;
		Assert.True(God.Me.enterAtCrashSite);
		// 10.01 rather than 10 leaves room for float error on a spawn exactly ten metres out.
		Assert.Contains(World.CurrentWorld.playerUNESpawnPoint, p => Flat(p.position, player) <= 10.01f);
		Assert.Equal(0f, player.y, 2);
		Assert.True(Player.IsGrounded);
		List<RepairDroidController> droids = Droids();
		Assert.Single(droids);
		// The droid may land up to 41 m away on the flat and 0 to 3 m up.
		Assert.InRange(Flat(droids[0].transform.position, player), 0f, 41f);
		Assert.InRange(droids[0].transform.position.y, 0f, 3f);

		// The narrator named the zone, the planet and the day.
		Assert.Equal("Crash Site", Narator.Me.textZone.text);
		Assert.Equal("Proteus 2", Narator.Me.textPlanet.text);
		Assert.Equal("Day 01", Narator.Me.textPlayerDay.text);

		Assert.DoesNotContain("Exception:", log);
		Assert.DoesNotContain("Error:", log);
	}

	[Fact]
	public void AReturningAvatarSpawnsWhereItLastStoodAndTheDayCountsOn()
	{
		TestWorld.Reset();
		var avatar = new AvatarSettings(0, "Vesper");
		Vector3 saved = new Vector3(-1590f, 0f, 2910f);
		avatar.SetLastPlayedLocation(LevelWorld.Universe + "_Debug_PlanetSurface", saved, Quaternion.Euler(0f, 90f, 0f), true);
		// Four survived days display as Day 05.
		avatar.profile.daysSurvived = 4;
		string log = LevelWorld.Log(() =>
		{
			LevelWorld.LaunchLocal(avatar);
			Assert.True(LevelWorld.RunUntil(() => Player.Transform != null, 30f));
			StandIn.Run(5f);
		});

		// The scene is the planet part of the saved location, without the universe prefix.
		Assert.Equal("Debug_PlanetSurface", SceneManager.GetActiveScene().name);
		Assert.False(God.Me.enterAtCrashSite);
		Assert.Equal(0f, Flat(Player.Transform.position, saved), 2);
		Assert.Equal(0f, Player.Transform.position.y, 2);
		// The saved yaw of 90 degrees is kept, to one decimal place.
		Assert.Equal(90f, Player.Transform.eulerAngles.y, 1);
		Assert.Single(Droids());
		Assert.Equal("Obdenia", Narator.Me.textPlanet.text);
		Assert.Equal("Day 05", Narator.Me.textPlayerDay.text);
		Assert.DoesNotContain("Exception:", log);
	}

	// The retry panel's labelled buttons; the respawned player has the only HUD and its
	// character menu opens.
	[Fact]
	public void AfterADeathTheRetryPanelsButtonsRespawnWithOneHudOrQuit()
	{
		TestWorld.Reset();
		// The combat launch returns its own log, which is joined with the one captured below.
		string log = CombatWorld.Launch(string.Empty);
		log += LevelWorld.Log(() =>
		{
			PlayerHealth.Me.KillPlayer();
			Assert.True(LevelWorld.RunUntil(() => Narator.Me.RetryPanel.activeSelf, 15f));
			Button[] buttons = Narator.Me.RetryPanel.GetComponentsInChildren<Button>();
			Assert.Equal(new[] { "Respawn", "Quit to Main Menu" }, buttons.Select(b => b.GetComponentInChildren<Text>().text));

			buttons[0].OnSubmit(null);
			Assert.True(LevelWorld.RunUntil(() => !Player.IsDead, 5f));
			StandIn.Run(2f);
			// Only one PlayerGUI may exist, so the respawn must not leave the old HUD behind.
			Assert.Single(Object.FindObjectsOfType<PlayerGUI>());
			AroundWorld.Press("Menu");
			StandIn.Run(2f);
			Assert.True(PlayerGUI.Me.characterMenu.activeSelf);

			// Pressing Menu again closes the menu before the second death.
			AroundWorld.Press("Menu");
			PlayerHealth.Me.KillPlayer();
			Assert.True(LevelWorld.RunUntil(() => Narator.Me.RetryPanel.activeSelf, 15f));
			// The Quit to Main Menu button is pressed through the array taken at the first death.
			buttons[1].OnSubmit(null);
			Assert.True(LevelWorld.RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu", 5f));
		});
		Assert.DoesNotContain("Exception", log);
	}
}
