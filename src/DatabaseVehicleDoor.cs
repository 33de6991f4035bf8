/*
 * Holds a vehicle door's ID, state and hit points.
 */
using UnityEngine;

public class DatabaseVehicleDoor : MonoBehaviour 
{
	public int ID;
	public int state;
	public int maxHitPoints = 10;
	public int hitPoints = 10;
}
