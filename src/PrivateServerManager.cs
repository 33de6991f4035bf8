/*
 * Drives the private-universe screen, which has three panels (server list, universe options and
 * invite friends), and each Activate method shows one and hides the other two. Requests go through
 * databaseInterface with callbacks. Loading the list chains two requests, first the user's own
 * universe and then invited universes, and the loader hides only after both finish.
 * serverSelection is shared state: the invite, uninvite, update and delete paths read its universe
 * ID, and when it is null the options panel goes into create mode. The friend panel is rebuilt
 * from the Steam friends list, and the invited-players callback then moves the matching buttons
 * into the invited container.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Steamworks;

public class PrivateServerManager : MonoBehaviour
{
	public PrivateServerDatabaseInterface databaseInterface;
	
	[Header("Panels")]
	public GameObject serverList;
	public UniverseOptionsManager universeOptions;
	public GameObject inviteFriends;

	[Header("Server List")]
	public GameObject serverLoader;
	public Transform contentContainer;
	public PrivateServerButton privateServerButtonPrefab;
	public GameObject serverCursor;
	public Button buttonAction;
	public Text textActionButton;
	public Button buttonJoin;
	
	[Header("Universe Options")]
	public Button deleteButton;
	public Button inviteButton;
	public Button updateButton;
	public Text updateButtonText;

	[Header("Invite Friends")]
	public GameObject friendLoader;
	public Transform friendContainer;
    public GameObject inviteLoader;
	public Transform inviteContainer;
	public PlayerInviteButton playerInviteButtonPrefab;
	public GameObject playerCursor;
	public Button invitePlayerButton;
	public Button uninvitePlayerButton;
	
	/// <summary>
	/// Keeps the GameObjects of the spawned server buttons so that DestroyOldServerList can remove
	/// them when the list reloads.
	/// </summary>
	private List<GameObject> serverButtons = new List<GameObject>();
	/// <summary>
	/// Keeps components rather than GameObjects so that GetExistingButton can match buttons by
	/// playerInfo.userID.
	/// </summary>
	private List<PlayerInviteButton> friendButtons = new List<PlayerInviteButton>();
	/// <summary>
	/// Null means no universe is selected, and the options panel, Back button and Update button all
	/// treat that as creating a new universe.
	/// </summary>
	private PrivateServerButton serverSelection;
	private PlayerInviteButton playerSelection;
	private string inviteeUsername
	{
		get;
		set;
	}
	
	/// <summary>
	/// The list is rebuilt from the database every time the object is enabled, so nothing from an
	/// earlier visit is kept.
	/// </summary>
	void OnEnable()
	{
		ReloadServerList();
	}
	
	void OnCompleteRetrievePrivateUniverse(PrivateServerInfo info)
	{
		// A null result means the user owns no universe, so the action button is enabled and
		// labelled Create.
		if(info != null)
		{
			AddNewServerButton(info);
		}
		else
		{
			buttonAction.interactable	= true;
			textActionButton.text		= "Create";
		}
		// Invited universes are requested only after the own universe is handled. The own
		// universe's button is therefore parented first and comes before the invited ones among
		// the container's children.
		databaseInterface.GetInvitedUniverseList(new OnCompleteLoadInvitedServers(OnCompleteRetrieveInvitedUniverses));
	}
	
	void OnCompleteRetrieveInvitedUniverses(List<PrivateServerInfo> servers)
	{
		if(servers != null)
		{
			foreach(PrivateServerInfo server in servers)
			{
				if(server != null)
				{
					AddNewServerButton(server);
				}
			}
		}
		// The loader that ReloadServerList shows is hidden only here, at the end of the two
		// chained requests, and it is hidden even when servers is null.
		serverLoader.gameObject.SetActive(false);
	}
	
	void OnCompleteCreatePrivateUniverse(PrivateServerInfo info)
	{
		if(info != null)
		{
			// The selection is set before the invite panel opens because
			// ActivateInviteFriendsPanel reads serverSelection's universe ID.
			serverSelection = AddNewServerButton(info);
			ActivateInviteFriendsPanel();
		}
	}
	
	void OnCompleteLoadInvitedPlayers(List<PlayerInviteInfo> friends)
	{
		if(friends != null)
		{
			foreach(PlayerInviteInfo friend in friends)
			{
				if(friend != null)
				{
					print("Added friend " + friend.userID + " -- " + friend.userName);
					// An invited player who is also a Steam friend reuses that friend's button,
					// matched by user ID. Any other invited player gets a new button. Either way
					// the button ends up in the invited container.
					PlayerInviteButton button = GetExistingButton(friend);
					if(button == null)
					{
						button = AddNewFriendButton(friend);
					}
					MoveToInvitedList(button);
				}
			}
		}
		// Both loaders that ResetFriendList shows are hidden here, even when friends is null and
		// no button moves.
		friendLoader.gameObject.SetActive(false);
		inviteLoader.gameObject.SetActive(false);
	}
	
	void OnCompleteSendInvite(bool success)
	{
		if(success)
		{
			// On success the whole friend panel is rebuilt and the invited players are fetched
			// again, so the new invitee appears in the invited list.
			ActivateInviteFriendsPanel();
		}
	}
	
	void OnCompleteUpdateUniverse(bool success)
	{
		if(success)
		{
			// The same handler also answers the delete request.
			MainMenu.Me.BringInServer();
		}
	}
	
	public void OnSelectServer(PrivateServerButton selection)
	{
		serverSelection				= selection;
		universeOptions.InitializeSettings(serverSelection.serverInfo);
		buttonAction.interactable	= true;
		buttonJoin.interactable		= true;
		serverCursor.SetActive(true);
		// The cursor becomes a child of the selected button, with its offset and size reset
		// relative to it, so it follows that button in the layout.
		serverCursor.transform.SetParent(serverSelection.transform);
		serverCursor.transform.localPosition 				= Vector3.zero;
		serverCursor.transform.localScale 					= Vector3.one;
		serverCursor.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
		
		// Ownership is decided by comparing the owner's name with the current username, and the
		// same comparison decides in ActivateUniverseOptionsPanel whether the owner buttons are
		// shown.
		if(serverSelection.serverInfo.ownerName == UserStats.Username)
		{
			textActionButton.text = "Customize";
		}
		else
		{
			textActionButton.text = "View Rules";
		}
	}
	
	public void OnInvitePlayer()
	{
		if(playerSelection == null)
		{
			MainMenu.Me.ShowWarning("Please select the user that you would like to invite");
		}
		else
		{
			databaseInterface.SendInviteToUniverse(serverSelection.serverInfo.universeID, playerSelection.playerInfo.userID, new OnCompleteInviteToUniverse(OnCompleteSendInvite));
		}
	}
	
	public void OnSelectPlayer(PlayerInviteButton selection)
	{
		playerSelection = selection;
		playerCursor.SetActive(true);
		playerCursor.transform.SetParent(playerSelection.transform);
		playerCursor.transform.localPosition 				= Vector3.zero;
		playerCursor.transform.localScale 					= Vector3.one;
		playerCursor.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
		
		// The container that holds the button shows whether the player is already invited: a
		// button under friendContainer has not been invited yet.
		if(playerSelection.transform.IsChildOf(friendContainer))
		{
			// Invite is enabled only while fewer than five buttons sit in the invited container.
			if(inviteContainer.childCount < 5)
			{
				invitePlayerButton.interactable			= true;
			}
			uninvitePlayerButton.interactable			= false;
		}
		else
		{
			invitePlayerButton.interactable				= false;
			uninvitePlayerButton.interactable			= true;
		}
	}
	
	public void OnUninvitePlayer()
	{
		if(playerSelection == null)
		{
			MainMenu.Me.ShowWarning("Please select the user that you would like to uninvite");
		}
		else
		{
			// ConfirmUninvitePlayer is passed by name as a string, so renaming that method breaks
			// this confirmation.
			MainMenu.Me.confirmBoxManager.Activate(	this.gameObject,
													"ConfirmUninvitePlayer",
													string.Empty,
													"Are you sure you want to uninvite " + playerSelection.playerInfo.userName + " from " + serverSelection.serverInfo.universeName + "?",
													"Yes",
													"No");
		}
	}
	
	public void ConfirmUninvitePlayer()
	{
		// The request reads playerSelection before ResetFriendList clears it, so these two lines
		// cannot be swapped. The reply goes to the same handler that places invited players.
		databaseInterface.UninvitePlayerToUniverse(serverSelection.serverInfo.universeID, playerSelection.playerInfo.userID, new OnCompleteUninvitePlayerFromUniverse(OnCompleteLoadInvitedPlayers));
		ResetFriendList();
	}
	
	public void ReloadServerList()
	{
		ActivateServerListPanel();
		
		// Old buttons are removed before the loader shows. Action and Join stay disabled until a
		// universe is created or selected.
		DestroyOldServerList();
		serverLoader.gameObject.SetActive(true);
		buttonAction.interactable	= false;
		buttonJoin.interactable		= false;
		
		databaseInterface.GetPrivateUniverse(new OnCompleteLoadPrivateServer(OnCompleteRetrievePrivateUniverse));
	}
	
	public void ActivateServerListPanel()
	{
		serverList.SetActive(true);
		universeOptions.gameObject.SetActive(false);
		inviteFriends.SetActive(false);
	}
	
	public void ActivateUniverseOptionsPanel()
	{
		serverList.SetActive(false);
		universeOptions.gameObject.SetActive(true);
		inviteFriends.SetActive(false);
		
		// With no selection the panel opens in create mode: default settings, no Delete or Invite
		// button, and the update button labelled Create.
		if(serverSelection == null)
		{
			universeOptions.InitializeSettings(null);
			deleteButton.gameObject.SetActive(false);
			inviteButton.gameObject.SetActive(false);
			updateButtonText.text = "Create";
		}
		else
		{
			// A non-owner sees the settings with all three owner buttons hidden.
			if(serverSelection.serverInfo.ownerName != UserStats.Username)
			{
				deleteButton.gameObject.SetActive(false);
				inviteButton.gameObject.SetActive(false);
				updateButton.gameObject.SetActive(false);
			}
			else
			{
				deleteButton.gameObject.SetActive(true);
				inviteButton.gameObject.SetActive(true);
				updateButton.gameObject.SetActive(true);
				updateButtonText.text = "Update";
			}
		}
	}

	public void ActivateInviteFriendsPanel()
	{
		ResetFriendList();
		
		serverList.SetActive(false);
		universeOptions.gameObject.SetActive(false);
		inviteFriends.SetActive(true);
		
		// Needs serverSelection to be non-null. The friend buttons are rebuilt first, and the
		// reply then moves the invited players across.
		databaseInterface.GetPlayersInvitedToUniverse(serverSelection.serverInfo.universeID, new OnCompleteLoadPlayersOnUniverse(OnCompleteLoadInvitedPlayers));
	}
	
	public void OnActivateBackButton()
	{
		if(serverSelection == null)
		{
			// With no selection the universe is still being created, so leaving needs
			// confirmation; Yes returns to the server screen.
			MainMenu.Me.confirmBoxManager.Activate(	MainMenu.Me.gameObject,
													"BringInServer",
													string.Empty,
													"Do you want to cancel creation of this universe?",
													"Yes",
													"No");
		}
		else
		{
			// With a selection, Back sends the same update request that the Update button sends.
			databaseInterface.UpdatePrivateUniverse(serverSelection.serverInfo.universeID, new OnCompleteUpdatePrivateUniverse(OnCompleteUpdateUniverse));
		}
	}
	
	public void OnActivateDeleteButton()
	{
		// OnConfirmDeleteUniverse is private and is reached only through this name string, so
		// renaming it breaks the delete confirmation.
		MainMenu.Me.confirmBoxManager.Activate(	this.gameObject,
												"OnConfirmDeleteUniverse",
												string.Empty,
												"Are you sure you want to delete your universe?",
												"Yes",
												"No");
	}
	
	public void OnActivateInviteButton()
	{
		ActivateInviteFriendsPanel();
	}
	
	public void OnActivateUpdateButton()
	{
		// The same button creates a universe when nothing is selected and updates the selected one
		// otherwise. A successful create selects the new universe and opens the invite panel.
		if(serverSelection == null)
		{
			databaseInterface.CreatePrivateUniverse(new OnCompleteCreatePrivateUniverse(OnCompleteCreatePrivateUniverse));
		}
		else
		{
			databaseInterface.UpdatePrivateUniverse(serverSelection.serverInfo.universeID, new OnCompleteUpdatePrivateUniverse(OnCompleteUpdateUniverse));
		}
	}
	
	void OnConfirmDeleteUniverse()
	{
		databaseInterface.DeletePrivateUniverse(serverSelection.serverInfo.universeID, new OnCompleteDeletePrivateUniverse(OnCompleteUpdateUniverse));
	}
	
	PrivateServerButton AddNewServerButton(PrivateServerInfo info)
	{
		// The button is parented under contentContainer with its local position and scale reset so
		// it sits in the list's layout, and its GameObject is tracked so it can be destroyed
		// later.
		PrivateServerButton newButton = Instantiate(privateServerButtonPrefab, Vector3.zero, Quaternion.identity) as PrivateServerButton;
		newButton.Set(this, info);
		newButton.transform.SetParent(contentContainer);
		newButton.transform.localPosition = Vector3.zero;
		newButton.transform.localScale = Vector3.one;
		serverButtons.Add(newButton.gameObject);

		return newButton;
	}
	
	void DestroyOldServerList()
	{
		// The cursor may be a child of a server button, so it moves back to the container first;
		// otherwise destroying that button would destroy the cursor with it.
		serverCursor.transform.SetParent(contentContainer);
		serverCursor.SetActive(false);
		for(int i = 0; i < serverButtons.Count; i++)
		{
			Destroy(serverButtons[i]);
		}
		serverButtons.Clear();
	}
	
	PlayerInviteButton AddNewFriendButton(PlayerInviteInfo info)
	{
		PlayerInviteButton newButton = Instantiate(playerInviteButtonPrefab, Vector3.zero, Quaternion.identity) as PlayerInviteButton;
		newButton.Set(this, info);
		// Every new button starts in the friend container, and OnCompleteLoadInvitedPlayers moves
		// the invited ones afterwards.
		MoveToFriendList(newButton);
		friendButtons.Add(newButton);
		
		return newButton;
	}
	
	PlayerInviteButton GetExistingButton(PlayerInviteInfo info)
	{
		// A linear search by user ID that returns null when the invited player has no button yet,
		// for example someone who is not an immediate Steam friend.
		foreach(PlayerInviteButton button in friendButtons)
		{
			if(button.playerInfo.userID == info.userID)
			{
				return button;
			}
		}
		return null;
	}
	
	void MoveToFriendList(PlayerInviteButton button)
	{
		button.transform.SetParent(friendContainer);
		button.transform.localPosition = Vector3.zero;
		button.transform.localScale = Vector3.one;		
	}
	
	void MoveToInvitedList(PlayerInviteButton button)
	{
		button.transform.SetParent(inviteContainer);
		button.transform.localPosition = Vector3.zero;
		button.transform.localScale = Vector3.one;		
	}
	
	void ResetFriendList()
	{
		// The cursor is parked outside the friend buttons before they are destroyed. The selection
		// and both action buttons are reset because the selected button is about to disappear.
		playerCursor.transform.SetParent(contentContainer);
		playerCursor.SetActive(false);
		playerSelection = null;
		invitePlayerButton.interactable = false;
		uninvitePlayerButton.interactable = false;
		for(int i = 0; i < friendButtons.Count; i++)
		{
			Destroy(friendButtons[i].gameObject);
		}
		friendButtons.Clear();
		
		// Only immediate friends are listed, each one becoming a button in the friend container
		// with its persona name.
		int numFriends = SteamFriends.GetFriendCount(EFriendFlags.k_EFriendFlagImmediate);
		for(int i = 0; i < numFriends; i++)
		{
			CSteamID id = SteamFriends.GetFriendByIndex(i, EFriendFlags.k_EFriendFlagImmediate);
			string name = SteamFriends.GetFriendPersonaName(id);
			AddNewFriendButton(new PlayerInviteInfo(id, name));
		}
		
		// The loaders stay visible until the invited-players reply reaches
		// OnCompleteLoadInvitedPlayers.
		friendLoader.gameObject.SetActive(true);
		inviteLoader.gameObject.SetActive(true);
	}
}
