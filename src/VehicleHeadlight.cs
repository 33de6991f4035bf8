/*
 * Switches a set of vehicle lights and keeps them in step with the player's shared flashlight
 * setting. Entering the vehicle adopts that setting, toggling writes the new state back to it, and
 * exiting turns the lights off without changing it.
 */
using UnityEngine;

public class VehicleHeadlight : MonoBehaviour
{
    public Light[] light;

    public bool headlightsOn;

    public void ExitVehicle()
    {
        for (int i = 0; i < light.Length; i++)
        {
            light[i].enabled = false;
        }
    }

    public void EnterVehicle()
    {
        headlightsOn = Player.FlashLightState;
        for (int i = 0; i < light.Length; i++)
        {
            light[i].enabled = Player.FlashLightState;
        }
    }

    public void ToggleHeadlights()
    {
        headlightsOn = !headlightsOn;
        for (int i = 0; i < light.Length; i++)
        {
            light[i].enabled = headlightsOn;
        }
        Player.FlashLightState = headlightsOn;
    }
}
