/*
 * Debug panel that shows a player's name, avatar details, network owner id and hit points.
 * SetPlayerTargets stores the health and control components and points the base target at the
 * health transform. It has to run before UpdateDetails, which reads both components on every
 * refresh.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerDebugPanel : CharacterDebugPanel
{
	// variables
	// text objects
	public Text textName;
	public Text textPhotonOwnerId;
	public Text textHealth;
	public Text textGender;
	public Text textFaction;
	public Text textClass;
	
	
	// private variables
	private PlayerHealth m_targetHealth;
	private PlayerControl m_targetControl;



	// unity events
	private void Start()
	{

	}
	

	
	/// <summary>
	/// Falls back to the control object's name and N/A fields when the player has no avatar
	/// settings.
	/// </summary>
	protected override void UpdateDetails()
	{
		if( m_targetControl.avatarSettings != null )
		{
			textName.text = m_targetControl.avatarSettings.name;
			textGender.text = "Gender:" + m_targetControl.avatarSettings.gender;
			textFaction.text = "Faction: " + m_targetControl.avatarSettings.faction;
			textClass.text = "Class: " + m_targetControl.avatarSettings.avatarClass;
		}
		else
		{
			textName.text = m_targetControl.name;
			textGender.text = "Gender: N/A";
			textFaction.text = "Faction: N/A";
			textClass.text = "Class: N/A";
		}
		textPhotonOwnerId.text = "OwnerId: " + m_targetHealth.photonView.ownerId;
		textHealth.text = "Health: " + m_targetHealth.hitPoints;
	}
	
	public void SetPlayerTargets( PlayerHealth health, PlayerControl control )
	{
		m_targetHealth = health;
		m_targetControl = control;
		// target is the transform the base panel follows.
		target = health.transform;
	}
}
