/*
 * Each frame, turns this object to match the camera's rotation, keeping only pitch and yaw.
 */
using UnityEngine;

public class vp_Billboard : MonoBehaviour
{
	
	public Transform m_CameraTransform = null;
	private Transform m_Transform = null;

	protected virtual void Start()
	{
		m_Transform = transform;

		if (m_CameraTransform == null)
			m_CameraTransform = UnityEngine.Camera.main.transform;
	}


	protected virtual void Update()
	{
		if (m_CameraTransform != null)
			m_Transform.localEulerAngles = m_CameraTransform.eulerAngles;

		// The Vector2 cast zeroes the z (roll) angle.
		m_Transform.localEulerAngles = (Vector2)m_Transform.localEulerAngles;

	}

}
