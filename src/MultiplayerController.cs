/*
 * Runs the game's Photon connection lifecycle from one persistent object: connecting to the master
 * server, joining the lobby, joining or creating the session room, switching to offline mode and
 * returning to the main menu. Public calls start each step and PUN's callbacks finish it. Private
 * flags carry intent between the two: initializeFirstRoomOnJoinLobby reruns InitializeFirstRoom
 * after connecting, goOfflineOnDisconnect turns on offline mode once disconnected,
 * isReturningToMainMenu tells OnLeftRoom to notify God, and m_attemptingToJoinRoom tells
 * OnJoinedRoom to start the world.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MultiplayerController : MonoBehaviour {
    public const float VERSION_NUMBER = 0.976f;
    public const int MAX_PLAYERS = 12;
    public static MultiplayerController Me;
    public bool multiplayer = false;
    public string roomToJoin;
    /// <summary>
    /// Set together with DisconnectReason when the connection drops outside the main menu; nothing
    /// in this class clears them.
    /// </summary>
    public static bool DisconnectedFromGame = false;
    public static string DisconnectReason = string.Empty;
    public string universe { get; set; }
    /// <summary>
    /// Online, this is the joined room's name; when offline or disconnected it falls back to
    /// roomToJoin on the singleton.
    /// </summary>
    public static string SaveRoomName { get { return (PhotonNetwork.connected && PhotonNetwork.offlineMode == false) ? PhotonNetwork.room.name : Me.roomToJoin; } }

    bool isReturningToMainMenu { get; set; }
    bool initializeFirstRoomOnJoinLobby { get; set; }
    bool goOfflineOnDisconnect { get; set; }
    int playerCount = 0;
    GameObject Player = null;
    bool HaveFriendList = false;
    bool m_attemptingToJoinRoom = false;
    OnGoOfflineEvent onGoOfflineEvent;
    bool m_waitingToRetrieveFriends = false;

    /// <summary>
    /// Chooses its next step from the current peer state, so it can be called again as the
    /// connection advances.
    /// </summary>
    public static void InitializeFirstRoom()
    {
        if (Me != null)
        {
            UnityEngine.Debug.Log("InitializeFirstRoom");
            Me.isReturningToMainMenu = false;
            Me.m_attemptingToJoinRoom = true;
            Me.initializeFirstRoomOnJoinLobby = false;

            switch (PhotonNetwork.connectionStateDetailed)
            {
                case PeerState.PeerCreated:
                    // Connects first; the flag makes OnConnectedToMaster or OnJoinedLobby call
                    // this method again, and that call clears the flag before choosing its step.
                    Me.initializeFirstRoomOnJoinLobby = true;
                    Me.ConnectToPhotonServer();
                    break;
                case PeerState.JoinedLobby:
                    if (PhotonNetwork.offlineMode == false)
                    {
                        UnityEngine.Debug.Log("Is In Lobby -- Ready to Join");

                        // In enterInPod mode the named room is skipped and localRoom is joined or
                        // created instead.
                        if(God.Me.enterInPod)
                        {
                            UnityEngine.Debug.Log("EnterInPod Mode -- Joining Local Room Offline");
                            RoomOptions options = new RoomOptions();
                            PhotonNetwork.JoinOrCreateRoom("localRoom", options, TypedLobby.Default);
                            break;
                        }
                        else
                        {
                            Me.JoinRoom(Me.roomToJoin);
                        }
                    }
                    else
                    {
                        UnityEngine.Debug.Log("Is Offline Mode -- Joining Local Room Offline");
                        RoomOptions options = new RoomOptions();
                        PhotonNetwork.JoinOrCreateRoom("localRoom", options, TypedLobby.Default);
                        break;
                    }
                    break;
                case PeerState.ConnectedToMaster:
                    UnityEngine.Debug.Log("Is Connected To Master Server (AKA Offline Mode) -- Joining Local Room Offline");
                    RoomOptions options2 = new RoomOptions();
                    PhotonNetwork.JoinOrCreateRoom("localRoom", options2, TypedLobby.Default);
                    break;
                // Any other state, such as already being in a room or being partway through
                // connecting, only logs an error.
                default:
                    UnityEngine.Debug.LogError("Could not initialize first room: " + PhotonNetwork.connectionStateDetailed);
                    break;
            }
        }
    }

    public bool isReadyToJoinLobby
    {
        // True only before connecting or when on the master server outside a lobby.
        get { return (PhotonNetwork.connectionStateDetailed == PeerState.PeerCreated || PhotonNetwork.connectionStateDetailed == PeerState.ConnectedToMaster); }
    }

    public bool isInLobby
    {
        get { return (PhotonNetwork.connectionStateDetailed == PeerState.JoinedLobby); }
    }

    public bool isTryingToJoinLobby
    {
        get { return (PhotonNetwork.connectionStateDetailed == PeerState.Authenticated); }
    }

    /// <summary>
    /// Keeps the first instance across scene loads; any later copy destroys itself, so Me stays the
    /// same object.
    /// </summary>
    public void Awake()
    {
        if (Me == null)
        {
            Me = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }

    }

    public void Start()
    {
        playerCount = 0;

        // If we are beginning in the main menu scene, we should go ahead and join the lobby
        if (SceneManager.GetActiveScene().name == "MainMenu")
        {
            // With multiplayer off, the main menu runs in offline mode.
            if (multiplayer == true)
            {
                print(PhotonNetwork.connectionStateDetailed);

                // Attempt to join lobby if possible
                switch (PhotonNetwork.connectionStateDetailed)
                {
                    // We aren't connected to Master Server, let's do that first
                    case PeerState.PeerCreated:
                        ConnectToPhotonServer();
                        break;

                    // Already in lobby, do nothing
                    case PeerState.JoinedLobby:
                        break;

                    // Already in a room, do nothing
                    case PeerState.Joined:
                        break;
                }
            }
            else
            {
                PhotonNetwork.offlineMode = true;
            }
        }

        // Registers this object with the Messenger's gameplay channel.
        Messenger.use.Listen("gameplay", this);
    }

    /// <summary>
    /// Returns true when offline mode is already on or was just turned on. From the lobby it must
    /// disconnect first, so it returns false, stores the callback and leaves
    /// OnDisconnectedFromPhoton to turn offline mode on; the callback then runs once on the next
    /// OnConnectedToMaster.
    /// </summary>
    public bool ActivateOfflineMode(OnGoOfflineEvent callback)
    {
        if (!PhotonNetwork.offlineMode)
        {
            if (PhotonNetwork.connectionStateDetailed == PeerState.JoinedLobby)
            {
                onGoOfflineEvent = callback;
                goOfflineOnDisconnect = true;
                PhotonNetwork.Disconnect();
                return false;
            }
            else
            {
                PhotonNetwork.offlineMode = true;
                return true;
            }
        }
        return true;
    }

    /// <summary>
    /// ConnectToPhotonServer sets autoJoinLobby, so connecting here leads on into the lobby; the
    /// return value only says whether a connection attempt was started.
    /// </summary>
    public bool JoinLobby()
    {
        print(PhotonNetwork.connectionStateDetailed);
        // Attempt to join lobby if possible
        if (isReadyToJoinLobby)
        {
            ConnectToPhotonServer();
            return true;
        }
        else
        {
            if (isTryingToJoinLobby)
            {
                MainMenu.Me.ShowWarning("PhotonNetwork is currently trying to join lobby");
            }
            else
            {
                MainMenu.Me.ShowWarning("PhotonNetwork is not ready to join lobby");
            }
        }
        return false;
    }

    public RoomInfo GetRoomInfo(string roomName)
    {
        // Linear search by exact room name; returns null when no room matches.
        RoomInfo[] rooms = PhotonNetwork.GetRoomList();
        foreach (RoomInfo room in rooms)
        {
            if (room.name == roomName)
            {
                return room;
            }
        }
        return null;
    }

    public void ConnectToPhotonServer()
    {
        print("PHOTON - Attempting Connection...");
        PhotonNetwork.autoJoinLobby = true;
        // PUN uses this string as the game version; F3 with invariant culture gives 0.976 even
        // where the locale uses a decimal comma.
        PhotonNetwork.ConnectUsingSettings(VERSION_NUMBER.ToString("F3", System.Globalization.CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// Resumes a first-room request that was waiting on the connection and fires a pending
    /// go-offline callback once.
    /// </summary>
    public void OnConnectedToMaster()
    {
        print("PHOTON - Connected To Master Server!");
        if(initializeFirstRoomOnJoinLobby)
        {
            InitializeFirstRoom();
        }
        if(onGoOfflineEvent != null)
        {
            onGoOfflineEvent();
            onGoOfflineEvent = null;
        }
    }

    public void OnJoinedLobby()
    {
        print("PHOTON - Joined Lobby!");
        print("PHOTON - " + PhotonNetwork.Server);
        print("PHOTON - " + PhotonNetwork.ServerAddress);
        print("PHOTON - " + PhotonNetwork.GetPing());

        // In the main menu this adds each listed room's player count to playerCount, which only
        // Start resets to zero; in other scenes it resumes a pending first-room request.
        if (SceneManager.GetActiveScene().name == "MainMenu")
        {
            // Do Lobby Things
            print("Get Rooms");
            RoomInfo[] rooms = PhotonNetwork.GetRoomList();

            for (int i = 0; i < rooms.Length; i++)
            {
                print(rooms[i].name);
                print(rooms[i].playerCount);
                print(rooms[i].maxPlayers);
                playerCount = playerCount + rooms[i].playerCount;
            }
        }
        else
        {
            if(initializeFirstRoomOnJoinLobby)
            {
                InitializeFirstRoom();
            }
        }
    }

    public System.Collections.IEnumerator GetPhotonFriends()
    {
        // An overlapping call ends at once instead of starting a second wait; HaveFriendList stays
        // true once set, so later waits finish immediately.
        if (!m_waitingToRetrieveFriends)
        {
            m_waitingToRetrieveFriends = true;
            float startTime = Time.time;

            // Waits at most 5 seconds for FriendListUpdated.
            while (!HaveFriendList)
            {
                if (Time.time > startTime + 5)
                {
                    m_waitingToRetrieveFriends = false;
                    yield break;
                }
                yield return null;
            }
            m_waitingToRetrieveFriends = false;
        }
    }

    public void FriendListUpdated()
    {
        HaveFriendList = true;
    }

    public void OnUpdatedFriendList()
    {
        print("Photon Friend List Updated!");
        GetPhotonFriendDetails();
    }

    public void GetPhotonFriendDetails()
    {
        if (PhotonNetwork.Friends == null || PhotonNetwork.Friends.Count <= 0)
        {
            print("No Friends were found");
        }
        else
        {
            for (int i = 0; i < PhotonNetwork.Friends.Count; i++)
            {
                print(PhotonNetwork.Friends[i].Name);
                print(PhotonNetwork.Friends[i].IsOnline);
                print(PhotonNetwork.Friends[i].Room);
                print(PhotonNetwork.Friends[i].IsInRoom);
            }
        }
    }

    public void OnPhotonRandomJoinFailed()
    {
        print("PHOTON - Join Random Room Failed");
    }

    public void OnPhotonJoinRoomFailed(object[] codeAndMsg)
    {
        // PUN passes the error code at index 0 and the message at index 1.
        print("PHOTON - Join Room Failed: " + codeAndMsg[1]);
    }

    /// <summary>
    /// Same as JoinRoom(string) but uses roomToJoin. Both act only from the lobby, joining the room
    /// if it exists or otherwise creating a visible, open room for up to MAX_PLAYERS (12), and
    /// return false in any other state.
    /// </summary>
    public bool JoinRoom()
    {
        print("PHOTON - Attempt To Join " + roomToJoin);
        if (PhotonNetwork.connectionStateDetailed == PeerState.JoinedLobby)
        {
            m_attemptingToJoinRoom = true;
            RoomOptions roomOption = new RoomOptions();
            roomOption.isVisible = true;
            roomOption.isOpen = true;
            roomOption.maxPlayers = MAX_PLAYERS;
            PhotonNetwork.JoinOrCreateRoom(roomToJoin, roomOption, TypedLobby.Default);
            return true;
        }
        return false;
    }

    public bool JoinRoom(string roomName)
    {
        print("PHOTON - Attempt To Join " + roomName);
        if (PhotonNetwork.connectionStateDetailed == PeerState.JoinedLobby)
        {
            m_attemptingToJoinRoom = true;
            RoomOptions roomOption = new RoomOptions();
            roomOption.isVisible = true;
            roomOption.isOpen = true;
            roomOption.maxPlayers = MAX_PLAYERS;
            PhotonNetwork.JoinOrCreateRoom(roomName, roomOption, TypedLobby.Default);
            return true;
        }
        return false;
    }

    public void OnFailedToConnectToPhoton()
    {
        print("OnFailedToConnectToPhoton");
        // A failed first connection falls back to offline play.
        PhotonNetwork.offlineMode = true;
    }

    public void OnConnectionFail(DisconnectCause cause)
    {
        print("OnConnectionFail: " + cause);
        if (SceneManager.GetActiveScene().name != "MainMenu")
        {
            DisconnectedFromGame = true;
            DisconnectReason = cause.ToString();
        }

        // Clearing the flag makes a later OnJoinedRoom only log instead of starting the world.
        if (m_attemptingToJoinRoom)
        {
            m_attemptingToJoinRoom = false;
        }
    }

    public void OnDisconnectedFromPhoton()
    {
        print("PHOTON - Disconnected From Photon");

        // Completes the switch that ActivateOfflineMode requested from the lobby.
        if(goOfflineOnDisconnect)
        {
            goOfflineOnDisconnect = false;
            PhotonNetwork.offlineMode = true;
        }

        if (SceneManager.GetActiveScene().name != "MainMenu")
        {
            // if we are not presently in the main menu, let's go back
            SceneManager.LoadScene("MainMenu");
        }
    }

    public void LeaveRoom()
    {
        print("PHOTON - Leave Room");
        PhotonNetwork.LeaveRoom();
    }

    /// <summary>
    /// Notifies God before leaving and sets the flag that makes OnLeftRoom call
    /// God.Me.OnCompleteLeaveRoom; plain LeaveRoom does not set it, and InitializeFirstRoom clears
    /// it again.
    /// </summary>
    public void ReturnToMainMenu()
    {
        isReturningToMainMenu = true;
        God.Me.OnAboutToLeaveRoom();
        PhotonNetwork.LeaveRoom();
    }

    public void OnJoinedRoom()
    {
        if (m_attemptingToJoinRoom)
        {
            // The room's player count includes the local player, hence minus one.
            print("PHOTON - In Room: " + PhotonNetwork.room.name + " with " + (PhotonNetwork.room.playerCount - 1) + " other players");
            m_attemptingToJoinRoom = false;

            // Genesis runs only outside the main menu, and only for a room join this controller
            // asked for.
            if (SceneManager.GetActiveScene().name != "MainMenu")
            {
                God.Me.Genesis();
            }
        }
        else
        {
            print("PHOTON - Already in room");
        }
    }

    public void OnLeftRoom()
    {
        print("PHOTON - Left Room");
        if (isReturningToMainMenu)
        {
            God.Me.OnCompleteLeaveRoom();
        }
    }

    /// <summary>
    /// Uses plain LeaveRoom, so OnLeftRoom skips OnCompleteLeaveRoom unless a return to the main
    /// menu is already pending.
    /// </summary>
    void _ExitGame(MessageExitGame msg)
    {
        print("Message - ExitGame");
        LeaveRoom();
    }

    public void OnApplicationQuit()
    {
        print("PHOTON - Quit Game");
        PhotonNetwork.Disconnect();
    }

}
