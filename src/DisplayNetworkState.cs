/*
 * Each frame, writes Photon's detailed connection state into a UI text and, when enabled, appends
 * the current room's player count.
 */
using UnityEngine;
using UnityEngine.UI;

public class DisplayNetworkState : MonoBehaviour
{
    public Text Text_Debug;
    public bool displayPlayersInRoom = false;

	// Update is called once per frame
	private void Update ()
    {
        Text_Debug.text = PhotonNetwork.connectionStateDetailed.ToString();
        if (displayPlayersInRoom)
        {
            int players = PhotonNetwork.room.playerCount;
            // Exactly one player gets the singular wording; zero or more than one gets the plural.
            if (players == 1)
            {
                Text_Debug.text += " | " + players.ToString() + " Player In Universe";
            }
            else
            {
                Text_Debug.text += " | " + players.ToString() + " Players In Universe";
            }
        }
	}
}
