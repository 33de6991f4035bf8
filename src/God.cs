/*
 * Runs a Unity world's startup, saving and object spawning. The scene sync calls Genesis, which
 * either spawns a test player at once or waits for the loading bar and then runs one coroutine per
 * game mode. Those coroutines move loadLevelManager through the PLANET, STRUCTURES, MACHINES and
 * FINAL states. On the master client they also fetch persistent structures, utilities, furniture,
 * vehicles and items as colon-separated text from web endpoints; in single-player they read them
 * from local saves. Each line is parsed and spawned as a networked object. m_SpawnPosition and
 * m_SpawnRotation are shared state: a prepare method must fill them before SpawnPlayer,
 * SpawnPlayerDroids or the cinematic reads them. New persistent objects are requested by RPCs sent
 * to every peer, but only the master client creates them.
 */
using UnityEngine;
using PathologicalGames;
using System.Collections;
using System;
using System.Collections.Generic;

/// <summary>
/// The PhotonView is required because every photonView.RPC call below goes through it; Awake caches
/// it once.
/// </summary>
[RequireComponent (typeof (PhotonView))]
public class God : MonoBehaviour
{
    /// <summary>
    /// Static instance assigned in Awake, so other code reaches this object as God.Me; if several
    /// exist, the last one to wake wins.
    /// </summary>
    public static God Me;

    /// <summary>
    /// Progress screen driven by the load coroutines. They set a state, a target progress and a
    /// status line, then poll isStateComplete each frame. Every load path deactivates its
    /// GameObject at the end.
    /// </summary>
    public LoadLevelManager loadLevelManager;
    /// <summary>
    /// When true, PopulateWorld stops after building the world and never loads player data, spawns
    /// droids or spawns a player for this instance.
    /// </summary>
    public bool MasterServer = false;
    /// <summary>
    /// Layer mask for the downward raycast in SpawnPlayerDroids; crash-site placement uses
    /// CrashSite.Me.GroundMask instead.
    /// </summary>
    public LayerMask groundMask;

    [HeaderAttribute("Loading Debug")]
    public bool ForceNoPlayer = false;
    [TooltipAttribute("This will only load the debug player ID at the spawn point in world. No persistent objects or cinematics.")]
    public bool quickLevelTest = true;
    /// <summary>
    /// Selects a random faction spawn point plus crash objects as the entry pose, and makes the
    /// master-client PopulateWorld path skip its waits for each progress state to finish.
    /// </summary>
    public bool enterAtCrashSite;
    /// <summary>
    /// Places the player at the space station spawn point, adds an EscapePod vehicle in
    /// SpawnPlayer, and also stops SavePlayerLocation from saving.
    /// </summary>
    public bool enterInPod;
    [TooltipAttribute("If set to true, will load any persistant objects from the database and will allow objects created during session to be saved to the database.")]
    public bool loadPersistantObjects = true;
    /// <summary>
    /// When true, each load path hands the spawn pose to CinemaController instead of calling
    /// SpawnPlayer; CompleteCinematic is the method that spawns the player afterwards.
    /// </summary>
    public bool playCinematics = true;
    /// <summary>
    /// Awake resets this to false on every platform other than the Windows editor.
    /// </summary>
    public bool creaturesIgnorePlayer = false;
    /// <summary>
    /// Avatar ID used in three places: the quick-test avatar, the LoadDebugPlayer request and the
    /// fallback avatar in LoadPlayer.
    /// </summary>
    public ulong debugAvatarID = 6;
    [HeaderAttribute("Creature Debug")]
    public bool spawnCreatures = true;
    /// <summary>
    /// Account IDs compared against UserStats.ID by isDevAccount; a match turns on Cheat in Awake.
    /// </summary>
    static readonly ulong[] DevAccounts = 
    {
        76561198096340072,
        76561198034937995,
        76561198025231844,
        76561198012567614,
        76561197995760580,
        76561198049688646
    };
    /// <summary>
    /// Static, so it keeps its value across scene loads; Awake only ever sets it to true, never
    /// back to false.
    /// </summary>
    public static bool Cheat = false;
    /// <summary>
    /// Scene name that LoadLevelAsync loads additively.
    /// </summary>
    public static string InitialSceneToLoad = "Debug_PlanetSurface";

    PhotonView photonView;
    /// <summary>
    /// Handle of the additive scene load, kept so the coroutine can yield on it until loading
    /// finishes.
    /// </summary>
    AsyncOperation async;
    /// <summary>
    /// Shared spawn pose, written by PrepareEnterAtCrash, PrepareEnterInPod,
    /// SetPlayerSpawnPosition, Genesis and PopulateColonyDefense. It is read by SpawnPlayer,
    /// SpawnPlayerDroids and the cinematic, and stays at identity rotation and zero position until
    /// one of the writers runs.
    /// </summary>
    Quaternion m_SpawnRotation = Quaternion.identity;
    Vector3 m_SpawnPosition = Vector3.zero;
    public GameObject startingVehicle;

    /// <summary>
    /// Linear scan of DevAccounts that returns true on the first ID equal to UserStats.ID, and
    /// false after checking all entries.
    /// </summary>
    bool isDevAccount
    {
        get
        {
            for (int i = 0; i < DevAccounts.Length; i++)
            {
                if (UserStats.ID == DevAccounts[i])
                {
                    return true;
                }
            }
            return false;
        }
    }

#region MonoBehavior

    /// <summary>
    /// Sets the singleton and the cached PhotonView before any other method can use them.
    /// </summary>
    void Awake()
    {
        God.Me = this;
        photonView = GetComponent<PhotonView>();
        // Application.isEditor is true in any editor, while the reset below checks only the
        // Windows editor. In another editor, Cheat is still enabled but the debug flags are reset.
        if (Application.isEditor || isDevAccount)
        {
            Cheat = true;
        }
        // Outside the Windows editor the inspector's debug choices are overwritten with full-load
        // values, so a build always loads persistent objects, plays cinematics and spawns
        // creatures.
        if (Application.platform != RuntimePlatform.WindowsEditor)
        {
            quickLevelTest = false;
            loadPersistantObjects = true;
            playCinematics = true;
            spawnCreatures = true;
            creaturesIgnorePlayer = false;
        }
        Application.targetFrameRate = 60;
    }

    #endregion

    #region Load Level Handling

    /// <summary>
    /// The coroutine is started by its string name, which also lets it be stopped by name with
    /// StopCoroutine.
    /// </summary>
    public void LoadLevelAsync()
    {
        StartCoroutine("LoadLevelAsyncRoutine");
    }

    IEnumerator LoadLevelAsyncRoutine()
    {
        // Additive mode keeps the currently loaded scenes and adds InitialSceneToLoad alongside
        // them.
        async = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(InitialSceneToLoad, UnityEngine.SceneManagement.LoadSceneMode.Additive);
        yield return async;
        Debug.print("Done loading level async");
    }

    
    public void Genesis() //Everything begins here: called by auto sync scene
    {
        print("Genesis");
        // Clears mission progress and the last-death flag each time the world starts, including
        // the early ForceNoPlayer return.
        MissionSystem.PreviousProgress = null;
        PlayerControl.HasLastDiedPosition = false;

        if (ForceNoPlayer)
        {
            return;
        }
        if (quickLevelTest)
        {
            print("Activated Quick Level Test");
            // The quick test skips all loading. It hides the loading screen, dismisses the
            // cinematic and narrator, takes the pose from the world's quick spawn point, replaces
            // the avatar with a fresh debug one and spawns immediately.
            loadLevelManager.gameObject.SetActive(false);
            CinemaController.Dismiss();
            Narator.Dismiss();
            m_SpawnPosition = World.CurrentWorld.quickPlayerSpawnPoint.position;
            m_SpawnRotation = World.CurrentWorld.quickPlayerSpawnPoint.rotation;
            UserStats.PlayerAvatar = new AvatarSettings(debugAvatarID,"Test Player");
            SpawnPlayer();
        }
        else
        {
            // Every non-test entry goes through the multiplayer finish routine, even in local
            // single-player mode, since that routine is where the game mode is dispatched.
            StartCoroutine("FinishLoadingMultiplayer");
        }
    }

    //called by genesis when we have met up with our "friends"
    IEnumerator FinishLoadingMultiplayer()
    {
        // Waits until the bar reaches 1.0 in its current state before choosing a load path by game
        // mode. Campaign and private universe share PopulateWorld. A mode not listed starts
        // nothing, so the loading screen stays up.
        loadLevelManager.SetDesiredProgress(1.0f);
        loadLevelManager.SetStatusSmall("Entering Room");
        while (!loadLevelManager.isStateComplete)
        {
            yield return null;
        }

        switch (MainMenu.CurrentGameMode)
        {
            case GameMode.ONLINE_CAMPAIGN:
                StartCoroutine("PopulateWorld");
                break;
            case GameMode.ONLINE_COLONYDEFENSE:
                StartCoroutine("PopulateColonyDefense");
                break;
            case GameMode.LOCAL_SINGLEPLAYER:
                // The local lists are cleared before LoadLocalWorld, whose loaders register every
                // saved line again through the AddNew calls.
                LocalSaveLoadUtility.ClearLoadedLists();
                StartCoroutine("LoadLocalWorld");
                break;
            case GameMode.ONLINE_PRIVATEUNIVERSE:
                StartCoroutine("PopulateWorld");
                break;
        }

    }

    /// <summary>
    /// Single-player load. It always runs the full quick progress sequence first. Pod entry loads
    /// no saved objects and spawns at the station. Any other entry rebuilds saved objects, sets the
    /// pose, adds a droid and then spawns.
    /// </summary>
    IEnumerator LoadLocalWorld()
    {
        print("Load Local World");
        yield return StartCoroutine("RunLoadLevelQuick");
        if (enterInPod)
        {
            // Pod entry sets the station pose and space weather; no droids are spawned on this
            // path.
            PrepareEnterInPod();
            loadLevelManager.SetStatusSmall("Complete");
            yield return new WaitForSeconds(0.2f);
            if (playCinematics)
            {
                CinemaController.Me.PlayCinematic(m_SpawnPosition, m_SpawnRotation, 7.0f, 0.0f);
            }
            else
            {
                SpawnPlayer();
            }
        }
        else
        {
            // Saved objects are rebuilt in a fixed order: structures, utilities, furniture,
            // vehicles, then items.
            LoadLocalStructures();
            LoadLocalUtilities();
            LoadLocalFurniture();
            LoadLocalVehicles();
            LoadLocalItems();
            if (SpawnEvent.Me != null)
            {
                SpawnEvent.Me.SetSpawnOn();
            }
            // Crash entry chooses a random faction spawn point and crash objects. It skips the
            // "Complete" status and the short pause that the saved-position branch shows.
            if (enterAtCrashSite)
            {
                PrepareEnterAtCrash();
            }
            else
            {
                SetPlayerSpawnPosition();
                loadLevelManager.SetStatusSmall("Complete");
                yield return new WaitForSeconds(0.2f);
            }
            // Must come after the pose is set above, because the droid is placed relative to
            // m_SpawnPosition.
            SpawnPlayerDroids();
            if (playCinematics)
            {
                CinemaController.Me.PlayCinematic(m_SpawnPosition, m_SpawnRotation, 7.0f, 0.0f);
            }
            else
            {
                SpawnPlayer();
            }
        }
        // The loading screen is hidden right after the cinematic starts or the player spawns,
        // without waiting for the cinematic to end.
        loadLevelManager.gameObject.SetActive(false);
    }

    /// <summary>
    /// Colony defense always enters at a team spawn point. It turns off pod, crash and persistent
    /// loading on this shared instance, so any later RepopulateWorld skips its database fetches.
    /// </summary>
    IEnumerator PopulateColonyDefense()
    {        
        print("Populate Colony Defense");
        yield return StartCoroutine("RunLoadLevelQuick");
        enterInPod = false;
        enterAtCrashSite = false;
        loadPersistantObjects = false;
        if (SpawnEvent.Me != null)
        {
            SpawnEvent.Me.SetSpawnOn();
        }
        // Team member IDs 1 to 3 map to spawn indices 0 to 2 of the faction's array; for example,
        // an OUTLANDER avatar with teamMemberID 2 uses playerOutlanderSpawnPoint[1]. Any other ID
        // or faction leaves the pose unchanged, which on a first load is zero and identity.
        switch (UserStats.Faction)
        {
            case AvatarFaction.UNE:
                switch (UserStats.PlayerAvatar.teamMemberID)
                {
                    case 1:
                        m_SpawnPosition = World.CurrentWorld.playerUNESpawnPoint[0].position;
                        m_SpawnRotation = World.CurrentWorld.playerUNESpawnPoint[0].rotation;
                        break;
                    case 2:
                        m_SpawnPosition = World.CurrentWorld.playerUNESpawnPoint[1].position;
                        m_SpawnRotation = World.CurrentWorld.playerUNESpawnPoint[1].rotation;
                        break;
                    case 3:
                        m_SpawnPosition = World.CurrentWorld.playerUNESpawnPoint[2].position;
                        m_SpawnRotation = World.CurrentWorld.playerUNESpawnPoint[2].rotation;
                        break;
                }
                break;
            case AvatarFaction.OUTLANDER:
                switch (UserStats.PlayerAvatar.teamMemberID)
                {
                    case 1:
                        m_SpawnPosition = World.CurrentWorld.playerOutlanderSpawnPoint[0].position;
                        m_SpawnRotation = World.CurrentWorld.playerOutlanderSpawnPoint[0].rotation;
                        break;
                    case 2:
                        m_SpawnPosition = World.CurrentWorld.playerOutlanderSpawnPoint[1].position;
                        m_SpawnRotation = World.CurrentWorld.playerOutlanderSpawnPoint[1].rotation;
                        break;
                    case 3:
                        m_SpawnPosition = World.CurrentWorld.playerOutlanderSpawnPoint[2].position;
                        m_SpawnRotation = World.CurrentWorld.playerOutlanderSpawnPoint[2].rotation;
                        break;
                }
                break;
        }
        loadLevelManager.SetStatusSmall("Complete");
        yield return new WaitForSeconds(0.2f);
        if (playCinematics)
        {
            CinemaController.Me.PlayCinematic(m_SpawnPosition, m_SpawnRotation, 7.0f, 0.0f);
        }
        else
        {
            SpawnPlayer();
        }
        loadLevelManager.gameObject.SetActive(false);
    }

    /// <summary>
    /// Online world load. Pod entry only needs the quick sequence and player data. Any other entry
    /// builds the world, with only the master client fetching persistent data, and then loads the
    /// player unless this instance is the MasterServer.
    /// </summary>
    IEnumerator PopulateWorld()
    {
        print("Populate World");
        if(enterInPod)
        {
            yield return StartCoroutine("RunLoadLevelQuick");
            loadLevelManager.SetStatusSmall("Loading Additional Player Data");
            // LoadPlayer guarantees an avatar exists, and runs before PrepareEnterInPod so the
            // station pose below overwrites the one LoadPlayer set.
            yield return StartCoroutine(LoadPlayer());
            
            loadLevelManager.SetStatusSmall("Complete");
            yield return new WaitForSeconds(0.2f);

            PrepareEnterInPod();
            // Pod entry always spawns directly, even when playCinematics is true.
            SpawnPlayer();
        }
        else 
        {
            // Only the master client fetches from the database, because the fetched objects are
            // created as room-owned scene objects that every client then receives.
            if (PhotonNetwork.isMasterClient)
            {
                loadLevelManager.SetState(ProgressState.PLANET);
                loadLevelManager.SetDesiredProgress(1.0f);
                loadLevelManager.SetStatusSmall("Loading Planet");
                
                // With crash entry the master does not wait for the bar to fill, so each state is
                // set and immediately followed by the next.
                if (!enterAtCrashSite)
                {
                    while (!loadLevelManager.isStateComplete)
                    {
                        yield return null;
                    }
                }
                
                loadLevelManager.SetState(ProgressState.STRUCTURES);
                if (loadPersistantObjects)
                {
                    // Within one state the target is stepped 0.25, 0.50, 0.75 as each fetch
                    // finishes and then set to 1.0, so the bar tracks how many of the three lists
                    // are done.
                    loadLevelManager.SetDesiredProgress(0.25f);
                    loadLevelManager.SetStatusSmall("Loading Persistent Structures");
                    yield return StartCoroutine(GetPersistantStructureListFromDatabase());

                    loadLevelManager.SetDesiredProgress(0.50f);
                    loadLevelManager.SetStatusSmall("Loading Persistent Utilities");
                    yield return StartCoroutine(GetPersistantUtilityListFromDatabase());

                    loadLevelManager.SetDesiredProgress(0.75f);
                    loadLevelManager.SetStatusSmall("Loading Persistent Furniture");
                    yield return StartCoroutine(GetPersistantFurnitureObjectListFromDatabase());
                }
                loadLevelManager.SetDesiredProgress(1.0f);
                loadLevelManager.SetStatusSmall("Building Persistent Structures");

                if (!enterAtCrashSite)
                {
                    while (!loadLevelManager.isStateComplete)
                    {
                        yield return null;
                    }
                }
                
                loadLevelManager.SetState(ProgressState.MACHINES);
                if (loadPersistantObjects)
                {
                    loadLevelManager.SetDesiredProgress(0.5f);
                    loadLevelManager.SetStatusSmall("Loading Persistent Vehicles");
                    yield return StartCoroutine(GetPersistantVehicleListFromDatabase());

                    loadLevelManager.SetDesiredProgress(0.8f);
                    loadLevelManager.SetStatusSmall("Loading Persistent Droids");
                    // This step is only a 0.25 second pause; no droid data is fetched here.
                    yield return new WaitForSeconds(0.25f);
                }
                loadLevelManager.SetDesiredProgress(1.0f);
                loadLevelManager.SetStatusSmall("Building Persistent Machines");

                if (!enterAtCrashSite)
                {
                    while (!loadLevelManager.isStateComplete)
                    {
                        yield return null;
                    }
                }
                
                loadLevelManager.SetState(ProgressState.FINAL);
                if (loadPersistantObjects)
                {
                    loadLevelManager.SetDesiredProgress(0.75f);
                    loadLevelManager.SetStatusSmall("Loading Persistent Items");
                    yield return StartCoroutine(GetPersistantItemListFromDatabase());
                }
                // The final state stops at 0.9; the last 0.1 is filled after player data loads
                // below. A MasterServer never sets 1.0 before the loading screen is hidden.
                loadLevelManager.SetDesiredProgress(0.9f);

                if (SpawnEvent.Me != null)
                {
                    SpawnEvent.Me.SetSpawnOn();
                }
            }
            else
            {
                // Non-master clients fetch nothing; they step through the same states and wait for
                // each to complete while the master's objects arrive over the network.
                loadLevelManager.SetState(ProgressState.PLANET);
                loadLevelManager.SetDesiredProgress(1.0f);
                loadLevelManager.SetStatusSmall("Loading Planet");
                while(!loadLevelManager.isStateComplete)
                {
                    yield return null;
                }

                loadLevelManager.SetState(ProgressState.STRUCTURES);
                loadLevelManager.SetDesiredProgress(1.0f);
                loadLevelManager.SetStatusSmall("Loading Structures");
                while (!loadLevelManager.isStateComplete)
                {
                    yield return null;
                }

                loadLevelManager.SetState(ProgressState.MACHINES);
                // Machines are shown at 0.8 for 0.25 seconds before the target moves to 1.0.
                loadLevelManager.SetDesiredProgress(0.8f);
                loadLevelManager.SetStatusSmall("Loading Machines");
                yield return new WaitForSeconds(0.25f);
                loadLevelManager.SetDesiredProgress(1.0f);
                loadLevelManager.SetStatusSmall("Loading Persistent Droids");
                while (!loadLevelManager.isStateComplete)
                {
                    yield return null;
                }
                loadLevelManager.SetState(ProgressState.FINAL);
                loadLevelManager.SetDesiredProgress(0.9f);
            }

            // A MasterServer instance only builds the world; it never loads an avatar or spawns a
            // player.
            if (!MasterServer)
            {
                loadLevelManager.SetStatusSmall("Loading Additional Player Data");
                yield return StartCoroutine(LoadPlayer());

                loadLevelManager.SetDesiredProgress(1.0f);
                loadLevelManager.SetStatusSmall("Finalizing Sequence");
                
                // Crash entry again skips waiting for the bar and the "Complete" pause.
                if (!enterAtCrashSite)
                {
                    while (!loadLevelManager.isStateComplete)
                    {
                        yield return null;
                    }
                    
                    loadLevelManager.SetStatusSmall("Complete");
                    yield return new WaitForSeconds(0.2f);
                }

                // The droid spawns around the pose that LoadPlayer set just above.
                SpawnPlayerDroids();

                if (playCinematics)
                {
                    CinemaController.Me.PlayCinematic(m_SpawnPosition, m_SpawnRotation, 7.0f, 0.0f);
                }
                else
                {
                    SpawnPlayer();
                }
            }
        }
        loadLevelManager.gameObject.SetActive(false);
    }

    /// <summary>
    /// Steps through all four progress states, each with a target of 1.0, and waits for each to
    /// complete. If isStateComplete never becomes true, the calling load never continues.
    /// </summary>
    IEnumerator RunLoadLevelQuick()
    {
        loadLevelManager.SetState(ProgressState.PLANET);
        loadLevelManager.SetDesiredProgress(1.0f);
        loadLevelManager.SetStatusSmall("Loading Planet");
        while (!loadLevelManager.isStateComplete)
        {
            yield return null;
        }

        loadLevelManager.SetState(ProgressState.STRUCTURES);
        loadLevelManager.SetDesiredProgress(1.0f);
        loadLevelManager.SetStatusSmall("Loading Structures");
        while (!loadLevelManager.isStateComplete)
        {
            yield return null;
        }

        loadLevelManager.SetState(ProgressState.MACHINES);
        loadLevelManager.SetDesiredProgress(1.0f);
        loadLevelManager.SetStatusSmall("Loading Machines");
        while (!loadLevelManager.isStateComplete)
        {
            yield return null;
        }
        loadLevelManager.SetState(ProgressState.FINAL);
        loadLevelManager.SetDesiredProgress(1.0f);
        loadLevelManager.SetStatusSmall("Finalizing Sequence");
        while (!loadLevelManager.isStateComplete)
        {
            yield return null;
        }
    }

    public void CompleteCinematic()
    {
        // Every game mode listed spawns the player at the shared pose; any other mode does
        // nothing.
        switch (MainMenu.CurrentGameMode)
        {
            case GameMode.ONLINE_CAMPAIGN:      
                SpawnPlayer();   
                break;
            case GameMode.ONLINE_COLONYDEFENSE: 
                SpawnPlayer();   
                break;
            case GameMode.LOCAL_SINGLEPLAYER:
                SpawnPlayer();
                break;
            case GameMode.ONLINE_PRIVATEUNIVERSE:
                SpawnPlayer();
                break;
        }

    }

    /// <summary>
    /// Rebuilds persistent objects after a scene transition. Only the master client does anything,
    /// and it fetches items before vehicles, the reverse of PopulateWorld's order. The spawn event
    /// is enabled only when spawnCreatures is true.
    /// </summary>
    IEnumerator RepopulateWorld()
    {
        if (PhotonNetwork.isMasterClient)
        {
            if (loadPersistantObjects)
            {
                yield return StartCoroutine(GetPersistantStructureListFromDatabase());

                yield return StartCoroutine(GetPersistantUtilityListFromDatabase());

                yield return StartCoroutine(GetPersistantFurnitureObjectListFromDatabase());

                yield return StartCoroutine(GetPersistantItemListFromDatabase());

                yield return StartCoroutine(GetPersistantVehicleListFromDatabase());
            }
            if (spawnCreatures && SpawnEvent.Me != null)
            {
                SpawnEvent.Me.SetSpawnOn();
            }
        }
    }

    #endregion

    #region Exiting the World

    public void OnAboutToLeaveRoom()
    {
        // Shows the narrator while the room is being left.
        Narator.Me.BringIn();
    }

    public void OnCompleteLeaveRoom()
    {
        // Single-mode load of MainMenu, which unloads every scene currently open, including
        // additively loaded ones.
        UnityEngine.SceneManagement.SceneManager.LoadScene("MainMenu");
    }
    #endregion

//================================================== WORLD =================================================
#region World

    public void SavePlayerLocation(Vector3 position, Quaternion rotation, bool isSafeLocation = false, bool showMessage = false)
    {
		// No save is made during a quick test, pod entry, colony defense, or when no avatar is
		// loaded.
		if (quickLevelTest || enterInPod || UserStats.PlayerAvatar == null || MainMenu.CurrentGameMode == GameMode.ONLINE_COLONYDEFENSE)
        {
            return;
        }
        Debug.Log("Saving Player Location");
        if (showMessage)
        {
            PlayerGUI.Me.SpawnPopupMessage("Saving Player Location...");
        }
        // The in-memory avatar is updated with the pose for the current save room first; the mode
        // branch below then persists the avatar.
        UserStats.PlayerAvatar.SetLastPlayedLocation(MultiplayerController.SaveRoomName, position, rotation, isSafeLocation);
        switch (MainMenu.CurrentGameMode)
        {
            case GameMode.ONLINE_CAMPAIGN:
                // Online saves go through an asynchronous request, so the "Progress Saved." popup
                // only appears once the server replies.
                StartCoroutine("UpdatePlayerLocationToDatabase", showMessage);
                break;
            case GameMode.ONLINE_COLONYDEFENSE:
                break;
            case GameMode.LOCAL_SINGLEPLAYER:
                // The local save is synchronous, and the success popup is shown without checking
                // any result from it.
                LocalSaveLoadUtility.SaveLocalPlayer(UserStats.PlayerAvatar.name, UserStats.PlayerAvatar.localAvatarString);
                if (showMessage)
                {
                    PlayerGUI.Me.SpawnPopupMessage("Progress Saved.");
                }
                break;
            case GameMode.ONLINE_PRIVATEUNIVERSE:
                StartCoroutine("UpdatePlayerLocationToDatabase", showMessage);
                break;
        }
    }

    /// <summary>
    /// Sends the avatar's location string as a GET query and counts it as saved only if the trimmed
    /// reply exactly equals "Avatar &lt;ID&gt; Successfully Updated". For example, avatar 42 needs
    /// "Avatar 42 Successfully Updated". A network error is only logged, with no popup even when
    /// showMessage is true.
    /// </summary>
    IEnumerator UpdatePlayerLocationToDatabase(bool showMessage)
    {
        string info = null;
        WWW info_get = null;
        string url = Config.PHP.PostAvatarUpdateLocation + "?" + UserStats.PlayerAvatar.postLocationString;
        print("Saving Avatar Location - " + url);
        info_get = new WWW(url);
        yield return info_get;
        if ( !string.IsNullOrEmpty(info_get.error) ) {
            print( "There was an error: " + info_get.error );
        } else {
            print( "Returned " + info_get.text );
            info = info_get.text;
            info = info.Trim();
            if (info == "Avatar " + UserStats.PlayerAvatar.ID + " Successfully Updated")
            {
                print("Avatar Location Successfully Updated");
                if (showMessage)
                {
                    PlayerGUI.Me.SpawnPopupMessage("Progress Saved.");
                }
            }
            else
            {
                print("Avatar Location Update Not Successful");
                if (showMessage)
                {
                    PlayerGUI.Me.SpawnPopupMessage("Save Failed. Connection Problem.");
                }
            }
        }
    }

#endregion

#region Network Instantiations

    public void SpawnNewPersistantStructureObject(string type, Vector3 pos, Quaternion rot, float percentage) //Called by stucturesectioninfo hammer RPC
    {
        // Sent to all peers, sender included, so the call works from any client. The local user is
        // recorded as owner, and the faction is sent as an int and cast back on receipt. Only the
        // master client instantiates.
        photonView.RPC("SendSpawnNewPersistantStructureObject", PhotonTargets.All, type, pos, rot, percentage, UserStats.AvatarID, UserStats.ColonyID, UserStats.Name, (int)UserStats.Faction);
    }

    public void SpawnNewPersistantUtilityObject(string type, Vector3 pos, Quaternion rot, float percentage) //Called by utilitysectioninfo hammer RPC
    {
        // Same request pattern as structures, handled by SendSpawnNewPersistantUtilityObject on
        // the master client.
        photonView.RPC("SendSpawnNewPersistantUtilityObject", PhotonTargets.All, type, pos, rot, percentage, UserStats.AvatarID, UserStats.ColonyID, UserStats.Name, (int)UserStats.Faction);
    }

    public void SpawnNewPersistantFurnitureObject(string type, Vector3 pos, Quaternion rot, float percentage) //Called by furniture hammer RPC
    {
        // Same request pattern, handled by SendSpawnNewPersistantFurnitureObject; the percentage
        // becomes the new object's health percentage.
        photonView.RPC("SendSpawnNewPersistantFurnitureObject", PhotonTargets.All, type, pos, rot, percentage, UserStats.AvatarID, UserStats.ColonyID, UserStats.Name, (int)UserStats.Faction);
    }

    public void SpawnNewVehicleSceneObject(string type, Vector3 pos, Quaternion rot) //Called by vehicle repair object
    {
        // Vehicles carry no health percentage; the master creates the vehicle as a new object with
        // ID 0.
        photonView.RPC("SendSpawnNewPersistantVehicle", PhotonTargets.All, type, pos, rot, UserStats.AvatarID, UserStats.ColonyID, UserStats.Name, (int)UserStats.Faction);
    }

    public void SpawnNewDroidSceneObject(string type, Vector3 pos, Quaternion rot)
    {
        // Unlike the other spawn requests, this sends no RPC: the droid is instantiated directly
        // by this client with the local user as owner.
        InstantiateDroid(type, pos, rot, UserStats.AvatarID, UserStats.ColonyID, UserStats.Name, UserStats.Faction);
    }

    public void SpawnNewItem(string item, Vector3 pos, Quaternion rot, int amount, float durability = 1f, string storageItem = "", bool tossUp = false, bool runLocalPhysics = false)
    {
        // Forwarded to every peer; only the master client creates the item, as a room-owned scene
        // object with ID 0 and no timestamp.
        photonView.RPC("SendSpawnNewItem", PhotonTargets.All, item, pos, rot, amount, durability, storageItem, tossUp, runLocalPhysics);
    }

    /// <summary>
    /// Creates an item owned by this client rather than by the room, with ID 0 and an empty
    /// timestamp. The item name is validated before the prefab path "Items/" + item is
    /// instantiated.
    /// </summary>
    public void SpawnNewLocalItem(string item, Vector3 pos, Quaternion rot, int amount, float durability, string storageItem, bool tossUp = false, bool runLocalPhysics = false)
    {
        if (!Item.CanSpawnWorldObject(item))
        {
            Debug.Log("The item " + item + " either does not exist or cannot be spawned as a world object.");
            return;
        }
        GameObject go = PhotonNetwork.Instantiate("Items/" + item, pos, rot, 0);
        InventoryPickup obj = go.GetComponent<InventoryPickup>();
        obj.InitializeLoadedPickUpFromDatabase(0, amount, durability, storageItem, string.Empty, tossUp, runLocalPhysics);
    }

#endregion

    /// <summary>
    /// Requests the avatar stored under debugAvatarID. A network error or a reply that fails to
    /// parse is only logged and leaves UserStats.PlayerAvatar as it was, which LoadPlayer then
    /// checks for null.
    /// </summary>
    IEnumerator LoadDebugPlayer()
    {
        string info = null;
        WWW info_get = null;
        string url = Config.PHP.GetAvatar + "?ID=" + debugAvatarID;
        print("Fetching avatars - " + url);
        info_get = new WWW(url);
        yield return info_get;
        if (!string.IsNullOrEmpty(info_get.error)) {
            print( "There was an error: " + info_get.error );
        } else {
            print( "Returned " + info_get.text );
            info = info_get.text;
            info = info.Trim();
            try
            {
                UserStats.PlayerAvatar = AvatarSettings.StringToAvatar(info);
            }
            catch (Exception err)
            {
                print("Error parsing data: " + err);
            }
        }
    }

    /// <summary>
    /// Ensures an avatar exists before any pose is read. It tries the debug fetch, then falls back
    /// to a locally built "Test Player" avatar, and only then chooses the crash pose or the
    /// avatar's saved pose.
    /// </summary>
    public IEnumerator LoadPlayer()
    {
        if (UserStats.PlayerAvatar == null)
        {
            yield return StartCoroutine("LoadDebugPlayer");
        }

        if (UserStats.PlayerAvatar == null)
        {
            UserStats.PlayerAvatar = new AvatarSettings(debugAvatarID, "Test Player");
        }
        if (enterAtCrashSite)
        {
            PrepareEnterAtCrash();
        }
        else
        {
            SetPlayerSpawnPosition();
        }
    }

    /// <summary>
    /// Picks a random spawn marker for the faction: UNE uses its own array and every other faction
    /// uses the Outlander array. Random.Range with int bounds excludes the upper bound, so the
    /// index runs from 0 to Length-1; an empty array throws an index exception.
    /// </summary>
    public void PrepareEnterAtCrash()
    {
        print("PrepareEnterAtCrash");
        Transform SpawnPoint;

        if (UserStats.Faction == AvatarFaction.UNE)
        {
            SpawnPoint = World.CurrentWorld.playerUNESpawnPoint[UnityEngine.Random.Range(0, World.CurrentWorld.playerUNESpawnPoint.Length)];
        }
        else
        {
            SpawnPoint = World.CurrentWorld.playerOutlanderSpawnPoint[UnityEngine.Random.Range(0, World.CurrentWorld.playerOutlanderSpawnPoint.Length)];
        }
        // The offset is a random unit vector times 10, so every axis, height included, moves by up
        // to 10. For example, a marker at (0,5,0) with offset (6,-8,0) gives (6,-3,0), which is
        // raised to (6,97,0) and then dropped onto the ground by the raycast. Without a hit, the
        // player stays 100 units above the offset point.
        m_SpawnPosition = SpawnPoint.position + UnityEngine.Random.onUnitSphere * 10.0f; //spawn player randomly around start marker
        m_SpawnPosition.y += 100.0f;
        RaycastHit hit = new RaycastHit();
        if (Physics.Raycast(m_SpawnPosition, -Vector3.up, out hit, Mathf.Infinity, CrashSite.Me.GroundMask))
        {
            m_SpawnPosition = hit.point;
        }
        m_SpawnRotation = SpawnPoint.rotation;
        // The crash pose is also stored as the avatar's safe position and rotation.
        UserStats.PlayerAvatar.safePosition = m_SpawnPosition;
        UserStats.PlayerAvatar.safeRotation = m_SpawnRotation;
        // Crash objects are placed around the marker itself, not around the randomized player
        // point.
        CrashSite.Me.SpawnCrashObjects(SpawnPoint.position);
    }

    public void PrepareEnterInPod()
    {
        // Weather is switched to space mode and initialized before the pose is set from the
        // station's spawn point.
        TOD_WeatherManager.Me.inSpace = true;
        TOD_WeatherManager.Me.InitializeWeather();
        print("PrepareEnterInPod");
        m_SpawnRotation = World.CurrentWorld.spaceStationPlayerSpawnPoint.rotation;
        m_SpawnPosition = World.CurrentWorld.spaceStationPlayerSpawnPoint.position;
    }

    public void SetPlayerSpawnPosition()
    {
        // Copies the avatar's stored pose, so UserStats.PlayerAvatar must not be null here.
        m_SpawnPosition = UserStats.PlayerAvatar.position;
        m_SpawnRotation = UserStats.PlayerAvatar.rotation;
    }

    public void RespawnPlayer()
    {
        // On the first play in the room being joined, the pose already prepared (crash, pod or
        // team point) is kept; otherwise the avatar's saved pose is used.
        if (!UserStats.PlayerAvatar.IsFirstPlay(MultiplayerController.Me.roomToJoin))
        {
            SetPlayerSpawnPosition();
        }
        SpawnPlayer();
    }

    #region Spawning Stuff
    public void SpawnPlayer()
    {
        GameObject goPlayer = null;
        // Networked instantiation of the "Player" prefab at the shared pose, owned by this client,
        // which is then started on foot.
        goPlayer = PhotonNetwork.Instantiate("Player", m_SpawnPosition, m_SpawnRotation, 0);
        goPlayer.GetComponent<PlayerControl>().StartOnFoot();
        if (enterInPod)
        {
            // Pod entry also creates a new EscapePod with ID 0 at the station's vehicle spawn
            // point, owned by the local user.
            InstantiatePersistantVehicle(0, "EscapePod", World.CurrentWorld.spaceStationVehicleSawnPoint.position, World.CurrentWorld.spaceStationVehicleSawnPoint.rotation, UserStats.AvatarID, UserStats.ColonyID, UserStats.Name, UserStats.Faction, true);
        }
        // Only the constructor's effects matter; the message object is not stored.
        new MessagePlayerSpawned();
        
        //setting up weather
        TOD_WeatherManager.Me.SpawnPlayer();
    }
    #endregion

    #region Player Droids
    /// <summary>
    /// Places one RepairDroid near the player. The offset uses only the x and z of a unit vector
    /// times 30, so it is horizontal and at most 30 units. The start point is raised 100 units and
    /// a ray is cast down on groundMask; if nothing is hit, no droid spawns.
    /// </summary>
    public void SpawnPlayerDroids()
    {
        print("SpawnPlayerDroids");
        Vector3 position;
        Vector3 RndPos = UnityEngine.Random.onUnitSphere * 30.0f;
        position = m_SpawnPosition + new Vector3(RndPos.x, 0.0f, RndPos.z);
        position.y += 100.0f;
        RaycastHit hit = new RaycastHit();
        if (Physics.Raycast(position, -Vector3.up, out hit, Mathf.Infinity, groundMask))
        {
            SpawnNewDroidSceneObject("RepairDroid", hit.point, Quaternion.identity);
        }
    }

    #endregion

    #region Structure Instantiations
    /// <summary>
    /// Local save lines carry no ID. The value returned by AddNewStructure is put in front,
    /// followed by ':', so the line gets the same field layout as database lines, with that value
    /// read as field 0. No format provider is passed, so numbers are parsed with the current
    /// culture.
    /// </summary>
    void LoadLocalStructures()
    {
        string data;
        if (LocalSaveLoadUtility.LoadStructures(out data))
        {
            string[] lines = data.Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                if (!string.IsNullOrEmpty(lines[i]))
                {
                    ParseStringToStructure(LocalSaveLoadUtility.AddNewStructure(lines[i], false) + ":" + lines[i]);
                }
            }
        }
    }

    /// <summary>
    /// Fetches the room's structure list. A request error ends the coroutine, and an empty trimmed
    /// reply is only logged. Otherwise every newline-separated line is parsed with the invariant
    /// culture, and empty lines are skipped by the parser. Trim removes the trailing newline, so no
    /// empty last line remains.
    /// </summary>
    public IEnumerator GetPersistantStructureListFromDatabase() // Called by MasterClient only
    {
        string info = null;
        WWW info_get = null;
        string url = Config.PHP.GetStructureObjects + "?location=" + MultiplayerController.SaveRoomName;

        print("Getting structures - " + url);
        info_get = new WWW(url);
        yield return info_get;

        if (info_get.error != null)
        {
            print("There was an error: " + info_get.error);
            yield break;
        }

        info = info_get.text;
        info = info.Trim();
        if (info.Length == 0)
        {
            print("Returned nothing");
            yield return false;
        }
        else
        {

            print(info);
            string[] lines = info.Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
               ParseStringToStructure(lines[i], System.Globalization.CultureInfo.InvariantCulture);
            }
        }
    }

    /// <summary>
    /// Expects ':' fields in this order: ID, type, position "x|y|z", rotation "x|y|z|w", fragments,
    /// variants, a timestamp spread over three fields, avatar ID, colony ID, owner name, faction
    /// number and inventory. A ':' inside a text field shifts every later field. A missing field or
    /// a failed parse throws, which is logged, and that line is skipped.
    /// </summary>
    void ParseStringToStructure(string info, IFormatProvider format = null)
    {
        if (string.IsNullOrEmpty(info))
        {
            return;
        }
        try
        {
            string[] split = info.Split(':');
            ulong ID = ulong.Parse(split[0]);
            string type = split[1];
            string[] posString = split[2].Split('|');
            Vector3 pos = new Vector3(float.Parse(posString[0], format), float.Parse(posString[1], format), float.Parse(posString[2], format));
            string[] rotString = split[3].Split('|');
            Quaternion rot = new Quaternion(float.Parse(rotString[0], format), float.Parse(rotString[1], format), float.Parse(rotString[2], format), float.Parse(rotString[3], format));
            string fragments = split[4];
            string variants = split[5];
            // The timestamp itself contains two colons, so the split broke it into fields 6 to 8
            // and they are joined back with ':'.
            string timeStamp = split[6] + ":" + split[7] + ":" + split[8];
            ulong avatarID = ulong.Parse(split[9]);
            uint colonyID = uint.Parse(split[10]);
            string ownerName = split[11];
            AvatarFaction faction = (AvatarFaction)int.Parse(split[12]);
            string inventory = split[13];
            // Loaded objects always start at full frame health (1.0), and false selects the
            // database-load initialization path.
            InstantiatePersistantStructure(ID, type, pos, rot, 1.0f, fragments, variants, timeStamp, avatarID, colonyID, ownerName, faction, inventory, false);
        }
        catch (Exception e)
        {
            Debug.Log("FAILED TO PARSE STRUCTURE: " + e);
        }
    }

    #endregion

    #region Utility Instantiations
    /// <summary>
    /// Same scheme as LoadLocalStructures: the value from AddNewUtility becomes field 0 and the
    /// current culture is used.
    /// </summary>
    void LoadLocalUtilities()
    {
        string data;
        if (LocalSaveLoadUtility.LoadUtilities(out data))
        {
            string[] lines = data.Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                if (!string.IsNullOrEmpty(lines[i]))
                {
                    ParseStringToUtility(LocalSaveLoadUtility.AddNewUtility(lines[i], false) + ":" + lines[i]);
                }
            }
        }
    }

    /// <summary>
    /// Same flow as the structure fetch, for utilities, and each line goes to ParseStringToUtility
    /// with the invariant culture.
    /// </summary>
    public IEnumerator GetPersistantUtilityListFromDatabase() // Called by MasterClient only
    {
        string info = null;
        WWW info_get = null;
        string url = Config.PHP.GetUtilityObjects + "?location=" + MultiplayerController.SaveRoomName;

        print("Getting Utilties - " + url);
        info_get = new WWW(url);
        yield return info_get;

        if (info_get.error != null)
        {
            print("There was an error: " + info_get.error);
        }
        else
        {
            info = info_get.text;
            info = info.Trim();
            if (info.Length == 0)
            {
                print("Returned nothing");
                yield return false;
            }
            else
            {

                print(info);
                string[] lines = info.Split('\n');
                for (int i = 0; i < lines.Length; i++)
                {
                    ParseStringToUtility(lines[i], System.Globalization.CultureInfo.InvariantCulture);
                }
            }
        }
    }

    /// <summary>
    /// Uses the same 14-field layout as structures; only the prefab folder differs once the object
    /// is instantiated.
    /// </summary>
    void ParseStringToUtility(string info, IFormatProvider format = null)
    {
        if (string.IsNullOrEmpty(info))
        {
            return;
        }
        try
        {
            string[] split = info.Split(':');
            ulong ID = ulong.Parse(split[0]);
            string type = split[1];
            string[] posString = split[2].Split('|');
            Vector3 pos = new Vector3(float.Parse(posString[0], format), float.Parse(posString[1], format), float.Parse(posString[2], format));
            string[] rotString = split[3].Split('|');
            Quaternion rot = new Quaternion(float.Parse(rotString[0], format), float.Parse(rotString[1], format), float.Parse(rotString[2], format), float.Parse(rotString[3], format));
            string fragments = split[4];
            string variants = split[5];
            string timeStamp = split[6] + ":" + split[7] + ":" + split[8];
            ulong avatarID = ulong.Parse(split[9]);
            uint colonyID = uint.Parse(split[10]);
            string ownerName = split[11];
            AvatarFaction faction = (AvatarFaction)int.Parse(split[12]);
            string inventory = split[13];
            InstantiatePersistantUtility(ID, type, pos, rot, 1.0f, fragments, variants, timeStamp, avatarID, colonyID, ownerName, faction, inventory, false);
        }
        catch (Exception e)
        {
            Debug.Log("FAILED TO PARSE UTILITY: " + e);
        }
    }
    #endregion

    #region Furniture Object Instantiations
    /// <summary>
    /// Same scheme as the other local loaders: AddNewFurniture's return value becomes field 0 of
    /// each non-empty line.
    /// </summary>
    void LoadLocalFurniture()
    {
        string data;
        if (LocalSaveLoadUtility.LoadFurniture(out data))
        {
            string[] lines = data.Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                if (!string.IsNullOrEmpty(lines[i]))
                {
                    ParseStringToFurniture(LocalSaveLoadUtility.AddNewFurniture(lines[i], false) + ":" + lines[i]);
                }
            }
        }
    }

    /// <summary>
    /// Same flow as the structure fetch, for furniture, and each line is parsed with the invariant
    /// culture.
    /// </summary>
    public IEnumerator GetPersistantFurnitureObjectListFromDatabase() // Called by MasterClient only
    {
        string info = null;
        WWW info_get = null;
        string url = Config.PHP.GetFurnitureObjects + "?location=" + MultiplayerController.SaveRoomName;

        print("Getting Furniture - " + url);
        info_get = new WWW(url);
        yield return info_get;

        if (info_get.error != null)
        {
            print("There was an error: " + info_get.error);
        }
        else
        {
            info = info_get.text;
            info = info.Trim();
            if (info.Length == 0)
            {
                print("Returned nothing");
                yield return false;
            }
            else
            {

                print(info);
                string[] lines = info.Split('\n');
                for (int i = 0; i < lines.Length; i++)
                {
                    ParseStringToFurniture(lines[i], System.Globalization.CultureInfo.InvariantCulture);
                }
            }
        }
    }

    /// <summary>
    /// Furniture has its own layout: ID, type, position, rotation, an integer health, avatar ID,
    /// colony ID, owner name, faction number and inventory, with no fragments, variants or
    /// timestamp. The loaded path uses the integer health, not the 1.0 percentage.
    /// </summary>
    void ParseStringToFurniture(string info, IFormatProvider format = null)
    {
        if (string.IsNullOrEmpty(info))
        {
            return;
        }
        try
        {
            string[] split = info.Split(':');
            ulong ID = ulong.Parse(split[0]);
            string type = split[1];
            string[] posString = split[2].Split('|');
            Vector3 pos = new Vector3(float.Parse(posString[0], format), float.Parse(posString[1], format), float.Parse(posString[2], format));
            string[] rotString = split[3].Split('|');
            Quaternion rot = new Quaternion(float.Parse(rotString[0], format), float.Parse(rotString[1], format), float.Parse(rotString[2], format), float.Parse(rotString[3], format));
            int health = int.Parse(split[4]);
            ulong avatarID = ulong.Parse(split[5]);
            uint colonyID = uint.Parse(split[6]);
            string ownerName = split[7];
            AvatarFaction faction = (AvatarFaction)int.Parse(split[8]);
            string inventory = split[9];
            InstantiatePersistantFurnitureObject(ID, type, pos, rot, 1.0f, health, avatarID, colonyID, ownerName, faction, inventory, false);
        }
        catch (Exception e)
        {
            Debug.Log("FAILED TO PARSE FURNITURE: " + e);
        }
    }
    #endregion

    #region Vehicle Instantiations
    /// <summary>
    /// Same local scheme for vehicles; AddNewVehicle's return value becomes the vehicle ID.
    /// </summary>
    void LoadLocalVehicles()
    {
        string data;
        if (LocalSaveLoadUtility.LoadVehicles(out data))
        {
            string[] lines = data.Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                if (!string.IsNullOrEmpty(lines[i]))
                {
                    ParseStringToVehicle(LocalSaveLoadUtility.AddNewVehicle(lines[i], false) + ":" + lines[i]);
                }
            }
        }
    }

    /// <summary>
    /// Same flow as the structure fetch, for vehicles, and each line is parsed with the invariant
    /// culture.
    /// </summary>
    public IEnumerator GetPersistantVehicleListFromDatabase() // Called by MasterClient only
    {
        string info = null;
        WWW info_get = null;
        string url = Config.PHP.GetVehicles + "?location=" + MultiplayerController.SaveRoomName;

        print("Getting Vehicles - " + url);
        info_get = new WWW(url);
        yield return info_get;

        if (info_get.error != null)
        {
            print("There was an error: " + info_get.error);
        }
        else
        {
            info = info_get.text;
            info = info.Trim();
            if (info.Length == 0)
            {
                print("Returned nothing");
                yield return false;
            }
            else
            {

                print(info);
                string[] lines = info.Split('\n');
                for (int i = 0; i < lines.Length; i++)
                {
                    ParseStringToVehicle(lines[i], System.Globalization.CultureInfo.InvariantCulture);
                }
            }
        }
    }

    /// <summary>
    /// Vehicle lines put the owner fields at positions 5 to 8, after a text field at position 4,
    /// and the vehicle is created as a loaded object with false.
    /// </summary>
    void ParseStringToVehicle(string info, IFormatProvider format = null)
    {
        if (string.IsNullOrEmpty(info))
        {
            return;
        }
        try
        {
            string[] split = info.Split(':');
            ulong ID = ulong.Parse(split[0]);
            string type = split[1];
            string[] posString = split[2].Split('|');
            Vector3 pos = new Vector3(float.Parse(posString[0], format), float.Parse(posString[1], format), float.Parse(posString[2], format));
            string[] rotString = split[3].Split('|');
            Quaternion rot = new Quaternion(float.Parse(rotString[0], format), float.Parse(rotString[1], format), float.Parse(rotString[2], format), float.Parse(rotString[3], format));
            string inventory = split[4];
            ulong avatarID = ulong.Parse(split[5]);
            uint colonyID = uint.Parse(split[6]);
            string ownerName = split[7];
            AvatarFaction faction = (AvatarFaction)int.Parse(split[8]);
            InstantiatePersistantVehicle(ID, type, pos, rot, avatarID, colonyID, ownerName, faction, false);
        }
        catch (Exception e)
        {
            Debug.Log("FAILED TO PARSE VEHICLE: " + e);
        }
    }
    #endregion

    #region Items Instantiations ===============================================================

    /// <summary>
    /// Same local scheme for items; AddNewItem is called with the line alone.
    /// </summary>
    void LoadLocalItems()
    {
        string data;
        if (LocalSaveLoadUtility.LoadItems(out data))
        {
            string[] lines = data.Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                if (!string.IsNullOrEmpty(lines[i]))
                {
                    ParseStringToItem(LocalSaveLoadUtility.AddNewItem(lines[i]) + ":" + lines[i]);
                }
            }
        }
    }

    /// <summary>
    /// Same flow as the structure fetch, for pickups, and each line goes to ParseStringToItem with
    /// the invariant culture.
    /// </summary>
    public IEnumerator GetPersistantItemListFromDatabase() // Called by MasterClient only
    {
        string info = null;
        WWW info_get = null;
        string url = Config.PHP.GetPickupObjects + "?location=" + MultiplayerController.SaveRoomName;

        print("Getting Pickups - " + url);
        info_get = new WWW(url);
        yield return info_get;

        if (info_get.error != null)
        {
            print("There was an error: " + info_get.error);
        }
        else
        {
            info = info_get.text;
            info = info.Trim();
            if (info.Length == 0)
            {
                print("Returned nothing");
                yield return false;
            }
            else
            {

                print(info);
                string[] lines = info.Split('\n');
                for (int i = 0; i < lines.Length; i++)
                {
                    ParseStringToItem(lines[i], System.Globalization.CultureInfo.InvariantCulture);
                }
            }
        }
    }

    /// <summary>
    /// Item lines hold ID, item name, position, rotation, an integer amount, a durability parsed
    /// with the same format provider, the stored item and a three-part timestamp. Loaded items are
    /// never tossed up and never run local physics.
    /// </summary>
    void ParseStringToItem(string info, IFormatProvider format = null)
    {
        if (string.IsNullOrEmpty(info))
        {
            return;
        }
        try
        {
            string[] split = info.Split(':');
            ulong ID = ulong.Parse(split[0]);
            string item = split[1];
            string[] posString = split[2].Split('|');
            Vector3 pos = new Vector3(float.Parse(posString[0], format), float.Parse(posString[1], format), float.Parse(posString[2], format));
            string[] rotString = split[3].Split('|');
            Quaternion rot = new Quaternion(float.Parse(rotString[0], format), float.Parse(rotString[1], format), float.Parse(rotString[2], format), float.Parse(rotString[3], format));
            int amount = int.Parse(split[4]);
            float durability = float.Parse(split[5], format);
            string storageItem = split[6];
            string timeStamp = split[7] + ":" + split[8] + ":" + split[9];
            InstantiatePersistantItem(ID, item, pos, rot, amount, durability, storageItem, timeStamp, false, false);
        }
        catch (Exception e)
        {
            Debug.Log("FAILED TO PARSE ITEM: " + e);
        }
    }

    #endregion

#region Network Instantiations
    /// <summary>
    /// First loads the prefab from Resources to check that it exists and is buildable, then creates
    /// the same path as a room-owned scene object. After the shared buildable setup, new objects
    /// run OnBuild and the network initialization, while loaded objects restore fragments, variants
    /// and timestamp.
    /// </summary>
    public void InstantiatePersistantStructure(ulong ID, string type, Vector3 pos, Quaternion rot, float frameHealthPercentage, string fragments, string variantIDs, string timeStamp, ulong avatarID, uint colonyID, string ownerName, AvatarFaction faction, string inventory, bool isNewObject)
    {
        StructureObject structure = Resources.Load<StructureObject>("Structures/" + type);
        if (structure == null || !structure.isBuildable)
        {
            Debug.Log("The structure " + type + " either does not exist or is not buildable.");
            return;
        }
        GameObject go = PhotonNetwork.InstantiateSceneObject("Structures/" + type, pos, rot, 0, null);
        StructureObject obj = go.GetComponent<StructureObject>();
        obj.InitializeBuildable(isNewObject, ID, avatarID, colonyID, ownerName, faction, inventory);
        if (isNewObject)
        {
            // OnBuild runs before the new-structure initialization that applies the frame health
            // percentage.
            obj.OnBuild();
            obj.InitializeNewStructureFromNetwork(frameHealthPercentage);
        }
        else
        {
            obj.InitializeLoadedStructureFromDatabase(frameHealthPercentage, fragments, variantIDs, timeStamp);
        }
    }

    public void InstantiatePersistantUtility(ulong ID, string type, Vector3 pos, Quaternion rot, float healthPercentage, string fragments, string variantIDs, string timeStamp, ulong avatarID, uint colonyID, string ownerName, AvatarFaction faction, string inventory, bool isNewObject)
    {
        // Utilities use the StructureObject component and the same new/loaded split as structures,
        // loaded from the "Utilities/" folder.
        StructureObject utility = Resources.Load<StructureObject>("Utilities/" + type);
        if (utility == null || !utility.isBuildable)
        {
            Debug.Log("The utility " + type + " either does not exist or is not buildable.");
            return;
        }
        GameObject go = PhotonNetwork.InstantiateSceneObject("Utilities/" + type, pos, rot, 0, null);
        StructureObject obj = go.GetComponent<StructureObject>();
        obj.InitializeBuildable(isNewObject, ID, avatarID, colonyID, ownerName, faction, inventory);
        if (isNewObject)
        {
            obj.OnBuild();
            obj.InitializeNewStructureFromNetwork(healthPercentage);
        }
        else
        {
            obj.InitializeLoadedStructureFromDatabase(healthPercentage, fragments, variantIDs, timeStamp);
        }
    }

    public void InstantiatePersistantFurnitureObject(ulong ID, string type, Vector3 pos, Quaternion rot, float healthPercentage, int health, ulong avatarID, uint colonyID, string ownerName, AvatarFaction faction, string inventory, bool isNewObject)
    {
        // New furniture takes the health percentage, while loaded furniture takes the integer
        // health read from its saved line.
        Furniture furniture = Resources.Load<Furniture>("Furniture/" + type);
        if (furniture == null || !furniture.isBuildable)
        {
            Debug.Log("The furniture " + type + " either does not exist or is not buildable.");
            return;
        }
        GameObject go = PhotonNetwork.InstantiateSceneObject("Furniture/" + type, pos, rot, 0, null);
        Furniture obj = go.GetComponent<Furniture>();
        obj.InitializeBuildable(isNewObject, ID, avatarID, colonyID, ownerName, faction, inventory);
        if (isNewObject)
        {
            obj.OnBuild();
            obj.InitializeNewFurnitureObjectFromNetwork(healthPercentage);
        }
        else
        {
            obj.InitializeLoadedFurnitureObjectFromDatabase(health);
        }
    }

    public void InstantiatePersistantItem(ulong ID, string item, Vector3 pos, Quaternion rot, int amount, float durability, string storageItem, string timeStamp, bool tossUp, bool runLocalPhysics)
    {
        // Items are validated by name rather than by loading a prefab; every path then uses the
        // database pickup initializer with the given ID and timestamp.
        if (!Item.CanSpawnWorldObject(item))
        {
            Debug.Log("The item " + item + " either does not exist or cannot be spawned as a world object.");
            return;
        }
        GameObject go = PhotonNetwork.InstantiateSceneObject("Items/" + item, pos, rot, 0, null);
        InventoryPickup obj = go.GetComponent<InventoryPickup>();
        obj.InitializeLoadedPickUpFromDatabase(ID, amount, durability, storageItem, timeStamp, tossUp, runLocalPhysics);
    }

    public void InstantiatePersistantVehicle(ulong ID, string type, Vector3 pos, Quaternion rot, ulong avatarID, uint colonyID, string ownerName, AvatarFaction faction, bool isNewObject)
    {
        // The prefab is checked for a VehicleManager, but the spawned object is set up through its
        // DatabaseVehicle component.
        VehicleManager vehicle = Resources.Load<VehicleManager>("Vehicles/" + type);
        if (vehicle == null)
        {
            Debug.Log("The vehicle " + type + " either does not exist or is not setup properly.");
            return;
        }
        GameObject go = PhotonNetwork.InstantiateSceneObject("Vehicles/" + type, pos, rot, 0, null);
        DatabaseVehicle obj = go.GetComponent<DatabaseVehicle>();
        obj.InitializeOwner(ID, avatarID, colonyID, ownerName, faction);
        // Names the object from type, ID and owner; for example, an EscapePod with ID 0 and owner
        // "Pilot" becomes "EscapePod 0 Pilot".
        go.name = type + " " + ID + " " + ownerName;
        if (isNewObject)
        {
            obj.InitializeNewVehicleFromNetwork();
        }
        else
        {
            obj.InitializeLoadedVehicleFromDatabase();
        }
    }

    public void InstantiateDroid(string type, Vector3 pos, Quaternion rot, ulong avatarID, uint colonyID, string ownerName, AvatarFaction faction)
    {
        DroidHealth droid = Resources.Load<DroidHealth>("Droids/" + type);
        if (droid == null)
        {
            Debug.Log("The droid " + type + " either does not exist or is not setup properly.");
            return;
        }
        // Unlike the other persistent objects, droids are created with PhotonNetwork.Instantiate,
        // so the client that calls this owns them.
        GameObject go = PhotonNetwork.Instantiate("Droids/" + type, pos, rot, 0);
        DroidHealth obj = go.GetComponent<DroidHealth>();
        obj.InitializeOwner(avatarID, colonyID, ownerName, faction);
    }
#endregion

    #region Scene Transitions

    public void BeginTransition(string newRoomName, string newSceneName)
    {
        PlayerGUI.Me.SpawnPopupMessage("Transition Start");
        // The next scene is loaded additively, so the current world stays loaded until
        // FinishSceneTransition unloads it.
        UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(newSceneName, UnityEngine.SceneManagement.LoadSceneMode.Additive);
    }

    public void FinishSceneTransition()
    {
        // Removes the player's network sync components and PhotonView so the old player object
        // stops being synchronized before it is replaced.
        Destroy(Player.GameObject.GetComponent<SyncPlayer>());
        Destroy(Player.GameObject.GetComponent<PhotonTransformView>());
        Destroy(Player.GameObject.GetComponent<PhotonAnimatorView>());
        Destroy(Player.GameObject.GetComponent<PhotonView>());

        Transform p1 = World.CurrentWorld.transform.Find("Players");
        Transform p2 = World.PreviousWorld.transform.Find("Players");
        
        // If the camera is parented under the previous world's Players object, it and its position
        // target move to the current world's Players before that world is unloaded. Otherwise they
        // would be destroyed along with it.
        if (ThirdPersonCamera.Me.transform.parent == p2)
        {
            ThirdPersonCamera.Me.transform.parent = p1;
            ThirdPersonCamera.Me.positionTarget.parent = p1;
        }

        // The vehicle is detached for the same reason, so unloading the previous level does not
        // remove it.
        Player.Vehicle.parent = null;

        World.UnloadPreviousLevel();
        CompleteTransition();
    }

    public void CompleteTransition()
    {
        PlayerGUI.Me.SpawnPopupMessage("Complete Transition");
        // Keeps the old player's pose and camera reference, because the old player object is
        // destroyed before the replacement is created.
        Vector3 playerPosition = Player.Transform.position;
        Quaternion playerRotation = Player.Transform.rotation;
        
        ThirdPersonCamera tempCam = ThirdPersonCamera.Me;
        
        Destroy(Player.GameObject);

        GameObject go = PhotonNetwork.Instantiate("PlayerLocal",playerPosition,playerRotation,0);
        // After "PlayerLocal" is instantiated, the camera then held in ThirdPersonCamera.Me is
        // destroyed and Me is set back to the camera cached before it.
        Destroy(ThirdPersonCamera.Me.gameObject);
        ThirdPersonCamera.Me = tempCam;

        go.transform.parent = null;
        ThirdPersonCamera.Me.transform.parent = null;

        // The new player starts inside the kept vehicle, and then the master client refills the
        // new world from the database.
        go.GetComponent<PlayerControl>().StartInVehicle(Player.Vehicle.gameObject);
        StartCoroutine("RepopulateWorld");
    }

    #endregion
    
    /// <summary>
    /// Empty serialization callback: nothing is written to or read from the stream.
    /// </summary>
    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
    }

    /// <summary>
    /// Every peer receives this RPC, but only the master client creates the structure, as a new
    /// object with ID 0 and empty fragments, variants, timestamp and inventory.
    /// </summary>
    [PunRPC]
    public void SendSpawnNewPersistantStructureObject(string type, Vector3 pos, Quaternion rot, float percentage, ulong avatarID, uint colonyID, string ownerName, int faction, PhotonMessageInfo info)
    {
        if (PhotonNetwork.isMasterClient)
        {
            InstantiatePersistantStructure(0, type, pos, rot, percentage, string.Empty, string.Empty, string.Empty, avatarID, colonyID, ownerName, (AvatarFaction)faction, string.Empty, true);
        }
    }

    /// <summary>
    /// Master-only creation of a new utility with ID 0 and empty saved fields.
    /// </summary>
    [PunRPC]
    public void SendSpawnNewPersistantUtilityObject(string type, Vector3 pos, Quaternion rot, float percentage, ulong avatarID, uint colonyID, string ownerName, int faction, PhotonMessageInfo info)
    {
        if (PhotonNetwork.isMasterClient)
        {
            InstantiatePersistantUtility(0, type, pos, rot, percentage, string.Empty, string.Empty, string.Empty, avatarID, colonyID, ownerName, (AvatarFaction)faction, string.Empty, true);
        }
    }

    /// <summary>
    /// Master-only creation of new furniture; the integer health is 0 because new objects use the
    /// percentage instead.
    /// </summary>
    [PunRPC]
    public void SendSpawnNewPersistantFurnitureObject(string type, Vector3 pos, Quaternion rot, float percentage, ulong avatarID, uint colonyID, string ownerName, int faction, PhotonMessageInfo info)
    {
        if (PhotonNetwork.isMasterClient)
        {
            InstantiatePersistantFurnitureObject(0, type, pos, rot, percentage, 0, avatarID, colonyID, ownerName, (AvatarFaction)faction, string.Empty, true);
        }
    }

    /// <summary>
    /// Master-only creation of a new vehicle with ID 0, with the faction cast back from its int
    /// form.
    /// </summary>
    [PunRPC]
    public void SendSpawnNewPersistantVehicle(string type, Vector3 pos, Quaternion rot, ulong avatarID, uint colonyID, string ownerName, int faction, PhotonMessageInfo info)
    {
        if (PhotonNetwork.isMasterClient)
        {
            InstantiatePersistantVehicle(0, type, pos, rot, avatarID, colonyID, ownerName, (AvatarFaction)faction, true);
        }
    }

    /// <summary>
    /// The master client instantiates the droid itself, so on this path the master, not the
    /// requester, owns it.
    /// </summary>
    [PunRPC]
    public void SendSpawnNewDroid(string type, Vector3 pos, Quaternion rot, ulong avatarID, uint colonyID, string ownerName, int faction, PhotonMessageInfo info)
    {
        if (PhotonNetwork.isMasterClient)
        {
            InstantiateDroid(type, pos, rot, avatarID, colonyID, ownerName, (AvatarFaction)faction);
        }
    }


    /// <summary>
    /// Master-only creation of a room-owned item with ID 0 and an empty timestamp, keeping the toss
    /// and local-physics choices from the sender.
    /// </summary>
    [PunRPC]
    public void SendSpawnNewItem(string item, Vector3 pos, Quaternion rot, int amount, float durability, string storageItem, bool tossUp, bool runLocalPhysics)
    {
        if (PhotonNetwork.isMasterClient)
        {
            InstantiatePersistantItem(0, item, pos, rot, amount, durability, storageItem, string.Empty, tossUp, runLocalPhysics);
        }
    }
}
