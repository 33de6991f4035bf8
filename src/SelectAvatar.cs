/*
 * Builds the character-selection list each time the panel is enabled, from local save files, from
 * a server request, or from the inspector debug list, depending on eDebugOption. Each parsed
 * avatar becomes an instantiated AvatarSelection row stacked 100 units apart in
 * selectionContainer. SelectDefaultAvatar then picks the first or last row, or hands over to the
 * customize-player screen when there are none. Selecting a row stores it in m_currentSelection,
 * writes the avatar into UserStats and MainMenu for the next scene, and refreshes the info panel,
 * owned-object icons and 3D viewer. Deletion goes through the confirm panel, then removes the
 * current row, restacks the rest and reselects a default.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class SelectAvatar : MonoBehaviour {

	/// <summary>
	/// NONE uses real data, local or server depending on game mode; EMPTY_LIST goes straight to
	/// customization as if no avatars exist; DEBUG_LIST shows the entries of debugList.
	/// </summary>
	public enum EDebugOption{
		NONE,
		EMPTY_LIST,
		DEBUG_LIST
	}

	/// <summary>
	/// Decides which row SelectDefaultAvatar picks after a load or a delete.
	/// </summary>
	public enum EActivationPreference{
		FIRST,
		LAST
	}

	[Header("Debug")]
	public EDebugOption eDebugOption;
	public AvatarSettings[] debugList;

	[Header("Main Menu")]
	public MainMenu mainMenu;

	[Header("References")]
	public RectTransform selectionContainer;
	public RectTransform cursorSelectedAvatar;
	public AvatarSelection avatarSelectionPrefab;
	public GameObject selectionOptionsContainer;
	public GameObject confirmDeletePanel;

	[Header("Detail Info")]
	public GameObject infoPanel;
	public Text textUniverse;
	public Text textPlanet;
	public Text textFaction;
	public Text textColony;
	public Text textCredits;

	[Header("Owned Objects")]
	public Image[] ownedDroidIcons;
	public Image[] ownedVehicleIcons;
	public Image[] ownedStructureIcons;
	
	[Header("Avatar")]
	public AvatarViewer avatarViewer;
	public CharacterRotate characterRotate;

	[Header("3D Camera")]
	public Vector3 normalCamPosition = new Vector3(100f,1.82f,-10.4f);

	[Header("Settings")]
	public EActivationPreference eActivationPreference;

	/// <summary>
	/// Rows in display order; a row's index sets its vertical position, so any removal must be
	/// followed by RePositionAvatarSelections.
	/// </summary>
	private List<AvatarSelection> m_avatarSelections = new List<AvatarSelection>();
	/// <summary>
	/// Set only by SelectExistingAvatar; deletion and the info and icon panels all act on this row.
	/// </summary>
	private AvatarSelection m_currentSelection;

	/// <summary>
	/// Cached outcome of the last load, read by ShouldBypass when the panel is not opened from the
	/// main menu.
	/// </summary>
	private bool m_noAvatarsFound;
	
	void OnEnable(){
		// Rows from a previous opening are destroyed first so reopening the panel does not
		// duplicate entries; the info panel stays hidden until a row is selected.
		RemoveOldSelections();

		infoPanel.SetActive(false);

		switch(eDebugOption){
		case EDebugOption.NONE:
			if(MainMenu.CurrentGameMode == GameMode.LOCAL_SINGLEPLAYER){
				LoadLocalPlayerAvatars();
			}
			else{
				// Online modes load asynchronously, so the list stays empty until the request
				// returns.
				StartCoroutine("FetchPlayerAvatars");
			}

			break;
		case EDebugOption.EMPTY_LIST:
			mainMenu.BringInCustomizePlayer();
			break;
		case EDebugOption.DEBUG_LIST:						
			// An empty debug list behaves like EMPTY_LIST.
			if(debugList.Length > 0){
				for(int i = 0; i < debugList.Length; i++){
					AddNewAvatarSelection(debugList[i],null,null);
				}

				SelectDefaultAvatar();
			
				avatarViewer.gameObject.SetActive(true);
				Camera.main.transform.position = normalCamPosition;
			}
			else{
				mainMenu.BringInCustomizePlayer();
			}
			break;
		}
	}

	void OnDisable(){
		// The viewer is shown again by SelectExistingAvatar or by the debug path on the next
		// enable.
		if(avatarViewer != null)
			avatarViewer.gameObject.SetActive(false);
	}

	private void LoadLocalPlayerAvatars(){
		string[] allPlayers;
		
		// A false return means no save data. A true return whose entries are all blank or
		// unparsable still reaches SelectDefaultAvatar, which then routes to customization.
		if(LocalSaveLoadUtility.LoadAllLocalPlayers(out allPlayers)){
			for(int i = 0; i < allPlayers.Length; i++){
				// Each save is parsed separately, so a corrupt entry is logged and skipped without
				// losing the others.
				try{
					if(string.IsNullOrEmpty(allPlayers[i]))
						continue;
					
					AvatarSettings newAvatar = AvatarSettings.StringToAvatar(allPlayers[i]);
					// Owned vehicles and structures are looked up by avatar name and planet and
					// kept on the row for the icon panels.
					AddNewAvatarSelection(newAvatar,LocalSaveLoadUtility.GetOwnedVehicles(newAvatar.name,newAvatar.planetName),LocalSaveLoadUtility.GetOwnedStructures(newAvatar.name,newAvatar.planetName));
				}
				catch(System.Exception ex){
					Debug.LogError("Error parsing data: "+ex);
				}
			}
			
			// Cleared before SelectDefaultAvatar, which sets it back to true if no row was added.
			m_noAvatarsFound = false;
			
			SelectDefaultAvatar();
		}
		else{
			m_noAvatarsFound = true;

			mainMenu.BringInCustomizePlayer();
		}
	}
	
	IEnumerator FetchPlayerAvatars()
	{
		// The loader stays up until one of the three exits below dismisses it.
		mainMenu.BringInLoader("Retrieving Avatars");
		
		string info = null;
		WWW info_get = null;
		
		// The query carries the signed-in user's ID, and the reply is plain text with one
		// serialized avatar per line.
		string url = Config.PHP.GetAvatars + "?userOwnerID=" + UserStats.ID;
		print("Fetching avatars - " + url);
		info_get = new WWW(url);
		
		yield return info_get;
		
		// On a network error the player is warned and sent back to the main menu, and no rows are
		// created.
		if (info_get.error != null && info_get.error != ""){
			print("There was an error: " + info_get.error);
			mainMenu.ShowWarning("There was an error connecting to the network. Please check your internet connection and try again");
			mainMenu.DismissLoader();
			mainMenu.BringInMain();
		}
		else{
			print("Returned " + info_get.text);
			info = info_get.text;	

			// Trimming makes a whitespace-only reply count as empty and drops a trailing newline
			// that would otherwise split into an empty last line.
			info = info.Trim();

			if(info.Length == 0){
				m_noAvatarsFound = true;
				mainMenu.DismissLoader();
				mainMenu.BringInCustomizePlayer();
				yield break;
			}
			
			string[] lines = info.Split ('\n');
			
			for(int i = 0; i < lines.Length; i++){
				try{
					AvatarSettings newAvatar = AvatarSettings.StringToAvatar(lines[i]);
					// Server avatars get null owned lists, so all of their vehicle and structure
					// icons stay hidden.
					AddNewAvatarSelection(newAvatar,null,null);
				}
				catch(System.Exception ex){
					Debug.LogError("Error parsing data: "+ex);
				}
			}
			
			SelectDefaultAvatar();

			// Assigned after SelectDefaultAvatar, so this value replaces the true that method sets
			// for an empty list.
			m_noAvatarsFound = false;
			
			mainMenu.DismissLoader();
		}
	}

	private void DeleteLocalAvatar(string avatarName){
		// Removes the save by avatar name, then drops the current row from the list.
		LocalSaveLoadUtility.DeleteSaveFile(avatarName, false);

		CleanUpAvatarSelectionUI();
	}

	IEnumerator DeleteAvatar(ulong avatarID)
	{
		mainMenu.BringInLoader("Deleting Avatar");
		
		string info = null;
		WWW info_get = null;
		
		// The avatar is identified only by its ID in the query string.
		string url = Config.PHP.PostAvatarRemove + "?ID=" + avatarID;
		print("Deleting avatar - " + url);
		info_get = new WWW(url);
		
		yield return info_get;
		
		if (info_get.error != null && info_get.error != ""){
			print("There was an error: " + info_get.error);
			mainMenu.DismissLoader();
			mainMenu.BringInMain();
		}
		else{
			print("Returned " + info_get.text);
			info = info_get.text;	
			
			info = info.Trim();

			// Success is recognised only by this exact trimmed reply; for ID 42 the server must
			// answer "AVATAR 42 removed!". Any other reply leaves the row in place.
			if(info == "AVATAR "+avatarID+" removed!"){
				print("SUCCESSFULLY DELETED CHARACTER");
				CleanUpAvatarSelectionUI();
			}
			else{
				print("DID NOT SUCCESSFULLY DELETE CHARACTER");
			}
			
			mainMenu.DismissLoader();
		}
	}

	private void SelectDefaultAvatar(){
		// With three rows, LAST gives index 2; with no rows LAST gives -1 and FIRST gives 0, and
		// the range check below rejects both.
		int index = eActivationPreference == EActivationPreference.FIRST ? 0 : (m_avatarSelections.Count - 1);
	
		if(index >= 0 && index < m_avatarSelections.Count){
			SelectExistingAvatar(m_avatarSelections[index]);
		}
		else{
			m_noAvatarsFound = true;

			mainMenu.BringInCustomizePlayer();
		}
	}

	private void RemoveOldSelections(){
		foreach(AvatarSelection avatar in m_avatarSelections){
			Destroy(avatar.gameObject);
		}

		m_avatarSelections.Clear();
	}

	private void AddNewAvatarSelection(AvatarSettings newAvatar, List<string> ownedVehicles, List<string> ownedStructures){
		// The copy is created at the origin and positioned afterwards in container space.
		AvatarSelection newSelection = Instantiate(avatarSelectionPrefab,Vector3.zero,Quaternion.identity) as AvatarSelection;

		newSelection.SetAvatarSettings(this,newAvatar, ownedVehicles,ownedStructures);

		RectTransform newTransform = newSelection.GetComponent<RectTransform>();

		// worldPositionStays false keeps the prefab's local layout instead of converting it from
		// the world origin.
		newTransform.SetParent(selectionContainer,false);

		// Rows stack downward 100 units apart from -90, so the first sits at -90 and the third at
		// -290. Count is read before Add, so it equals the new row's index.
		newTransform.anchoredPosition = new Vector2(newTransform.anchoredPosition.x, -90f - 100f * m_avatarSelections.Count);
		
		m_avatarSelections.Add(newSelection);
	}

	private void RePositionAvatarSelections(){
		for(int i = 0; i < m_avatarSelections.Count; i++){
			RectTransform newTransform = m_avatarSelections[i].GetComponent<RectTransform>();
			
			// Uses the same formula as AddNewAvatarSelection, applied by list index to close the
			// gap left by a removed row.
			newTransform.anchoredPosition = new Vector2(newTransform.anchoredPosition.x, -90f - 100f * i);
		}
	}

	private void CleanUpAvatarSelectionUI(){
		// The row leaves the list before restacking so the gap closes, and SelectDefaultAvatar
		// runs last so it picks from the remaining rows or goes to customization.
		m_avatarSelections.Remove(m_currentSelection);

		Destroy(m_currentSelection.gameObject);

		RePositionAvatarSelections();

		SelectDefaultAvatar();
	}

	public void BringInConfirmDeletePanel(){
		confirmDeletePanel.SetActive(true);
	}

	public void DismissConfirmDeletePanel(){
		confirmDeletePanel.SetActive(false);
	}

	public void SelectExistingAvatar(AvatarSelection selectedAvatar){
		// Stored first because UpdateCharacterInfoPanel reads m_currentSelection rather than the
		// argument.
		m_currentSelection = selectedAvatar;

		if(!cursorSelectedAvatar.gameObject.activeSelf)
			cursorSelectedAvatar.gameObject.SetActive(true);

		cursorSelectedAvatar.position = selectedAvatar.transform.position;

		if(!selectionOptionsContainer.activeSelf)
			selectionOptionsContainer.SetActive(true);
			
		// These static values carry the chosen avatar and its planet scene name out of the menu.
		UserStats.PlayerAvatar = selectedAvatar.avatarSettings;
		MainMenu.SceneToLoad = selectedAvatar.avatarSettings.planetName;

		if(MainMenu.CurrentGameMode == GameMode.ONLINE_CAMPAIGN){
			// Only the online campaign puts the avatar's universe on the multiplayer controller.
			MultiplayerController.Me.universe = selectedAvatar.avatarSettings.universeName;
		}

		UpdateCharacterInfoPanel();

		if(avatarViewer != null){
			if(!avatarViewer.gameObject.activeSelf)
				avatarViewer.gameObject.SetActive(true);


			avatarViewer.FullUpdate(selectedAvatar.avatarSettings);

			// The viewer restarts in this animation state each time a row is chosen.
			avatarViewer.animator.Play("WalkFwdStop_LU");
		}
	}

	private void UpdateCharacterInfoPanel(){
		infoPanel.SetActive(true);

		textUniverse.text = m_currentSelection.avatarSettings.universeName;
		textPlanet.text = m_currentSelection.avatarSettings.planetName;
		textFaction.text = CategoryConverter.FactionToString(m_currentSelection.avatarSettings.faction);
		textColony.text = m_currentSelection.avatarSettings.colonyDisplayName;
		// Credits get a CP suffix, so 500 is shown as "500 CP".
		textCredits.text = m_currentSelection.avatarSettings.profile.credits + " CP";

		UpdateOwnedDroids();

		UpdateOwnedVehicles();

		UpdateOwnedStructures();
	}

	private void UpdateOwnedDroids(){
		for(int i = 0; i < ownedDroidIcons.Length; i++){
			// Only the first droid slot is filled, with the repair droid icon from Resources,
			// whatever the avatar owns. The other slots, and the first one too if loading fails,
			// are hidden.
			if(i == 0){
				RepairDroidController tempController = Resources.Load<RepairDroidController>("Droids/RepairDroid");
				if(tempController != null){
					ownedDroidIcons[i].sprite = tempController.icon;
					ownedDroidIcons[i].enabled = true;
					continue;
				}
			}

			ownedDroidIcons[i].enabled = false;
		}
	}

	private void UpdateOwnedVehicles(){
		for(int i = 0; i < ownedVehicleIcons.Length; i++){
			// Slot i shows the i-th owned vehicle loaded by name from Resources/Vehicles. With two
			// vehicles and four slots, slots 2 and 3 are hidden, as is any slot whose asset fails
			// to load.
			if(m_currentSelection.ownedVehicles != null && i < m_currentSelection.ownedVehicles.Count){
				VehicleManager tempManager = Resources.Load<VehicleManager>("Vehicles/"+m_currentSelection.ownedVehicles[i]);
				if(tempManager != null){
					ownedVehicleIcons[i].sprite = tempManager.icon;
					ownedVehicleIcons[i].enabled = true;
					continue;
				}
			}
						
			ownedVehicleIcons[i].enabled = false;
		}
	}

	private void UpdateOwnedStructures(){
		for(int i = 0; i < ownedStructureIcons.Length; i++){
			// Follows the same rule as vehicles, using the Structures folder.
			if(m_currentSelection.ownedStructures != null && i < m_currentSelection.ownedStructures.Count){
				StructureObject tempObject = Resources.Load<StructureObject>("Structures/"+m_currentSelection.ownedStructures[i]);
				if(tempObject != null){
					ownedStructureIcons[i].sprite = tempObject.icon;
					ownedStructureIcons[i].enabled = true;
					continue;
				}
			}
			
			ownedStructureIcons[i].enabled = false;
		}
	}

	/// <summary>
	/// Only opens the confirmation; nothing is removed until ConfirmDeleteCharacter.
	/// </summary>
	public void DeleteCharacter(){
		BringInConfirmDeletePanel();
	}

	public void ConfirmDeleteCharacter(){
		DismissConfirmDeletePanel();

		switch(eDebugOption){
		case EDebugOption.NONE:
			if(MainMenu.CurrentGameMode == GameMode.LOCAL_SINGLEPLAYER){
				DeleteLocalAvatar(m_currentSelection.avatarSettings.name);
			}
			else{
				// The ID is passed as the coroutine's single argument, which the string-named
				// StartCoroutine overload allows.
				StartCoroutine("DeleteAvatar",m_currentSelection.avatarSettings.ID);
			}

			break;
		case EDebugOption.EMPTY_LIST:
			// Debug modes only drop the row from the UI and touch no save or server data.
			CleanUpAvatarSelectionUI();
			break;
		case EDebugOption.DEBUG_LIST:
			CleanUpAvatarSelectionUI();
			break;
		}
	}

	/// <summary>
	/// Tells callers whether to skip this screen. In real-data mode it never skips from the main
	/// menu, and otherwise skips when m_noAvatarsFound is set. EMPTY_LIST always skips, and
	/// DEBUG_LIST skips when its list is empty.
	/// </summary>
	public bool ShouldBypass(bool fromMainMenu){
		switch(eDebugOption){
		case EDebugOption.NONE:
			if(fromMainMenu)
				return false;
			else
				return m_noAvatarsFound;
		case EDebugOption.EMPTY_LIST:
			return true;
		case EDebugOption.DEBUG_LIST:
			return debugList.Length <= 0;
		default:
			return true;
		}
	}
}
