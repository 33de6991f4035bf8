/*
 * Drives a Rigidbody from the keyboard each physics step: W, A, S and D push it along its local
 * axes and the left and right arrows spin it about its up axis.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class SimpleKeyboardMovement : MonoBehaviour
{
	public float normalMovementSpeed = 50f;
	public float runMovementSpeed = 50f;
	public float rotationSpeed = 25f;
	private Rigidbody m_rigidbody;
	private float m_currentMovementSpeed;

	private void Awake()
	{
		m_rigidbody = GetComponent<Rigidbody>();
	}

	private void FixedUpdate()
	{
		// Speed resets every step, so Left Shift applies only while held; with both speeds at 50
		// by default, running adds nothing unless one is changed.
		m_currentMovementSpeed = normalMovementSpeed;
		if (Input.GetKey(KeyCode.LeftShift))
		{
			m_currentMovementSpeed = runMovementSpeed;
		}

		if (Input.GetKey(KeyCode.W))
		{
			// Inside FixedUpdate Time.deltaTime is the fixed step, so at 0.02 s and speed 50 each
			// key adds a force of 1 per step; opposite keys cancel out.
			m_rigidbody.AddForce(transform.forward * Time.deltaTime * m_currentMovementSpeed);
		}
		if (Input.GetKey(KeyCode.A))
		{
			m_rigidbody.AddForce(-transform.right * Time.deltaTime * m_currentMovementSpeed);
		}
		if (Input.GetKey(KeyCode.S))
		{
			m_rigidbody.AddForce(-transform.forward * Time.deltaTime * m_currentMovementSpeed);
		}
		if (Input.GetKey(KeyCode.D))
		{
			m_rigidbody.AddForce(transform.right * Time.deltaTime * m_currentMovementSpeed);
		}

		if (Input.GetKey(KeyCode.LeftArrow))
		{
			m_rigidbody.AddTorque(-transform.up * Time.deltaTime * rotationSpeed);
		}
		if (Input.GetKey(KeyCode.RightArrow))
		{
			m_rigidbody.AddTorque(transform.up * Time.deltaTime * rotationSpeed);
		}
	}
}
