/*
 * Fills one row of a private-server list from a PrivateServerInfo and live Photon room data, and
 * passes clicks on the row back to the owning PrivateServerManager. Set must run first, because
 * GetRoomInfo and OnSelectServer both read serverInfo and serverManager.
 */
using UnityEngine;
using UnityEngine.UI;

public class PrivateServerButton : MonoBehaviour
{
    public Text textUniverseName;
    public Text textCreator;
    public Text textPlayers;
    public Text textGameVersion;
    public Text textPing;

    public PrivateServerManager serverManager;
    public PrivateServerInfo serverInfo;

    public void Set(PrivateServerManager manager, PrivateServerInfo newServerInfo)
    {
        serverManager = manager;
        serverInfo = newServerInfo;

        textUniverseName.text = serverInfo.universeName;
        textCreator.text = serverInfo.ownerName;

        GetRoomInfo();
    }

    public void GetRoomInfo()
    {
        textGameVersion.text = PhotonNetwork.gameVersion;
        textPing.text = PhotonNetwork.GetPing().ToString();

        RoomInfo[] roomList = PhotonNetwork.GetRoomList();
        for (int i = 0; i < roomList.Length; ++i)
        {
            // A room matches when the text before its first '_' equals the universe name, so room
            // "Alpha_2" counts for universe "Alpha". Only the first match is used.
            if (roomList[i].name.Split('_')[0] == serverInfo.universeName)
            {
                // Capacity is one more than the invite count, so 3 invited with 2 in the room
                // shows "2/4".
                textPlayers.text = roomList[i].playerCount + "/" + (serverInfo.playersInvited + 1);
                return;
            }
        }
        textPlayers.text = "0/"+ (serverInfo.playersInvited + 1);
    }

    void OnReceivedRoomListUpdate()
    {
        GetRoomInfo();
    }

    public void OnSelectServer()
    {
        print("Selected " + serverInfo.universeName);
        MultiplayerController.Me.universe = serverInfo.universeName;

        serverManager.OnSelectServer(this);
    }
}
