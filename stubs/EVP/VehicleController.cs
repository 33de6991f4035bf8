// Stand-in for the vehicle physics plugin: VehicleController. It takes the driver's inputs and
// drives the attached rigidbody plainly, without wheels: throttle pushes along the vehicle's
// forward axis up to its top speed, brake pushes against the motion, steering turns the body
// by the speed over its wheelbase, and the wheels' grip takes out the sideways slide. Speed is
// the rigidbody's velocity along the forward axis (negative when reversing).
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

		public float maxSpeedForward = 27.78f;
		public float maxSpeedReverse = 12f;
		public float maxDriveForce = 2000f;
		public float maxBrakeForce = 3000f;
		public float maxSteerAngle = 35f;
		public float wheelbase = 2.5f;

		Rigidbody m_rigidbody;

		Rigidbody body
		{
			get
			{
				if (m_rigidbody == null) m_rigidbody = GetComponent<Rigidbody>();
				return m_rigidbody;
			}
		}

		public float speed
		{
			get { return body != null ? Vector3.Dot(body.velocity, transform.forward) : 0f; }
		}

		void FixedUpdate()
		{
			Rigidbody rb = body;
			if (rb == null || rb.isKinematic) return;
			float dt = Time.fixedDeltaTime;
			Vector3 forward = transform.forward;
			float v = speed;

			float throttle = Mathf.Clamp(throttleInput, -1f, 1f);
			if ((throttle > 0f && v < maxSpeedForward) || (throttle < 0f && v > -maxSpeedReverse))
				rb.AddForce(forward * throttle * maxDriveForce);

			float brake = Mathf.Clamp01(brakeInput);
			if (brake > 0f && Mathf.Abs(v) > 0f)
				rb.AddForce(-forward * Mathf.Sign(v) * Mathf.Min(brake * maxBrakeForce, Mathf.Abs(v) * rb.mass / dt));

			Vector3 side = Vector3.Project(rb.velocity, transform.right);
			rb.velocity -= side;

			float steer = Mathf.Clamp(steerInput, -1f, 1f) * maxSteerAngle;
			if (Mathf.Abs(steer) > 0f && wheelbase > 0f)
			{
				float yawRate = v * Mathf.Tan(steer * Mathf.Deg2Rad) / wheelbase;
				Quaternion turn = Quaternion.AngleAxis(yawRate * Mathf.Rad2Deg * dt, transform.up);
				rb.rotation = turn * rb.rotation;
				rb.velocity = turn * rb.velocity;
			}
		}
	}
}
