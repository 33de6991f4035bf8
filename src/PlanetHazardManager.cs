/*
 * Schedules random meteor showers and lets cheat keys summon a giant worm or meteors.
 * RandomDisaster schedules itself again after a random delay between the x and y of
 * MinMaxDisasterTime seconds, and each time starts a shower with probability chanceOfDisaster. A
 * shower launches three to five meteors from a point high above the map toward random points near
 * the player target.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlanetHazardManager : MonoBehaviour
{

	[Header("Giant Worm")]
	public Vector2 earthquakeMagnitude ;
	public float earthquakeDuration ;
	public Transform burstExplosion;
	public GameObject GiantWorm ;
	public float burstInstensity = 100f ;
	[Header("Meteor")]
	public float meteorSpawnRadius = 2000f;
	public Transform Meteor;
	public Vector2 MinMaxDisasterTime = new Vector2(300f, 5000f);
	[Range(0f,1f)]
	public float chanceOfDisaster = 0.5f;

	
	// Use this for initialization
	void Start ()
	{
		Invoke ("RandomDisaster", Random.Range(MinMaxDisasterTime.x, MinMaxDisasterTime.y));
	}
	
	// Update is called once per frame
	void Update ()
	{
	    // Cheat keys work only while RightControl is held: keypad plus summons the worm and keypad
	    // enter starts a meteor shower.
	    if (God.Cheat && Input.GetKey(KeyCode.RightControl))
	    {
	        DebugInput();
	    }
	}

	void DebugInput()
	{
		if(Input.GetKeyDown(KeyCode.KeypadPlus))
		{
			StartCoroutine("SummonWorm");
		}
		else if(Input.GetKeyDown(KeyCode.KeypadEnter))
		{
			StartCoroutine("SummonMeteor");
		}
	}


	public void RandomDisaster()
	{
		if(Random.value < chanceOfDisaster)
		{
			StartCoroutine("SummonMeteor");
		}
		// Rescheduled whether or not a shower started, so the chain keeps going.
		Invoke("RandomDisaster", Random.Range(MinMaxDisasterTime.x, MinMaxDisasterTime.y));
	}

	public IEnumerator SummonWorm()
	{
        // The quake comes first, the worm appears 5 seconds later, the burst shake follows 1
        // second after that, and the worm hides 10 seconds later.
        new MessageCameraEarthQuake(earthquakeMagnitude, earthquakeDuration);
		yield return new WaitForSeconds(5.0f) ;
		GiantWorm.SetActive(true) ;
		GiantWorm.GetComponent<Animation>().Play() ;
		yield return new WaitForSeconds(1.0f) ;
		
        new MessageCameraBombShake(GiantWorm.transform.position, burstInstensity);
		yield return new WaitForSeconds(10f) ;
		GiantWorm.SetActive(false) ;
	}

	public IEnumerator SummonMeteor()
	{
		// The integer Random.Range excludes its upper bound, so this gives 3 to 5 meteors.
		int amount = Random.Range(3, 6);
		// Direction is random but height is fixed at 1500. Every meteor shares this origin, each
		// offset 50 units in a random direction, and so is its target point.
		Vector3 spawnPosition = Random.onUnitSphere * meteorSpawnRadius;
		spawnPosition.y = 1500f;

		for(int i = 0; i < amount; i++)
		{
			Vector3 playerPosition = SpawnEvent.Me.GetPlayerTarget().transform.position + (Random.onUnitSphere * 50f);
			
			Vector3 heading = (playerPosition-spawnPosition).normalized;
			
			Transform tempProj = (Transform) Instantiate(Meteor, spawnPosition + Random.onUnitSphere * 50f, Quaternion.LookRotation(heading, Vector3.up));
			
			tempProj.GetComponent<EffectSettings>().MoveVector = heading;
			yield return new WaitForSeconds(Random.Range(.5f, 1.5f)) ;
		}
	}
}
