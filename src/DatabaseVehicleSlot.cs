/*
 * Holds one vehicle slot's integer state, which is saved with the vehicle.
 */
using UnityEngine;

public class DatabaseVehicleSlot : MonoBehaviour 
{
	public int state;
}
