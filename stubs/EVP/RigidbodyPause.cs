// Stand-in for the vehicle physics plugin: RigidbodyPause. Pausing makes the rigidbody kinematic
// and still, keeping its velocities and kinematic state; unpausing gives them back.
using UnityEngine;

namespace EVP
{
	public class RigidbodyPause : MonoBehaviour
	{
		bool m_paused;
		bool m_wasKinematic;
		Vector3 m_velocity;
		Vector3 m_angularVelocity;

		public void SetPauseOn(bool pause)
		{
			var body = GetComponent<Rigidbody>();
			if (body == null || pause == m_paused) return;
			m_paused = pause;
			if (pause)
			{
				m_wasKinematic = body.isKinematic;
				m_velocity = body.velocity;
				m_angularVelocity = body.angularVelocity;
				body.velocity = Vector3.zero;
				body.angularVelocity = Vector3.zero;
				body.isKinematic = true;
			}
			else
			{
				body.isKinematic = m_wasKinematic;
				if (!m_wasKinematic)
				{
					body.velocity = m_velocity;
					body.angularVelocity = m_angularVelocity;
				}
			}
		}
	}
}
