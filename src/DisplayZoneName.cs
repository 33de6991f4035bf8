/*
 * Shows this zone's name through the narrator on every trigger entry.
 */
using UnityEngine;

public class DisplayZoneName : MonoBehaviour
{
    public string name = "Name";

    void OnTriggerEnter()
    {
        Narator.Me.DisplayZoneInfo(name);
    }

}
