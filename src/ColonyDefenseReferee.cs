/*
 * Runs a two-team match. It waits for the expected players to spawn, counts down 3-2-1, then
 * watches structures, deaths and departures to name a winner, and returns to the main menu five
 * seconds after game over. The static name fields say who is expected; PlayerJoined fills six
 * PlayerHealth slots, and CheckReadyStatus starts the countdown once every named slot is filled.
 * Only the PhotonView owner advances waiting and countdown and handles disconnects.
 * OnPhotonSerializeView sends the state to other clients, which replay the matching announcement
 * when their state changes.
 */
using UnityEngine;

public class ColonyDefenseReferee : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so it holds the most recently awakened referee.
    /// </summary>
    public static ColonyDefenseReferee Me;

    /// <summary>
    /// Expected player name per team slot. An empty string marks an unused slot, and the ready,
    /// team-left and base checks all skip such slots.
    /// </summary>
    public static string UNEPlayer1Name = string.Empty;
    public static string UNEPlayer2Name = string.Empty;
    public static string UNEPlayer3Name = string.Empty;
    public static string OutlandersPlayer1Name = string.Empty;
    public static string OutlandersPlayer2Name = string.Empty;
    public static string OutlandersPlayer3Name = string.Empty;

    public AudioClip countDownSound;
    public AudioClip startSound;

    public StructureObject[] uneStructures;
    public StructureObject[] outlanderStructures;

    public PlayerHealth player1UNE;
    public PlayerHealth player2UNE;
    public PlayerHealth player3UNE;
    public PlayerHealth player1Outlander;
    public PlayerHealth player2Outlander;
    public PlayerHealth player3Outlander;

    private PhotonView m_photonView;
    private float startTime { get; set; }
    private float countDownStartTime { get; set; }
    private float endGameTime { get; set; }
    /// <summary>
    /// Seconds after Start that the owner keeps waiting for players before ending the match as
    /// timed out.
    /// </summary>
    public float timeOut = 10f;
    /// <summary>
    /// Sent with the state so receiving clients choose between the timeout message and the winner
    /// message.
    /// </summary>
    private bool m_timedOut = false;
    private AvatarFaction m_winningTeam;

    public GameState gameState;

    public bool canMove
    {
        get
        {
            return gameState == GameState.ACTION;
        }
    }

    /// <summary>
    /// True when no player in the room matches any non-empty UNE name, meaning the whole team is
    /// gone; false at the first match. With all three names empty it is always true.
    /// </summary>
    private bool uneTeamLeft //if any players left in room are in game state
    {
        get
        {
            foreach (var player in PhotonNetwork.playerList)
            {
                if (!string.IsNullOrEmpty(UNEPlayer1Name) && player.name == UNEPlayer1Name)
                    return false;
                if (!string.IsNullOrEmpty(UNEPlayer2Name) && player.name == UNEPlayer2Name)
                    return false;
                if (!string.IsNullOrEmpty(UNEPlayer3Name) && player.name == UNEPlayer3Name)
                    return false;
            }

            return true;
        }
    }

    /// <summary>
    /// Same test as uneTeamLeft, against the three Outlander names.
    /// </summary>
    private bool outlanderTeamLeft //if any players left in room are in game state
    {
        get
        {
            foreach (var player in PhotonNetwork.playerList)
            {
                if (!string.IsNullOrEmpty(OutlandersPlayer1Name) && player.name == OutlandersPlayer1Name)
                    return false;
                if (!string.IsNullOrEmpty(OutlandersPlayer2Name) && player.name == OutlandersPlayer2Name)
                    return false;
                if (!string.IsNullOrEmpty(OutlandersPlayer3Name) && player.name == OutlandersPlayer3Name)
                    return false;
            }

            return true;
        }
    }

    void Awake()
    {
        Me = this;

        m_photonView = GetComponent<PhotonView>();

        gameState = GameState.WAITING;
        m_timedOut = false;
    }

    void Start()
    {
        startTime = Time.time;
    }

    void Update()
    {
        // Each countdown step fires one second after the previous one, because Three, Two and One
        // reset countDownStartTime. Non-owners never advance here; their state arrives through
        // serialization.
        switch (gameState)
        {
            case GameState.WAITING:

                // Example: Start at 2 s with timeOut 10 times out at any frame after 12 s while
                // still WAITING.
                if (m_photonView.isMine && Time.time >  startTime + timeOut)
                    TimedOut();

                break;

            case GameState.THREE:

                if (m_photonView.isMine && Time.time > countDownStartTime + 1f)
                {
                    gameState = GameState.TWO;
                    Two();
                }

                break;

            case GameState.TWO:

                if (m_photonView.isMine && Time.time > countDownStartTime + 1f)
                {
                    gameState = GameState.ONE;
                    One();
                }

                break;

            case GameState.ONE:

                if (m_photonView.isMine && Time.time > countDownStartTime + 1f)
                {
                    gameState = GameState.ACTION;
                    Action();
                }

                break;

            case GameState.GAMEOVER:

                // Runs on every client. With endGameTime 30 it leaves after 35 s, and disabling
                // the component stops repeated ReturnToMainMenu calls.
                if (Time.time > endGameTime + 5f)
                {
                    MultiplayerController.Me.ReturnToMainMenu();
                    enabled = false;
                }

                break;
           
        }
    }

    /// <summary>
    /// Slots are chosen by faction and teamMemberID 1 to 3. Any other ID or faction fills no slot
    /// but still reaches the ready check below.
    /// </summary>
    public void PlayerJoined(PlayerHealth playerHealth)
    {
        print(playerHealth.playerControl.avatarSettings.faction + " " + playerHealth.playerControl.avatarSettings.teamMemberID);

        switch (playerHealth.playerControl.avatarSettings.faction)
        {
            case AvatarFaction.UNE:
                switch (playerHealth.playerControl.avatarSettings.teamMemberID)
                {
                    case 1:
                        player1UNE = playerHealth;
                        break;
                    case 2:
                        player2UNE = playerHealth;
                        break;
                    case 3:
                        player3UNE = playerHealth;
                        break;
                }
                break;

            case AvatarFaction.OUTLANDER:
                switch (playerHealth.playerControl.avatarSettings.teamMemberID)
                {
                    case 1:
                        player1Outlander = playerHealth;
                        break;
                    case 2:
                        player2Outlander = playerHealth;
                        break;
                    case 3:
                        player3Outlander = playerHealth;
                        break;
                }
                break;
        }


        // Only while WAITING; a join after the countdown has begun neither announces nor restarts
        // it.
        if (gameState == GameState.WAITING)
        {
            Narator.Me.Announce("Waiting for other players...");

            if (m_photonView.isMine)
                CheckReadyStatus();
        }
    }
        

    /// <summary>
    /// A slot blocks the start only if a name is expected there and no PlayerHealth has arrived.
    /// With all six names empty, the first join starts the countdown.
    /// </summary>
    private void CheckReadyStatus()
    {
        if(!string.IsNullOrEmpty(UNEPlayer1Name) && player1UNE == null)
            return;
        if (!string.IsNullOrEmpty(UNEPlayer2Name) && player2UNE == null)
            return;
        if (!string.IsNullOrEmpty(UNEPlayer3Name) && player3UNE == null)
            return;
        if (!string.IsNullOrEmpty(OutlandersPlayer1Name) && player1Outlander == null)
            return;
        if (!string.IsNullOrEmpty(OutlandersPlayer2Name) && player2Outlander == null)
            return;
        if (!string.IsNullOrEmpty(OutlandersPlayer3Name) && player3Outlander == null)
            return;

        InitiateCountDown();
    }

    private void TimedOut()
    {
        gameState = GameState.GAMEOVER;

        m_timedOut = true;

        AnnounceTimedOut();
    }

    /// <summary>
    /// Clears the timeout flag so later serialization carries a countdown, not a timeout.
    /// </summary>
    private void InitiateCountDown()
    {
        gameState = GameState.THREE;

        m_timedOut = false;

        Three();
    }

    /// <summary>
    /// On clients this also runs from OnPhotonSerializeView. There the timestamp is unused, since
    /// only the owner's Update advances the countdown.
    /// </summary>
    private void Three()
    {
        countDownStartTime = Time.time;

        Narator.Me.Announce("3");
        PlayerGUI.Me.PlayAudio(countDownSound);
    }

    private void Two()
    {
        countDownStartTime = Time.time;

        Narator.Me.Announce("2");
        PlayerGUI.Me.PlayAudio(countDownSound);
    }

    private void One()
    {
        countDownStartTime = Time.time;

        Narator.Me.Announce("1");
        PlayerGUI.Me.PlayAudio(countDownSound);
    }

    /// <summary>
    /// Unlike the countdown steps, this checks PlayerGUI.Me for null before showing the message and
    /// playing the start sound.
    /// </summary>
    private void Action()
    {
        Narator.Me.Announce(string.Empty);

        if (PlayerGUI.Me != null)
        {
            PlayerGUI.Me.SpawnCenterMessage("START!", string.Empty);

            //play start sound
            PlayerGUI.Me.PlayAudio(startSound);
        }
    }

    public void StructureDestroyed()
    {
        print("Structure Destroyed");
        CheckEndStatus();
    }

    public void PlayerKilled()
    {
        print("Player Killed");

        if (m_photonView.isMine)
            CheckEndStatus();
    }

    /// <summary>
    /// The UNE test runs first, so if an UNE structure is down and the Outlander conditions also
    /// hold in the same call, the Outlanders win. UNE wins only when the present Outlanders' bases
    /// are down and every registered Outlander is dead.
    /// </summary>
    private void CheckEndStatus()
    {
        if (gameState == GameState.GAMEOVER)
        {
            print("Game State alread GAMEOVER");
            return;
        }

        if (UNEStructureDestroyed())
        {
            print("UNE Structure Destroyed -- OUTLANDERS win");

            m_winningTeam = AvatarFaction.OUTLANDER;
                

            gameState = GameState.GAMEOVER;

            AnnounceWinner();
        }
        else if (AllOutlanderBasesDestroyed() && AllOutlanderPlayersDead())
        {

           print("All Outlanders bases for existing players Destroyed -- UNE win");

            m_winningTeam = AvatarFaction.UNE;


            gameState = GameState.GAMEOVER;

            AnnounceWinner();
        }
    }

    /// <summary>
    /// Returns true at the first missing or zero-frame structure; an empty array gives false.
    /// </summary>
    private bool UNEStructureDestroyed()
    {
        foreach (var uneStructure in uneStructures)
        {
            // A destroyed structure has no frame left; the base is a scene object, which the
            // network destroy leaves in place, and even a destroyed one is not null until the
            // frame ends, after StructureDestroyed has asked.
            if (uneStructure == null || uneStructure.frameHealth <= 0)
            {
                return true; //even if one team structure goes down, it is game over
            }
        }

        return false;
    }

    /// <summary>
    /// outlanderStructures is indexed by slot: 0 for player 1, 1 for player 2, 2 for player 3. A
    /// base counts only while its owner is still in the room, so with no Outlander present this
    /// returns true.
    /// </summary>
    private bool AllOutlanderBasesDestroyed()
    {

        bool player1Exists = false;
        bool player2Exists = false;
        bool player3Exists = false;

        // The else-if chain assigns each room player to at most one slot, testing slot 1's name
        // first.
        foreach (var player in PhotonNetwork.playerList)
        {
            if (!string.IsNullOrEmpty(OutlandersPlayer1Name) && player.name == OutlandersPlayer1Name)
                player1Exists = true;
            else if (!string.IsNullOrEmpty(OutlandersPlayer2Name) && player.name == OutlandersPlayer2Name)
                player2Exists = true;
            else if (!string.IsNullOrEmpty(OutlandersPlayer3Name) && player.name == OutlandersPlayer3Name)
                player3Exists = true;

        }

        if (player1Exists && outlanderStructures[0] != null && outlanderStructures[0].frameHealth > 0)
            return false;
        if (player2Exists && outlanderStructures[1] != null && outlanderStructures[1].frameHealth > 0)
            return false;
        if (player3Exists && outlanderStructures[2] != null && outlanderStructures[2].frameHealth > 0)
            return false;

        return true;
    }

    /// <summary>
    /// Slots never filled count as dead, so with no Outlander registered this returns true.
    /// </summary>
    private bool AllOutlanderPlayersDead()
    {
        if (player1Outlander != null && player1Outlander.isDead == false)
            return false;

        if (player2Outlander != null && player2Outlander.isDead == false)
            return false;

        if (player3Outlander != null && player3Outlander.isDead == false)
            return false;

        return true;
    }

    /// <summary>
    /// Records endGameTime, which the GAMEOVER branch of Update measures its five-second wait from.
    /// </summary>
    private void AnnounceWinner()
    {
        switch (m_winningTeam)
        {
            case AvatarFaction.UNE : Narator.Me.Announce("U.N.E. Win!"); break;
            case AvatarFaction.OUTLANDER : Narator.Me.Announce("Outlanders Win!"); break;
        }

        endGameTime = Time.time;
    }

    private void AnnounceTimedOut()
    {
        Narator.Me.Announce("Other players took to long to join");

        endGameTime = Time.time;
    }

    /// <summary>
    /// Only the owner decides, and not once the game is over. The UNE check comes first, so if both
    /// teams appear gone, the Outlanders win.
    /// </summary>
    public void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
    {
        print("Player Left Lobby: " + otherPlayer.name);

        if (m_photonView.isMine)
        {
            if (gameState == GameState.GAMEOVER) {return;}

            if (uneTeamLeft)
            {
                m_winningTeam = AvatarFaction.OUTLANDER;

                gameState = GameState.GAMEOVER;

                AnnounceWinner();
            }
            else if (outlanderTeamLeft)
            {
                m_winningTeam = AvatarFaction.UNE;

                gameState = GameState.GAMEOVER;

                AnnounceWinner();
            }
        }

    }

    /// <summary>
    /// Writes state as int, then the timeout flag, then the winning team; the reader pulls them in
    /// the same order.
    /// </summary>
    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.isWriting)
        {
            stream.SendNext((int)gameState);
            stream.SendNext(m_timedOut);
            stream.SendNext(m_winningTeam);
        }
        else
        {
            var state = (GameState)(int)stream.ReceiveNext();
            m_timedOut = (bool)stream.ReceiveNext();
            m_winningTeam = (AvatarFaction)(int)stream.ReceiveNext();
            
                // The incoming state is compared with the current one before assignment, so each
                // announcement plays once per change. WAITING has no case and only sets the state.
                switch (state)
                {

                    case GameState.THREE:

                        if (gameState != GameState.THREE)
                            Three();

                        break;

                    case GameState.TWO:

                        if (gameState != GameState.TWO)
                            Two();

                        break;

                    case GameState.ONE:

                        if (gameState != GameState.ONE)
                            One();

                        break;

                    case GameState.ACTION:

                        if (gameState != GameState.ACTION)
                            Action();

                        break;

                    case GameState.GAMEOVER:

                        if (gameState != GameState.GAMEOVER)
                        {
                            if (m_timedOut)
                                AnnounceTimedOut();
                            else
                                AnnounceWinner();
                        }

                        break;

                }

            

            // Assigned after the switch so the comparisons above still see the previous state.
            gameState = state;
        }
    }

    /// <summary>
    /// The integer values are what OnPhotonSerializeView sends and reads back.
    /// </summary>
    public enum GameState
    {
        WAITING = 0,
        THREE = 1,
        TWO = 2,
        ONE = 3,
        ACTION = 4,
        GAMEOVER = 5
    }
}
