/*
 * The tests drive the main menu into a new local avatar's universe panel, set options through its
 * setters, and Launch. They then check three things: the Universe.txt line written under the
 * avatar's save folder, the static multipliers, and what a later menu reads back. UniverseFile and
 * NewLocalUniverse are shared by both tests, so both write the same avatar's file.
 */
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// Universe settings.
public class UniverseOptionsTests
{
	/// <summary>
	/// Builds the path DataPath/OsirisNewDawnSave/&lt;username&gt;/&lt;avatar&gt;/Universe.txt,
	/// which the tests read and overwrite directly.
	/// </summary>
	static string UniverseFile(string avatar)
	{
		return Path.Combine(TestWorld.DataPath, "OsirisNewDawnSave", UserStats.Username, avatar, "Universe.txt");
	}

	// A new local avatar, which leads to its universe's settings.
	static UniverseOptionsManager NewLocalUniverse(MainMenu menu, string avatar)
	{
		menu.BringInGameMode("LocalSinglePlayer");
		MenuWorld.CreateAvatar(avatar);
		return menu.UniverseOptionsPanel.GetComponent<UniverseOptionsManager>();
	}

	[Fact]
	public void SettingsAreSavedReadBackAndDriveTheMultipliers()
	{
		// The level itself is another job's: here it only records that it was asked for.
		string loaded = null;
		MainMenu menu = MenuWorld.Open();
		// The registered callback stands in for the level: it only records the name, so the assert
		// below can show that Launch asked for Proteus2.
		StandIn.RegisterScene("Proteus2", () => loaded = "Proteus2");
		UniverseOptionsManager universe = NewLocalUniverse(menu, "Ana");
		Assert.Equal("Osiris", universe.inputFieldUniverseName.text);
		Assert.True(universe.inputFieldUniverseName.interactable);
		Assert.Equal("Infested", universe.textAlienAmountDescription.text);

		universe.SetUniverseName("Eden");
		universe.SetAlienAmount(0);
		universe.SetAlienAttack(4);
		universe.SetResourceRecharge(4);
		universe.SetPlayerXPModifier(3);
		universe.SetPlayerLevelPoints(4);
		universe.Launch();
		// The saved line is colon-separated, with Eden first and the set slider values among the
		// untouched ones.
		Assert.Equal("Eden:0:4:2:2:4:2:3:1:4", File.ReadAllText(UniverseFile("Ana")));
		Assert.False(UniverseOptionsManager.CanSpawnCreatures);
		// Slider to multiplier, traced: alien attack 4 gives 1.75, XP 3 gives 3, level points 4
		// gives 5, and alien amount 0 turns creature spawning off.
		Assert.Equal(1.75f, UniverseOptionsManager.AlienAttackMultiplier);
		Assert.Equal(0.5f, UniverseOptionsManager.ResourceRechargeMultiplier);
		Assert.Equal(3f, UniverseOptionsManager.PlayerXPMultiplier);
		Assert.Equal(5, UniverseOptionsManager.AmountPlayerLevelPoints);

		StandIn.Run(0.1f);
		Assert.True(menu.loadLevelManager.gameObject.activeSelf);
		Assert.Equal("Loading Universe", menu.loadLevelManager.statusSmall.text);
		Assert.Equal("Eden_Proteus2", MultiplayerController.Me.roomToJoin);
		StandIn.Run(2f);
		Assert.Equal("Proteus2", loaded);
		Assert.Equal("Proteus2", SceneManager.GetActiveScene().name);

		TestWorld.Restart();
		menu = MenuWorld.Load();
		menu.BringInGameMode("LocalSinglePlayer");
		MenuWorld.Find<AvatarSelection>().SelectAvatar();
		menu.SelectPlayer();
		universe = MenuWorld.Find<UniverseOptionsManager>();
		Assert.Equal("Eden", universe.inputFieldUniverseName.text);
		// Read back from a saved file, the name is locked, while a new universe's name stays
		// editable.
		Assert.False(universe.inputFieldUniverseName.interactable);
		Assert.Equal(4f, universe.sliderAlienAttack.value);
		Assert.Equal("Vicious", universe.textAlienAttackDescription.text);
		Assert.Equal("None", universe.textAlienAmountDescription.text);
		Assert.Equal(1.75f, UniverseOptionsManager.AlienAttackMultiplier);
	}

	[Fact]
	public void AnEmptyOrUnreadableNameFallsBackToTheDefault()
	{
		MainMenu menu = MenuWorld.Open();
		UniverseOptionsManager universe = NewLocalUniverse(menu, "Ana");
		universe.SetUniverseName(string.Empty);
		universe.Launch();
		// An empty name is saved as Osiris, and the next two fields hold their defaults.
		Assert.StartsWith("Osiris:3:2:2:", File.ReadAllText(UniverseFile("Ana")));
		Assert.Equal("Osiris", MultiplayerController.Me.universe);

		// A truncated line with a non-numeric field is not used: reopening the options shows the
		// default name, editable again, and alien amount 3.
		File.WriteAllText(UniverseFile("Ana"), "Eden:4:x");
		menu.BringInUniverseOptions();
		Assert.Equal("Osiris", universe.inputFieldUniverseName.text);
		Assert.True(universe.inputFieldUniverseName.interactable);
		Assert.Equal(3f, universe.sliderAlienAmount.value);
	}
}
