/*
 * Drives the main menu through avatar creation, character select and deletion, and checks each
 * step both in the menu's panels and texts and in the save data behind them. Local tests look for
 * the files under the test data path, while the online test reads what a MenuWorld.Server stores
 * for the user. Each test first opens or loads the menu and creates avatars with
 * MenuWorld.CreateAvatar. Entering the game mode again then rebuilds the select list, which Rows
 * reads after a frame step.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Avatar creation, character select and delete.
public class AvatarTests
{
	/// <summary>
	/// The folder is data path, then "OsirisNewDawnSave", then the user name, then the avatar. So
	/// the parent of SaveFolder("x") is the user's own folder, whatever the avatar name.
	/// </summary>
	static string SaveFolder(string avatar)
	{
		return Path.Combine(TestWorld.DataPath, "OsirisNewDawnSave", UserStats.Username, avatar);
	}

	// The rows' names once the frame's destroyed rows are gone.
	static string[] Rows()
	{
		// Object.Destroy only takes effect at the end of the frame, so without this step the rows
		// of the previous list would still be found. Sorting makes the comparison independent of
		// row order.
		StandIn.Step(StandIn.FrameTime);
		return Object.FindObjectsOfType<AvatarSelection>().Select(r => r.text_name.text).OrderBy(n => n).ToArray();
	}

	[Fact]
	public void LocalAvatarsAreSavedUnderTheDataPathAndListed()
	{
		MainMenu menu = MenuWorld.Open();
		menu.BringInGameMode("LocalSinglePlayer");
		Assert.True(menu.CustomizePlayerPanel.activeSelf);

		// The same number 3 is passed to AvatarColors.Get below, so the viewer's secondary colour
		// must match the one for that choice.
		MenuWorld.CreateAvatar("Ana", 3);
		Assert.True(File.Exists(Path.Combine(SaveFolder("Ana"), "Player.txt")));
		Assert.True(menu.UniverseOptionsPanel.activeSelf);

		// Now that an avatar exists, the same game mode opens the select panel instead of the
		// customize panel.
		menu.BringInGameMode("LocalSinglePlayer");
		Assert.True(menu.SelectPlayerPanel.activeSelf);
		AvatarSelection row = MenuWorld.Find<AvatarSelection>();
		SelectAvatar select = MenuWorld.Find<SelectAvatar>();
		Assert.Equal(new[] { "Ana" }, Rows());
		Assert.Equal("Engineer", row.text_class.text);
		Assert.Equal("Level 1", row.text_level.text);
		Assert.Equal("Outlanders", select.textFaction.text);
		Assert.Equal("Proteus2", select.textPlanet.text);
		// Selecting the avatar also sets the scene the menu will load to the avatar's planet.
		Assert.Equal("Proteus2", MainMenu.SceneToLoad);
		Color secondary = AvatarColors.Get(ColorType.Secondary, AvatarFaction.OUTLANDER, 3);
		Assert.Equal(secondary, select.avatarViewer.characterParts.body.material.GetColor("_Secondary"));
		Assert.True(select.avatarViewer.gameObject.activeSelf);

		menu.BringInCustomizePlayer();
		// With no number given, CreateAvatar is called with its own default.
		MenuWorld.CreateAvatar("Bo");
		menu.BringInGameMode("LocalSinglePlayer");
		Assert.Equal(new[] { "Ana", "Bo" }, Rows());
	}

	[Fact]
	public void AnEmptyNameIsRefusedAndTheRandomNameComesFromTheList()
	{
		MainMenu menu = MenuWorld.Open();
		menu.BringInGameMode("LocalSinglePlayer");
		CreateAvatar create = MenuWorld.Find<CreateAvatar>();

		// With the name field empty, the avatar is refused and nothing is written. Not even the
		// user's folder is created.
		create.FinishCreateAvatar();
		Assert.Equal("Please enter name before proceeding", menu.warning.text);
		Assert.True(menu.CustomizePlayerPanel.activeSelf);
		Assert.False(Directory.Exists(Path.GetDirectoryName(SaveFolder("x"))));

		create.RandomizeName();
		// The random name must be one whole line of the RandomNames resource.
		string[] names = Resources.Load<TextAsset>("RandomNames").text.Split('\n');
		Assert.Contains(create.inputFieldName.text, names);
		create.FinishCreateAvatar();
		Assert.True(File.Exists(Path.Combine(SaveFolder(create.inputFieldName.text), "Player.txt")));
	}

	[Fact]
	public void CharacterSelectShowsTheIconsOfTheDroidVehiclesAndStructuresOwned()
	{
		PersistenceWorld.StartNewGame(MenuWorld.Open(), "LocalSinglePlayer");
		PersistenceWorld.BuildAround(Player.Transform.position + new Vector3(20f, 0f, 20f));
		// A second of play lets the built objects settle before quitting. Going through the login
		// screen and back rebuilds character select from the saved game.
		StandIn.Run(1f);
		PersistenceWorld.QuitToMainMenu();
		MainMenu.Me.BringInLogin();
		StandIn.Step(StandIn.FrameTime);
		MainMenu.Me.BringInGameMode("LocalSinglePlayer");

		SelectAvatar select = MenuWorld.Find<SelectAvatar>();
		Image[] icons = { select.ownedDroidIcons[0], select.ownedVehicleIcons[0], select.ownedStructureIcons[0], select.ownedStructureIcons[1] };
		// A disabled icon maps to null, so the fourth entry checks that the second structure slot
		// stays empty.
		Assert.Equal(new[] { "RepairDroid", "Rover", "InflatableDome", null }, icons.Select(i => i.enabled ? i.sprite.name : null));
	}

	[Fact]
	public void DeletingTheSelectedAvatarRemovesItFromTheListAndTheDisk()
	{
		MainMenu menu = MenuWorld.Open();
		menu.BringInGameMode("LocalSinglePlayer");
		MenuWorld.CreateAvatar("Ana");
		menu.BringInCustomizePlayer();
		MenuWorld.CreateAvatar("Bo");
		menu.BringInGameMode("LocalSinglePlayer");
		SelectAvatar select = MenuWorld.Find<SelectAvatar>();
		AvatarSelection bo = Object.FindObjectsOfType<AvatarSelection>().Single(r => r.text_name.text == "Bo");

		bo.SelectAvatar();
		select.DeleteCharacter();
		Assert.True(select.confirmDeletePanel.activeSelf);
		select.ConfirmDeleteCharacter();
		// Step so the destroyed row of Bo is gone before Rows is read.
		StandIn.Step(StandIn.FrameTime);
		Assert.False(select.confirmDeletePanel.activeSelf);
		Assert.False(Directory.Exists(SaveFolder("Bo")));
		Assert.Equal(new[] { "Ana" }, Rows());
		// After the delete, the remaining avatar becomes the current one.
		Assert.Equal("Ana", UserStats.Name);

		select.DeleteCharacter();
		select.ConfirmDeleteCharacter();
		StandIn.Step(StandIn.FrameTime);
		Assert.False(Directory.Exists(SaveFolder("Ana")));
		// With no avatars left, the menu falls back to avatar creation.
		Assert.True(menu.CustomizePlayerPanel.activeSelf);
	}

	[Fact]
	public void OnlineCampaignAvatarsAreKeptByTheBackend()
	{
		MenuWorld.Reset();
		// The server is disposed at the end of the using block, even if an assertion fails.
		using (var server = new MenuWorld.Server("0.976"))
		{
			MainMenu menu = MenuWorld.Load();
			menu.BringInGameMode("OnlineCampaign");
			// Until waits over frames because the backend answers after the request.
			MenuWorld.Until(() => menu.CustomizePlayerPanel.activeSelf, "avatar creation");

			MenuWorld.CreateAvatar("Ana", 2);
			MenuWorld.Until(() => menu.ExplorePanel.activeSelf, "the saved avatar");
			string owner = "GetAvatars.php?userOwnerID=" + UserStats.ID;
			Assert.Contains("&name=Ana&", server.Get(owner));
			Assert.Equal("Ana", UserStats.Name);

			menu.BringInGameMode("OnlineCampaign");
			MenuWorld.Until(() => MenuWorld.Find<AvatarSelection>() != null, "the avatar list");
			Assert.Equal(new[] { "Ana" }, Rows());
			Assert.Equal("Outlanders", MenuWorld.Find<SelectAvatar>().textFaction.text);

			MenuWorld.Find<SelectAvatar>().DeleteCharacter();
			MenuWorld.Find<SelectAvatar>().ConfirmDeleteCharacter();
			MenuWorld.Until(() => menu.CustomizePlayerPanel.activeSelf, "the deletion");
			// After the delete, the backend returns nothing for this owner.
			Assert.Equal(string.Empty, server.Get(owner));
		}
	}
}
