/*
 * Runs a six-slot, two-team lobby over Photon, with each slot identified by a player name and an
 * empty string marking it free. Only the master client changes slot state: joins, leaves,
 * faction-change requests and ready requests all land in the register, swap, unregister and ready
 * methods there, after which it redraws its viewers. OnPhotonSerializeView carries the six owners
 * and six ready flags to the other clients, which overwrite their copies and redraw. Activate must
 * run first because it resets the slots and joins the room. When every seated player is ready, the
 * master broadcasts SendMatchReady, and each client builds its avatar from its own slot and hands
 * the roster to the referee.
 */
using UnityEngine;
using UnityEngine.UI;

public class ColonyDefenseLobbyController : MonoBehaviour {

	#region Variables
	public bool testDebug;
	/// <summary>
	/// Eased toward cameraTarget every frame by Update; the target is the neutral view until
	/// ActivateFaction picks one of the team views.
	/// </summary>
	public Transform camera;
	public Transform noTeamCameraTarget;
	public Transform teamUNECameraTarget;
	public Transform teamOutlandersCameraTarget;
	public GameObject panelRules;
	public GameObject buttonLeave;
	public Transform buttonUNE;
	public Transform buttonOutlanders;
	/// <summary>
	/// ActivateFaction places it over the button of the local player's team.
	/// </summary>
	public Transform cursor;
	public Text buttonReadyText;

	public GameObject lobbyContainer;
	/// <summary>
	/// The six viewers pair one-to-one with the six owner and ready fields below, and
	/// UpdateAvatarViewers draws each viewer from its pair.
	/// </summary>
	public AvatarViewer player1UNE;
	public AvatarViewer player2UNE;
	public AvatarViewer player3UNE;
	public AvatarViewer player1Outlanders;
	public AvatarViewer player2Outlanders;
	public AvatarViewer player3Outlanders;
	/// <summary>
	/// Shown only on viewers whose slot is empty; occupied slots revert to the viewer's own
	/// material.
	/// </summary>
	public Material unallocatedPlayerMat;
	public RuntimeAnimatorController activeAnimatorController;
	public RuntimeAnimatorController otherAnimatorController;

	/// <summary>
	/// Highlight for the local player's slot while not ready; readyColor replaces it once ready,
	/// and inactiveColor marks empty slots.
	/// </summary>
	public Color activeColor = Color.blue;
	public Color inactiveColor = Color.grey;
	public Color readyColor = Color.red;

	[Header("Runtime")]
	public AvatarFaction selectedFaction;

	/// <summary>
	/// Only the master edits these, through RegisterNewPlayer, AttemptRegisterFactionSwap and
	/// UnregisterPlayer; other clients receive them through OnPhotonSerializeView.
	/// </summary>
	public string player1UNEOwner = string.Empty;
	public string player2UNEOwner = string.Empty;
	public string player3UNEOwner = string.Empty;
	public string player1OutlandersOwner = string.Empty;
	public string player2OutlandersOwner = string.Empty;
	public string player3OutlandersOwner = string.Empty;

	/// <summary>
	/// UnregisterPlayer clears a slot's flag together with its owner, so the flag of a freed slot
	/// does not count in TestReadyConditions.
	/// </summary>
	public bool player1UNEReady = false;
	public bool player2UNEReady = false;
	public bool player3UNEReady = false;
	public bool player1OutlandersReady = false;
	public bool player2OutlandersReady = false;
	public bool player3OutlandersReady = false;



	#region Components

	// Photon View
	private PhotonView m_photonView;
	/// <summary>
	/// Looks up the PhotonView on first use and caches it; every RPC send goes through this getter.
	/// </summary>
	public PhotonView photonView
	{
		get
		{
			if (m_photonView == null)
			{
				m_photonView = GetComponent<PhotonView>();
			}
			return m_photonView;
		}
	}

	#endregion

	#region Properties

	private Transform cameraTarget {
		get;
		set;
	}

	private GameObject playerLobbyManager {
		get;
		set;
	}

	/// <summary>
	/// Counts occupied slots per team, and a tie goes to UNE. For example, one player on each team
	/// gives UNE, while two UNE players against one Outlander gives OUTLANDER.
	/// </summary>
	private AvatarFaction teamWithLeastPlayers {
		get {
			int unePlayers = 0;
			int outlandersPlayers = 0;
			if (!string.IsNullOrEmpty(player1UNEOwner))
			{
				unePlayers++;
			}
			if (!string.IsNullOrEmpty(player2UNEOwner))
			{
				unePlayers++;
			}
			if (!string.IsNullOrEmpty(player3UNEOwner))
			{
				unePlayers++;
			}
			if (!string.IsNullOrEmpty(player1OutlandersOwner))
			{
				outlandersPlayers++;
			}
			if (!string.IsNullOrEmpty(player2OutlandersOwner))
			{
				outlandersPlayers++;
			}
			if (!string.IsNullOrEmpty(player3OutlandersOwner))
			{
				outlandersPlayers++;
			}
			if (unePlayers <= outlandersPlayers)
			{
				return AvatarFaction.UNE;
			}
			return AvatarFaction.OUTLANDER;
		}
	}

	/// <summary>
	/// Returns the ready flag of the first slot whose owner equals the local Photon name, checking
	/// UNE slots 1 to 3 and then Outlander slots 1 to 3; an unseated player reads as not ready. On
	/// a non-master client the flags come from the master's replicated state, so this changes only
	/// after the master has processed SendReady.
	/// </summary>
	private bool isReady {
		get {
			if (player1UNEOwner == PhotonNetwork.player.name)
			{
				return player1UNEReady;
			}
			if (player2UNEOwner == PhotonNetwork.player.name)
			{
				return player2UNEReady;
			}
			if (player3UNEOwner == PhotonNetwork.player.name)
			{
				return player3UNEReady;
			}
			if (player1OutlandersOwner == PhotonNetwork.player.name)
			{
				return player1OutlandersReady;
			}
			if (player2OutlandersOwner == PhotonNetwork.player.name)
			{
				return player2OutlandersReady;
			}
			if (player3OutlandersOwner == PhotonNetwork.player.name)
			{
				return player3OutlandersReady;
			}
			return false;
		}
	}

	/// <summary>
	/// Gives the local player's slot number within their own team, so UNE slot 2 and Outlander slot
	/// 2 both return 2. An unseated player gets -1, which SendMatchReady passes into the avatar
	/// settings unchanged.
	/// </summary>
	private int teamMemberID {
		get {
			if (player1UNEOwner == PhotonNetwork.player.name)
			{
				return 1;
			}
			if (player2UNEOwner == PhotonNetwork.player.name)
			{
				return 2;
			}
			if (player3UNEOwner == PhotonNetwork.player.name)
			{
				return 3;
			}
			if (player1OutlandersOwner == PhotonNetwork.player.name)
			{
				return 1;
			}
			if (player2OutlandersOwner == PhotonNetwork.player.name)
			{
				return 2;
			}
			if (player3OutlandersOwner == PhotonNetwork.player.name)
			{
				return 3;
			}
			return -1;
		}
	}

	#endregion
	#endregion

	#region Methods

	// Activate
	// Activates the object, resets the avatar viewers and joins the lobby room.
	public void Activate() {

		gameObject.SetActive (true);
		lobbyContainer.SetActive (true);
		// Update dereferences cameraTarget every frame, so it is pointed at the neutral view
		// before the lobby is shown.
		cameraTarget = noTeamCameraTarget;
		panelRules.SetActive(false);
		SetFactionButtons (true);
		buttonReadyText.text = "Ready";
		// Local slot state is wiped before joining. The master rebuilds it as players register,
		// and other clients receive it through serialization.
		InitAvatarViewers();


		MultiplayerController.Me.JoinRoom ("PAXColonyDefenseLobby");
		// The loader stays up until OnJoinedRoom dismisses it.
		MainMenu.Me.BringInLoader ("Joining Colony Defense Lobby");
	}

	// LeaveColonyDefenseLobby
	// Leaves the lobby room.
	public void LeaveColonyDefenseLobby() {

		MultiplayerController.Me.LeaveRoom();
	}

	/// <summary>
	/// Photon callback that runs after LeaveColonyDefenseLobby completes; it returns to the main
	/// menu and hides the lobby.
	/// </summary>
	public void OnLeftRoom() {

		MainMenu.Me.BringInMain ();
		gameObject.SetActive (false);
		lobbyContainer.SetActive (false);
	}

	#region Update Loop
	private void Update() {

		// The interpolation factor is scaled by frame time. At 60 frames per second it is about
		// 0.05, so each frame covers roughly 5% of the remaining gap and the camera slows as it
		// nears the target.
		camera.position = Vector3.Slerp(camera.position, cameraTarget.position, Time.deltaTime * 3f);
		camera.rotation = Quaternion.Slerp(camera.rotation, cameraTarget.rotation, Time.deltaTime * 3f);
	}

	public void ChangeToUNEFaction() {

		if (selectedFaction == AvatarFaction.UNE)
		{
			return;
		}
		
		// The RPC reaches every client, but only the master acts on it. The player to move is
		// taken from the message sender, not from a parameter.
		photonView.RPC ("SendRequestFactionChange", PhotonTargets.All, (int)AvatarFaction.UNE);
	}

	public void ChangeToOutlandersFaction() {

		if (selectedFaction == AvatarFaction.OUTLANDER)
		{
			return;
		}

		photonView.RPC ("SendRequestFactionChange", PhotonTargets.All, (int)AvatarFaction.OUTLANDER);
	}

	/// <summary>
	/// Leave, both faction buttons and the cursor are shown or hidden together. ToggleReady hides
	/// them while the player is flagged ready, so the team cannot be changed while ready.
	/// </summary>
	public void SetFactionButtons(bool value) {

		buttonLeave.SetActive (value);
		buttonUNE.gameObject.SetActive(value);
		buttonOutlanders.gameObject.SetActive(value);
		cursor.gameObject.SetActive (value);
	}

	public void ToggleRules() {

		panelRules.SetActive(!panelRules.activeSelf);
	}

	public void ToggleReady() {

		// Decides from the replicated flag rather than from the button text. The label and buttons
		// change at once, while the flag changes only after the master handles SendReady.
		if (!isReady)
		{
			buttonReadyText.text = "Cancel";
			photonView.RPC ("SendReady", PhotonTargets.All, true);
			SetFactionButtons(false);
		}
		else
		{
			buttonReadyText.text = "Ready";
			photonView.RPC ("SendReady", PhotonTargets.All, false);
			SetFactionButtons (true);
		}
	}

	/// <summary>
	/// While ready, hovering shows Cancel to signal that a click withdraws readiness.
	/// </summary>
	public void OnHoverReadyButton() {

		if (isReady)
		{
			buttonReadyText.text = "Cancel";
		}
	}

	/// <summary>
	/// Restores the resting label: Waiting... while ready, Ready otherwise.
	/// </summary>
	public void OnLeaveReadyButton() {

		if (isReady)
		{
			buttonReadyText.text = "Waiting...";
		}
		else
		{
			buttonReadyText.text = "Ready";
		}
	}

	/// <summary>
	/// Only UNE and OUTLANDER move the camera and cursor; any other value only stores the faction.
	/// </summary>
	private void ActivateFaction(AvatarFaction newFaction) {

		selectedFaction = newFaction;
		switch (selectedFaction)
		{
		case AvatarFaction.UNE:
			cameraTarget = teamUNECameraTarget;
			cursor.transform.position = buttonUNE.transform.position;
			break;
		case AvatarFaction.OUTLANDER:
			cameraTarget = teamOutlandersCameraTarget;
			cursor.transform.position = buttonOutlanders.transform.position;
			break;
		}
	}

	/// <summary>
	/// Frees and unreadies all six slots and draws every viewer as unallocated, so re-entering the
	/// lobby does not show the previous roster.
	/// </summary>
	void InitAvatarViewers() {

		player1UNEOwner = string.Empty;
		player2UNEOwner = string.Empty;
		player3UNEOwner = string.Empty;
		player1OutlandersOwner = string.Empty;
		player2OutlandersOwner = string.Empty;
		player3OutlandersOwner = string.Empty;

		player1UNEReady = false;
		player2UNEReady = false;
		player3UNEReady = false;
		player1OutlandersReady = false;
		player2OutlandersReady = false;
		player3OutlandersReady = false;

		UpdateViewer(player1UNE, string.Empty, false, false, false);
		UpdateViewer(player2UNE, string.Empty, false, false, false);
		UpdateViewer(player3UNE, string.Empty, false, false, false);
		UpdateViewer(player1Outlanders, string.Empty, false, false, false);
		UpdateViewer(player2Outlanders, string.Empty, false, false, false);
		UpdateViewer(player3Outlanders, string.Empty, false, false, false);
	}

	/// <summary>
	/// Redraws each viewer from its slot. Where a slot holds the local player's name, it also
	/// switches the local camera and cursor to that team, so a seat assigned or swapped by the
	/// master is followed here without a separate message. It runs on the master after each change
	/// and on other clients after each received update.
	/// </summary>
	void UpdateAvatarViewers() {

		bool isMine = false;

		isMine = player1UNEOwner == PhotonNetwork.player.name;
		if (isMine)
		{
			ActivateFaction (AvatarFaction.UNE);
		}
		UpdateViewer(player1UNE, player1UNEOwner, isMine, !string.IsNullOrEmpty(player1UNEOwner), player1UNEReady);

		isMine = player2UNEOwner == PhotonNetwork.player.name;
		if (isMine)
		{
			ActivateFaction (AvatarFaction.UNE);
		}
		UpdateViewer(player2UNE, player2UNEOwner, isMine, !string.IsNullOrEmpty(player2UNEOwner), player2UNEReady);

		isMine = player3UNEOwner == PhotonNetwork.player.name;
		if (isMine)
		{
			ActivateFaction (AvatarFaction.UNE);
		}
		UpdateViewer(player3UNE, player3UNEOwner, isMine, !string.IsNullOrEmpty(player3UNEOwner), player3UNEReady);

		isMine = player1OutlandersOwner == PhotonNetwork.player.name;
		if (isMine)
		{
			ActivateFaction (AvatarFaction.OUTLANDER);
		}
		UpdateViewer(player1Outlanders, player1OutlandersOwner, isMine, !string.IsNullOrEmpty(player1OutlandersOwner), player1OutlandersReady);

		isMine = player2OutlandersOwner == PhotonNetwork.player.name;
		if (isMine)
		{
			ActivateFaction (AvatarFaction.OUTLANDER);
		}
		UpdateViewer(player2Outlanders, player2OutlandersOwner, isMine, !string.IsNullOrEmpty(player2OutlandersOwner), player2OutlandersReady);

		isMine = player3OutlandersOwner == PhotonNetwork.player.name;
		if (isMine)
		{
			ActivateFaction (AvatarFaction.OUTLANDER);
		}
		UpdateViewer(player3Outlanders, player3OutlandersOwner, isMine, !string.IsNullOrEmpty(player3OutlandersOwner), player3OutlandersReady);
	}

	/// <summary>
	/// Picks one of three looks. The local player's slot keeps its material and is always
	/// highlighted, in readyColor or activeColor. Another player's slot keeps its material and is
	/// highlighted in readyColor only when ready. An empty slot gets unallocatedPlayerMat with an
	/// inactiveColor highlight.
	/// </summary>
	void UpdateViewer(AvatarViewer viewer, string avatarName, bool isMine, bool isRegistered, bool isReady) {

		viewer.SetNamePlate(avatarName);
		if (isMine)
		{
			viewer.RevertMaterial();
    		viewer.SetHighlighterActive (true, isReady ? readyColor : activeColor);
		}
		else if (isRegistered)
		{
			viewer.RevertMaterial();

			viewer.SetHighlighterActive (isReady, readyColor);
		}
		else
		{
			viewer.SetMaterial(unallocatedPlayerMat);
			viewer.SetHighlighterActive (true, inactiveColor);
		}
	}

	/// <summary>
	/// Seats the name in the lowest free slot of the smaller team. With two UNE players and one
	/// Outlander, it goes to the first free Outlander slot. If the smaller team already has three
	/// players, both teams are full and the player stays unseated.
	/// </summary>
	void RegisterNewPlayer(string playerName) {

		if (teamWithLeastPlayers == AvatarFaction.OUTLANDER)
		{
			if (string.IsNullOrEmpty(player1OutlandersOwner))
			{
				player1OutlandersOwner = playerName;
			}
			else if (string.IsNullOrEmpty(player2OutlandersOwner))
			{
				player2OutlandersOwner = playerName;
			}
			else if (string.IsNullOrEmpty(player3OutlandersOwner))
			{
				player3OutlandersOwner = playerName;
			}
		}
		else
		{
			if (string.IsNullOrEmpty(player1UNEOwner))
			{
				player1UNEOwner = playerName;
			}
			else if (string.IsNullOrEmpty(player2UNEOwner))
			{
				player2UNEOwner = playerName;
			}
			else if (string.IsNullOrEmpty(player3UNEOwner))
			{
				player3UNEOwner = playerName;
			}
		}
	}

	/// <summary>
	/// Moves the player to the first free slot of the requested team. The old slot is freed only
	/// when a free slot exists, so a full team leaves the player where they were, and the move
	/// always clears their ready flag. Freeing before assigning matters: UnregisterPlayer clears
	/// the first slot matching the name, checking Outlanders first, so a new Outlander slot
	/// assigned first would be cleared instead of the old UNE one.
	/// </summary>
	void AttemptRegisterFactionSwap(string playerName, AvatarFaction newFaction) {

		switch (newFaction)
		{
		case AvatarFaction.UNE:
			if (string.IsNullOrEmpty(player1UNEOwner))
			{
				UnregisterPlayer(playerName);
				player1UNEOwner = playerName;
			}
			else if (string.IsNullOrEmpty(player2UNEOwner))
			{
				UnregisterPlayer(playerName);
				player2UNEOwner = playerName;
			}
			else if (string.IsNullOrEmpty(player3UNEOwner))
			{
				UnregisterPlayer(playerName);
				player3UNEOwner = playerName;
			}
			break;
		case AvatarFaction.OUTLANDER:
			if (string.IsNullOrEmpty(player1OutlandersOwner))
			{
				UnregisterPlayer(playerName);
				player1OutlandersOwner = playerName;
			}
			else if (string.IsNullOrEmpty(player2OutlandersOwner))
			{
				UnregisterPlayer(playerName);
				player2OutlandersOwner = playerName;
			}
			else if (string.IsNullOrEmpty(player3OutlandersOwner))
			{
				UnregisterPlayer(playerName);
				player3OutlandersOwner = playerName;
			}
			break;
		}
	}

	/// <summary>
	/// Sets the flag on the slot holding the name. The UNE and Outlander chains are checked
	/// separately, and a name with no slot changes nothing.
	/// </summary>
	void ReadyUp(string playerName, bool value) {
		if (player1UNEOwner == playerName)
		{
			player1UNEReady = value;
		}
		else if (player2UNEOwner == playerName)
		{
			player2UNEReady = value;
		}
		else if (player3UNEOwner == playerName)
		{
			player3UNEReady = value;
		}
		if (player1OutlandersOwner == playerName)
		{
			player1OutlandersReady = value;
		}
		else if (player2OutlandersOwner == playerName)
		{
			player2OutlandersReady = value;
		}
		else if (player3OutlandersOwner == playerName)
		{
			player3OutlandersReady = value;
		}
	}

	/// <summary>
	/// Frees the first slot holding the name, checking Outlanders before UNE, and clears its ready
	/// flag; an unknown name changes nothing.
	/// </summary>
	void UnregisterPlayer(string playerName) {
		if (player1OutlandersOwner == playerName)
		{
			player1OutlandersOwner = string.Empty;
			player1OutlandersReady = false;
		}
		else if (player2OutlandersOwner == playerName)
		{
			player2OutlandersOwner = string.Empty;
			player2OutlandersReady = false;
		}
		else if (player3OutlandersOwner == playerName)
		{
			player3OutlandersOwner = string.Empty;
			player3OutlandersReady = false;
		}
		else if (player1UNEOwner == playerName)
		{
			player1UNEOwner = string.Empty;
			player1UNEReady = false;
		}
		else if (player2UNEOwner == playerName)
		{
			player2UNEOwner = string.Empty;
			player2UNEReady = false;
		}
		else if (player3UNEOwner == playerName)
		{
			player3UNEOwner = string.Empty;
			player3UNEReady = false;
		}
	}

	/// <summary>
	/// Counts seated players and requires both teams to be represented, which already implies at
	/// least two. For example, two ready UNE players and one unready Outlander give 3 seated and 2
	/// ready, so nothing starts; once the Outlander readies, 3 equals 3 and SendMatchReady goes to
	/// every client.
	/// </summary>
	void TestReadyConditions() {
		// Need at least 2 players and all players ready
		int playersInGame = 0;
		int playersReady = 0;
		bool hasUNE = false;
		bool hasOutlanders = false;

		if (!string.IsNullOrEmpty(player1UNEOwner))
		{
			playersInGame++;
			hasUNE = true;
		}
		if (!string.IsNullOrEmpty(player2UNEOwner))
		{
			playersInGame++;
			hasUNE = true;
		}
		if (!string.IsNullOrEmpty(player3UNEOwner))
		{
			playersInGame++;
			hasUNE = true;
		}
		if (!string.IsNullOrEmpty(player1OutlandersOwner))
		{
			playersInGame++;
			hasOutlanders = true;
		}
		if (!string.IsNullOrEmpty(player2OutlandersOwner))
		{
			playersInGame++;
			hasOutlanders = true;
		}
		if (!string.IsNullOrEmpty(player3OutlandersOwner))
		{
			playersInGame++;
			hasOutlanders = true;
		}

		// With testDebug set, the team check is skipped, so a single seated, ready player is
		// enough to start.
		if (testDebug || (hasUNE && hasOutlanders && playersInGame >= 2))
		{
			if (player1UNEReady)
			{
				playersReady++;
			}
			if (player2UNEReady)
			{
				playersReady++;
			}
			if (player3UNEReady)
			{
				playersReady++;
			}
			if (player1OutlandersReady)
			{
				playersReady++;
			}
			if (player2OutlandersReady)
			{
				playersReady++;
			}
			if (player3OutlandersReady)
			{
				playersReady++;
			}

			// Readiness is compared as a count, which relies on freed slots having their flag
			// cleared.
			if (playersReady == playersInGame)
			{
				photonView.RPC ("SendMatchReady", PhotonTargets.All);
			}
		}
	}
	#endregion

	////////////////////////////////////////////////// NETWORKING CALLBACKS /////////////////////////////////////////////////////

	public void OnJoinedRoom() {

		print("Joined Room");

		// Hides the loader that Activate brought in.
		MainMenu.Me.DismissLoader ();

		// The master seats itself here because Photon raises OnPhotonPlayerConnected only for
		// other players. Other clients wait for the master to seat them and receive the roster
		// through serialization.
		if (PhotonNetwork.isMasterClient)
		{
			RegisterNewPlayer(PhotonNetwork.player.name);
			UpdateAvatarViewers();
		}
	}

	public void OnPhotonPlayerConnected(PhotonPlayer newPlayer) {

		print("New Player Joined Lobby: " + newPlayer.name);

		// Calls for all joining clients
		if (PhotonNetwork.isMasterClient)
		{
			// Every client gets this callback, but only the master seats the newcomer, keeping
			// slot assignment in one place.
			RegisterNewPlayer(newPlayer.name);
			UpdateAvatarViewers();
		}
	}

	public void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer) {

		print("Player Left Lobby: " + otherPlayer.name);

		if (PhotonNetwork.isMasterClient)
		{
			// Freeing the slot also clears its ready flag, so the leaver cannot hold up or count
			// toward the start.
			UnregisterPlayer(otherPlayer.name);
			UpdateAvatarViewers();
		}
	}

	#endregion

	////////////////////////////////////////////////// NETWORKING METHODS /////////////////////////////////////////////////////

	#region Networking

	[PunRPC]
	public void SendRequestFactionChange(int faction, PhotonMessageInfo info)
	{
		// The RPC arrives on every client. Only the master moves the sender, identified by the
		// message sender's name.
		if (PhotonNetwork.isMasterClient)
		{
			AttemptRegisterFactionSwap(info.sender.name, (AvatarFaction)faction);
			UpdateAvatarViewers();
		}
	}

	[PunRPC]
	public void SendReady(bool ready, PhotonMessageInfo info)
	{
		if (PhotonNetwork.isMasterClient)
		{
			// The ready change is applied and drawn before TestReadyConditions, so the count
			// includes this request.
			ReadyUp(info.sender.name, ready);
			UpdateAvatarViewers();
			// If all players are ready, start the round
			TestReadyConditions();
		}
	}

	[PunRPC]
	public void SendMatchReady()
	{
		// Runs on every client, master included. Each builds its own avatar from its replicated
		// slot: its faction, MARINE for UNE and Vassa otherwise, and the slot number from
		// teamMemberID.
		UserStats.PlayerAvatar = new AvatarSettings(0, UserStats.Username)
		{
			faction = selectedFaction,
			avatarClass = selectedFaction == AvatarFaction.UNE ? AvatarClass.MARINE : AvatarClass.Vassa,
			teamMemberID = teamMemberID
		};
		
		// The roster goes into static fields that stay readable after this object is deactivated
		// below.
		ColonyDefenseReferee.UNEPlayer1Name = player1UNEOwner;
		ColonyDefenseReferee.UNEPlayer2Name = player2UNEOwner;
		ColonyDefenseReferee.UNEPlayer3Name = player3UNEOwner;
		ColonyDefenseReferee.OutlandersPlayer1Name = player1OutlandersOwner;
		ColonyDefenseReferee.OutlandersPlayer2Name = player2OutlandersOwner;
		ColonyDefenseReferee.OutlandersPlayer3Name = player3OutlandersOwner;

		MainMenu.Me.BringInServer ();
		gameObject.SetActive (false);

	}

	public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
	{
		// Field order is the wire format: six owner strings, then six ready flags, read back in
		// the same order. Adding a field means adding it to both branches at the same position.
		if (stream.isWriting)
		{
			stream.SendNext(player1UNEOwner);
			stream.SendNext(player2UNEOwner);
			stream.SendNext(player3UNEOwner);
			stream.SendNext(player1OutlandersOwner);
			stream.SendNext(player2OutlandersOwner);
			stream.SendNext(player3OutlandersOwner);
			stream.SendNext(player1UNEReady);
			stream.SendNext(player2UNEReady);
			stream.SendNext(player3UNEReady);
			stream.SendNext(player1OutlandersReady);
			stream.SendNext(player2OutlandersReady);
			stream.SendNext(player3OutlandersReady);
		}
		else
		{
			player1UNEOwner = (string)stream.ReceiveNext();
			player2UNEOwner = (string)stream.ReceiveNext();
			player3UNEOwner = (string)stream.ReceiveNext();
			player1OutlandersOwner = (string)stream.ReceiveNext();
			player2OutlandersOwner = (string)stream.ReceiveNext();
			player3OutlandersOwner = (string)stream.ReceiveNext();
			player1UNEReady = (bool)stream.ReceiveNext();
			player2UNEReady = (bool)stream.ReceiveNext();
			player3UNEReady = (bool)stream.ReceiveNext();
			player1OutlandersReady = (bool)stream.ReceiveNext();
			player2OutlandersReady = (bool)stream.ReceiveNext();
			player3OutlandersReady = (bool)stream.ReceiveNext();
            
            // Redrawing on receipt also moves the local camera to whichever team the master
            // assigned.
            UpdateAvatarViewers();
		}
	}

	#endregion
}
