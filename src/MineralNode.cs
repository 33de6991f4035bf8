/*
 * Tracks how much resource a node has left and persists it in PlayerPrefs under ResourceID. It
 * shows one MetalObject for each ResourcesPerObject units remaining. UpdateResources subtracts,
 * clamps to 0..Capacity, refreshes the visuals, saves, and hides the HUD once the node is empty.
 */
using UnityEngine;

public class MineralNode : MonoBehaviour
{
	public float RemainingResources ;
	public float Capacity ;
	public float ResourcesPerObject ;

	public GameObject[] MetalObject ;
	public GameObject HUD ;

	public string ResourceID = "MetalA 1-1-1" ;

	public void Awake()
	{
		if (PlayerPrefs.HasKey (ResourceID))
		{
			RemainingResources = PlayerPrefs.GetInt (ResourceID);
		}
		else
		{
			RemainingResources = Capacity;
		}
	}

	public void Start()
	{
		CalculateAmount ();
	}

	public void CalculateAmount()
	{
		// Rounds up so a partial chunk still shows: 25 remaining at 10 per object shows 3 objects.
		float amount = Mathf.Ceil(RemainingResources/ResourcesPerObject) ;

		for(int i = 0 ; i < MetalObject.Length ; i++)
		{
			MetalObject[i].SetActive(false) ;
		}

		for(int i = 0 ; i < amount ; i++)
		{
			MetalObject[i].SetActive(true) ;
		}
	
	}

	public void UpdateResources(int amount)
	{
		RemainingResources -= amount ;
		RemainingResources = Mathf.Clamp (RemainingResources, 0, Capacity) ;
		CalculateAmount () ;

		// Saved as an int, so a fractional remainder is dropped when Awake reloads it.
		PlayerPrefs.SetInt (ResourceID, (int) RemainingResources);

		if (RemainingResources <= 0)
		{
			HUD.SendMessage ("SetHUDState", HUDState.INVISIBLE);
		}
	}

	public void OuterTriggerEnter()
	{

	}

	public void OuterTriggerExit()
	{
		HUD.SendMessage ("SetHUDState", HUDState.INVISIBLE) ;
	}
}
