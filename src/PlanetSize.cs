/*
 * Scales a planet between SizeNear and SizeFar according to the player's distance from its
 * surface, reaching SizeFar at MaxDistance. Start multiplies both sizes by the initial scale.
 */
using UnityEngine;

public class PlanetSize : MonoBehaviour
{
	public float SizeNear ;
	public float SizeFar ;

	public float MaxDistance = 40000f ;


	// Use this for initialization
	public void Start ()
	{
		SizeNear *= transform.localScale.x ;
		SizeFar *=transform.localScale.x ;

	}
	
	// Update is called once per frame
	public void Update ()
	{
		if (Player.Transform == null) return;
		// Distance minus half the current scale stands for the distance to the surface; Lerp
		// clamps, so beyond MaxDistance the size stays SizeFar.
		float distanceFromCenter = Vector3.Distance (Player.Transform.position, transform.position) - transform.localScale.x / 2 ;
		transform.localScale = Vector3.one * Mathf.Lerp (SizeNear, SizeFar, (distanceFromCenter) / MaxDistance);
	}
}
