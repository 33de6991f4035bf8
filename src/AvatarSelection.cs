using UnityEngine;
using UnityEngine.UI;

public class AvatarSelection : MonoBehaviour {
	
	public Text text_name;
	public Text text_class;
	public Text text_level;

	public AvatarSettings avatarSettings;

	private SelectAvatar m_selectionController;
	
	public System.Collections.Generic.List<string> ownedVehicles;
    public System.Collections.Generic.List<string> ownedStructures; 

	/// <summary>
	/// <para>Sets the data for this selection button.</para>
	/// </summary>
	/// <param name="controller">The controller that is in charge of this button.</param> 
	/// <param name="newSettings">The avatar settings that this button represents.</param>
	public void SetAvatarSettings(SelectAvatar controller, AvatarSettings newSettings, System.Collections.Generic.List<string> vehicles, System.Collections.Generic.List<string> structures)
	{
		m_selectionController = controller;
		avatarSettings = newSettings;
		ownedVehicles = vehicles;
		ownedStructures = structures;
		
		this.text_name.text = avatarSettings.name;
		this.text_class.text = CategoryConverter.ClassToString(avatarSettings.avatarClass);
		this.text_level.text = "Level " + avatarSettings.profile.playerLevel;
	}

	public void SelectAvatar()
	{
		// Hands this button back to its controller so it can read the stored settings and lists.
		m_selectionController.SelectExistingAvatar(this);
	}
}
