using System.Collections.Generic;
using HighlightingSystem;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// Colony defense: the lobby, the match in the arena and its end. The other player, Zed, is a
// client of the networking stand-in.
public class ColonyDefenseTests
{
	const string Lobby = "PAXColonyDefenseLobby";

	static string Scene { get { return SceneManager.GetActiveScene().name; } }

	// The lobby, opened from the main menu's colony defense button, and Zed coming in after.
	static ColonyDefenseLobbyController OpenLobby(out PhotonPlayer zed)
	{
		MainMenu menu = MenuWorld.Open();
		StandIn.Run(0.1f);
		menu.BringInGameMode("OnlineSpaceRace");
		StandIn.Run(0.1f);
		zed = PhotonStandIn.Join("Zed", Lobby);
		return menu.colonyDefenseLobbyController;
	}

	// Once the match is set, both leave the lobby for the arena's room, where this client arrives
	// first and Zed after; this client's player comes in.
	static PhotonPlayer EnterArena(PhotonPlayer zed)
	{
		PhotonStandIn.Leave(zed);
		Assert.True(LevelWorld.RunUntil(() => PhotonNetwork.room != null && PhotonNetwork.room.name == "ColonyDefense", 10f));
		Assert.Equal("ColonyDefense", Scene);
		zed = PhotonStandIn.Join("Zed", "ColonyDefense");
		Assert.True(LevelWorld.RunUntil(() => Player.Transform != null, 30f));
		return zed;
	}

	// Zed's player, made by his client at his place.
	static GameObject ZedArrives(PhotonPlayer zed, AvatarSettings avatar)
	{
		Transform spawn = avatar.faction == AvatarFaction.UNE ? World.CurrentWorld.playerUNESpawnPoint[0] : World.CurrentWorld.playerOutlanderSpawnPoint[0];
		GameObject player = PhotonStandIn.Instantiate(zed, "Player", spawn.position, spawn.rotation);
		SendState(player, avatar, 100);
		return player;
	}

	// What the Player's owner writes each frame: its avatar, lights and hover effects; its health;
	// its weapon; its corpse (not raided, since 0) and the corpse's inventory (not busy, empty).
	static void SendState(GameObject player, AvatarSettings avatar, int hitPoints)
	{
		PhotonStandIn.Serialize(player.GetComponent<PhotonView>(), avatar.GetSerializedString(), false, false, false, false, false, false, Vector3.zero, 0f, hitPoints, 1f, string.Empty, false, 0f, false, string.Empty);
	}

	// The narrator's announcements and the centre messages, each time they change, while the
	// condition does not hold.
	static List<string> Watch(System.Func<bool> until, float seconds)
	{
		var seen = new List<string>();
		LevelWorld.RunUntil(() =>
		{
			if (Narator.Me != null && (seen.Count == 0 || seen[seen.Count - 1] != Narator.Me.textAnnouncement.text))
				seen.Add(Narator.Me.textAnnouncement.text);
			foreach (PopupMessage popup in Object.FindObjectsOfType<PopupMessage>())
				if (!seen.Contains(popup.text.text)) seen.Add(popup.text.text);
			return until();
		}, seconds);
		return seen;
	}

	// A weapon's hit on the structure's frame, as hard as it takes to bring it down.
	static void Wreck(StructureObject structure)
	{
		StructureFrame frame = structure.GetComponentInChildren<StructureFrame>();
		frame.TakeDamage(new DamagePacket(true, frame.gameObject, Player.Transform.gameObject, 5000, frame.transform.position, Vector3.up, Vector3.forward, UserStats.AvatarID, UserStats.ColonyID));
	}

	[Fact]
	public void TheLobbyStartsTheMatchWhichEndsWhenTheColonyFalls()
	{
		PhotonPlayer zed;
		ColonyDefenseLobbyController lobby = OpenLobby(out zed);
		Assert.Equal(Lobby, PhotonNetwork.room.name);
		Assert.Equal("Player", lobby.player1UNE.namePlateText.text);
		Assert.Equal("Zed", lobby.player1Outlanders.namePlateText.text);

		// The player moves to the Outlanders, Zed to UNE.
		lobby.ChangeToOutlandersFaction();
		PhotonStandIn.RPC(zed, lobby.photonView, "SendRequestFactionChange", (int)AvatarFaction.UNE);
		Assert.Equal(AvatarFaction.OUTLANDER, lobby.selectedFaction);
		Assert.Equal("Zed", lobby.player1UNE.namePlateText.text);
		Assert.Equal("Player", lobby.player2Outlanders.namePlateText.text);
		Assert.Equal(string.Empty, lobby.player1Outlanders.namePlateText.text);

		// Ready alone waits for Zed.
		lobby.ToggleReady();
		Assert.Equal("Cancel", lobby.buttonReadyText.text);
		Assert.False(lobby.buttonOutlanders.gameObject.activeSelf);
		Assert.Equal(lobby.readyColor, lobby.player2Outlanders.GetComponent<Highlighter>().constantColor);
		StandIn.Run(0.5f);
		Assert.Equal(Lobby, PhotonNetwork.room.name);

		PhotonStandIn.RPC(zed, lobby.photonView, "SendReady", true);
		Assert.Equal("Zed", ColonyDefenseReferee.UNEPlayer1Name);
		Assert.Equal("Player", ColonyDefenseReferee.OutlandersPlayer2Name);
		Assert.Equal(2, UserStats.PlayerAvatar.teamMemberID);
		Assert.Equal(AvatarClass.Vassa, UserStats.PlayerAvatar.avatarClass);
		zed = EnterArena(zed);
		Assert.Equal(World.CurrentWorld.playerOutlanderSpawnPoint[1].position.x, Player.Transform.position.x, 1);
		Assert.Equal("Waiting for other players...", Narator.Me.textAnnouncement.text);
		ColonyDefenseReferee referee = ColonyDefenseReferee.Me;
		Assert.False(referee.canMove);

		ZedArrives(zed, new AvatarSettings(0, "Zed") { faction = AvatarFaction.UNE, avatarClass = AvatarClass.MARINE, teamMemberID = 1 });
		List<string> seen = Watch(() => referee.canMove, 5f);
		Assert.Equal(new[] { "3", "2", "1", "START!" }, seen.FindAll(s => s.Length > 0 && s != "Waiting for other players..."));

		Wreck(referee.uneStructures[0]);
		Assert.Equal("Outlanders Win!", Narator.Me.textAnnouncement.text);
		StandIn.Run(4.5f);
		Assert.Equal("ColonyDefense", Scene);
		Assert.True(LevelWorld.RunUntil(() => Scene == "MainMenu", 1f));
	}

	[Fact]
	public void UNEWinsOnlyOnceTheOutlandersAreDeadAndTheirBasesDown()
	{
		PhotonPlayer zed;
		ColonyDefenseLobbyController lobby = OpenLobby(out zed);
		lobby.ToggleReady();
		PhotonStandIn.RPC(zed, lobby.photonView, "SendReady", true);
		var zedAvatar = new AvatarSettings(0, "Zed") { faction = AvatarFaction.OUTLANDER, avatarClass = AvatarClass.Vassa, teamMemberID = 1 };
		ZedArrives(EnterArena(zed), zedAvatar);
		ColonyDefenseReferee referee = ColonyDefenseReferee.Me;
		Assert.True(LevelWorld.RunUntil(() => referee.canMove, 30f));

		SendState(referee.player1Outlander.gameObject, zedAvatar, 0);
		Assert.True(referee.player1Outlander.isDead);
		Assert.Equal(string.Empty, Narator.Me.textAnnouncement.text);
		Assert.False(referee.gameState == ColonyDefenseReferee.GameState.GAMEOVER);

		Wreck(referee.outlanderStructures[0]);
		Assert.Equal("U.N.E. Win!", Narator.Me.textAnnouncement.text);
	}

	[Fact]
	public void WhenTheOthersNeverComeTheMatchTimesOut()
	{
		PhotonPlayer zed;
		ColonyDefenseLobbyController lobby = OpenLobby(out zed);
		lobby.ToggleReady();
		PhotonStandIn.RPC(zed, lobby.photonView, "SendReady", true);
		EnterArena(zed);

		List<string> seen = Watch(() => Scene == "MainMenu", 45f);
		Assert.Contains("Other players took to long to join", seen);
		Assert.DoesNotContain("3", seen);
		Assert.Equal("MainMenu", Scene);
	}
}
