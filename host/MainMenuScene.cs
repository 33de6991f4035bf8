// The "MainMenu" scene: the menu's controllers, panels and cameras, as the scene holds them. Each
// group below is one method that creates its objects and sets the references that the scripts
// read and do not look up themselves (what the inspector holds). The panels that MainMenu switches
// start inactive, as MainMenu's first Awake leaves them; the art is blank Images and Texts.
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandardAssets.CinematicEffects;

/// <summary>
/// Builds the main menu scene entirely in code: Build creates the service objects and a root
/// holding MainMenu and LoginManager, then calls one builder per screen group. Each builder makes
/// GameObjects through the small helpers at the bottom and writes the new components into fields of
/// the MainMenu instance and of the scripts it adds. That MainMenu instance is the shared state
/// passed to every builder. The mixer, glitch filter, avatar viewer and canvas returned by earlier
/// builders are handed to later ones, so the order of calls in Build matters.
/// </summary>
public static class MainMenuScene
{
	/// <summary>
	/// The call order matters. BuildCameras must run before BuildOnlinePanels, because the colony
	/// defense lobby reads menu.MainCamera.transform, which would throw on a null camera. BuildHab
	/// must run before the select and customize builders, which take its viewer. BuildCanvas must
	/// run before every UI builder, since they all parent under the canvas it returns.
	/// </summary>
	public static void Build()
	{
		// Services: the message bus, the networking controller (kept across scenes), the UI selection.
		new GameObject("Messenger").AddComponent<Messenger>();
		// The multiplayer flag is set on the controller as it is created, before any other object
		// in the scene exists.
		new GameObject("MultiplayerController").AddComponent<MultiplayerController>().multiplayer = true;
		new GameObject("EventSystem").AddComponent<EventSystem>();

		var root = new GameObject("MainMenu");
		MainMenu menu = root.AddComponent<MainMenu>();
		// LoginManager sits on the same GameObject as MainMenu, and MainMenu is given it directly
		// rather than finding it.
		menu.loginManager = root.AddComponent<LoginManager>();

		// These three values are not stored on menu for the later builders. They are passed as
		// arguments: the mixer and glitch to BuildOptions, and the viewer to BuildSelectPlayer and
		// BuildCustomizePlayer.
		AudioMixer mixer = BuildAudio(menu);
		CameraFilterPack_FX_Glitch1 glitch = BuildCameras(menu);
		AvatarViewer viewer = BuildHab(menu);

		GameObject canvas = BuildCanvas(menu);
		BuildHeader(menu, canvas);
		BuildStartAndMain(menu, canvas);
		BuildOnlinePanels(menu, canvas);
		BuildOptions(menu, canvas, mixer, glitch);
		BuildSelectPlayer(menu, canvas, viewer);
		BuildCustomizePlayer(menu, canvas, viewer);
		BuildUniverseOptions(menu, canvas);
		BuildNews(menu, canvas);
		BuildLoaders(menu, canvas);
		BuildConfirmBox(menu, canvas);
	}

	// The master mixer with the volumes OptionsMenu sets, and the snapshot the menu fades to when a
	// level loads.
	static AudioMixer BuildAudio(MainMenu menu)
	{
		var mixer = new AudioMixer { name = "MasterMixer" };
		// The snapshot is tied to this mixer through audioMixer. The same mixer goes to
		// OptionsMenu.masterMixer, so the volumes and the silence snapshot act on one mixer.
		menu.mixerSnapShotSilence = new AudioMixerSnapshot { name = "Silence", audioMixer = mixer };
		return mixer;
	}

	// The 3D camera with its screen effects (switched by the graphics options) and the UI camera
	// with the glitch filter.
	static CameraFilterPack_FX_Glitch1 BuildCameras(MainMenu menu)
	{
		// The "MainCamera" tag is what Unity's Camera.main looks up. The screen effects are added
		// to this same object so they apply to this camera.
		var main = new GameObject("Main Camera") { tag = "MainCamera" };
		menu.MainCamera = main.AddComponent<Camera>();
		main.AddComponent<FXAA>();
		main.AddComponent<SESSAO>();
		main.AddComponent<SENaturalBloomAndDirtyLens>();
		// Of the effects added here, only DepthOfField is kept on menu. The others are added
		// without a stored reference.
		menu.DepthOfField = main.AddComponent<DepthOfField>();
		main.AddComponent<CameraScreenFXManager>();

		var gui = new GameObject("GUI Camera");
		menu.GUI_Camera = gui.AddComponent<Camera>();
		// The glitch filter is on the UI camera, not the 3D one. It is returned so BuildOptions
		// can hand it to OptionsMenu.
		return gui.AddComponent<CameraFilterPack_FX_Glitch1>();
	}

	// The set the camera cuts between: the base establishing shot, the avatar room with the avatar
	// viewer (its parts are placeholders that AvatarModels' models replace), the colony defense
	// lobby.
	static AvatarViewer BuildHab(MainMenu menu)
	{
		var hab = new GameObject("HAB");
		// HAB is unparented at the origin, so these local positions are also world positions. The
		// avatar room is around x 100 and the lobby around x 200.
		menu.BaseEstablishingTarget = Place(hab, "BaseEstablishingTarget", new Vector3(0f, 20f, -60f));
		menu.AvatarSelectTarget = Place(hab, "AvatarSelectTarget", new Vector3(100f, 1.82f, -10.4f));
		// This matches the lobby room at (200, 0, 0) plus its NoTeamCameraTarget at local (0, 2,
		// -10), which gives world (200, 2, -10). Both points name the same spot.
		menu.ColonyDefenseLobbyWaitTarget = Place(hab, "ColonyDefenseLobbyWaitTarget", new Vector3(200f, 2f, -10f));
		// DustParticles is an empty object at the HAB origin, stored as a GameObject.
		menu.dustParticles = Place(hab, "DustParticles", Vector3.zero).gameObject;

		// The viewer stands at (100, 0, 0). AvatarSelectTarget at (100, 1.82, -10.4) puts the
		// camera point 1.82 up and 10.4 in front of it.
		Transform avatar = Place(hab, "AvatarViewer", new Vector3(100f, 0f, 0f));
		// The object is deactivated before its components are added. Unity then defers their Awake
		// until activation, so the fields set below are in place before AvatarViewer's Awake runs.
		avatar.gameObject.SetActive(false);
		AvatarViewer viewer = avatar.gameObject.AddComponent<AvatarViewer>();
		avatar.gameObject.AddComponent<CharacterRotate>();
		viewer.animator = avatar.gameObject.AddComponent<Animator>();
		// modelRoot must be assigned before DressModel, which parents every part under it.
		viewer.modelRoot = Place(avatar.gameObject, "Model", Vector3.zero);
		DressModel(viewer);
		return viewer;
	}

	static GameObject BuildCanvas(MainMenu menu)
	{
		// The canvas is created with a RectTransform so every UI child made by Rect sits under a
		// RectTransform parent.
		var canvas = new GameObject("Canvas", typeof(RectTransform));
		menu.UICanvas = canvas.AddComponent<Canvas>();
		menu.UICanvasScaler = canvas.AddComponent<CanvasScaler>();
		// The VR cursor is a panel, so it starts inactive like the others.
		menu.VRCursor = Panel(canvas, "VRCursor");
		return canvas;
	}

	// Always on screen: the logo, the game's version, the signed-in user and the warning strip.
	static void BuildHeader(MainMenu menu, GameObject canvas)
	{
		menu.Logo = Ui<Image>(canvas, "Logo").gameObject;
		// The version label is not stored on menu. DisplayVersionNumber sits on the same object as
		// the Text.
		Label(canvas, "Version", "").gameObject.AddComponent<DisplayVersionNumber>();
		menu.latestVersion = Label(canvas, "LatestVersion", "");
		// latestVersion starts hidden, unlike the other header texts.
		menu.latestVersion.gameObject.SetActive(false);
		menu.currentUsername = Label(canvas, "CurrentUsername", "");
		menu.imagePlayerIcon = Ui<Image>(canvas, "PlayerIcon");
		menu.warningBG = Ui<Image>(canvas, "WarningBG");
		// The warning text is a child of its background, so it shows and hides with it.
		menu.warning = Label(menu.warningBG.gameObject, "Warning", "");
	}

	// The start screen (its button signs in) and the main panel with the game mode buttons.
	static void BuildStartAndMain(MainMenu menu, GameObject canvas)
	{
		menu.StartPanel = Panel(canvas, "StartPanel");
		menu.StartActiveButton = Button(menu.StartPanel, "StartButton").gameObject;
		menu.MainPanel = Panel(canvas, "MainPanel");
		// For the main panel, the campaign button is the one stored as its active button.
		menu.MainActiveButton = Button(menu.MainPanel, "CampaignButton").gameObject;
		// The submenu is nested in MainPanel and is inactive itself. It shows only when both it
		// and MainPanel are active.
		menu.MultiplayerSubMenu = Panel(menu.MainPanel, "MultiplayerSubMenu");
	}

	// The online screens that MainMenu switches: the server list of the online campaign
	// (ServerManager, a NetworkRoomButton a server), the private universes (PrivateServerManager
	// with its list, the universe options and the invite panel), and the colony defense lobby.
	static void BuildOnlinePanels(MainMenu menu, GameObject canvas)
	{
		menu.ExplorePanel = Panel(canvas, "ExplorePanel");
		menu.ExploreActiveButton = Button(menu.ExplorePanel, "ActiveButton").gameObject;
		// The server list's components go on ExplorePanel itself, not on a child.
		BuildServerList(menu.ExplorePanel);

		menu.LocalUniversePanel = Panel(canvas, "LocalUniversePanel");
		menu.LocalUniverseActiveButton = Button(menu.LocalUniversePanel, "ActiveButton").gameObject;
		menu.PrivateUniverseOptionsPanel = Panel(canvas, "PrivateUniverseOptionsPanel");
		menu.PrivateUniverseOptionsActiveButton = Button(menu.PrivateUniverseOptionsPanel, "ActiveButton").gameObject;
		menu.InviteFriendsPanel = Panel(canvas, "InviteFriendsPanel");
		menu.InviteFriendsActiveButton = Button(menu.InviteFriendsPanel, "ActiveButton").gameObject;
		// This must follow the three panel assignments above, because BuildPrivateUniverses reads
		// all three from menu and adds components to them.
		BuildPrivateUniverses(menu);

		BuildColonyDefenseLobby(menu, canvas);

		// The connection's state and the players online, in a corner of the screen.
		Text state = Label(canvas, "NetworkState", "");
		// DisplayNetworkState is given the very Text it sits on.
		state.gameObject.AddComponent<DisplayNetworkState>().Text_Debug = state;
		Label(canvas, "TotalPlayers", "").gameObject.AddComponent<DisplayTotalPlayers>();
	}

	// The servers of the online campaign: a row each (its room is "<roomName>_<sceneName>"), with
	// the buttons to join the selected one and to mark it as a favourite.
	static void BuildServerList(GameObject panel)
	{
		// serverListContainer is an active child rect. The rows below go inside it, and Join and
		// Favorite go beside it on the panel.
		ServerManager servers = panel.AddComponent<ServerManager>();
		servers.serverListContainer = Rect(panel, "Servers").gameObject;
		// Rows are added in this order. The first two share a scene name and differ only by
		// roomName.
		ServerRow(servers.serverListContainer, "Server 1", "Server1", "Debug_PlanetSurface");
		ServerRow(servers.serverListContainer, "Server 2", "Server2", "Debug_PlanetSurface");
		ServerRow(servers.serverListContainer, "Server 3", "Server3", "Proteus2");
		servers.Btn_Join = Button(panel, "Join");
		servers.Text_Join = Label(servers.Btn_Join.gameObject, "Text", "Join");
		servers.Btn_Favorite = Button(panel, "Favorite");
		servers.Text_Favorite = Label(servers.Btn_Favorite.gameObject, "Text", "Favorite");
	}

	/// <summary>
	/// The row's GameObject is named after roomName, not displayName. NetworkRoomButton shares the
	/// object with the Button.
	/// </summary>
	static void ServerRow(GameObject list, string displayName, string roomName, string sceneName)
	{
		Button row = Button(list, roomName);
		NetworkRoomButton server = row.gameObject.AddComponent<NetworkRoomButton>();
		server.displayName = displayName;
		server.roomName = roomName;
		server.sceneName = sceneName;
		// These four labels and the favourite image are children of the row, and no field here
		// keeps a reference to them.
		foreach (string text in new[] { "Text ServerName", "Text Build", "Text Players", "Text Ping" })
			Label(row.gameObject, text, "");
		Ui<Image>(row.gameObject, "Image Favorite");
	}

	// The private universes: the list (the player's own universe, then those the player is invited
	// to) on the server screen, its options on the private universe options panel and the friends
	// to invite on the invite panel. The rows come from Resources "MainMenu/PrivateServerButton" and
	// "MainMenu/PlayerInviteButton".
	static void BuildPrivateUniverses(MainMenu menu)
	{
		GameObject p = menu.LocalUniversePanel;
		// The manager and its database interface share the LocalUniversePanel object.
		PrivateServerManager manager = p.AddComponent<PrivateServerManager>();
		manager.databaseInterface = p.AddComponent<PrivateServerDatabaseInterface>();

		// The chained assignment stores the list on the manager and keeps it as a local for
		// parenting the children below.
		GameObject list = manager.serverList = Rect(p, "ServerList").gameObject;
		// The loader is made with Panel, so it starts inactive, while Content and Cursor are
		// active rects.
		manager.serverLoader = Panel(list, "Loader");
		manager.contentContainer = Rect(list, "Content");
		// Resources.Load returns null when no asset of that type is at the path. The prefab field
		// would then stay null.
		manager.privateServerButtonPrefab = Resources.Load<PrivateServerButton>("MainMenu/PrivateServerButton");
		manager.serverCursor = Rect(list, "Cursor").gameObject;
		manager.buttonAction = Button(list, "Action");
		manager.textActionButton = Label(manager.buttonAction.gameObject, "Text", "Customize");
		manager.buttonJoin = Button(list, "Join");

		GameObject options = menu.PrivateUniverseOptionsPanel;
		// UniverseSettings adds a second UniverseOptionsManager on this panel. Only this one has
		// isLocal assigned here; the one on UniverseOptionsPanel is not given a value by this
		// code.
		manager.universeOptions = UniverseSettings(options);
		manager.universeOptions.isLocal = false;
		manager.deleteButton = Button(options, "Delete");
		manager.inviteButton = Button(options, "Invite");
		manager.updateButton = Button(options, "Update");
		manager.updateButtonText = Label(manager.updateButton.gameObject, "Text", "Update");

		// inviteFriends and menu.InviteFriendsPanel are the same object.
		GameObject invite = manager.inviteFriends = menu.InviteFriendsPanel;
		// The two loaders start inactive, while the friend and invited containers are active
		// rects.
		manager.friendLoader = Panel(invite, "FriendLoader");
		manager.friendContainer = Rect(invite, "Friends");
		manager.inviteLoader = Panel(invite, "InviteLoader");
		manager.inviteContainer = Rect(invite, "Invited");
		manager.playerInviteButtonPrefab = Resources.Load<PlayerInviteButton>("MainMenu/PlayerInviteButton");
		manager.playerCursor = Rect(invite, "Cursor").gameObject;
		manager.invitePlayerButton = Button(invite, "InvitePlayer");
		manager.uninvitePlayerButton = Button(invite, "UninvitePlayer");
	}

	// The colony defense lobby: the buttons and texts on the canvas, and the room in the set with a
	// place for each of the six players (three a side) and where the camera goes for each side.
	static void BuildColonyDefenseLobby(MainMenu menu, GameObject canvas)
	{
		GameObject ui = Panel(canvas, "ColonyDefenseLobby");
		// The PhotonView is added on the same object as the lobby controller.
		ui.AddComponent<PhotonView>();
		ColonyDefenseLobbyController lobby = menu.colonyDefenseLobbyController = ui.AddComponent<ColonyDefenseLobbyController>();
		// This reads the camera set by BuildCameras and needs it to have run first.
		lobby.camera = menu.MainCamera.transform;
		lobby.panelRules = Panel(ui, "Rules");
		lobby.buttonLeave = Button(ui, "Leave").gameObject;
		lobby.buttonUNE = Button(ui, "UNE").transform;
		lobby.buttonOutlanders = Button(ui, "Outlanders").transform;
		lobby.cursor = Rect(ui, "Cursor");
		// Only the Ready button's Text is kept; the button itself is not stored.
		lobby.buttonReadyText = Label(Button(ui, "Ready").gameObject, "Text", "Ready");

		var room = new GameObject("ColonyDefenseLobbyRoom");
		// The room is unparented and sits at world x 200. The UNE target at local (-4, 2, -6)
		// lands at (196, 2, -6), in front of the UNE seats at world x 194 to 198. The Outlanders
		// target lands at (204, 2, -6).
		room.transform.position = new Vector3(200f, 0f, 0f);
		// The room starts inactive, so the seat viewers created inside it also defer their Awake
		// until it is shown.
		room.SetActive(false);
		lobby.lobbyContainer = room;
		lobby.noTeamCameraTarget = Place(room, "NoTeamCameraTarget", new Vector3(0f, 2f, -10f));
		lobby.teamUNECameraTarget = Place(room, "UNECameraTarget", new Vector3(-4f, 2f, -6f));
		lobby.teamOutlandersCameraTarget = Place(room, "OutlandersCameraTarget", new Vector3(4f, 2f, -6f));
		// This is the same blank material that DressModel puts on every part.
		lobby.unallocatedPlayerMat = Resources.Load<Material>("Avatars/Materials/Scientist_Body_0");
		// The seats sit at local x -6, -4, -2 and 2, 4, 6. That is 2 apart on each side, with a
		// gap of 4 at the centre.
		lobby.player1UNE = LobbySeat(room, "UNE_1", -6f, AvatarFaction.UNE);
		lobby.player2UNE = LobbySeat(room, "UNE_2", -4f, AvatarFaction.UNE);
		lobby.player3UNE = LobbySeat(room, "UNE_3", -2f, AvatarFaction.UNE);
		lobby.player1Outlanders = LobbySeat(room, "Outlanders_1", 2f, AvatarFaction.OUTLANDER);
		lobby.player2Outlanders = LobbySeat(room, "Outlanders_2", 4f, AvatarFaction.OUTLANDER);
		lobby.player3Outlanders = LobbySeat(room, "Outlanders_3", 6f, AvatarFaction.OUTLANDER);
	}

	// A seat: an avatar of its side (UNE marines, Outlander vassa) with its name plate and its
	// highlight.
	static AvatarViewer LobbySeat(GameObject room, string name, float x, AvatarFaction faction)
	{
		Transform seat = Place(room, name, new Vector3(x, 0f, 0f));
		AvatarViewer viewer = seat.gameObject.AddComponent<AvatarViewer>();
		seat.gameObject.AddComponent<HighlightingSystem.Highlighter>();
		// This flag is set on the seats. The avatar select viewer from BuildHab is not given it.
		viewer.setCharacterModelOnStart = true;
		viewer.avatarFaction = faction;
		// Any faction other than UNE gets Vassa; the calls above pass only UNE and OUTLANDER.
		viewer.avatarClass = faction == AvatarFaction.UNE ? AvatarClass.MARINE : AvatarClass.Vassa;
		viewer.animator = seat.gameObject.AddComponent<Animator>();
		viewer.modelRoot = Place(seat.gameObject, "Model", Vector3.zero);
		viewer.namePlateText = Label(seat.gameObject, "NamePlate", "");
		DressModel(viewer);
		return viewer;
	}

	// The viewer's model parts under its model root, each with the blank body material.
	static void DressModel(AvatarViewer viewer)
	{
		// All nine parts are SkinnedMeshRenderers on new children of modelRoot, so modelRoot must
		// already be set.
		PlayerMaterialManager.CharacterParts parts = viewer.characterParts;
		parts.helmet = Part(viewer.modelRoot, "Helmet");
		parts.body = Part(viewer.modelRoot, "Body");
		parts.legs = Part(viewer.modelRoot, "Legs");
		parts.backPack = Part(viewer.modelRoot, "BackPack");
		parts.gloves = Part(viewer.modelRoot, "Gloves");
		parts.shoulderPads = Part(viewer.modelRoot, "ShoulderPads");
		parts.kneePads = Part(viewer.modelRoot, "KneePads");
		parts.boots = Part(viewer.modelRoot, "Boots");
		parts.jetPack = Part(viewer.modelRoot, "JetPack");
		Material blank = Resources.Load<Material>("Avatars/Materials/Scientist_Body_0");
		// The chained assignments give all nine material slots the same loaded Material instance.
		parts.helmetMat = parts.bodyMat = parts.legsMat = parts.backPackMat = parts.glovesMat = blank;
		parts.shoulderPadsMat = parts.kneePadsMat = parts.bootsMat = parts.jetPackMat = blank;
	}

	/// <summary>
	/// OptionsMenu sits on OptionsPanel and receives the mixer and glitch built earlier. Each
	/// slider that has a name array gets a maximum one less than the array's length. For example,
	/// GraphicsQuality has four names and a maximum of 3, so its whole-number values 0 to 3 can
	/// each pair with one name.
	/// </summary>
	static void BuildOptions(MainMenu menu, GameObject canvas, AudioMixer mixer, CameraFilterPack_FX_Glitch1 glitch)
	{
		menu.OptionsPanel = Panel(canvas, "OptionsPanel");
		menu.OptionsActiveButton = Button(menu.OptionsPanel, "ActiveButton").gameObject;
		GameObject p = menu.OptionsPanel;
		OptionsMenu options = p.AddComponent<OptionsMenu>();
		options.masterMixer = mixer;
		options.cameraFilterPack_FX_Glitch = glitch;

		options.Enum_GraphicsQuality = new[] { "Low", "Medium", "High", "Ultra" };
		options.Enum_TerrainDetail = new[] { "Low", "Medium", "High" };
		options.Enum_ViewDistance = new[] { "Near", "Medium", "Far" };
		options.Enum_PostProcessing = new[] { "Off", "Low", "High" };
		options.Enum_Shadows = new[] { "Off", "Near", "Medium", "Far" };
		options.Enum_Textures = new[] { "Quarter", "Half", "Full" };

		options.Text_Resolution = Label(p, "ResolutionText", "");
		options.Text_GraphicsQuality = Label(p, "GraphicsQualityText", "");
		options.Text_TerrainDetail = Label(p, "TerrainDetailText", "");
		options.Text_ViewDistance = Label(p, "ViewDistanceText", "");
		options.Text_PostProcessing = Label(p, "PostProcessingText", "");
		options.Text_Shadows = Label(p, "ShadowsText", "");
		options.Text_Textures = Label(p, "TexturesText", "");

		options.Toggle_Windowed = Ui<Toggle>(p, "Windowed");
		// The resolution slider starts with a maximum of 0, so until it is changed its
		// whole-number range holds only 0.
		options.Slider_Resolution = Slider(p, "Resolution", 0f);
		options.Slider_GraphicsQuality = Slider(p, "GraphicsQuality", 3f);
		options.Slider_TerrainDetail = Slider(p, "TerrainDetail", 2f);
		options.Slider_ViewDistance = Slider(p, "ViewDistance", 2f);
		options.Slider_Shadows = Slider(p, "Shadows", 3f);
		options.Slider_Textures = Slider(p, "Textures", 2f);
		options.Toggle_DirtyLense = Ui<Toggle>(p, "DirtyLense");
		options.Toggle_AmbientOcclusion = Ui<Toggle>(p, "AmbientOcclusion");
		options.Toggle_DOF = Ui<Toggle>(p, "DOF");
		options.Toggle_AntiAliasing = Ui<Toggle>(p, "AntiAliasing");

		// These pass wholeNumbers false with a maximum of 1. They move continuously from the
		// slider's default minimum of 0 up to 1.
		options.Slider_MasterVolume = Slider(p, "MasterVolume", 1f, false);
		options.Slider_MusicVolume = Slider(p, "MusicVolume", 1f, false);
		options.Slider_SFXVolume = Slider(p, "SFXVolume", 1f, false);
		options.Slider_VoiceVolume = Slider(p, "VoiceVolume", 1f, false);

		options.Slider_CameraShake = Slider(p, "CameraShake", 1f, false);
		options.Slider_SensitivityX = Slider(p, "SensitivityX", 1f, false);
		options.Slider_SensitivityY = Slider(p, "SensitivityY", 1f, false);
		options.Toggle_CameraBob = Ui<Toggle>(p, "CameraBob");
		options.Toggle_InvertY = Ui<Toggle>(p, "InvertY");
		options.Toggle_GlitchFX = Ui<Toggle>(p, "GlitchFX");
	}

	// Character select: the rows (AvatarSelection, Resources "MainMenu/AvatarSelection"), the cursor on
	// the chosen one, its play/delete buttons, the delete confirmation and the info panel.
	static void BuildSelectPlayer(MainMenu menu, GameObject canvas, AvatarViewer viewer)
	{
		menu.SelectPlayerPanel = Panel(canvas, "SelectPlayerPanel");
		GameObject p = menu.SelectPlayerPanel;
		menu.SelectPlayerActiveButton = Button(p, "ActiveButton").gameObject;
		SelectAvatar select = p.AddComponent<SelectAvatar>();
		select.mainMenu = menu;
		select.avatarViewer = viewer;
		// GetComponent finds the CharacterRotate added in BuildHab. Select and create both drive
		// that one viewer and its rotation.
		select.characterRotate = viewer.GetComponent<CharacterRotate>();
		select.avatarSelectionPrefab = Resources.Load<AvatarSelection>("MainMenu/AvatarSelection");
		select.selectionContainer = Rect(p, "Selections");
		select.cursorSelectedAvatar = Rect(p, "SelectedCursor");
		// The cursor is an active rect, hidden here explicitly, while the panels below start
		// inactive through Panel.
		select.cursorSelectedAvatar.gameObject.SetActive(false);
		select.selectionOptionsContainer = Panel(p, "SelectionOptions");
		select.confirmDeletePanel = Panel(p, "ConfirmDelete");

		select.infoPanel = Panel(p, "Info");
		select.textUniverse = Label(select.infoPanel, "Universe", "");
		select.textPlanet = Label(select.infoPanel, "Planet", "");
		select.textFaction = Label(select.infoPanel, "Faction", "");
		select.textColony = Label(select.infoPanel, "Colony", "");
		select.textCredits = Label(select.infoPanel, "Credits", "");
		// Icons names them by index: one DroidIcon0, then VehicleIcon0 to 2 and StructureIcon0 to
		// 2.
		select.ownedDroidIcons = Icons(select.infoPanel, "Droid", 1);
		select.ownedVehicleIcons = Icons(select.infoPanel, "Vehicle", 3);
		select.ownedStructureIcons = Icons(select.infoPanel, "Structure", 3);
	}

	// Avatar creation: gender, faction and class (general features), then name, colours and parts
	// (specific features). The colour buttons open one swatch grid of six design colours.
	static void BuildCustomizePlayer(MainMenu menu, GameObject canvas, AvatarViewer viewer)
	{
		menu.CustomizePlayerPanel = Panel(canvas, "CustomizePlayerPanel");
		GameObject p = menu.CustomizePlayerPanel;
		menu.CustomizePlayerActiveButton = Button(p, "ActiveButton").gameObject;
		CreateAvatar create = p.AddComponent<CreateAvatar>();
		create.avatarSettings = new AvatarSettings();
		create.mainMenu = menu;
		create.avatarViewer = viewer;
		create.characterRotate = viewer.GetComponent<CharacterRotate>();

		// Panel leaves GeneralFeatures inactive and the next line turns it on. It is the one
		// features panel that is active inside the still inactive CustomizePlayerPanel, while
		// SpecificFeatures stays off.
		GameObject general = create.generalFeaturesPanel = Panel(p, "GeneralFeatures");
		general.SetActive(true);
		create.genderCursor = Rect(general, "GenderCursor");
		create.genderMale = Rect(general, "Male");
		create.genderFemale = Rect(general, "Female");
		create.factionDescriptionPanel = Panel(general, "FactionDescription");
		create.text_factionDescriptionTitle = Label(create.factionDescriptionPanel, "Title", "");
		create.text_factionDescription = Label(create.factionDescriptionPanel, "Description", "");
		create.factionCursor = Rect(general, "FactionCursor");
		create.factionUNE = Button(general, "UNE");
		create.factionOutlanders = Button(general, "Outlanders");
		create.classDescriptionPanel = Panel(general, "ClassDescription");
		create.text_classDescriptionTitle = Label(create.classDescriptionPanel, "Title", "");
		create.text_classDescription = Label(create.classDescriptionPanel, "Description", "");
		create.classCursor = Rect(general, "ClassCursor");
		create.classScientist = Button(general, "Scientist");
		create.classMarine = Button(general, "Marine");
		create.classEngineer = Button(general, "Engineer");
		create.classRanger = Button(general, "Ranger");

		GameObject specific = create.specificFeaturesPanel = Panel(p, "SpecificFeatures");
		create.inputFieldName = Ui<InputField>(specific, "Name");
		create.customizeCursor = Rect(specific, "CustomizeCursor");
		create.customizeColors = Rect(specific, "ColorsTab");
		create.customizeHead = Rect(specific, "HeadTab");
		create.customizeMid = Rect(specific, "MidTab");
		create.customizeLegs = Rect(specific, "LegsTab");
		// The four customization panels start inactive; the four tab rects beside them are active.
		create.colorCustomizationPanel = Panel(specific, "Colors");
		create.headCustomizationPanel = Panel(specific, "Head");
		create.midCustomizationPanel = Panel(specific, "Mid");
		create.legsCustomizationPanel = Panel(specific, "Legs");

		GameObject colors = create.colorCustomizationPanel;
		// Each swatch button is tagged with the colour slot it stands for through its ColorType.
		create.colorPrimary = Swatch(colors, "ColorPrimary", ColorType.Primary);
		create.colorSecondary = Swatch(colors, "ColorSecondary", ColorType.Secondary);
		create.colorDetail = Swatch(colors, "ColorDetail", ColorType.Detail);
		create.colorGlow = Swatch(colors, "ColorGlow", ColorType.GLOW);
		GameObject grid = Rect(colors, "SwatchGrid").gameObject;
		// The grid is set to require a caller, and its six swatch images Swatch0 to Swatch5 are
		// created below without stored references.
		grid.AddComponent<UIColorSwatchGrid>().requiresCaller = true;
		for (int i = 0; i < 6; i++)
		{
			Ui<Image>(grid, "Swatch" + i);
		}
	}

	// The local universe's rules: a name and nine sliders with their descriptions.
	static void BuildUniverseOptions(MainMenu menu, GameObject canvas)
	{
		menu.UniverseOptionsPanel = Panel(canvas, "UniverseOptionsPanel");
		menu.UniverseOptionsActiveButton = Button(menu.UniverseOptionsPanel, "ActiveButton").gameObject;
		// The returned manager is discarded, so nothing on menu points to this
		// UniverseOptionsManager.
		UniverseSettings(menu.UniverseOptionsPanel);
	}

	/// <summary>
	/// The same layout is built for both the local universe panel and the private universe options
	/// panel. AlienAmount has a maximum of 3, giving whole-number values 0 to 3. The other eight
	/// have a maximum of 4, giving 0 to 4.
	/// </summary>
	static UniverseOptionsManager UniverseSettings(GameObject p)
	{
		UniverseOptionsManager universe = p.AddComponent<UniverseOptionsManager>();
		universe.inputFieldUniverseName = Ui<InputField>(p, "UniverseName");
		universe.sliderAlienAmount = Slider(p, "AlienAmount", 3f);
		universe.sliderAlienAttack = Slider(p, "AlienAttack", 4f);
		universe.sliderAlienHealth = Slider(p, "AlienHealth", 4f);
		universe.sliderResourceModifier = Slider(p, "ResourceModifier", 4f);
		universe.sliderResourceRecharge = Slider(p, "ResourceRecharge", 4f);
		universe.sliderSpecialDrop = Slider(p, "SpecialDrop", 4f);
		universe.sliderPlayerXPModifier = Slider(p, "PlayerXPModifier", 4f);
		universe.sliderPlayerProficiencyModifier = Slider(p, "PlayerProficiencyModifier", 4f);
		universe.sliderPlayerLevelPoints = Slider(p, "PlayerLevelPoints", 4f);
		universe.textAlienAmountDescription = Label(p, "AlienAmountDescription", "");
		universe.textAlienAttackDescription = Label(p, "AlienAttackDescription", "");
		universe.textAlienHealthDescription = Label(p, "AlienHealthDescription", "");
		universe.textResourceModifierDescription = Label(p, "ResourceModifierDescription", "");
		universe.textResourceRechargeDescription = Label(p, "ResourceRechargeDescription", "");
		universe.textSpecialDropDescription = Label(p, "SpecialDropDescription", "");
		universe.textPlayerXPModifierDescription = Label(p, "PlayerXPModifierDescription", "");
		universe.textPlayerProficiencyModifierDescription = Label(p, "PlayerProficiencyModifierDescription", "");
		universe.textPlayerLevelPointsDescription = Label(p, "PlayerLevelPointsDescription", "");
		return universe;
	}

	// The news: the ticker strips along the screen (the bottom one scrolls the titles) and the panel
	// with the stories in full.
	static void BuildNews(MainMenu menu, GameObject canvas)
	{
		// The tickers are made with Rect, so they stay active, while NewsPanel starts inactive.
		// Only the bottom ticker gets the NewsManager.
		menu.TickerTop = Rect(canvas, "TickerTop").gameObject;
		menu.TickerBottom = Rect(canvas, "TickerBottom").gameObject;
		menu.NewsPanel = Panel(canvas, "NewsPanel");
		NewsManager news = menu.TickerBottom.AddComponent<NewsManager>();
		news.textNewsTicker = Label(menu.TickerBottom, "TickerText", "");
		// The manager lives on the ticker but also writes into the news panel's text through this
		// reference.
		news.textDetailedNews = Label(menu.NewsPanel, "DetailedNews", "");
	}

	// The small loader ("Checking latest version...") and the level loading screen.
	static void BuildLoaders(MainMenu menu, GameObject canvas)
	{
		menu.LoaderPanel = Panel(canvas, "LoaderPanel");
		// ProcessingText is added to the Text's own object, and menu keeps the ProcessingText
		// rather than the Text.
		menu.LoaderMsg = Label(menu.LoaderPanel, "LoaderMsg", "").gameObject.AddComponent<ProcessingText>();

		// The loading panel itself is not stored on menu; it is reached through loadLevelManager's
		// GameObject.
		GameObject p = Panel(canvas, "LoadLevelPanel");
		LoadLevelManager load = menu.loadLevelManager = p.AddComponent<LoadLevelManager>();
		load.percentageOverall = Label(p, "Overall", "");
		load.percentageUniverse = Label(p, "Universe", "");
		load.percentageMultiplayer = Label(p, "Multiplayer", "");
		load.percentagePlanet = Label(p, "Planet", "");
		load.percentageStructures = Label(p, "Structures", "");
		load.percentageMachines = Label(p, "Machines", "");
		load.slider1 = Ui<Image>(p, "Bar1");
		load.slider2 = Ui<Image>(p, "Bar2");
		load.slider3 = Ui<Image>(p, "Bar3");
		load.slider4 = Ui<Image>(p, "Bar4");
		load.statusLarge = Label(p, "StatusLarge", "");
		load.statusSmall = Label(p, "StatusSmall", "");
	}

	static void BuildConfirmBox(MainMenu menu, GameObject canvas)
	{
		// The box starts inactive. Each of its three buttons carries its own Text child, and the
		// buttons are stored as GameObjects.
		GameObject box = Panel(canvas, "ConfirmBox");
		ConfirmBoxManager confirm = menu.confirmBoxManager = box.AddComponent<ConfirmBoxManager>();
		confirm.textMessage = Label(box, "Message", "");
		confirm.buttonConfirm = Button(box, "Confirm").gameObject;
		confirm.textConfirm = Label(confirm.buttonConfirm, "Text", "");
		confirm.buttonCancel = Button(box, "Cancel").gameObject;
		confirm.textCancel = Label(confirm.buttonCancel, "Text", "");
		confirm.buttonSingle = Button(box, "Single").gameObject;
		confirm.textSingle = Label(confirm.buttonSingle, "Text", "");
	}

	// ---- placeholders ----

	static Transform Place(GameObject parent, string name, Vector3 position)
	{
		var go = new GameObject(name);
		// SetParent with false keeps the local values, so the next line sets the position relative
		// to the parent.
		go.transform.SetParent(parent.transform, false);
		go.transform.localPosition = position;
		return go.transform;
	}

	static SkinnedMeshRenderer Part(Transform root, string name)
	{
		// The part renderer is created without a mesh or bones.
		var go = new GameObject(name);
		go.transform.SetParent(root, false);
		return go.AddComponent<SkinnedMeshRenderer>();
	}

	static RectTransform Rect(GameObject parent, string name)
	{
		// The object is created with a RectTransform, which is why the cast on the next line
		// holds.
		var go = new GameObject(name, typeof(RectTransform));
		go.transform.SetParent(parent.transform, false);
		return (RectTransform)go.transform;
	}

	// A panel starts inactive.
	static GameObject Panel(GameObject parent, string name)
	{
		GameObject go = Rect(parent, name).gameObject;
		// Children created later under an inactive panel are active themselves but stay hidden
		// until the panel is switched on.
		go.SetActive(false);
		return go;
	}

	static T Ui<T>(GameObject parent, string name) where T : Component
	{
		// Each call makes a new child, so names such as "ActiveButton" or "Text" repeat under
		// different parents without clashing.
		return Rect(parent, name).gameObject.AddComponent<T>();
	}

	static Text Label(GameObject parent, string name, string text)
	{
		Text label = Ui<Text>(parent, name);
		label.text = text;
		return label;
	}

	static Button Button(GameObject parent, string name)
	{
		Button button = Ui<Button>(parent, name);
		// The Image goes on the same object as the Button, giving it something to draw.
		button.gameObject.AddComponent<Image>();
		return button;
	}

	static Slider Slider(GameObject parent, string name, float max, bool wholeNumbers = true)
	{
		Slider slider = Ui<Slider>(parent, name);
		// The minimum is left at the slider's default. wholeNumbers defaults to true, so sliders
		// are stepped unless a caller passes false.
		slider.maxValue = max;
		slider.wholeNumbers = wholeNumbers;
		return slider;
	}

	static Image[] Icons(GameObject parent, string name, int count)
	{
		// The array length equals count; a count of 0 gives an empty array and no children.
		var icons = new Image[count];
		for (int i = 0; i < count; i++)
		{
			icons[i] = Ui<Image>(parent, name + "Icon" + i);
		}
		return icons;
	}

	static UIColorSwatchButton Swatch(GameObject parent, string name, ColorType type)
	{
		Button button = Button(parent, name);
		// The Button, its Image and the swatch component all share one GameObject.
		UIColorSwatchButton swatch = button.gameObject.AddComponent<UIColorSwatchButton>();
		swatch.colorType = type;
		return swatch;
	}
}
