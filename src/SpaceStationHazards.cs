using UnityEngine;

/// <summary>
/// After a random delay, spawns one hazard prefab chosen by cumulative chance.
/// </summary>
public class SpaceStationHazards : MonoBehaviour
{
	[System.Serializable]
	public class HazardOption
	{
		[Range(0.0f, 1.0f)]
		public float		 chance;
		public GameObject	 HazardSystemPrefab;
	}
	public HazardOption[]	 hazardOptions;
	public Vector2			 delayBeforeHazard = new Vector2(10f, 20f);
	
	void Start()
	{
		Invoke("ActivateRandomHazard", Random.Range(delayBeforeHazard.x, delayBeforeHazard.y));
	}

	void ActivateRandomHazard()
	{
		// determine which hazard type to use for:
		float rollCallResult = Random.value;
		
		float cumultativeProbability = 0;
		
		foreach (var hazardOption in hazardOptions)
		{
			cumultativeProbability += hazardOption.chance;
			// Chances are added in array order: chances 0.3 and 0.5 give ranges 0 to 0.3 and 0.3
			// to 0.8, and a roll above the total spawns nothing.
			if (rollCallResult<=cumultativeProbability)
			{
				Debug.Log ("Activating Hazard " + hazardOption.HazardSystemPrefab.name);
				Instantiate(hazardOption.HazardSystemPrefab, Vector3.zero, Quaternion.identity); // the internal logic of the prefab will determine a sproper location.
				return; // exit
			}
		}
	}
}
