/*
 * Represents one server entry in a server list. Awake locates child texts and the favourite image
 * by name and reads the favourite flag from PlayerPrefs; Start sets default player counts and
 * calls Refresh, which shows the Photon game version and ping and copies counts from the matching
 * room. SelectRoom swaps the static SelectedServer, tells ServerManager whether this server is a
 * favourite and full, and stores the scene and universe for the later level load.
 */
using UnityEngine;
using UnityEngine.UI;

public class NetworkRoomButton : MonoBehaviour
{
    /// <summary>
    /// Holds at most one button; SelectRoom deselects the current holder before taking over.
    /// </summary>
    public static NetworkRoomButton SelectedServer = null;

    public string displayName = "Server 1";
    public string roomName = "Server1";
    public string sceneName = "Debug_PlanetSurface";


    public Text Text_RoomName;
    public Text Text_GameVersion;
    public Text Text_Players;
    public Text Text_Ping;
    public GameObject FavoriteImg;

    Button m_btn;
    bool m_isFavorite = false;


    public bool debugTestFull = false;


    void Awake()
    {
        m_btn = GetComponent<Button>();
        // Child names must match exactly; a missing child makes Find return null and this line
        // throws.
        Text_RoomName = transform.Find("Text ServerName").GetComponent<Text>();
        Text_GameVersion = transform.Find("Text Build").GetComponent<Text>();
        Text_Players = transform.Find("Text Players").GetComponent<Text>();
        Text_Ping = transform.Find("Text Ping").GetComponent<Text>();
        FavoriteImg = transform.Find("Image Favorite").gameObject;

        LoadFavorite();
    }

    void Start()
    {
        Text_RoomName.text = displayName;

        if (debugTestFull)
        {
            // Fakes a full 12/12 server; GetRoomInfo returns early so the counts are never
            // overwritten.
            m_numPlayers = 12;
            m_numMaxPlayers = 12;
        }
        else
        {
            m_numPlayers = 0;
            m_numMaxPlayers = 12;
        }
        Text_Players.text = m_numPlayers + "/" + m_numMaxPlayers;

        FavoriteImg.SetActive(m_isFavorite);

            Refresh();
    }


    #region NETWORKING
    int m_numPlayers;
    int m_numMaxPlayers;

    public bool isFavorite { get { return m_isFavorite; } }

    public void GetRoomInfo()
    {
        if (debugTestFull) return;

        RoomInfo[] myRoomList = PhotonNetwork.GetRoomList();

        for (int i = 0; i < myRoomList.Length; ++i)
        {
            
            string numListed = myRoomList[i].name;
            // Rooms are named roomName + "_" + sceneName; if none matches, the counts from Start
            // remain.
            if (numListed == roomName + "_" + sceneName)
            {
                m_numPlayers = myRoomList[i].playerCount;
                m_numMaxPlayers = myRoomList[i].maxPlayers;
                Text_Players.text = m_numPlayers + "/" + m_numMaxPlayers;
            }
        }

    }
    #endregion
    #region FAVORITE
    void LoadFavorite()
    {
        // A missing key reads as 0, so servers start out not favourited.
        m_isFavorite = PlayerPrefs.GetInt("ServerFav:" + roomName) == 1 ? true : false;
    }

    void SaveFavorite()
    {
        PlayerPrefs.SetInt("ServerFav:" + roomName, m_isFavorite ? 1 : 0);
    }

    public void ToggleFavorite()
    {
        m_isFavorite = !m_isFavorite;
        ServerManager.Me.UpdateFavorite(m_isFavorite);

        SaveFavorite();

        FavoriteImg.SetActive(m_isFavorite);
    }
    #endregion

    public void Refresh()
    {
        Text_GameVersion.text = PhotonNetwork.gameVersion;
        Text_Ping.text = PhotonNetwork.GetPing().ToString();

        GetRoomInfo();
    }

    /// <summary>
    /// Photon room-list callback; re-reads ping and player counts.
    /// </summary>
    void OnReceivedRoomListUpdate()
    {
        Refresh();
    }

    public void DeactivateSelection()
    {
        SelectedServer = null;
        // The selected button is made non-interactable so it cannot be chosen again.
        m_btn.interactable = true;
    }

    public void ActivateSelection()
    {
        SelectedServer = this;
        m_btn.interactable = false;
    }

    public void SelectRoom()
    {
        if (SelectedServer != null)
        {
            SelectedServer.DeactivateSelection();
        }

        ActivateSelection();

        // Full when players reach the maximum: 12/12 is full, 11/12 is not.
        ServerManager.Me.SelectedNewServer(m_isFavorite, m_numPlayers >= m_numMaxPlayers);

        MainMenu.SceneToLoad = sceneName;
        MultiplayerController.Me.universe = roomName;
    }

}
