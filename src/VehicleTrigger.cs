/*
 * Logs to the console when a collider on an object tagged Player enters or leaves this trigger.
 */
using UnityEngine;

public class VehicleTrigger : MonoBehaviour {

	public GameObject Controller;

	public void OnTriggerEnter(Collider other)
	{
		if (other.gameObject.CompareTag("Player"))
			print("Player Entered Trigger");
	}

	public void OnTriggerExit(Collider other)
	{
		if (other.gameObject.CompareTag("Player"))
			print("Player Left Trigger");
	}
}
