/*
 * Shows a player's name card only while the camera faces it and is within maxDistance, turning the
 * card toward the camera each late frame. LateUpdate toggles panelContainer and calls
 * UpdateDetails, which writes the name through the text setter so the label and its outline copy
 * always match.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerHUDCard : MonoBehaviour
{
	public GameObject panelContainer;
	public Text text_name;
	public Text text_name_outline;
	public PlayerControl playerControl;
	public float maxDistance = 20;
	
	public string text { set { text_name.text = value; text_name_outline.text = value; } }
	
	
	private void LateUpdate()
	{
		if( Player.Camera != null )
		{
			Vector3 offset = transform.position - Player.Camera.transform.position;
			// A positive dot product means the card is in front of the camera. For example, a card
			// 25 units away with maxDistance 20 is hidden even when it is in view.
			if( Vector3.Dot( Player.Camera.transform.forward, offset ) > 0 && offset.magnitude <= maxDistance )
			{
				if( !panelContainer.activeSelf )
					panelContainer.SetActive( true );

				transform.LookAt( Player.Camera.transform );
				UpdateDetails();
			}
			else if( panelContainer.activeSelf )
				panelContainer.SetActive( false );
		}
		else if( panelContainer.activeSelf )
			panelContainer.SetActive( false );
	}
		
	private void UpdateDetails()
	{
		if( playerControl == null )
			text = "Testing";
		else if( playerControl.avatarSettings != null )
			text = playerControl.avatarSettings.name;
		else
			text = playerControl.name;
	}
}
