/*
 * Adds tagged colliders carrying their own AIMovementController to the controller's separation
 * list on entry and removes tagged ones on exit, only on the Photon master client.
 */
using UnityEngine;

[RequireComponent(typeof(SphereCollider))]
public class AIMovementTrigger : MonoBehaviour
{
	public AIMovementController controller;


	private void OnTriggerEnter(Collider other)
	{
		if (PhotonNetwork.isMasterClient && other.CompareTag(controller.separationTag) && other.GetComponent<AIMovementController>() != null)
		{
			controller.AddToSeparationList(other.transform);
		}
	}

	private void OnTriggerExit(Collider other)
	{
		if (PhotonNetwork.isMasterClient && other.CompareTag(controller.separationTag))
		{
			controller.RemoveFromSeparationList(other.transform);
		}
	}
}
