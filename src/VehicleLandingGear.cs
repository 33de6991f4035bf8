/*
 * Shows or hides the landing gear by activating or deactivating its game object.
 */
using UnityEngine;

public class VehicleLandingGear : MonoBehaviour
{
    public void Retract()
    {
        base.gameObject.SetActive(false);
    }

    public void Deploy()
    {
        base.gameObject.SetActive(true);
    }
}
