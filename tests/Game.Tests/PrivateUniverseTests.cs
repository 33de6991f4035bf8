/*
 * Drives the main menu's private universe screen against a local backend opened with a build
 * version string, and reads that backend directly to check what the screen sent. Open brings the
 * screen in and waits for its list; Universes and WaitForInvites step one frame after loading so
 * rebuilt rows exist before they are read; Names lists a container's invite buttons in hierarchy
 * order; Confirm presses the shared confirm box. Friends come from SteamStandIn.AddFriend or, in
 * one test, from a sign-in setting. Each test's server is disposed by its using block.
 */
using System.Linq;
using Steamworks;
using UnityEngine;
using Xunit;

// Private universes: the player's own universe and those it is invited to, kept by the backend.
public class PrivateUniverseTests
{
	/// <summary>
	/// The friend's fixed account ID; a second friend below takes the next value.
	/// </summary>
	const ulong Kim = 76561197960287931UL;

	// The private universes screen, reached from the main menu as the player goes there.
	static PrivateServerManager Open(MainMenu menu)
	{
		menu.BringInGameMode("PrivateUniverse");
		PrivateServerManager manager = menu.LocalUniversePanel.GetComponent<PrivateServerManager>();
		// The list is ready once the panel is shown and its loader hidden; Until waits on that
		// condition under the given label.
		MenuWorld.Until(() => menu.LocalUniversePanel.activeSelf && !manager.serverLoader.activeSelf, "the universe list");
		return manager;
	}

	static PrivateServerButton[] Universes(PrivateServerManager manager)
	{
		// One frame so rows created when loading finished are in the hierarchy.
		StandIn.Step(StandIn.FrameTime);
		return manager.contentContainer.GetComponentsInChildren<PrivateServerButton>();
	}

	static string[] Names(Transform list)
	{
		return list.GetComponentsInChildren<PlayerInviteButton>().Select(b => b.textUsername.text).ToArray();
	}

	static void WaitForInvites(PrivateServerManager manager)
	{
		// The same readiness rule for the invite panel: shown, with its friend loader hidden.
		MenuWorld.Until(() => manager.inviteFriends.activeSelf && !manager.friendLoader.activeSelf, "the invite list");
		StandIn.Step(StandIn.FrameTime);
	}

	static void Confirm(MainMenu menu)
	{
		menu.confirmBoxManager.OnSelectConfirm();
	}

	[Fact]
	public void CreateInviteUpdateAndDeleteTheOwnUniverse()
	{
		MenuWorld.Reset();
		SteamStandIn.AddFriend("Kim", Kim);
		using (var server = new MenuWorld.Server("0.976"))
		{
			MainMenu menu = MenuWorld.Load();
			PrivateServerManager manager = Open(menu);
			// With no universe of its own the action button offers creation and the list is empty.
			Assert.Equal("Create", manager.textActionButton.text);
			Assert.True(manager.buttonAction.interactable);
			Assert.Empty(Universes(manager));

			manager.ActivateUniverseOptionsPanel();
			Assert.Equal("Create", manager.updateButtonText.text);
			UniverseOptionsManager options = manager.universeOptions;
			options.SetUniverseName("Eden");
			options.SetAlienAttack(4);
			// In create mode the update button creates the universe and moves on to the invite
			// panel.
			manager.OnActivateUpdateButton();
			WaitForInvites(manager);
			// The backend row starts with the universe ID before the first '|'; the rest, the name
			// and the option values, is checked as one string, and the ID is reused below to read
			// the invite list.
			string own = server.Get("GetPrivateUniverse.php?userOwnerID=" + UserStats.ID);
			Assert.Equal("Eden|0|3|4|2|2|2|2|1|1|1", own.Substring(own.IndexOf('|') + 1).Trim());

			// Kim, a friend, moves to the invited list; inviting Kim again is refused.
			Assert.Equal(new[] { "Kim" }, Names(manager.friendContainer));
			Assert.Empty(Names(manager.inviteContainer));
			// Selecting the friend enables Invite; once the reload finishes the friend has moved
			// from the friend list to the invited list, and the backend's list holds the friend's
			// account ID.
			manager.friendContainer.GetComponentInChildren<PlayerInviteButton>().OnSelectPlayer();
			Assert.True(manager.invitePlayerButton.interactable);
			manager.OnInvitePlayer();
			MenuWorld.Until(() => Names(manager.inviteContainer).Length == 1, "the invite");
			WaitForInvites(manager);
			Assert.Equal(new[] { "Kim" }, Names(manager.inviteContainer));
			Assert.Empty(Names(manager.friendContainer));
			Assert.Equal(Kim.ToString(), server.Get("GetPlayerInviteListForUniverse.php?universeID=" + own.Split('|')[0]).Trim());

			// Selecting an invited player disables Invite and enables Uninvite; calling the invite
			// anyway reaches the backend, whose refusal appears as the menu warning.
			manager.inviteContainer.GetComponentInChildren<PlayerInviteButton>().OnSelectPlayer();
			Assert.False(manager.invitePlayerButton.interactable);
			Assert.True(manager.uninvitePlayerButton.interactable);
			manager.OnInvitePlayer();
			MenuWorld.Until(() => !menu.LoaderPanel.activeSelf, "the second invite");
			Assert.Equal("This user has already received an invite for this universe", menu.warning.text);

			// Uninviting asks first, then Kim is back among the friends.
			manager.inviteContainer.GetComponentInChildren<PlayerInviteButton>().OnSelectPlayer();
			// Uninviting only asks; nothing changes until Confirm, after which the friend loader
			// runs and the friend returns to the friend list.
			manager.OnUninvitePlayer();
			Assert.Equal("Are you sure you want to uninvite Kim from Eden?", menu.confirmBoxManager.textMessage.text);
			Confirm(menu);
			MenuWorld.Until(() => !manager.friendLoader.activeSelf, "the uninvite");
			StandIn.Step(StandIn.FrameTime);
			Assert.Equal(new[] { "Kim" }, Names(manager.friendContainer));
			Assert.Empty(Names(manager.inviteContainer));

			// Back on the list: Eden, 0 players of 1; customizing it updates the backend.
			manager.OnActivateBackButton();
			MenuWorld.Until(() => manager.serverList.activeSelf && !manager.serverLoader.activeSelf, "the list");
			PrivateServerButton eden = Universes(manager).Single();
			Assert.Equal("Eden", eden.textUniverseName.text);
			Assert.Equal("0/1", eden.textPlayers.text);
			// Selecting one's own universe turns the action into Customize and opens the options
			// in update mode, loaded with the stored values such as alien attack 4.
			eden.OnSelectServer();
			Assert.Equal("Customize", manager.textActionButton.text);
			manager.ActivateUniverseOptionsPanel();
			Assert.Equal("Update", manager.updateButtonText.text);
			Assert.Equal(4f, options.sliderAlienAttack.value);
			options.SetSpecialDrop(0);
			// The update saves and returns to the list; reselecting reloads special drop as 0, and
			// the name field is filled but cannot be edited.
			manager.OnActivateUpdateButton();
			MenuWorld.Until(() => manager.serverList.activeSelf && !manager.serverLoader.activeSelf, "the update");
			Universes(manager).Single().OnSelectServer();
			Assert.Equal(0f, options.sliderSpecialDrop.value);
			Assert.Equal("Eden", options.inputFieldUniverseName.text);
			Assert.False(options.inputFieldUniverseName.interactable);

			// Deleting asks first; then the list is empty and offers creation again.
			manager.ActivateUniverseOptionsPanel();
			// Delete also asks first; after Confirm the list reloads empty, the action is Create
			// again and the backend returns no row for this owner.
			manager.OnActivateDeleteButton();
			Assert.Equal("Are you sure you want to delete your universe?", menu.confirmBoxManager.textMessage.text);
			Confirm(menu);
			MenuWorld.Until(() => manager.serverList.activeSelf && !manager.serverLoader.activeSelf && manager.textActionButton.text == "Create", "the deletion");
			Assert.Empty(Universes(manager));
			Assert.Equal(string.Empty, server.Get("GetPrivateUniverse.php?userOwnerID=" + UserStats.ID).Trim());
		}
	}

	[Fact]
	public void TheInvitePanelListsTheFriendsOfTheSetting()
	{
		// Here the friend comes from the STEAM_FRIENDS sign-in setting, written as ID, colon,
		// name, instead of AddFriend.
		MainMenuTests.WithSignIn("STEAM_FRIENDS", Kim + ":Kim", () =>
		{
			MenuWorld.Reset();
			using (new MenuWorld.Server("0.976"))
			{
				PrivateServerManager manager = Open(MenuWorld.Load());
				manager.ActivateUniverseOptionsPanel();
				manager.universeOptions.SetUniverseName("Eden");
				manager.OnActivateUpdateButton();
				WaitForInvites(manager);
				Assert.Equal(new[] { "Kim" }, Names(manager.friendContainer));
			}
		});
	}

	[Fact]
	public void UninvitingOnePlayerKeepsTheOtherInvited()
	{
		MenuWorld.Reset();
		SteamStandIn.AddFriend("Kim", Kim);
		SteamStandIn.AddFriend("Lee", Kim + 1);
		using (new MenuWorld.Server("0.976"))
		{
			MainMenu menu = MenuWorld.Load();
			PrivateServerManager manager = Open(menu);
			manager.ActivateUniverseOptionsPanel();
			manager.universeOptions.SetUniverseName("Eden");
			manager.OnActivateUpdateButton();
			WaitForInvites(manager);
			// Each pass invites whoever is first in the friend list and waits until the invited
			// list has that many names, so the two friends go in one after the other.
			for (int invited = 1; invited <= 2; invited++)
			{
				manager.friendContainer.GetComponentInChildren<PlayerInviteButton>().OnSelectPlayer();
				manager.OnInvitePlayer();
				MenuWorld.Until(() => Names(manager.inviteContainer).Length == invited, "the invite");
				WaitForInvites(manager);
			}

			// Uninviting one by name must leave the other invited and put only the removed one
			// back among the friends.
			manager.inviteContainer.GetComponentsInChildren<PlayerInviteButton>().Single(b => b.textUsername.text == "Kim").OnSelectPlayer();
			manager.OnUninvitePlayer();
			Confirm(menu);
			MenuWorld.Until(() => !manager.friendLoader.activeSelf, "the uninvite");
			StandIn.Step(StandIn.FrameTime);
			Assert.Equal(new[] { "Lee" }, Names(manager.inviteContainer));
			Assert.Equal(new[] { "Kim" }, Names(manager.friendContainer));
		}
	}

	[Fact]
	public void InvitedUniversesFollowTheOwnAndATakenNameIsRefused()
	{
		MenuWorld.Reset();
		using (var server = new MenuWorld.Server("0.976"))
		{
			MainMenu menu = MenuWorld.Load();
			string options = "&alienAmount=1&alienAttack=1&alienHealth=1&resourceModifier=1&resourceRecharge=1&specialDrop=1&playerXPModifier=1&playerProficiencyModifier=1&playerLevelPoints=1";
			// Makes another universe directly through the backend, owned by the friend, and
			// invites this player to it, so the screen has an invited universe to show.
			string vega = server.Get("PostCreatePrivateUniverse.php?userOwnerID=" + Kim + "&creatorName=Kim&universeName=Vega" + options).Trim();
			server.Get("PostInviteToUniverse.php?universeID=" + vega + "&inviteeID=" + UserStats.ID);

			// Creating under a name that is taken warns and stays on the options.
			PrivateServerManager manager = Open(menu);
			manager.ActivateUniverseOptionsPanel();
			// The lowercase name is refused against the existing one, so the taken-name check
			// ignores case; the warning shows and the options stay open for another name.
			manager.universeOptions.SetUniverseName("vega");
			manager.OnActivateUpdateButton();
			MenuWorld.Until(() => !menu.LoaderPanel.activeSelf, "the refusal");
			Assert.Equal("Universe name is already taken", menu.warning.text);
			Assert.True(manager.universeOptions.gameObject.activeSelf);

			manager.universeOptions.SetUniverseName("Eden");
			manager.OnActivateUpdateButton();
			WaitForInvites(manager);
			manager.OnActivateBackButton();
			MenuWorld.Until(() => manager.serverList.activeSelf && Universes(manager).Length == 2, "the list");
			PrivateServerButton[] rows = Universes(manager);
			// The own universe comes first, then the invited one with its creator's name and 0 of
			// 2 players.
			Assert.Equal(new[] { "Eden", "Vega" }, rows.Select(r => r.textUniverseName.text));
			Assert.Equal("Kim", rows[1].textCreator.text);
			Assert.Equal("0/2", rows[1].textPlayers.text);

			// Another's universe: its rules can be viewed, not changed.
			rows[1].OnSelectServer();
			Assert.Equal("View Rules", manager.textActionButton.text);
			manager.ActivateUniverseOptionsPanel();
			// For another's universe the options hide update and delete and show read-only sliders
			// holding the values the backend request set.
			Assert.False(manager.updateButton.gameObject.activeSelf);
			Assert.False(manager.deleteButton.gameObject.activeSelf);
			Assert.False(manager.universeOptions.sliderAlienAttack.interactable);
			Assert.Equal(1f, manager.universeOptions.sliderAlienAttack.value);
		}
	}

	[Fact]
	public void CancellingCreationReturnsToTheServerScreen()
	{
		MenuWorld.Reset();
		using (new MenuWorld.Server("0.976"))
		{
			MainMenu menu = MenuWorld.Load();
			PrivateServerManager manager = Open(menu);
			manager.ActivateUniverseOptionsPanel();
			// Back from the options during creation asks to cancel; confirming returns to the
			// list, which still offers Create.
			manager.OnActivateBackButton();
			Assert.Equal("Do you want to cancel creation of this universe?", menu.confirmBoxManager.textMessage.text);
			Confirm(menu);
			MenuWorld.Until(() => manager.serverList.activeSelf && !manager.serverLoader.activeSelf, "the list");
			Assert.True(menu.LocalUniversePanel.activeSelf);
			Assert.False(manager.universeOptions.gameObject.activeSelf);
			Assert.Equal("Create", manager.textActionButton.text);
		}
	}
}
