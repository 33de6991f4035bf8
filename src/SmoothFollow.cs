using System;
using UnityEngine;

[AddComponentMenu("Camera-Control/Smooth Follow")]
public class SmoothFollow : MonoBehaviour
{
	public Camera cameraObj;
	public Rigidbody vehicleRB;
	public Transform target;
	public Transform targetHeight;

	public Vector2 clippingPlane;


	public NoiseMovement noiseController;

	public float distance = 10.0f; // the distance that the cam maintains from target while vehicle is stationary
	public float topSpeedDistance = 2.0f; // the distance that the camera maintains from target while vehicle is at max
	public float minHeight = 3.0f;
	public float heightDamping = 2.0f; //how fast the height is corrected
	public float rotationDamping = 3.0f; //how fast the rotation is corrected
	public int GunAdjust = 4; //adjusts the camera slightly to make cross hairs line up with center of screen for weapon
	public float drivingFOV = 65.0f;
	public float topSpeedDrivingFOV = 65.0f;
	public float ShootingFOV = 40.0f;
	// the layers that will be hit by our raycast
	public LayerMask mask = -1;

	

	public void OnEnable() {

		// Clip planes are applied only on enable, so changing clippingPlane takes effect after the
		// component is re-enabled.
		cameraObj.nearClipPlane = clippingPlane.x;
		cameraObj.farClipPlane = clippingPlane.y;

	}

	public void LateUpdate()
	{
		if(target==null) return;

		float height = 0;
		// While either fire button is held the camera eases toward the targetHeight pose and skips
		// the follow branch, so the speed-based FOV and distance stop updating.
		if ( (Input.GetButton("Fire1") || Input.GetButton("Fire2")) ) {
			cameraObj.fieldOfView = Mathf.Lerp(cameraObj.fieldOfView,ShootingFOV,Time.deltaTime*4f);
			transform.position = Vector3.Lerp(transform.position,this.targetHeight.position,Time.deltaTime*rotationDamping);
			transform.rotation = Quaternion.Lerp(transform.rotation,this.targetHeight.rotation,Time.deltaTime*rotationDamping);
	
		} else {
		
			//adjust FOV
			float velocity = vehicleRB.velocity.sqrMagnitude / 1000f;
			// Lerp clamps t to 0..1, so the top-speed values are fully reached at about 31.6
			// units/s. For example, 20 units/s gives 400/1000 = 0.4.
			float checkFOV = Mathf.Lerp(drivingFOV,topSpeedDrivingFOV,velocity);
			cameraObj.fieldOfView = Mathf.Lerp(cameraObj.fieldOfView,checkFOV,Time.deltaTime*3f);

			RaycastHit hit = new RaycastHit();
			// If the ray hits nothing, height stays 0 and the camera falls back to the target's
			// own y.
			if ( Physics.Raycast(target.position,-Vector3.up,out hit,Mathf.Infinity,mask.value)) {
				height = hit.point.y + minHeight;
				Debug.DrawLine(target.position,hit.point,Color.cyan);
			}
		
			float wantedRotationAngle = target.eulerAngles.y;
			float currentRotationAngle = transform.eulerAngles.y;
			float currentHeight = transform.position.y;

			// Damp the rotation around the y-axis
			currentRotationAngle = Mathf.LerpAngle(currentRotationAngle,wantedRotationAngle,rotationDamping*Time.deltaTime);
		
			//if the current height is lower than 3, move the cam up
			float targetHeight = Mathf.Max(height,target.position.y);
		
			// Damp the height
			currentHeight = Mathf.Lerp(currentHeight,targetHeight,heightDamping*Time.deltaTime);

			// Convert the angle into a rotation
			Quaternion currentRotation = Quaternion.Euler (0, currentRotationAngle, 0);
		
			// Set the position of the camera on the x-z plane to:
			// distance meters behind the target
			transform.position = target.position;
	
			// This uses the same speed factor as the FOV, so distance and FOV reach their
			// top-speed values together.
			float calcDist = Mathf.Lerp(distance,topSpeedDistance,velocity);
			transform.position -= currentRotation * Vector3.forward * calcDist;	
	
		
			// Set the height of the camera
			Vector3 tp = transform.position;
			tp.y = currentHeight;
			transform.position = tp;

			// Always look at the target
			transform.LookAt (target);
			
		}

	}
		
}
