/*
 * Pushes a colliding rigidbody with a force of 100 against the contact normal, once per contact
 * point.
 */
using UnityEngine;

public class PlayerCollision : MonoBehaviour 
{

	public void OnCollisionEnter (Collision collision) 
	{
		foreach (var contact in collision.contacts) 
		{
			if(collision.rigidbody != null)
				collision.rigidbody.AddForce(contact.normal * -100);
		}
	}

}
