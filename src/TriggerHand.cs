/*
 * On touching a collider named HandleTrigger, the hand moves its IK target there, parents it to
 * the handle and joints the handle's Rigidbody.
 */
using UnityEngine;

public class TriggerHand : MonoBehaviour
{
	public Transform IKTarget;
	public FixedJoint joint;

	public void OnTriggerEnter(Collider other)
	{
		print(other.name);
		if (other.name == "HandleTrigger")
		{
			IKTarget.position = other.transform.position;
			IKTarget.parent = other.transform;

			joint.connectedBody = other.GetComponent<Rigidbody>();
		}
	}
}
