/*
 * Drives the main menu scene against a fake backend: each MenuWorld.Server lives only inside its
 * using block, so tests outside one see the news and version requests fail. Sign-in is set through
 * environment variables and the culture through CultureInfo.CurrentCulture, and both are restored
 * in finally blocks so later tests start from the same state. Tests that need a server call
 * MenuWorld.Reset before creating it and loading the menu.
 */
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// Sign-in, main menu and game modes, news ticker.
public class MainMenuTests
{
	/// <summary>
	/// Expected word for word when the server reports 0.980; both online modes must show it.
	/// </summary>
	const string OldBuildWarning = "New build available on Steam.\nUpdate to version 0.980 to continue playing online.";

	/// <summary>
	/// Sets the variable only for the test's run; the finally puts back the earlier value even when
	/// an assertion throws, and a null earlier value removes the variable again.
	/// </summary>
	internal static void WithSignIn(string variable, string value, Action test)
	{
		string before = Environment.GetEnvironmentVariable(variable);
		Environment.SetEnvironmentVariable(variable, value);
		try
		{
			test();
		}
		finally
		{
			Environment.SetEnvironmentVariable(variable, before);
		}
	}

	[Fact]
	public void StartShowsTheVersionAndTheNewsThenTheSignedInUser()
	{
		WithSignIn("STEAM_USER_NAME", "Tester", () =>
		{
			MenuWorld.Reset();
			// Each news entry reads title|story|date; the ticker joins only the titles between
			// separators, so Alpha and Beta give the text checked below, while the stories go to
			// the detailed panel.
			using (new MenuWorld.Server("0.976", "Alpha|First story|2024-01-01", "Beta|Second story|2024-01-02"))
			{
				TestWorld.Load(Scenes.First);
				StandIn.Run(12f);
				MainMenu menu = MainMenu.Me;
				NewsManager news = MenuWorld.Find<NewsManager>();
				MenuWorld.Until(() => news.successfullyLoadedNews, "the news");

				Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
				Assert.True(menu.StartPanel.activeSelf);
				Assert.Equal("Version 0.976", MenuWorld.Find<DisplayVersionNumber>().GetComponent<UnityEngine.UI.Text>().text);
				Assert.Equal(" ---------- Latest News ---------- Alpha ---------- Beta ---------- ", news.textNewsTicker.text);
				Assert.Contains("Second story", news.textDetailedNews.text);

				// The name set in STEAM_USER_NAME must reach the menu label and
				// PhotonNetwork.playerName.
				menu.BringInLogin();
				StandIn.Run(0.1f);
				Assert.Equal("Tester", menu.currentUsername.text);
				Assert.True(menu.MainPanel.activeSelf);
				Assert.False(menu.StartPanel.activeSelf);
				Assert.NotNull(menu.imagePlayerIcon.sprite);
				Assert.Equal("Tester", PhotonNetwork.playerName);
			}
		});
	}

	[Fact]
	public void WithoutAValidSignInTheOnlyButtonQuits()
	{
		// An id of "0" counts as a failed sign-in: the box shows only its single button and the
		// main panel stays hidden.
		WithSignIn("STEAM_USER_ID", "0", () =>
		{
			MainMenu menu = MenuWorld.Open();
			ConfirmBoxManager box = menu.confirmBoxManager;

			Assert.True(box.isActive);
			Assert.StartsWith("Steam initialization failed.", box.textMessage.text);
			Assert.True(box.buttonSingle.activeSelf);
			Assert.False(box.buttonCancel.activeSelf);
			Assert.False(menu.MainPanel.activeSelf);

			box.OnSelectConfirm();
			Assert.True(StandIn.QuitRequested);
		});
	}

	[Fact]
	public void EscapeAsksBeforeQuitting()
	{
		MainMenu menu = MenuWorld.Open();
		ConfirmBoxManager box = menu.confirmBoxManager;

		// A short press; the key is released before the box is checked.
		StandIn.SetKey(KeyCode.Escape, true);
		StandIn.Run(0.05f);
		StandIn.SetKey(KeyCode.Escape, false);
		Assert.True(box.isActive);
		Assert.Equal("Are you sure you want to quit the application?", box.textMessage.text);

		box.OnSelectCancel();
		Assert.False(box.isActive);
		Assert.False(StandIn.QuitRequested);

		// ExitGame opens the same quit box, and only confirming it requests the quit.
		menu.ExitGame();
		box.OnSelectConfirm();
		Assert.True(StandIn.QuitRequested);
	}

	[Fact]
	public void NewsFailureIsShownAndRetried()
	{
		MenuWorld.Open();
		NewsManager news = MenuWorld.Find<NewsManager>();
		Assert.Contains("Loading News", news.textNewsTicker.text);

		// No server exists yet, so the first request fails and the ticker says a retry will
		// follow.
		StandIn.Run(2.1f);
		MenuWorld.Until(() => !news.isLoadingNews, "the failed request");
		Assert.Equal(" ---------- Failed to load news from server ---------- Will try again shortly ---------- ", news.textNewsTicker.text);

		// The server appears only now, so the later retry is what loads Gamma.
		using (new MenuWorld.Server("0.976", "Gamma|Third story|2024-01-03"))
		{
			StandIn.Run(5f);
			MenuWorld.Until(() => news.successfullyLoadedNews, "the retry");
			Assert.Equal(" ---------- Latest News ---------- Gamma ---------- ", news.textNewsTicker.text);
		}
	}

	[Fact]
	public void ANewerBuildRefusesOnlineModesButNotLocalPlay()
	{
		MenuWorld.Reset();
		using (new MenuWorld.Server("0.980"))
		{
			MainMenu menu = MenuWorld.Load();
			menu.BringInGameMode("OnlineCampaign");
			Assert.True(menu.LoaderPanel.activeSelf);
			Assert.Equal("Checking latest version", menu.LoaderMsg.GetComponent<UnityEngine.UI.Text>().text);
			MenuWorld.Until(() => !menu.LoaderPanel.activeSelf, "the version check");

			Assert.Equal(OldBuildWarning, menu.warning.text);
			Assert.Equal("Latest Version 0.980", menu.latestVersion.text);
			Assert.True(menu.latestVersion.gameObject.activeSelf);
			Assert.True(menu.MainPanel.activeSelf);
			Assert.False(menu.SelectPlayerPanel.activeSelf);

			// Clearing the warning shows that the private mode sets it again itself, and the
			// loader panel is not shown again.
			menu.warning.text = string.Empty;
			menu.BringInGameMode("PrivateUniverse");
			Assert.Equal(OldBuildWarning, menu.warning.text);
			Assert.False(menu.LoaderPanel.activeSelf);

			// Local play is not blocked by the newer build.
			menu.BringInGameMode("LocalSinglePlayer");
			Assert.True(menu.CustomizePlayerPanel.activeSelf);
		}
	}

	// A comma-decimal system locale reads the server's "0.976" as this build, not a newer one.
	[Fact]
	public void TheVersionCheckReadsTheServersNumberWhateverTheSystemLocale()
	{
		CultureInfo before = CultureInfo.CurrentCulture;
		// Under de-DE the comma is the decimal mark, so "0.976" must still be read as this build.
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		try
		{
			MenuWorld.Reset();
			using (new MenuWorld.Server("0.976"))
			{
				MainMenu menu = MenuWorld.Load();
				menu.BringInGameMode("OnlineCampaign");
				// Waits for either outcome, so a misread shows up as a warning rather than a
				// timeout.
				MenuWorld.Until(() => menu.CustomizePlayerPanel.activeSelf || menu.warning.text != string.Empty, "the version check");
				Assert.Equal(string.Empty, menu.warning.text);
				Assert.False(World.IsPlayingOldBuild);
			}
		}
		finally
		{
			CultureInfo.CurrentCulture = before;
		}
	}

	[Fact]
	public void TheVersionCheckWithoutTheBackendWarnsAndStaysOnTheMainPanel()
	{
		// No server block here, so the version request fails.
		MainMenu menu = MenuWorld.Open();
		menu.BringInGameMode("OnlineCampaign");
		MenuWorld.Until(() => !menu.LoaderPanel.activeSelf, "the version check");

		Assert.Equal("There was an error communication with the server.", menu.warning.text);
		// Half a second on, the warning is still fully opaque.
		StandIn.Run(0.5f);
		Assert.Equal(1f, menu.warning.canvasRenderer.GetAlpha(), 3);
		Assert.True(menu.MainPanel.activeSelf);
		Assert.False(World.IsPlayingOldBuild);
	}
}
