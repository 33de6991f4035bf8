/*
 * Keeps the server list ordered with favorites first and drives the Join and Favorite buttons for
 * the selected NetworkRoomButton. Start gathers every button under serverListContainer and puts
 * favorites ahead of the rest. Re-parenting each one in list order makes the layout follow that
 * order. Toggling a favorite moves the selected server to the front, or to the first non-favorite
 * position, and then re-parents the whole list.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;


public class ServerManager : MonoBehaviour {
    /// <summary>
    /// Set in Awake so other components can reach the instance; the last instance to wake is the
    /// one stored.
    /// </summary>
    public static ServerManager Me;

	public Color inactiveTextColor = Color.gray;

    public GameObject serverListContainer;
    public Button Btn_Join;
	public Text Text_Join;
    public Button Btn_Favorite;
	public Text Text_Favorite;

	/// <summary>
	/// Favorites come first, then the others, each group keeping hierarchy order.
	/// </summary>
	List<NetworkRoomButton> m_serverList = new List<NetworkRoomButton>();

    void Awake() {
        Me = this;
    }

	void Start(){
		NetworkRoomButton[] allServers = serverListContainer.GetComponentsInChildren<NetworkRoomButton>();

		for(int i = 0; i < allServers.Length; i++){
			if(allServers[i].isFavorite)
				m_serverList.Add(allServers[i]);
		}

		for(int i = 0; i < allServers.Length; i++){
			if(!m_serverList.Contains(allServers[i]))
				m_serverList.Add(allServers[i]);
		}

		RepositionServerList();
	}

	void OnEnable(){
		if(NetworkRoomButton.SelectedServer != null){
			NetworkRoomButton.SelectedServer.DeactivateSelection();
		}

		// Buttons start disabled and grey until SelectedNewServer reports a selection.
		Btn_Join.interactable = false;
		Text_Join.color = inactiveTextColor;
		Btn_Favorite.interactable = false;
		Text_Favorite.color = inactiveTextColor;
	}

	private void RepositionServerList(){
		for(int i = 0; i < m_serverList.Count; i++){
			// Detaching and reattaching moves each child to the end of the sibling list, so after
			// the loop the sibling order matches m_serverList.
			m_serverList[i].transform.SetParent(null,true);
			m_serverList[i].transform.SetParent(serverListContainer.transform);
		}
	}

	void UpdateServerPositions(NetworkRoomButton changedServer){
		m_serverList.Remove(changedServer);

		if(changedServer.isFavorite){
			m_serverList.Insert(0,changedServer);
		}
		else{
			// An unfavorited server goes just before the first non-favorite; if every other server
			// is a favorite, it is appended at the end below.
			for(int i = 0; i < m_serverList.Count; i++){
				if(!m_serverList[i].isFavorite){
					m_serverList.Insert(i,changedServer);
					break;
				}
			}

			if(!m_serverList.Contains(changedServer))
				m_serverList.Add(changedServer);
		}
		
		RepositionServerList();
	}

	public void SelectedNewServer(bool isFavorited, bool isFull){
		// A full server can be selected and favorited but not joined.
		Btn_Join.interactable = !isFull;
		Btn_Favorite.interactable = true;

		Text_Join.color = isFull ? inactiveTextColor : Color.white;
		Text_Favorite.color = Color.white;

		UpdateFavorite(isFavorited);
	}

	public void UpdateFavorite(bool isFavorited){
		if(isFavorited){
			Text_Favorite.text = "Unfavorite";
		}
		else{
			Text_Favorite.text = "Favorite";
		}
	}

	public void RefreshServers(){
		// Sends Refresh to every component under the container.
		serverListContainer.BroadcastMessage("Refresh");
	}

	public void ToggleFavorite(){
		if(NetworkRoomButton.SelectedServer != null){
			NetworkRoomButton.SelectedServer.ToggleFavorite();
		}

		UpdateServerPositions(NetworkRoomButton.SelectedServer);
	}
}
