/*
 * Labels a radar with latitude and longitude values made by dividing the player's z and x by
 * worldScale. It labels the centre and the two edges, which are offset by the radar camera's
 * orthographic size. It checks at most once every updateRate seconds and rewrites the labels only
 * after the player has moved more than distanceThreshold.
 */
using UnityEngine;
using UnityEngine.UI;

public class RadarLongitude : MonoBehaviour
{
public Text[]Text_Latitude;
public Text[]Text_Longitude;


//works based off the value assigned to scale here
public Camera radarCam;
public float worldScale = 80.0f;//world scale based off vehicle/avatar that is to follow the camera and things orbiting.

	public float updateRate = 0.2f;
	private float nextUpdate;
	
	public float distanceThreshold = 5f;
	private Vector3 lastPos;
	
	private void Update ()
	{
		if( Time.time > nextUpdate )
		{
			nextUpdate = Time.time + updateRate;
			
			// lastPos starts at the origin, so the labels stay unset until the player is farther
			// than distanceThreshold from it.
			if( Vector3.Distance( Player.Transform.position, lastPos ) > distanceThreshold )
			{
				Text_Latitude[0].text = ( Player.Transform.position.z / worldScale ).ToString( "F1" ) + "°";
				// With z 400, orthographicSize 80 and worldScale 80, the labels read 5.0° at the
				// centre, 6.0° at index 1 and 4.0° at index 2.
				Text_Latitude[1].text = ( ( Player.Transform.position.z + radarCam.orthographicSize ) / worldScale ).ToString( "F1" ) + "°";
				Text_Latitude[2].text = ( ( Player.Transform.position.z - radarCam.orthographicSize ) / worldScale ).ToString( "F1" ) + "°";
				Text_Longitude[0].text = ( Player.Transform.position.x / worldScale ).ToString( "F1" ) + "°";
				Text_Longitude[1].text = ( ( Player.Transform.position.x + radarCam.orthographicSize ) / worldScale ).ToString( "F1" ) + "°";
				Text_Longitude[2].text = ( ( Player.Transform.position.x - radarCam.orthographicSize ) / worldScale ).ToString( "F1" ) + "°";
				
				lastPos = Player.Transform.position;
			}
		}
	}
}
