/*
 * Follow camera with two modes, toggled at runtime by key 1. In one mode it sits at
 * playerViewTarget and looks at target. In the other it trails target by a fixed distance and
 * height, easing its yaw and height toward goal values. Update gathers mouse input into a yaw
 * offset. Exactly one of Update, FixedUpdate or LateUpdate, chosen by updateMode, then runs
 * UpdateCamera each step.
 */
using System;
using UnityEngine;

[AddComponentMenu("Camera-Control/Smooth Follow")]
public class SmoothFollowSimple : MonoBehaviour
{
	public bool canManuallyRotate;

	public bool fromPlayerPerspective;
	public bool lookFromFront;

	public Transform			playerViewTarget;

	public UpdateMode			updateMode 		= UpdateMode.LateUpdate;

	public Transform 			target;
	public float 				distance 		= 10.0f;
	public float 				height 			= 5.0f;
	public float 				heightDamping 	= 2.0f;
	public float 				rotationDamping = 3.0f;

	// Private memeber data
	private float				m_desiredAngle;

	void Update()
	{
		if(canManuallyRotate)
		{
			Vector2 mouseLook = PlayerInput.Me.GetMouseLook();
			
			// Mouse x keeps adding to the orbit offset with no wrap or clamp. LerpAngle later
			// takes the shortest way around.
			m_desiredAngle += mouseLook.x;
		}

		if(Input.GetKeyDown(KeyCode.Alpha1))
			fromPlayerPerspective = !fromPlayerPerspective;

		if(updateMode == UpdateMode.Update)
		{
			UpdateCamera();
		}
	}

	void FixedUpdate()
	{
		if(updateMode == UpdateMode.FixedUpdate)
		{
			UpdateCamera();
		}
	}

	void LateUpdate()
	{
		if(updateMode == UpdateMode.LateUpdate)
		{
			UpdateCamera();
		}
	}

	/// <summary>
	/// Chooses the mode each step, so toggling fromPlayerPerspective takes effect on the next
	/// camera update.
	/// </summary>
	void UpdateCamera()
	{
		if(fromPlayerPerspective)
			UpdateCameraPlayerPerspective();
		else
			UpdateCameraFollowPerspective();
	}

	void UpdateCameraPlayerPerspective()
	{
		if(playerViewTarget == null || target == null) return;

		transform.position = playerViewTarget.transform.position;
		transform.LookAt (target);
	}

	void UpdateCameraFollowPerspective()
	{
		if(target == null) return;

		// lookFromFront replaces the manual offset with a half turn. For example, a target yaw of
		// 30 becomes 210, so stepping back along that rotation's forward puts the camera ahead of
		// the target.
		float wantedRotationAngle	= target.eulerAngles.y + (lookFromFront ? 180.0f : m_desiredAngle);
		float wantedHeight 			= target.position.y + height;
		
		float currentRotationAngle 	= transform.eulerAngles.y;
		float currentHeight 		= transform.position.y;
		
		// Damp the rotation around the y-axis
		currentRotationAngle 		= Mathf.LerpAngle(currentRotationAngle, wantedRotationAngle, rotationDamping * Time.deltaTime);

		// Damp the height
		currentHeight = Mathf.Lerp (currentHeight, wantedHeight, heightDamping * Time.deltaTime);

		// Convert the angle into a rotation
		var currentRotation = Quaternion.Euler (0, currentRotationAngle, 0);
		
		// Set the position of the camera on the x-z plane to:
		// distance meters behind the target
		transform.position = target.position;
		// The horizontal offset is applied in full every update; only the yaw that shapes it is
		// eased.
		transform.position -= currentRotation * Vector3.forward * distance;

		// Set the height of the camera
		Vector3 tp = transform.position;
		// Only y is damped, which overrides the height the target position gave the camera.
		tp.y = currentHeight;
		transform.position =  tp;

		// Always look at the target
		transform.LookAt (target);
	}

}
