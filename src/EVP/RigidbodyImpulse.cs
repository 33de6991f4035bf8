/*
 * Each press of key adds an instant velocity change of velocity along the normalized direction to
 * the attached Rigidbody.
 */
using UnityEngine;

namespace EVP
{
	[RequireComponent(typeof(Rigidbody))]
	public class RigidbodyImpulse : MonoBehaviour
	{
		private Rigidbody m_rigidbody;
		public float velocity = 6f;
		public Vector3 direction = Vector3.up;
		public KeyCode key = KeyCode.E;

		void  OnEnable ()
		{
			m_rigidbody = GetComponent<Rigidbody>();
		}

		void  Update ()
		{
			if(Input.GetKeyDown(this.key))
				m_rigidbody.AddForce(this.direction.normalized*this.velocity,ForceMode.VelocityChange);
		}
	
	}

}
