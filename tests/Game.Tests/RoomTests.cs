using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// Rooms and the server list of the online campaign.
public class RoomTests
{
	// The server list, reached as the player goes there: the online campaign with a new avatar.
	static ServerManager OpenServerList(MainMenu menu)
	{
		menu.BringInGameMode("OnlineCampaign");
		// The first visit shows avatar creation; once an avatar is saved, as after the round trip
		// below, the menu shows the avatar list instead.
		MenuWorld.Until(() => menu.CustomizePlayerPanel.activeSelf || MenuWorld.Find<AvatarSelection>() != null, "the avatars");
		if (menu.CustomizePlayerPanel.activeSelf)
		{
			MenuWorld.CreateAvatar("Ana");
		}
		else
		{
			MenuWorld.Find<AvatarSelection>().SelectAvatar();
			menu.SelectPlayer();
		}
		MenuWorld.Until(() => menu.ExplorePanel.activeSelf, "the server list");
		StandIn.Step(StandIn.FrameTime);
		return menu.ExplorePanel.GetComponent<ServerManager>();
	}

	static NetworkRoomButton[] Rows(ServerManager servers)
	{
		return servers.serverListContainer.GetComponentsInChildren<NetworkRoomButton>();
	}

	static NetworkRoomButton Row(ServerManager servers, string room)
	{
		// Single throws if no row, or more than one, has this room name.
		return Rows(servers).Single(r => r.roomName == room);
	}

	static string Text<T>() where T : Component
	{
		// Reads the Text on the same GameObject as the one T that MenuWorld.Find returns.
		return MenuWorld.Find<T>().GetComponent<Text>().text;
	}

	[Fact]
	public void TheListShowsTheRoomsAndFavouritesFirstThenJoinAndLeave()
	{
		MenuWorld.Reset();
		using (new MenuWorld.Server("0.976"))
		{
			MainMenu menu = MenuWorld.Load();
			StandIn.Run(0.1f);
			Assert.Equal("JoinedLobby", MenuWorld.Find<DisplayNetworkState>().Text_Debug.text);
			PhotonStandIn.Join("Zed", "Server1_Debug_PlanetSurface", 12);
			// Rooms hold 12, so Server1 shows "1/12" and Server2 is full at "12/12"; with the
			// player these make 14 users online.
			for (int i = 0; i < 12; i++) PhotonStandIn.Join("Crowd" + i, "Server2_Debug_PlanetSurface", 12);

			ServerManager servers = OpenServerList(menu);
			Assert.Equal(new[] { "Server 1", "Server 2", "Server 3" }, Rows(servers).Select(r => r.Text_RoomName.text));
			Assert.Equal(new[] { "1/12", "12/12", "0/12" }, Rows(servers).Select(r => r.Text_Players.text));
			Assert.Equal("0.976", Row(servers, "Server1").Text_GameVersion.text);
			// Join stays off until a room is selected.
			Assert.False(servers.Btn_Join.interactable);

			// A full server can be marked but not joined.
			Row(servers, "Server2").SelectRoom();
			Assert.False(servers.Btn_Join.interactable);
			Assert.True(servers.Btn_Favorite.interactable);

			// Favourites come first; one no longer marked goes after the last favourite.
			Row(servers, "Server3").SelectRoom();
			Assert.True(servers.Btn_Join.interactable);
			servers.ToggleFavorite();
			Assert.Equal("Unfavorite", servers.Text_Favorite.text);
			Assert.Equal(1, PlayerPrefs.GetInt("ServerFav:Server3"));
			// The new favourite moves ahead of the list's usual order.
			Assert.Equal(new[] { "Server3", "Server1", "Server2" }, Rows(servers).Select(r => r.roomName));
			Row(servers, "Server2").SelectRoom();
			servers.ToggleFavorite();
			Row(servers, "Server3").SelectRoom();
			servers.ToggleFavorite();
			// Server2 is now the only favourite; Server3, unmarked, sits right after it and before
			// Server1.
			Assert.Equal(new[] { "Server2", "Server3", "Server1" }, Rows(servers).Select(r => r.roomName));
			Assert.Equal(0, PlayerPrefs.GetInt("ServerFav:Server3"));

			Row(servers, "Server1").SelectRoom();
			string log = LevelWorld.Log(() =>
			{
				menu.JoinServer();
				Assert.True(LevelWorld.RunUntil(() => PhotonNetwork.room != null, 30f));
				StandIn.Run(1f);
				Assert.True(LevelWorld.RunUntil(() => Player.Transform != null, 30f));
			});
			Assert.Equal("Debug_PlanetSurface", SceneManager.GetActiveScene().name);
			Assert.Contains("PHOTON - In Room: Server1_Debug_PlanetSurface with 1 other players", log);
			// Zed is the master: the player's droid is sent for once, beside where the player spawns.
			Assert.Single(Regex.Matches(log, "SpawnPlayerDroids"));
			RepairDroidController droid = Assert.Single(Object.FindObjectsOfType<RepairDroidController>());
			Assert.InRange(MachineWorld.Flat(droid.transform.position, Player.Transform.position), 0f, 35f);

			MultiplayerController.Me.ReturnToMainMenu();
			Assert.True(LevelWorld.RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu" && MainMenu.Me != null && MainMenu.Me.MainPanel.activeSelf, 5f));
			StandIn.Run(0.5f);
			Assert.Null(PhotonNetwork.room);
			// Zed, the twelve Crowd users and the player: 1 + 12 + 1 = 14.
			Assert.Equal("14 Players Online", Text<DisplayTotalPlayers>());
			Assert.Equal("JoinedLobby", MenuWorld.Find<DisplayNetworkState>().Text_Debug.text);
			servers = OpenServerList(MainMenu.Me);
			// Server2's favourite mark survives leaving the room, so it is still first.
			Assert.Equal(new[] { "Server2", "Server1", "Server3" }, Rows(servers).Select(r => r.roomName));
		}
	}

	[Fact]
	public void ALocalGameGoesOffline()
	{
		MainMenu menu = MenuWorld.Open();
		StandIn.Run(0.1f);
		Assert.Equal("1 Players Online", Text<DisplayTotalPlayers>());

		menu.BringInGameMode("LocalSinglePlayer");
		MenuWorld.CreateAvatar("Ana");
		MenuWorld.Find<UniverseOptionsManager>().Launch();
		StandIn.Run(0.05f);
		Assert.True(PhotonNetwork.offlineMode);
		Assert.Equal("Offline Mode", Text<DisplayTotalPlayers>());
		Assert.Equal("ConnectedToMaster", MenuWorld.Find<DisplayNetworkState>().Text_Debug.text);
		Assert.True(menu.loadLevelManager.gameObject.activeSelf);
	}
}
