/*
 * Gas resource node that keeps its remaining amount in PlayerPrefs under ResourceID and shows it
 * through particle emission. Awake loads the stored amount, or starts at Capacity, and
 * UpdateResources subtracts, clamps, stores and resets the HUD when empty.
 */
using UnityEngine;

public class GasNode : MonoBehaviour 
{
    public string ResourceID = "GasA 1-1-1";

    public float RemainingResources;

    public float Capacity;

    public ParticleSystem ParticleObject;

    public GameObject HUD;

    public GasNode()
    {
    }

    public void Awake()
    {
        if (PlayerPrefs.HasKey(ResourceID))
        {
            RemainingResources = PlayerPrefs.GetInt(ResourceID);
        }
        else { RemainingResources = Capacity; }

        CalculateAmount();
    }

    public void Start()
    {
    }

    public void CalculateAmount()
    {
        // Emission scales linearly with the fill fraction, 15 at full; for example, 30 of 120
        // remaining gives 3.75.
        float percentage = RemainingResources / Capacity;
        ParticleObject.SetEmissionRate(15f * percentage); 
    }

    public void UpdateResources(int amount)
    {
        RemainingResources -= amount;
        RemainingResources = Mathf.Clamp(RemainingResources, 0, Capacity);
        CalculateAmount();
        // Stored as an int, so any fractional remainder is truncated in the save.
        PlayerPrefs.SetInt(ResourceID, (int)RemainingResources);

        if(RemainingResources <= 0)
        {
            HUD.SendMessage("SetHUDState", HUDState.NEUTRAL);
        }
    }

    public void OuterTriggerEnter()
    {
    }

    public void OuterTriggerExit()
    {
        HUD.SendMessage("SetHUDState", HUDState.NEUTRAL);
    }
}
