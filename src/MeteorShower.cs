/*
 * Spawns a short burst of meteorites aimed at the space station. Start places this object at a
 * random point on a sphere of radius distanceFromStation around
 * ConstructSpaceStation.SpaceStationCenterPivot, so that pivot must already hold the built
 * station's center. The SpawnShower coroutine then releases spawnAmount meteorites per batch every
 * spawnRate seconds until spawnTime has passed, and finally destroys this object.
 */
using UnityEngine;
using System.Collections;

public class MeteorShower : MonoBehaviour
{
	[Tooltip("Prefab of the meteorites to be spawned.")]
	public Meteorite meteoritePrefab;
	[Tooltip("Amount of meteorites to spawn during each loop iteration (i.e. every 'spawnRate' seconds).")]
    public int spawnAmount = 4; 
	
	[Tooltip("The iteration rate of spawning. Every 'spawnRate' seconds, the shower will spawn another 'spawnAmount' meteorites.")]
    public float spawnRate = 0.15f;  
	[Tooltip("The total amount of time that the shower will continue to spawn more meteorites.")]
    public float spawnTime = 1f;

	[Tooltip("The distance away from the space station to place the meteor shower (spawn location).")]
    public float distanceFromStation = 200f;
	
	[Tooltip("Radius of the volume in which to spawn the meteorites.")]
    public float spawnRadius = 5f;
	
	[Tooltip("Add variation to the size of the meteorites that are spawned. This range acts as a scale multiplier to the prefab's scale.")]
    public Vector2 meteoriteSizeVariation = new Vector2(.5f, 2f);

    void Start()
    {
		transform.position = ConstructSpaceStation.SpaceStationCenterPivot + Random.onUnitSphere * distanceFromStation;
		// The heading points from the spawn point back to the station center, and each meteorite
		// later copies it as its flight direction.
		transform.forward = ConstructSpaceStation.SpaceStationCenterPivot - transform.position;

        StartCoroutine("SpawnShower");
    }

    IEnumerator SpawnShower()
    {
        float startTime = Time.time;
		// With the defaults (spawnTime 1, spawnRate 0.15), batches start near 0, 0.15 … 0.9
		// seconds: about seven batches of 4, or roughly 28 meteorites.
		while (Time.time < startTime+spawnTime)
		{
			for (int i = 0; i < spawnAmount; i++)
			{
				Vector3 spawnPosition = transform.position + Random.insideUnitSphere * spawnRadius;
				Meteorite meteoriateInstance = Instantiate(meteoritePrefab, spawnPosition, transform.rotation) as Meteorite;
				// Set right after Instantiate, before the meteorite's first FixedUpdate reads it.
				meteoriateInstance.direction = transform.forward;
				// Multiplies the prefab's own scale, e.g. a roll of 1.5 on scale 1 gives 1.5.
				meteoriateInstance.transform.localScale *= Random.Range(meteoriteSizeVariation.x, meteoriteSizeVariation.y);
			}
			
			yield return new WaitForSeconds(spawnRate);
		}
        Destroy(gameObject);
    }
}
