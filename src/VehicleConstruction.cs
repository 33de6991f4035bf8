/*
 * Component with empty Start and Update; it does nothing when run.
 */
using UnityEngine;

public class VehicleConstruction : MonoBehaviour
{
    private void Start()
    {
    }

    private void Update()
    {
    }
}
