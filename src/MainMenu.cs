/*
 * Drives the main menu scene: it switches which UI panel is shown, moves the main camera between
 * fixed target transforms, and takes the player from a game-mode choice to an asynchronous scene
 * load. Most panel methods first hide everything through TurnOffAllPanels, then enable one panel
 * and store in ActiveButton the control that joystick input focuses when nothing is selected.
 * Online modes chain BringInGameMode, then the CheckBuildVersion coroutine, then the stored
 * onSuccessBuildVersion delegate, then AttemptToJoinLobby. The lobby result arrives later in
 * OnJoinedLobby, OnFailedToConnectToPhoton or the OnJoinLobbyTimeout invoke, all gated by
 * waitingToJoinLobby. Static fields such as CurrentGameMode, SceneToLoad and JustOpenedGame keep
 * their values when this scene is loaded again, so choices made before leaving the menu are still
 * there on return.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.VR;
using UnityEngine.EventSystems;
using Rewired;
using UnityStandardAssets.CinematicEffects;

public class MainMenu : MonoBehaviour
{
	/// <summary>
	/// Continuation that CheckBuildVersion runs once the server's version number passes its check.
	/// </summary>
	public delegate void OnSuccessBuildVersion();

	/// <summary>
	/// Must be assigned before CheckBuildVersion starts, because the coroutine calls it without a
	/// null check; BringInGameMode sets it just before starting the coroutine.
	/// </summary>
	OnSuccessBuildVersion onSuccessBuildVersion;

	/// <summary>
	/// Assigned in Awake, so it always points at the menu instance that woke most recently.
	/// </summary>
	public static MainMenu Me;

	[Header("Debug")]
	public bool clearPlayerPrefs;

	[Header("Version")]
	public Text latestVersion;

	[Header("Photon")]
	public float lobbyJoinTimeout = 10f;

	[Header("Controllers")]
	public LoginManager loginManager;
	public ConfirmBoxManager confirmBoxManager;
	public LoadLevelManager loadLevelManager;
	public AudioMixerSnapshot mixerSnapShotSilence;

	[Header("UI Panels")]
	public GameObject Logo;
	public GameObject StartPanel;
	public GameObject StartActiveButton;
	public GameObject MainPanel;
	public GameObject MultiplayerSubMenu;
	public GameObject MainActiveButton;
	public GameObject ExplorePanel;
	public GameObject ExploreActiveButton;
	public GameObject LocalUniversePanel;
	public GameObject LocalUniverseActiveButton;
	public GameObject UniverseOptionsPanel;
	public GameObject UniverseOptionsActiveButton;
	public GameObject PrivateUniverseOptionsPanel;
	public GameObject PrivateUniverseOptionsActiveButton;
	public GameObject InviteFriendsPanel;
	public GameObject InviteFriendsActiveButton;
	public GameObject OptionsPanel;
	public GameObject OptionsActiveButton;
	public GameObject SelectPlayerPanel;
	public GameObject SelectPlayerActiveButton;
	public GameObject CustomizePlayerPanel;
	public GameObject CustomizePlayerActiveButton;
	public GameObject LoaderPanel;
	public ProcessingText LoaderMsg;
	public GameObject TickerTop;
	public GameObject TickerBottom;
	public GameObject NewsPanel;
	public ColonyDefenseLobbyController colonyDefenseLobbyController;

	[Header("Text")]
	public Text currentUsername;
	public Image imagePlayerIcon;

	[Header("Warning")]
	public Image warningBG;
	public Text warning;

	[Header("VR and Joystick")]
	public GameObject ActiveButton;
	public Canvas UICanvas;
	public CanvasScaler UICanvasScaler;
	public GameObject VRCursor;

	[Header("Cameras")]
	public Camera MainCamera;
	public Camera GUI_Camera;

	[Header("FX")]
	public float delayBeforeGlitchFXTime = 5f;

	[Header("References")]
	public Transform BaseEstablishingTarget;
	public Transform AvatarSelectTarget;
	public Transform ColonyDefenseLobbyWaitTarget;
	public DepthOfField DepthOfField;
	public GameObject dustParticles;

	/// <summary>
	/// Time.time value before which SetGlichFX ignores further calls.
	/// </summary>
	private float m_nextAllowedGlitchFXTime;

	private int playerId = 0;
	private Rewired.Player rewiredPlayer;
	private bool VRMode = false;

	private static Dictionary<string, int> apn = null;

	/// <summary>
	/// Static, so it survives scene loads; it supplies the suffix of the room name and the scene
	/// that LoadNewLevel opens.
	/// </summary>
	public static string SceneToLoad = string.Empty;

	public static GameMode CurrentGameMode;

	/// <summary>
	/// Static and only cleared in Awake, so it is true just for the first time the menu loads after
	/// the application starts.
	/// </summary>
	private static bool JustOpenedGame = true;

	public static bool IsPlayingPersistentOnlineMode
	{
		get
		{
			// True for the campaign and private universe modes, false for colony defense and local
			// single player.
			return CurrentGameMode == GameMode.ONLINE_CAMPAIGN || CurrentGameMode == GameMode.ONLINE_PRIVATEUNIVERSE;
		}
	}

	/// <summary>
	/// Set only when a lobby join has actually been started; the lobby callbacks check it so that
	/// they ignore events no join is waiting for.
	/// </summary>
	public bool waitingToJoinLobby
	{
		get;
		private set;
	}

	/// <summary>
	/// Tells OnJoinedLobby to load SceneToLoad when no join is pending; set by the colony defense
	/// branch of BringInServer.
	/// </summary>
	private bool loadLevelOnLeaveRoom
	{
		get;
		set;
	}
	
	void Awake()
	{
		// Assigned before anything else so that code reached from the branches below can already
		// use Me.
		Me = this;

		if(clearPlayerPrefs)
		{
			PlayerPrefs.DeleteAll();
		}

		//	Only run graphics settings SetQuality if we're starting out fresh
		if(JustOpenedGame)
		{
			// Saved quality is offset by two: the default of 2 selects quality level 4, and a
			// saved 0 selects level 2.
			QualitySettings.SetQualityLevel(PlayerPrefs.GetInt("GraphicsQuality", 2) + 2, true);
			// Shadow distance comes in steps of 50: the default of 1 gives 50, a saved 3 gives
			// 150.
			QualitySettings.shadowDistance = PlayerPrefs.GetInt("ShadowDistance", 1) * 50;
			// The saved value is inverted around 2: the default of 2 gives a texture limit of 0
			// (full resolution), a saved 0 gives 2.
			QualitySettings.masterTextureLimit = (int)Mathf.Abs(PlayerPrefs.GetInt("MasterTextureLimit", 2) - 2);
			JustOpenedGame = false;
			BringInStart();
		}
		else
		{
			LoginSuccessful();
		}

		// The warning objects are made active but faded to zero alpha at once, so ShowWarning only
		// has to fade them back in.
		warningBG.gameObject.SetActive(true);
		warningBG.CrossFadeAlpha(0f, 0f, true);
		warning.CrossFadeAlpha(0f, 0f, true);
	}

	void Start()
	{
		// Rewired player 0 supplies the joystick axes that Update reads.
		rewiredPlayer = ReInput.players.GetPlayer(playerId);

		if(VRSettings.enabled)
		{
			VRMode = true;
		}

		// Sound settings are pushed from the options panel at start, even though that panel may
		// stay hidden.
		OptionsPanel.GetComponent<OptionsMenu>().InitializeSound();

		Initialize();

		// Static flag left by the multiplayer controller after a drop; it is cleared once shown so
		// the message appears only once.
		if(MultiplayerController.DisconnectedFromGame)
		{
			confirmBoxManager.ActivateSingle(gameObject, string.Empty, "Oops! You were dropped from Photon Multiplayer. Reason: " + MultiplayerController.DisconnectReason, "OK");
			MultiplayerController.DisconnectedFromGame = false;
		}
	}

	public void Initialize()
	{
		// In VR the head position is recentred and the separate GUI camera is switched off.
		if(VRMode)
		{
			InputTracking.Recenter();
			GUI_Camera.enabled = false;
			UICanvas.scaleFactor = 1f;
		}
		else
		{
			GUI_Camera.enabled = true;
			// Outside VR the main panel's default button becomes the joystick focus target.
			ActiveButton = MainActiveButton;
		}

		DepthOfField.enabled = false;
	}

	void Update()
	{
		// Forces the cursor back on every frame, since a previously played scene may have locked
		// or hidden it.
		if(!Cursor.visible)
		{
			Cursor.lockState = CursorLockMode.None;
			Cursor.visible = true;
		}

		// Any axis deflection above 0.1 while nothing is selected gives focus to ActiveButton;
		// once something is selected this does nothing.
		if(Mathf.Abs(rewiredPlayer.GetAxis("Move Horizontal")) > 0.1f && EventSystem.current.currentSelectedGameObject == null)
		{
			EventSystem.current.SetSelectedGameObject(ActiveButton);
		}

		if(Mathf.Abs(rewiredPlayer.GetAxis("Move Vertical")) > 0.1f && EventSystem.current.currentSelectedGameObject == null)
		{
			EventSystem.current.SetSelectedGameObject(ActiveButton);
		}

		// Escape only opens the quit confirmation when no confirm box is already showing, so
		// repeated presses do not stack dialogs.
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			if(!confirmBoxManager.isActive)
			{
				ExitGame();
			}
		}

		//	We need to be able to tab between input fields
		if(Input.GetKeyDown(KeyCode.Tab))
		{
			//	Check if current selected object is an input field
			if(null != EventSystem.current.currentSelectedGameObject && null != EventSystem.current.currentSelectedGameObject.GetComponent(typeof(InputField)))
			{
				//	Tab + LeftShift = go to previous element on tab order
				if(Input.GetKey(KeyCode.LeftShift))
				{
					// Shift+Tab walks to the selectable above; the move only happens if that
					// neighbour is also an input field, otherwise focus stays put.
					Selectable next = EventSystem.current.currentSelectedGameObject.GetComponent<Selectable>().FindSelectableOnUp();
				
					if(null != next)
					{
						if(null != next.GetComponent(typeof(InputField)))
						{
							EventSystem.current.SetSelectedGameObject(next.gameObject);
						}
					}
				}
				else
				{
					// Plain Tab walks to the selectable below, again only onto another input
					// field.
					Selectable next = EventSystem.current.currentSelectedGameObject.GetComponent<Selectable>().FindSelectableOnDown();

					if(null != next)
					{
						if(null != next.GetComponent(typeof(InputField)))
						{
							EventSystem.current.SetSelectedGameObject(next.gameObject);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Logo, loader, multiplayer submenu and tickers are left alone here, so callers that need them
	/// changed do it themselves.
	/// </summary>
	void TurnOffAllPanels()
	{
		StartPanel.SetActive(false);
		MainPanel.SetActive(false);
		ExplorePanel.SetActive(false);
		LocalUniversePanel.SetActive(false);
		UniverseOptionsPanel.SetActive(false);
		PrivateUniverseOptionsPanel.SetActive(false);
		InviteFriendsPanel.SetActive(false);
		OptionsPanel.SetActive(false);
		SelectPlayerPanel.SetActive(false);
		CustomizePlayerPanel.SetActive(false);
		loadLevelManager.gameObject.SetActive(false);
		NewsPanel.SetActive(false);
	}

	public void SetGlichFX()
	{
		// Rate limit: with the default delay of 5, a call at time 10 goes through and pushes the
		// next allowed time to 15; calls before then are ignored.
		if (Time.time > m_nextAllowedGlitchFXTime)
		{
			m_nextAllowedGlitchFXTime = Time.time + delayBeforeGlitchFXTime;
			new MessageButtonPress();
		}
	}
	
	//	We gave PUN up to lobbyJoinTimeout seconds to join the lobby but it timed out
	void OnJoinLobbyTimeout()
	{
		// Scheduled by AttemptToJoinLobby through Invoke with this method's name as a string, and
		// cancelled by name elsewhere, so renaming it breaks both.
		ShowWarning("Timeout attempting to join Photon lobby. Please try again later");
		DismissLoader();
		waitingToJoinLobby = false;
	}

	void OnJoinedLobby()
	{
		// Only a join started by AttemptToJoinLobby routes the player onward; the pending timeout
		// is cancelled first so it cannot fire afterwards.
		if(waitingToJoinLobby)
		{
			CancelInvoke("OnJoinLobbyTimeout");

			// The mode chosen before the join decides the next screen; local single player has no
			// case and only gets the loader dismissed.
			switch(CurrentGameMode)
			{
				case GameMode.ONLINE_CAMPAIGN:
					BringInSelectPlayer();
				break;
				case GameMode.ONLINE_COLONYDEFENSE:
					BringInColonyDefenseLobby();
				break;
				case GameMode.ONLINE_PRIVATEUNIVERSE:
					CutToHAB();
					BringInServer();
				break;
			}

			DismissLoader();
		}
		else if(loadLevelOnLeaveRoom)
		{
			// Reached when no join was pending but the colony defense branch of BringInServer
			// asked for a scene load.
			StartCoroutine("LoadNewLevel", SceneToLoad);
		}

		// Cleared in every case so later lobby events do not route the player again.
		waitingToJoinLobby = false;
	}

	void OnConnectedToMaster()
	{
	}

	void OnFailedToConnectToPhoton()
	{
		print("MAINMENU:OnFailedToConnectToPhoton");

		// A failure only produces a warning when a join was pending; the timeout is cancelled so a
		// second warning does not follow.
		if(waitingToJoinLobby)
		{
			CancelInvoke("OnJoinLobbyTimeout");

			ShowWarning("Failed to join Photon lobby. Please try again later");
			DismissLoader();
		}

		waitingToJoinLobby = false;
	}

	void OnConnectionFail()
	{
		print("MAINMENU:OnConnectionFail");
		ShowWarning("Lost connection to Photon Network");
	}

	public void RetryPhotonConnect()
	{
		// Asks the multiplayer controller, by method name, to reconnect after half a second.
		MultiplayerController.Me.Invoke("ConnectToPhotonServer", 0.5f);
	}

	public void BringInConfirmQuit()
	{
		// The confirm box is handed this object and the method name "ConfirmQuit", so that method
		// must keep its name.
		confirmBoxManager.Activate(gameObject, "ConfirmQuit", string.Empty, "Are you sure you want to quit the application?", "Yes", "No");
	}

	public void BringInLoader(string msg = "")
	{
		// The message is set before the panel is shown so the old text is never visible.
		LoaderMsg.SetText(msg);
		LoaderPanel.SetActive(true);
	}

	public void DismissLoader()
	{
		LoaderPanel.SetActive(false);
	}

	public void BringInLogin()
	{
		TurnOffAllPanels();
		loginManager.Login();
	}

	// Called by the login manager when login succeeds
	public void LoginSuccessful()
	{
		// Offline users get an "(Offline)" suffix in the displayed name, but the Photon player
		// name stays the plain username.
		currentUsername.text = UserStats.Username + (UserStats.Offline ? " (Offline)" : string.Empty); 
		PhotonNetwork.playerName = UserStats.Username;

		BringInMain();
	}

	public void ApplyPlayerIcon(Sprite playerIcon)
	{
		imagePlayerIcon.sprite = playerIcon;

		//	Flips the icon texture vertically because the source image texture is flipped y axis
		imagePlayerIcon.transform.localScale = new Vector3(1, -1, 1);
	}

	public void Logout()
	{
		// As with quit, the confirm box calls ConfirmLogout on this object by name when the player
		// agrees.
		confirmBoxManager.Activate(gameObject, "ConfirmLogout", string.Empty, "Are you sure you want to logout of account <color=cyan>" + UserStats.Username + "</color>?", "Yes", "No");
	}

	//	Called by the Logout function if Yes is selected
	public void ConfirmLogout()
	{
		// Removing the stored credentials keeps the next start from logging in with them.
		PlayerPrefs.DeleteKey("User:Username");
		PlayerPrefs.DeleteKey("User:Password");

		UserStats.ID = 0;
		UserStats.Username = string.Empty;

		BringInLogin();
	}

	public void BringInStart()
	{
		TurnOffAllPanels();
		StartPanel.SetActive(true);
		// The start panel becomes the joystick focus target.
		ActiveButton = StartActiveButton;
	}

	public void BringInMain()
	{
		TurnOffAllPanels();

		MainPanel.SetActive(true);
		Logo.SetActive(true);
		ActiveButton = MainActiveButton;

		// The wide view uses clip planes 2 to 2000, against 0.5 to 200 for the close avatar views,
		// and turns depth of field off.
		MainCamera.nearClipPlane = 2f;
		MainCamera.farClipPlane = 2000f;
		DepthOfField.enabled = false;
		dustParticles.SetActive(true);
		MainCamera.transform.position = BaseEstablishingTarget.position;
		MainCamera.transform.rotation = BaseEstablishingTarget.rotation;
	}

	// This is for when we are returning from the new customization panel.
	// We need to return to the main menu appropriate for the game mode.
	public void BringInMainFromCharacterSelect()
	{
		// In private universe mode the server panel is the screen before customization, so the
		// player returns there instead of to the main panel.
		if(CurrentGameMode == GameMode.ONLINE_PRIVATEUNIVERSE)
		{
			BringInServer();
		}
		else
		{
			BringInMain();
		}
	}

	public void SelectMultiplayer()
	{
		// Focus goes to the main panel's default button while the submenu opens.
		EventSystem.current.SetSelectedGameObject(MainActiveButton);
		MultiplayerSubMenu.SetActive(true);
	}

	public void DismissMultiplayer(float delay)
	{
		// The panel closes after the given delay through a named Invoke.
		Invoke("DismissMultiplayerPanel", delay);
	}

	void DismissMultiplayerPanel()
	{
		MultiplayerSubMenu.SetActive(false);
		EventSystem.current.SetSelectedGameObject(null);
	}

	public void BringInNews()
	{
		// Toggles rather than opens, so the same button both shows and hides the news.
		NewsPanel.SetActive(!NewsPanel.activeSelf);
	}

	public void SelectPlayer()
	{
		// What picking a player leads to depends on the mode; in colony defense the choice is
		// ignored.
		switch(CurrentGameMode)
		{
			// Return to the server panel which can act as a player selector in this game mode.
			case GameMode.ONLINE_CAMPAIGN:
				BringInServer();
				break;
			case GameMode.ONLINE_COLONYDEFENSE:
				// Nothing
				break;
			case GameMode.LOCAL_SINGLEPLAYER:
				BringInUniverseOptions();
				break;
			case GameMode.ONLINE_PRIVATEUNIVERSE:
				JoinServer();
				break;
		}
	}

	public void BringInServer()
	{
		switch(CurrentGameMode)
		{
			// Campaign shows the explore panel, where the destination is chosen before joining.
			case GameMode.ONLINE_CAMPAIGN:
				TurnOffAllPanels();
				ExplorePanel.SetActive(true);
				ActiveButton = ExploreActiveButton;
				EventSystem.current.SetSelectedGameObject(null);

				break;
			case GameMode.ONLINE_COLONYDEFENSE:
                // Colony defense skips any selection: the loading screen appears, room and scene
                // are fixed, and leaving the current room sets up the load through
                // loadLevelOnLeaveRoom.
                TurnOffAllPanels();

                loadLevelManager.gameObject.SetActive(true);
                loadLevelManager.Initialize();

                TickerTop.SetActive(false);
                TickerBottom.SetActive(false);

                MultiplayerController.Me.roomToJoin = "ColonyDefense";

                SceneToLoad = "ColonyDefense";
                loadLevelOnLeaveRoom = true;
				MultiplayerController.Me.LeaveRoom();
				break;
			case GameMode.LOCAL_SINGLEPLAYER:
				// The room name is the universe joined to the scene with an underscore, for
				// example universe "A" and scene "B" give "A_B".
				MultiplayerController.Me.roomToJoin = MultiplayerController.Me.universe + "_" + SceneToLoad;

				// JoinServer is passed as a callback and is also called at once when offline mode
				// reports true; when it reports false this method does not call it.
				if(MultiplayerController.Me.ActivateOfflineMode(JoinServer))
				{
					JoinServer();
				}
				break;
			// Private universe shows the local universe panel for choosing the world.
			case GameMode.ONLINE_PRIVATEUNIVERSE:	
				TurnOffAllPanels();
				LocalUniversePanel.SetActive(true);
				ActiveButton = LocalUniverseActiveButton;
				EventSystem.current.SetSelectedGameObject(null);
				break;
		}
	}

	public void BringInUniverseOptions()
	{
		TurnOffAllPanels();
		UniverseOptionsPanel.SetActive(true);
		ActiveButton = UniverseOptionsActiveButton;
		EventSystem.current.SetSelectedGameObject(null);
	}

	public void BringInPrivateUniverseOptions()
	{
		TurnOffAllPanels();
		PrivateUniverseOptionsPanel.SetActive(true);
		ActiveButton = PrivateUniverseOptionsActiveButton;
		EventSystem.current.SetSelectedGameObject(null);
	}

	public void BringInInviteFriendsPanel()
	{
		TurnOffAllPanels();
		InviteFriendsPanel.SetActive(true);
		ActiveButton = InviteFriendsActiveButton;
		EventSystem.current.SetSelectedGameObject(null);
	}

	public void BringInOptions()
	{
		TurnOffAllPanels();
		OptionsPanel.SetActive(true);
		Logo.SetActive(false);
		ActiveButton = OptionsActiveButton;
		EventSystem.current.SetSelectedGameObject(null);
	}

	public void BringInGameMode(string gameMode)
	{
		// Maps button strings onto game modes; "OnlineSpaceRace" selects colony defense, and any
		// other unknown string does nothing.
		switch(gameMode)
		{
			case "OnlineCampaign":
				BringInGameMode(GameMode.ONLINE_CAMPAIGN);
				break;
			case "OnlineSpaceRace":
				BringInGameMode(GameMode.ONLINE_COLONYDEFENSE);
				break;
			case "LocalSinglePlayer":
				BringInGameMode(GameMode.LOCAL_SINGLEPLAYER);
				break;
			case "PrivateUniverse":
				BringInGameMode(GameMode.ONLINE_PRIVATEUNIVERSE);
				break;
		}
	}

	public void BringInGameMode(GameMode gameMode)
	{
		// Stored in a static first, because every later step and the lobby callbacks switch on it.
		CurrentGameMode = gameMode;

		switch(CurrentGameMode)
		{
		// If we are going into the global universe available to all players, then we need to check that the player
		// is using a recent build of the game
		case GameMode.ONLINE_CAMPAIGN:

			// Once a previous check has flagged an old build, the warning is repeated without
			// asking the server again.
			if(World.IsPlayingOldBuild)
			{
				ShowWarning("New build available on Steam.\nUpdate to version " + World.LatestVersionNumber.ToString("F3") + " to continue playing online.");
			}
			else
			{
				// Campaign continues in BringInCampaignMode only after the version check succeeds.
				onSuccessBuildVersion = new OnSuccessBuildVersion(BringInCampaignMode);
				StartCoroutine("CheckBuildVersion");
			}
			break;
		case GameMode.ONLINE_COLONYDEFENSE:
			// Colony defense skips the version check and only joins the lobby when not already in
			// it.
			if(!MultiplayerController.Me.isInLobby)
			{
				AttemptToJoinLobby();
			}
			else
			{
				BringInColonyDefenseLobby();
			}
			break;
		case GameMode.LOCAL_SINGLEPLAYER:
			BringInSelectPlayer();
			break;
		// If we are going into our own private universe, we need to check that the player
		// is using a recent build of the game
		case GameMode.ONLINE_PRIVATEUNIVERSE:

			if(World.IsPlayingOldBuild)
			{
				ShowWarning("New build available on Steam.\nUpdate to version " + World.LatestVersionNumber.ToString("F3") + " to continue playing online.");
			}
			else
			{
				onSuccessBuildVersion = new OnSuccessBuildVersion(BringInPrivateUniverseMode);
				StartCoroutine("CheckBuildVersion");
			}
			break;
		}
	}

	void BringInCampaignMode()
	{
		// If already in the lobby, no callback will come, so the player goes straight to avatar
		// selection.
		if(!MultiplayerController.Me.isInLobby)
		{
			AttemptToJoinLobby();
		}
		else
		{
			BringInSelectPlayer();
		}
	}

	void BringInPrivateUniverseMode()
	{
		// As with campaign, an existing lobby connection skips the join and goes straight to the
		// server panel.
		if(!MultiplayerController.Me.isInLobby)
		{
			AttemptToJoinLobby();
		}
		else
		{
			CutToHAB();
			BringInServer();
		}
	}

	// Used for Multiplayer modes
	IEnumerator CheckBuildVersion()
	{
		// The loader stays up until one of the branches below dismisses it; every path dismisses
		// it.
		BringInLoader("Checking latest version");

		string info = null;
		WWW info_get = null;

		string url = Config.PHP.GetLatestBuildVersion;

		info_get = new WWW(url);

		// The coroutine pauses here until the request finishes.
		yield return info_get;

		if(!string.IsNullOrEmpty(info_get.error))
		{
			print("There was an error: " + info_get.error);
			ShowWarning("There was an error communication with the server.");
			DismissLoader();
		}
		else
		{
			print("Returned " + info_get.text);
			info = info_get.text;
			// Whitespace around the response is trimmed so a trailing newline does not break
			// parsing.
			info = info.Trim();

			// The invariant culture makes "0.980" parse the same on machines whose locale uses a
			// comma as decimal separator; the result goes straight into the static
			// World.LatestVersionNumber.
			if(float.TryParse(info, NumberStyles.Float, CultureInfo.InvariantCulture, out World.LatestVersionNumber))
			{
				// Any server value above 0.976 marks this build as old: "0.980" blocks online
				// play, "0.976" lets it continue.
				if(0.976f < World.LatestVersionNumber)
				{
					World.IsPlayingOldBuild = true;

					// Updated needed, warn of old build
					ShowWarning("New build available on Steam.\nUpdate to version " + World.LatestVersionNumber.ToString("F3") + " to continue playing online.");
					latestVersion.text = "Latest Version " + World.LatestVersionNumber.ToString("F3");
					latestVersion.gameObject.SetActive(true);

					DismissLoader();
				}
				else
				{
					DismissLoader();
					// The loader is dismissed before the continuation runs, since that may open
					// its own loader for the lobby join.
					onSuccessBuildVersion();
				}
			}
			else
			{
				print("Could not parse return string to version number");
				ShowWarning("There was an error communication with the server.");
				DismissLoader();
			}
		}
	}

	void AttemptToJoinLobby()
	{
		// The flag, timeout and loader are only set up when the join request was accepted;
		// otherwise nothing changes on screen.
		if(MultiplayerController.Me.JoinLobby())
		{
			waitingToJoinLobby = true;
			// With the default timeout of 10, OnJoinLobbyTimeout fires ten seconds later unless a
			// lobby callback cancels it first.
			Invoke("OnJoinLobbyTimeout", lobbyJoinTimeout);
			BringInLoader("Joining Lobby");
		}
	}

	public void BringInSelectPlayer()
	{
		// With bypass allowed and granted, selection is skipped and the player goes straight to
		// customization.
		bool bypassCharacterSelect = SelectPlayerPanel.GetComponent<SelectAvatar>().ShouldBypass(true);
		if(bypassCharacterSelect)
		{
			BringInCustomizePlayer();
		}
		else
		{
			TurnOffAllPanels();
			SelectPlayerPanel.SetActive(true);
			ActiveButton = SelectPlayerActiveButton;
			EventSystem.current.SetSelectedGameObject(null);
		}

		// Runs on both branches, so the camera always ends at the avatar view.
		CutToHAB();
	}

	void CutToHAB()
	{
		Logo.SetActive(false);

		// Close view: clip planes 0.5 to 200, depth of field only when the saved "DOF" setting is
		// above zero, dust hidden.
		MainCamera.nearClipPlane = 0.5f;
		MainCamera.farClipPlane = 200f;
		if(PlayerPrefs.GetInt ("DOF") > 0)
		{
			DepthOfField.enabled = true;
		}
		dustParticles.SetActive(false);
		MainCamera.transform.position = AvatarSelectTarget.position;
		MainCamera.transform.rotation = AvatarSelectTarget.rotation;
	}

	public void ReturnToSelectPlayer()
	{
		// Going back uses ShouldBypass(false); when it reports true there is no selection screen,
		// so the player returns to the main panel.
		bool bypassCharacterSelect = SelectPlayerPanel.GetComponent<SelectAvatar>().ShouldBypass(false);
		if(bypassCharacterSelect)
		{
			BringInMain();
		}
		else
		{
			TurnOffAllPanels();
			SelectPlayerPanel.SetActive(true);
			ActiveButton = SelectPlayerActiveButton;
			EventSystem.current.SetSelectedGameObject(null);
		}
	}

	public void BringInCustomizePlayer()
	{
		// Sets up the same close camera as CutToHAB next to the customization panel.
		Logo.SetActive(false);
		TurnOffAllPanels();
		CustomizePlayerPanel.SetActive(true);
		ActiveButton = CustomizePlayerActiveButton;
		EventSystem.current.SetSelectedGameObject(null);

		MainCamera.nearClipPlane = 0.5f;
		MainCamera.farClipPlane = 200f;
		if(PlayerPrefs.GetInt ("DOF") > 0)
		{
			DepthOfField.enabled = true;
		}
		dustParticles.SetActive(false);
		MainCamera.transform.position = AvatarSelectTarget.position;
		MainCamera.transform.rotation = AvatarSelectTarget.rotation;
	}

	public void BringInColonyDefenseLobby()
	{
		// No panel is enabled here; the colony defense lobby controller takes over the screen, and
		// depth of field is always off.
		Logo.SetActive(false);
		TurnOffAllPanels();

		MainCamera.nearClipPlane = 0.5f;
		MainCamera.farClipPlane = 200f;
		DepthOfField.enabled = false;
		dustParticles.SetActive(false);
		MainCamera.transform.position = ColonyDefenseLobbyWaitTarget.position;
		MainCamera.transform.rotation = ColonyDefenseLobbyWaitTarget.rotation;

		colonyDefenseLobbyController.Activate();
    }

	public void JoinServer()
	{
		// Each mode fixes the room name before loading; colony defense also fixes the scene.
		switch(CurrentGameMode)
		{
			case GameMode.ONLINE_CAMPAIGN:
				MultiplayerController.Me.roomToJoin = MultiplayerController.Me.universe + "_" + SceneToLoad;
				break;
			case GameMode.ONLINE_COLONYDEFENSE:
				MultiplayerController.Me.roomToJoin = "ColonyDefense";
				SceneToLoad = "ColonyDefense";
				break;
			case GameMode.LOCAL_SINGLEPLAYER:
				MultiplayerController.Me.roomToJoin = MultiplayerController.Me.universe + "_" + SceneToLoad;
				break;
			case GameMode.ONLINE_PRIVATEUNIVERSE:
				MultiplayerController.Me.roomToJoin = MultiplayerController.Me.universe + "_" + SceneToLoad;
                break;
		}

		// The loading screen replaces every panel before the scene load begins.
		TurnOffAllPanels();
		loadLevelManager.gameObject.SetActive(true);
		loadLevelManager.Initialize();

		loadLevelManager.SetState(ProgressState.UNIVERSE);
		loadLevelManager.SetStatusSmall("Loading Universe");

		TickerTop.SetActive(false);
		TickerBottom.SetActive(false);

		// Audio fades to the silence snapshot over a quarter second while the load starts.
		mixerSnapShotSilence.TransitionTo(0.25f);
        StartCoroutine("LoadNewLevel", SceneToLoad);
    }

	IEnumerator LoadNewLevel(string levelToLoad)
	{
		// A short wait lets the loading screen and audio fade start before the load.
		yield return new WaitForSeconds(0.2f);

		AsyncOperation async = SceneManager.LoadSceneAsync(levelToLoad);

		// Activation is held back so the scene does not switch before the loading screen has
		// finished its own state.
		async.allowSceneActivation = false;

		print("Loading Level: " + levelToLoad);
		
		while (!async.isDone)
		{
			// Progress stops at 0.9 while activation is held, so it is rescaled: 0.45 reports 0.5
			// and 0.9 reports 1.
			loadLevelManager.SetDesiredProgress(async.progress / 0.9f);

			// The loop only ends early once loading reaches 0.9 and the loading screen says its
			// state is complete; until then it checks again each frame.
			if(Mathf.Approximately(async.progress, 0.9f) && loadLevelManager.isStateComplete)
			{
				break;
			}

			yield return null;
		}

		// Allowing activation now lets the new scene replace the menu.
		async.allowSceneActivation = true;
	}

	public void GoToLevel(string levelName)
	{
		print(levelName);
		
		// The target scene is stored statically for the loading screen scene, which is opened in
		// its place.
		LoadLevel.LevelToLoad = levelName;
		SceneManager.LoadScene("LoadingScreen_Game");
	}

	public void LoadNetworkGame()
	{

	}

	public void ExitGame()
	{
		// Escape in Update also ends here, so quitting always asks for confirmation.
		BringInConfirmQuit();
	}

	public void ConfirmQuit()
	{
		Application.Quit();
	}

	public void BringInMain(string currentPanel)
	{
		// Hides only the explore, options and customization panels, unlike the overload that calls
		// TurnOffAllPanels.
		ExplorePanel.SetActive(false);
		OptionsPanel.SetActive(false);
		CustomizePlayerPanel.SetActive(false);
		Logo.SetActive(true);	
		MainPanel.SetActive(true);
		ActiveButton = MainActiveButton;
		EventSystem.current.SetSelectedGameObject(null);
		
		MainCamera.nearClipPlane = 2f;
		MainCamera.farClipPlane = 2000f;
		if(PlayerPrefs.GetInt ("DOF") > 0)
		{
			DepthOfField.enabled = false;
		}
		dustParticles.SetActive(true);
		MainCamera.transform.position = BaseEstablishingTarget.position;
		MainCamera.transform.rotation = BaseEstablishingTarget.rotation;
	}

	/// <summary>
	/// Repeated warnings replace the text, fade in over 0.2 seconds and stay three seconds after
	/// the latest call.
	/// </summary>
	public void ShowWarning(string msg)
	{
		warning.text = msg;
		warningBG.CrossFadeAlpha(1f, 0.2f, false);
		warning.CrossFadeAlpha(1f, 0.2f, false);
		// Cancelling the pending fade-out first means an earlier warning's timer cannot hide a
		// newer message early.
		CancelInvoke("FadeOutWarning");
		Invoke("FadeOutWarning", 3f);
	}

	void FadeOutWarning()
	{
		// The fade out lasts two seconds; the objects stay active at zero alpha.
		warningBG.CrossFadeAlpha(0f, 2f, false);
		warning.CrossFadeAlpha(0f, 2f, false);
	}
}
