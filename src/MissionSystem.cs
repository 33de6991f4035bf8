/*
 * Tracks an ordered list of missions loaded from a text resource, shows the current one, and
 * advances when a mission is completed or skipped. Progress lives in each Mission's completed
 * flag, is mirrored in the static PreviousProgress array, and is saved to the player profile as a
 * pipe-separated string. Start picks the mission set and progress; then ActivateNextMission
 * chooses the first uncompleted mission, saves, updates the text and sends that mission's start
 * messages. When no mission remains, it clears the saved log and hides itself. Scavenge missions
 * are checked against the inventory 3 s after they activate.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class MissionSystem : MonoBehaviour {

    public static MissionSystem Me;

    /// <summary>
    /// Static, so it outlives this component; the crash-site path reuses it when it is non-null,
    /// and ActivateNextMission resets it to null once every mission is complete.
    /// </summary>
    public static bool[] PreviousProgress;

    public Text textCurrentMission;
    public GameObject menuDetailsPanel;
    public Text textMissionDetails;
    public GameObject additionalInfo;
    public Text textAdditionalInfo;

    public AudioClip missionCompleteAudioClip;
    public AudioClip allMissionsCompleteAudioClip;

    /// <summary>
    /// Serialized for the Inspector, but LoadMissions replaces the list with instances built by
    /// ParseMission.
    /// </summary>
    [System.Serializable]
    public class Mission {
        [Header("Description")]
        public string key;
        public string description;
        public string detailDescription;
        public int xpBonus = 0;

        [Header("Scavenge Details")]
        public BuildableObject buildable;

        [Header("On Start Messages")]
        public string messageToPlayer;
        public string messageToGod;

        [Header("Runtime")]
        public bool completed = false;

        /// <summary>
        /// Both strings are method names passed to SendMessage; a null or empty string skips that
        /// call.
        /// </summary>
        public void OnActivate() {
            if (!string.IsNullOrEmpty( messageToPlayer )) {
                PlayerControl.Me.SendMessage( messageToPlayer );
            }
            if (!string.IsNullOrEmpty( messageToGod )) {
                God.Me.SendMessage( messageToGod );
            }
        }
    }

    public List<Mission> missions;
    public int currentMissionIdx = 0;
    public bool isActive { get { return gameObject.activeSelf; } }
    /// <summary>
    /// A mission counts as scavenge when a BuildableObject was loaded for it.
    /// </summary>
    public bool isCurrentMissionScavenge { get { return missions[currentMissionIdx].buildable != null; } }
    bool detailPreference { get; set; }

    /// <summary>
    /// One line per mission, e.g. "[x] First\n[ ] Second\n".
    /// </summary>
    string allMissionsStatusString {
        get {
            string status = string.Empty;
            foreach (Mission mission in missions) {
                status += mission.completed ? "[x] " : "[ ] ";
                status += mission.description + "\n";
            }
            return status;
        }
    }

    string missionSetName = string.Empty;

    /// <summary>
    /// Only the locally owned copy stays; every other copy is destroyed.
    /// </summary>
    void Awake() {
        if (GetComponentInParent<PhotonView>().isMine) {
            Me = this;
            detailPreference = false;
            DeactivateDetails();
        } else {
            Destroy( gameObject );
        }
    }

    public void ReactivateDetails() {
        if (menuDetailsPanel != null) {
            menuDetailsPanel.SetActive( detailPreference );
        }
    }
    public void DeactivateDetails() {
        if (menuDetailsPanel != null) {
            menuDetailsPanel.SetActive( false );
        }
    }

    void Start() {
        // Three cases: crash-site entry always loads the startup set, otherwise a saved log is
        // restored, and otherwise the system is hidden.
        if (God.Me.enterAtCrashSite) {
            missionSetName = "Missions/Startup";
            LoadMissions( missionSetName );

            if (PreviousProgress == null) {
                PreviousProgress = new bool[missions.Count];
                for (int i=0; i<PreviousProgress.Length; i++) {
                    PreviousProgress[i] = false;
                }
            } else {
                // Copies in-memory progress back; PreviousProgress must not have more entries than
                // the loaded set has missions.
                for (int i=0; i<PreviousProgress.Length; i++) {
                    missions[i].completed = PreviousProgress[i];
                }
            }

            ActivateNextMission();
        } else if (UserStats.PlayerAvatar.profile.hasSavedMission) {
            try {
                
                // The log is the set name followed by one 0/1 flag per mission, e.g.
                // "Missions/Startup|1|0" marks mission 0 done and mission 1 open. Any failure,
                // including more flags than missions, is logged and hides the system.
                string[] splitMission = UserStats.PlayerAvatar.profile.missionLog.Split('|');

                missionSetName = splitMission[0];
                LoadMissions( missionSetName );

                // Sized to missions.Count, so flags missing at the end of the log stay false.
                PreviousProgress = new bool[missions.Count];
                for (int i=0; i<splitMission.Length-1; i++) {
                    missions[i].completed = splitMission[i+1] == "1";
                    PreviousProgress[i] = missions[i].completed;
                }
                
                ActivateNextMission();
            } catch (System.Exception e) {
                Debug.LogError( "Failed to parse mission log: "+e );
                gameObject.SetActive( false );
            }
        } else {
            gameObject.SetActive( false );
        }
    }

    /// <summary>
    /// A missing resource returns before clearing, which leaves the current list in place. A record
    /// is a block of trimmed non-blank lines; every blank line and the final line end a record and
    /// pass it to ParseMission. For example, "Key:a", "Description:A", "", "Key:b" yields two
    /// missions.
    /// </summary>
    public void LoadMissions(string missionSet) {
        TextAsset missionText = Resources.Load( missionSet ) as TextAsset;
        if (missionText == null) {
            return;
        }
        missions.Clear();
        string text = missionText.text;

        string[] allLines = text.Split( '\n' );

        List<string> linesForRecords = new List<string>();

        for (int i=0; i<allLines.Length; i++) {
            if (!string.IsNullOrEmpty( allLines[i].Trim() )) {
                linesForRecords.Add( allLines[i].Trim() );
                // Not continuing on the last line lets a final record with no trailing blank line
                // still be parsed.
                if (i<allLines.Length-1)
                    continue;
            }

            ParseMission( linesForRecords );
            linesForRecords.Clear();
        }
    }

    /// <summary>
    /// A set named "S" with completion [true,false,false] saves as "S|1|0|0".
    /// </summary>
    void SaveCurrentMissionProgress() {
        string missionLog = missionSetName+"|";
        for (int i=0; i<missions.Count; i++) {
            missionLog += missions[i].completed ? "1" : "0";
            if (i < missions.Count-1)
                missionLog += "|";
        }
        UserStats.PlayerAvatar.profile.missionLog = missionLog;
        PlayerInventory.Me.UpdateProfileOnChange( null );
    }

    void ClearCurrentMissionProgress() {
        UserStats.PlayerAvatar.profile.missionLog = string.Empty;
        PlayerInventory.Me.UpdateProfileOnChange( null );
    }

    /// <summary>
    /// Each line is split on ':', and only the piece after the first colon, up to any second colon
    /// and untrimmed, is kept, so "Key: a" stores " a". Unknown keys are ignored, XP must parse as
    /// an int or this throws, and Buildable loads a BuildableObject from Resources by path.
    /// </summary>
    void ParseMission(List<string> parms) {
        Mission newMission = new Mission();
        foreach (string params_ in parms) {
            string[] keyval = params_.Split(':');
            switch (keyval[0]) {
                case "Key": {
                    newMission.key = keyval[1];
                } break;
                case "Description": {
                    newMission.description = keyval[1];
                } break;
                case "Detail": {
                    newMission.detailDescription = keyval[1];
                } break;
                case "XP": {
                    newMission.xpBonus = int.Parse( keyval[1] );
                } break;
                case "Player": {
                    newMission.messageToPlayer = keyval[1];
                } break;
                case "God": {
                    newMission.messageToGod = keyval[1];
                } break;
                case "Buildable": {
                    newMission.buildable = Resources.Load<BuildableObject>( keyval[1] );
                } break;
            }
        }
        missions.Add( newMission );
    }

    void Update() {
        if (!PlayerGUI.IsInMenu && !ChatPanel.IsChatActive)
            GetInput();
    }

    void GetInput() {
        // M toggles the details panel; Q skips the current mission only while that panel is shown.
        if (Input.GetKeyDown( KeyCode.M )) {
            ToggleMenuDetails();
        } else if (menuDetailsPanel.activeSelf) {
            if (Input.GetKeyDown( KeyCode.Q )) {
                SkipMission();
            }
        }
    }

    void ToggleMenuDetails() {
        detailPreference = !detailPreference;
        menuDetailsPanel.SetActive( detailPreference );
    }

    /// <summary>
    /// Marks the mission complete without granting XP, unlike OnCompleteMission; skippedIdx keeps
    /// the old index because ActivateNextMission overwrites currentMissionIdx.
    /// </summary>
    void SkipMission() {
        int skippedIdx = currentMissionIdx;
        missions[currentMissionIdx].completed = true;
        PreviousProgress[currentMissionIdx] = true;
        
        if (ActivateNextMission()) {
            PlayerGUI.Me.SpawnCenterMessage( "Mission Complete", missions[skippedIdx].description );
            PlayerGUI.Me.PlayAudio( missionCompleteAudioClip );

            if (isCurrentMissionScavenge) {
                Invoke( "TestScavengedMaterials", 3f );
            }
        } else {
            PlayerGUI.Me.SpawnCenterMessage( "All Missions Completed", "Good Luck" );
            PlayerGUI.Me.PlayAudio( allMissionsCompleteAudioClip );
        }
    }

    /// <summary>
    /// Scans from the start of the list, not from the current mission, so missions can be completed
    /// out of order. It returns false with the index at -1 when every mission is done.
    /// </summary>
    bool ActivateNextMission() {
        currentMissionIdx = -1;
        for (int i=0; i<missions.Count; i++) {
            if (!missions[i].completed) {
                currentMissionIdx = i;
                break;
            }
        }
        if (currentMissionIdx == -1) {
            ClearCurrentMissionProgress();

            gameObject.SetActive( false );
            menuDetailsPanel.SetActive( false );
            // Null lets a later crash-site Start allocate fresh progress.
            PreviousProgress = null;
            return false;
        }
        // Saving on every activation keeps the profile log in step with the completed flags.
        SaveCurrentMissionProgress();
        
        UpdateMissionText();
        additionalInfo.SetActive( false );
        textAdditionalInfo.text = string.Empty;

        missions[currentMissionIdx].OnActivate();

        return true;
    }

    void UpdateMissionText() {
        textMissionDetails.text = missions[currentMissionIdx].detailDescription;
        textCurrentMission.text = missions[currentMissionIdx].description;
    }

    public void UpdateAdditionalInfo( string msg ) {
        additionalInfo.SetActive( true );
        textAdditionalInfo.text = msg;
    }

    /// <summary>
    /// Passes a copy of the buildable's build requirements to HasBuildRequirement and completes the
    /// mission by its key when that returns true.
    /// </summary>
    public void TestScavengedMaterials() {
        if (!isCurrentMissionScavenge)
            return;
        

        if (PlayerInventory.Me.HasBuildRequirement( ItemPair.CopyArray( missions[currentMissionIdx].buildable.build ), false, "Not enough minerals" )) {
            // stuff found
            OnCompleteMission( missions[currentMissionIdx].key );
        }
    }

    /// <summary>
    /// Only the first mission with a matching key is considered; a repeat call for a mission
    /// already completed does nothing. XP is granted before the next mission activates.
    /// </summary>
    public void OnCompleteMission( string missionKey ) {
        for (int i=0; i<missions.Count; i++) {
            if (missions[i].key == missionKey) {
                if (!missions[i].completed) {
                    missions[i].completed = true;
                    PreviousProgress[i] = true;

                    PlayerXP.AddXP( missions[i].xpBonus );

                    if (ActivateNextMission()) {
                        PlayerGUI.Me.SpawnCenterMessage( "Mission Complete", missions[i].description );
                        PlayerGUI.Me.PlayAudio( missionCompleteAudioClip );

                        if (isCurrentMissionScavenge) {
                            Invoke( "TestScavengedMaterials", 3f );
                        }
                    } else {
                        PlayerGUI.Me.SpawnCenterMessage( "All Missions Completed", "Good Luck" );
                        PlayerGUI.Me.PlayAudio( allMissionsCompleteAudioClip );
                    }
                }
                break;
            }
        }
    }
}
