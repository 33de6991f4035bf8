using UnityEngine;
using Xunit;

// Founding a colony from the character menu's header, inviting and being invited by another
// player in the room, and leaving a colony; saved on the backend online, locally in single player.
public class ColonyTests
{
	/// <summary>
	/// Returns the header of a freshly activated character menu; tests call it again after each
	/// change rather than reusing an older header.
	/// </summary>
	static AvatarNameHeader OpenHeader()
	{
		// Switching the menu off and then on means it is enabled anew on every call, even when it
		// is already open.
		PlayerGUI.Me.characterMenu.SetActive(false);
		PlayerGUI.Me.characterMenu.SetActive(true);
		return PlayerGUI.Me.characterMenu.GetComponentInChildren<AvatarNameHeader>();
	}

	static ConfirmBoxManager ConfirmBox { get { return PlayerGUI.Me.confirmBoxManager; } }

	// The avatar as the backend holds it, once its colony is the given one.
	static string SavedColony(MenuWorld.Server server, string colonyID)
	{
		string owner = "GetAvatars.php?userOwnerID=" + UserStats.ID;
		// Both ampersands around the ID make it match the whole value, so waiting for colony 7 is
		// not satisfied by colonyID=77.
		MenuWorld.Until(() => server.Get(owner).Contains("&colonyID=" + colonyID + "&"), "the saved colony");
		// Once the condition holds, the response is fetched again and returned for the caller's
		// own assertion.
		return server.Get(owner);
	}

	[Fact]
	public void AFoundedColonyIsSavedOnlineAndAnInviteToAnotherPlayerAwaitsHisAnswer()
	{
		MenuWorld.Reset();
		using (var server = new MenuWorld.Server("0.976"))
		{
			PlayerWorld.SpawnOnline();
			// A founded colony takes the founder's avatar ID as its ID and "Colony " plus that ID
			// as its name.
			string id = UserStats.AvatarID.ToString();
			AvatarNameHeader header = OpenHeader();
			Assert.Equal("Ana", header.name.text);
			Assert.Equal("Create", header.textColony.text);

			header.ToggleColonyMenu();
			Assert.True(header.colonyMenu.activeSelf);
			Assert.Equal("Colony " + id, header.inputColonyName.text);
			// The founder cannot type a name here; the generated one is used.
			Assert.False(header.inputColonyName.interactable);
			header.OnActivateColonyOption();
			Assert.False(header.colonyMenu.activeSelf);
			Assert.Equal("Colony " + id, header.textColony.text);
			Assert.Contains("Saving new Colony", PlayerWorld.Popups());
			Assert.Contains("&colonyID=" + id + "&", SavedColony(server, id));

			// Its founder has no colony menu to leave by.
			header.ToggleColonyMenu();
			Assert.False(header.colonyMenu.activeSelf);

			// Zed, in the room, is offered the invite; the offer waits five seconds before it is
			// made again; his answer comes back.
			PhotonPlayer zed = PhotonStandIn.Join("Zed", PhotonNetwork.room.name);
			PlayerControl zedsPlayer = PhotonStandIn.Instantiate(zed, "Player", Player.Transform.position + Vector3.forward * 2f, Quaternion.identity).GetComponent<PlayerControl>();
			Assert.Equal("Invite to Colony", zedsPlayer.interactOptions[0].menuName);
			zedsPlayer.gameObject.SendMessage(zedsPlayer.interactOptions[0].msgName);
			Assert.Contains("Colony Invite Sent", PlayerWorld.Popups());
			Assert.Null(zedsPlayer.interactOptions);
			// Just past the five-second wait, by which point the interact options are offered
			// again.
			StandIn.Run(5.1f);
			Assert.NotNull(zedsPlayer.interactOptions);
			// The reply carries the inviter's player ID, the answering name, and true for an
			// accepted invite.
			PhotonStandIn.RPC(zed, zedsPlayer.photonView, "SendColonyInviteResponse", PhotonNetwork.player.ID, "Zed", true);
			Assert.Contains(PlayerWorld.Popups(), p => p.StartsWith("Zed accepted ") && p.EndsWith("your colony invite"));
		}
	}

	[Fact]
	public void AnotherPlayersInviteIsAnsweredInTheDialogAndHisColonyLeftAfterConfirming()
	{
		MenuWorld.Reset();
		using (var server = new MenuWorld.Server("0.976"))
		{
			PlayerWorld.SpawnOnline();
			PhotonPlayer zed = PhotonStandIn.Join("Zed", PhotonNetwork.room.name);

			// Declined: nothing changes.
			PhotonStandIn.RPC(zed, PlayerControl.Me.photonView, "SendColonyInvite", "Zed", 77u, "Red Rock");
			Assert.Contains("You received an invite from Zed to join Red Rock! Go to Character Menu to respond.", PlayerWorld.Popups());
			AvatarNameHeader header = OpenHeader();
			Assert.Equal("Respond to Invite", header.textColony.text);
			header.ToggleColonyMenu();
			Assert.True(ConfirmBox.isActive);
			Assert.Equal("Zed is inviting you to their colony Red Rock", ConfirmBox.textMessage.text);
			Assert.Equal("Accept", ConfirmBox.textConfirm.text);
			Assert.Equal("Decline", ConfirmBox.textCancel.text);
			// Cancel here is the Decline button, which drops the pending invite without touching
			// the colony.
			ConfirmBox.OnSelectCancel();
			Assert.False(PlayerControl.Me.hasColonyInvite);
			Assert.Equal("Create", OpenHeader().textColony.text);

			// Accepted: his colony, saved.
			PhotonStandIn.RPC(zed, PlayerControl.Me.photonView, "SendColonyInvite", "Zed", 77u, "Red Rock");
			OpenHeader().ToggleColonyMenu();
			ConfirmBox.OnSelectConfirm();
			Assert.Equal(77u, UserStats.ColonyID);
			header = OpenHeader();
			Assert.Equal("Red Rock", header.textColony.text);
			Assert.Contains("&colonyID=77&", SavedColony(server, "77"));

			// Leaving asks first.
			header.ToggleColonyMenu();
			Assert.Equal("Leave Colony", header.textColonyAction.text);
			header.OnActivateColonyOption();
			Assert.True(ConfirmBox.isActive);
			Assert.StartsWith("Are you sure you want to leave Red Rock?", ConfirmBox.textMessage.text);
			// The button only asks; the colony ID stays until the box is confirmed.
			Assert.Equal(77u, UserStats.ColonyID);
			ConfirmBox.OnSelectConfirm();
			// An ID of zero means no colony, which the header shows as "Create" again.
			Assert.Equal(0u, UserStats.ColonyID);
			Assert.Equal("Create", OpenHeader().textColony.text);
			Assert.Contains("&colonyID=0&", SavedColony(server, "0"));
		}
	}

	[Fact]
	public void InSinglePlayerTheColonyIsKeptInTheLocalSave()
	{
		TestWorld.Reset();
		PlayerWorld.Spawn(new AvatarSettings(1, "Rook"));
		AvatarNameHeader header = OpenHeader();
		header.ToggleColonyMenu();
		header.OnActivateColonyOption();
		Assert.Equal("Colony 1", header.textColony.text);

		// The save that follows the player's moves keeps it.
		StandIn.SetAxis("Move Vertical", 1f);
		// The player walks for 65 seconds so that the movement-driven save has happened before the
		// file is read.
		StandIn.Run(65f);
		string[] saved;
		LocalSaveLoadUtility.LoadAllLocalPlayers(out saved);
		// Rook is the only local avatar, so the first saved entry is his.
		AvatarSettings reloaded = AvatarSettings.StringToAvatar(saved[0]);
		Assert.Equal(1u, reloaded.colonyID);
		Assert.Equal("Colony 1", reloaded.colonyName);
	}
}
