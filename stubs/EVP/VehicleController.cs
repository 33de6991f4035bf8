// Stand-in for the vehicle physics plugin: VehicleController. It holds the driver's inputs and
// drives nothing; speed is the attached rigidbody's velocity along the vehicle's forward axis
// (negative when reversing).
using UnityEngine;

namespace EVP
{
	public class VehicleController : MonoBehaviour
	{
		[Range(-1f, 1f)]
		public float steerInput = 0f;
		[Range(-1f, 1f)]
		public float throttleInput = 0f;
		[Range(0f, 1f)]
		public float brakeInput = 0f;

		Rigidbody m_rigidbody;

		public float speed
		{
			get
			{
				if (m_rigidbody == null) m_rigidbody = GetComponent<Rigidbody>();
				return m_rigidbody != null ? Vector3.Dot(m_rigidbody.velocity, transform.forward) : 0f;
			}
		}
	}
}
