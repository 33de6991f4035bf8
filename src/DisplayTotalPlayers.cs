/*
 * Fills this object's Text with a placeholder at start, a fixed label on master connection, and,
 * after joining a lobby, the online player count.
 */
using UnityEngine;
using UnityEngine.UI;

public class DisplayTotalPlayers : MonoBehaviour
{
    public int playerCount = 0;

	// Use this for initialization
	private void Start ()
    {
        GetComponent<Text>().text = "Accessing Players....";
	}

    public void OnJoinedLobby()
    {        
        // Starts at once, then repeats every 5 seconds; the method is found by its name string.
        InvokeRepeating("ShowPlayerCount", 0f, 5f);
    }

    private void OnConnectedToMaster()
    {
        GetComponent<Text>().text = "Offline Mode";
    }

    public void ShowPlayerCount()
    {
        GetComponent<Text>().text = PhotonNetwork.countOfPlayers + " Players Online";
    }
}
