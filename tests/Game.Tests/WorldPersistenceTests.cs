using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The world and the avatar are kept (by the backend online, in files in single
// player) and come back when the avatar plays again; and the retry panel after a death.
public class WorldPersistenceTests
{
	static string SaveFolder(string planet)
	{
		// The local save for one planet sits under the username and avatar name, so each avatar
		// has its own folder.
		return Path.Combine(TestWorld.DataPath, "OsirisNewDawnSave", UserStats.Username, PersistenceWorld.Avatar, planet);
	}

	// The dome's doorway: walking in saves where the player stands.
	static void EnterDome(Vector3 dome)
	{
		// The point two units along x from the dome, facing +x, is the safe place the later tests
		// expect to get back.
		PlayerControl.Me.TeleportToPosition(dome + new Vector3(2f, 0f, 0f), Quaternion.Euler(0f, 90f, 0f));
	}

	// The dropped item lies where it was dropped (it rolls off from there once thrown).
	static void AssertItemBackAt(Vector3 dropped)
	{
		// Only position is compared, and only within 0.1, so the pickup's exact height or rotation
		// does not matter.
		Assert.Contains(PersistenceWorld.Pickups(), p => p.info.type == "InflatableDomeKit" && PersistenceWorld.Flat(p.transform.position, dropped) < 0.1f);
	}

	[Fact]
	public void ALocalWorldComesBackAfterQuittingToTheMenu()
	{
		MainMenu menu = MenuWorld.Open();
		PersistenceWorld.StartNewGame(menu, "LocalSinglePlayer");
		Vector3 home = Player.Transform.position + new Vector3(20f, 0f, 20f);
		PersistenceWorld.BuildAround(home);
		StandIn.Run(1f);
		List<string> built = PersistenceWorld.WorldObjects();
		// The rover is expected 12 units south of home with a yaw of 90; for home at (120, 0, 220)
		// the entry reads "Vehicles/Rover (120.0, 208.0) 90".
		Assert.Contains("Vehicles/Rover (" + home.x.ToString("F1") + ", " + (home.z - 12f).ToString("F1") + ") 90", built);
		Assert.True(File.Exists(Path.Combine(SaveFolder("Proteus2"), "Structures.txt")));

		// The night passes (a day survived) and the player walks off before quitting.
		TOD_Sky.Instance.Cycle.Hour = 5.99f;
		// Setting the hour just short of 6 and running two seconds lets the clock pass 6, which is
		// what counts as a day survived (see the "Day 02" check).
		StandIn.Run(2f);
		// Moving 30 units away and facing 180 makes the saved place and yaw differ from home, so
		// the checks after continuing can tell them apart.
		PlayerControl.Me.TeleportToPosition(home + new Vector3(0f, 0f, -30f), Quaternion.Euler(0f, 180f, 0f));
		StandIn.Run(1f);
		Vector3 stood = Player.Transform.position;
		PersistenceWorld.QuitToMainMenu();

		PersistenceWorld.ContinueGame("LocalSinglePlayer");
		Assert.Equal(built, PersistenceWorld.WorldObjects());
		AssertItemBackAt(home + PersistenceWorld.DropPoint);
		// A continued game does not start at the crash site, unlike the new online game below.
		Assert.False(God.Me.enterAtCrashSite);
		Assert.Equal(0f, PersistenceWorld.Flat(stood, Player.Transform.position), 1);
		Assert.Equal(180f, Player.Transform.eulerAngles.y, 0);
		Assert.Equal(1u, UserStats.PlayerAvatar.profile.daysSurvived);
		Assert.Equal("Day 02", Narator.Me.textPlayerDay.text);

		// What is taken away stays away; what is added joins what was loaded.
		World.UtilityParent.GetComponentInChildren<StructureObject>().DestroyStructure();
		God.Me.SpawnNewPersistantStructureObject("InflatableDome", home + new Vector3(0f, 0f, 20f), Quaternion.identity, 1f);
		StandIn.Run(1f);
		List<string> changed = PersistenceWorld.WorldObjects();
		// One utility went and one dome came, so the count matches while the contents differ.
		Assert.Equal(built.Count, changed.Count);
		Assert.DoesNotContain(changed, o => o.StartsWith("Utilities/"));

		// A full restart, not just a quit, shows the change was read back from the save files.
		TestWorld.Restart();
		MenuWorld.Load();
		PersistenceWorld.ContinueGame("LocalSinglePlayer");
		Assert.Equal(changed, PersistenceWorld.WorldObjects());
	}

	[Fact]
	public void TheOnlineWorldAndAvatarAreKeptByTheBackendForTheRoom()
	{
		MenuWorld.Reset();
		using (var server = new MenuWorld.Server("0.976"))
		{
			MainMenu menu = MenuWorld.Load();
			PersistenceWorld.StartNewGame(menu, "OnlineCampaign");
			Assert.True(God.Me.enterAtCrashSite);
			Vector3 home = Player.Transform.position + new Vector3(20f, 0f, 20f);
			PersistenceWorld.BuildAround(home);
			// A nonzero ID means the backend has given the vehicle a record, so the listing below
			// includes it.
			MenuWorld.Until(() => Object.FindObjectOfType<DatabaseVehicle>().ID != 0, "the vehicle's record");
			List<string> built = PersistenceWorld.WorldObjects();
			string room = "location=" + LevelWorld.Universe + "_Proteus2";
			Assert.StartsWith("1:InflatableDome:", server.Get("GetStructureObjects.php?" + room));
			// An empty answer for another location shows that structures are kept per room.
			Assert.Equal(string.Empty, server.Get("GetStructureObjects.php?location=Osiris_Debug_PlanetSurface"));

			// Walking into the dome saves the avatar's place; a day survived saves its profile.
			EnterDome(home);
			Assert.True(PersistenceWorld.SawPopup("Progress Saved.", 3f));
			string avatar = server.Get("GetAvatar.php?ID=" + UserStats.AvatarID);
			Assert.Contains("universeName=Osiris&planetName=Proteus2&", avatar);
			// The "R" format gives the exact float text the backend stored.
			Assert.Contains("safePosition=" + (home.x + 2f).ToString("R"), avatar);
			TOD_Sky.Instance.Cycle.Hour = 5.99f;
			MenuWorld.Until(() => server.Get("GetAvatar.php?ID=" + UserStats.AvatarID).Contains("daysSurvived=1"), "the profile save");
			PersistenceWorld.QuitToMainMenu();

			PersistenceWorld.ContinueGame("OnlineCampaign");
			// The online world arrives from the backend after the scene loads, so the test waits
			// for the full count before comparing.
			MenuWorld.Until(() => PersistenceWorld.WorldObjects().Count == built.Count, "the world from the backend");
			Assert.Equal(built, PersistenceWorld.WorldObjects());
			AssertItemBackAt(home + PersistenceWorld.DropPoint);
			Assert.False(God.Me.enterAtCrashSite);
			Assert.Equal(0f, PersistenceWorld.Flat(home + new Vector3(2f, 0f, 0f), Player.Transform.position), 1);
			Assert.Equal("Day 02", Narator.Me.textPlayerDay.text);
		}
	}

	[Fact]
	public void WithTheBackendDownTheDomeClaimsNoSave()
	{
		MenuWorld.Reset();
		string log;
		using (var server = new MenuWorld.Server("0.976"))
		{
			PersistenceWorld.StartNewGame(MenuWorld.Load(), "OnlineCampaign");
			Vector3 home = Player.Transform.position + new Vector3(20f, 0f, 20f);
			God.Me.SpawnNewPersistantStructureObject("InflatableDome", home, Quaternion.identity, 1f);
			MenuWorld.Until(() => Object.FindObjectOfType<StructureObject>().ID != 0, "the dome's record");
			// The server goes down only after the dome has its record, so just the avatar-location
			// save fails.
			server.Dispose();
			log = LevelWorld.Log(() =>
			{
				EnterDome(home);
				Assert.True(PersistenceWorld.SawPopup("Saving Player Location...", 1f));
				// The "Saving" popup appears, but no "Progress Saved." follows within three
				// seconds.
				Assert.False(PersistenceWorld.SawPopup("Progress Saved.", 3f));
			});
		}
		Assert.Contains("Saving Avatar Location - ", log);
		Assert.Contains("There was an error: ", log);
	}

	// A profile save the backend never got stays unsaved for the next try; quitting still works.
	[Fact]
	public void AProfileSaveThatFailsIsKeptForTheNextTryAndQuitStillReturnsToTheMenu()
	{
		MenuWorld.Reset();
		using (var server = new MenuWorld.Server("0.976"))
		{
			PersistenceWorld.StartNewGame(MenuWorld.Load(), "OnlineCampaign");
			PersistenceWorld.WaitForPlayer();
			server.Dispose();
			UserStats.PlayerAvatar.profile.credits += 5;
			PlayerInventory.Me.UpdateProfileOnChange();
			StandIn.Run(2f);
			// The profile still differs from the last saved copy, so the change waits for the next
			// save attempt.
			Assert.False(UserStats.PlayerAvatar.profile.Equals(PlayerInventory.Me.lastSavedProfile));
			PersistenceWorld.QuitToMainMenu();
		}
	}

	// After a death the retry panel comes up; Respawn puts a new player at the
	// last safe place (the dome), Quit returns to the main menu.
	[Fact]
	public void AfterADeathTheRetryPanelRespawnsAtTheLastSafePlaceOrQuits()
	{
		TestWorld.Reset();
		var avatar = new AvatarSettings(0, PersistenceWorld.Avatar);
		avatar.SetLastPlayedLocation(LevelWorld.Universe + "_Debug_PlanetSurface", new Vector3(-1590f, 0f, 2910f), Quaternion.identity, true);
		LevelWorld.LaunchLocal(avatar);
		PersistenceWorld.WaitForPlayer();
		Vector3 dome = new Vector3(-1560f, 0f, 2940f);
		God.Me.SpawnNewPersistantStructureObject("InflatableDome", dome, Quaternion.identity, 1f);
		StandIn.Run(1f);
		EnterDome(dome);
		Assert.True(PersistenceWorld.SawPopup("Progress Saved.", 3f));
		// The player walks away from the dome before dying, so a respawn at the dome can be told
		// apart from the place of death.
		PlayerControl.Me.TeleportToPosition(dome + new Vector3(60f, 0f, 0f), Quaternion.identity);
		StandIn.Run(12f);

		Transform dead = Player.Transform;
		PlayerHealth.Me.TakeDamage(PlayerHealth.Me.maxHitPoints);
		Assert.True(Player.IsDead);
		StandIn.Run(9f);
		// The panel is still hidden nine seconds after the death and has appeared by ten and a
		// half.
		Assert.False(Narator.Me.RetryPanel.activeSelf);
		StandIn.Run(1.5f);
		Assert.True(Narator.Me.RetryPanel.activeSelf);

		Narator.Me.RespawnPlayer();
		Assert.False(Narator.Me.RetryPanel.activeSelf);
		StandIn.Run(1f);
		// Respawn makes a new player object rather than reviving the dead one.
		Assert.NotEqual(dead, Player.Transform);
		Assert.False(Player.IsDead);
		Assert.Equal(0f, PersistenceWorld.Flat(dome + new Vector3(2f, 0f, 0f), Player.Transform.position), 1);

		PlayerHealth.Me.TakeDamage(PlayerHealth.Me.maxHitPoints);
		StandIn.Run(10.5f);
		Narator.Me.QuitToMain();
		// After the second death, Quit must reach the MainMenu scene within two seconds.
		Assert.True(LevelWorld.RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu", 2f));
	}
}
