using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Mouse-aimed vehicle gun: pivots toward the look angles, fires raycast bullets with growing
/// spread, routes hits by tag and handles muzzle flashes.
/// </summary>
public class Gun : MonoBehaviour {
	public Transform aimAssistHelper;
	private static Dictionary<string, int> bdt;
	public VehicleState state = VehicleState.Incapacitated;
	public bool alternating;
	public GameObject CameraObj;
	public Transform GameCam;
	
	bool isOverheated;
	float overheatStartTime;
	public float[] centerOffset;
	public LayerMask layermask;
	public LayerMask LineLayerMask;
	public bool pivotGun = true;
	public float shootingRate = 0.2f;
	public float shootingDamage = 1f;
	public float MissileRate = 0.8f;
	public int burstLength = 40;
	public float burstRate = 0.2f;
	public float burstMin = 0.2f, burstMax = 1.5f;
	public float overheatRate = 4;
	public float coolingDelay = 3;
	public float coolingRate = 1f;
	bool finishedCooling = true;
	public int pauseLength = 10;
	public float xAngleLimit = 45, yAngleLimit = 20;
	public int xSpeed = 10;
	public int ySpeed = 10;
	public Transform gunScope, gunTop, gunNeck, gunBody;
	public Transform[] bulletPosition;
	public LineRenderer[] BulletLine;
	public GameObject[] MuzzleFlash_Left;
	public GameObject[] MuzzleFlash_Right;
	public GameObject MuzzleLight;
	public Transform bulletPrefab;
	public Transform MissilePrefab;
	public Transform[] MissileTarget;

	public Transform BulletSound;
	public AudioSource ServoSound;
	public static float burstSpread = 0;
	public Transform ShellSound;
	public ParticleSystem ShellEmitter;
	private float nextFire = 0, nextMissile = 0;
	private float tiltAroundZ;
	private float tiltAroundX;
	private float MuzzleFlashTime = 0;
	public TextMesh TextDebug;  //Debug Testing
	
	private ArrayList tempList = new ArrayList();
	private Vector3 hitPosition = Vector3.zero;
	private Vector3 hitNormal = Vector3.zero;
	private float overheatAmount = 1.0f;
	private Collider hitCollider;
	private bool muzzleFlashOn = false;
	private Vector3 endPosition = new Vector3 ();
	private int currentBullet = 0;
	
	private bool m_AimAssist;
	private Transform m_LockOnTarget;
	private float m_AimAssistDistance = 300f;
	public LayerMask AimAssistLayerMask;
	public bool MouseAcceleration;
	public int MouseSmoothSteps = 10;
	public Vector2 MouseSensitivity = new Vector2(5,5);
	public float MouseSmoothWeight = 0.5f;
	public float MouseAccelerationThreshold = 0.4f;
	public Vector2 RotationYawLimit;
	public Vector2 RotationPitchLimit;
	
	public ArrayList m_MouseSmoothBuffer = new ArrayList();
	
	public Vector2 m_MouseMove = Vector2.zero;
	public float m_Yaw;
	public float m_Pitch;
	private float Delta;
	public bool isControlledLocally = false;
	
	public void Awake ()
	{
	}
	public void Start ()
	{
		ServoSound.volume = 0f;
		TurnOffMuzzleFlashes ();
	}
	public void ActivateGun (bool state)
	{
		isControlledLocally = state;
	}

	public void ZoomOn ()
	{
	}

	public void MissileOn ()
	{
	}
	public void TurnOffMuzzleFlashes ()
	{
		for (int i = 0; i < MuzzleFlash_Left.Length; i++) {
			MuzzleFlash_Left[i].SetActive (false);	
		}
		for (int i = 0; i < MuzzleFlash_Right.Length; i++) {
			MuzzleFlash_Right[i].SetActive (false);	
		}
		for (int i = 0; i < BulletLine.Length; i++) {
			BulletLine[i].enabled = false;
		}
	}

	public void OnDrawGizmos ()
	{
		Gizmos.color = Color.yellow;
		Gizmos.DrawSphere (endPosition, 1);
	}

	public bool GetShootCriteria (string type)
	{
		return false;
	}

	/// <summary>
	/// A hit along the screen-centre ray always replaces the target; a miss clears it only while
	/// aim assist is off, so a locked target survives losing sight.
	/// </summary>
	public void CheckForLockOn()
	{
		Ray ray = GameCam
			.GetComponent<Camera>()
			.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0));
		RaycastHit hit = new RaycastHit();
		
		// Check if we have a target to lock on to
		if (Physics.Raycast(ray, out hit, m_AimAssistDistance, AimAssistLayerMask))
		{
			// Save lock-on target
			m_LockOnTarget = hit.collider.transform;
			
			// Output some debugging information:
			//   red denotes an aim-assist lock-on target is present
		
			Debug.DrawRay(GameCam.GetComponent<Camera>().transform.position, ray.direction * 300, Color.red);
		}
		// Disable the lock-on target:
		else if (m_AimAssist == false)
		{
			// Disable lock-on target
			m_LockOnTarget = null;
			
			// Output some debugging information:
			//   green denotes an aim-assist lock-on target is not present
		
			Debug.DrawRay(GameCam.GetComponent<Camera>().transform.position, ray.direction * 300, Color.green);
		}

	}

	/// <summary>
	/// Aim assist turns on only if CheckForLockOn has already found a target.
	/// </summary>
	public void LockOn()
	{		
		// Save that we currently have a lock-on target (if we do)
		if(m_LockOnTarget != null)
		{		
			m_AimAssist = true;
		}

	}
	
	public void LockOff()
	{
		// Disable aim-assist
		m_AimAssist = false;
	}

	/// <summary>
	/// Each re-enable starts with aim assist off.
	/// </summary>
	public void OnEnable()
	{
		LockOff();
	}
	
	public void SetAimAssistState()
	{
		LockOn();
	}
	
	public void Update ()
	{

		// Runs before the local-control check so flashes also turn off on guns not controlled
		// here.
		if (Time.time > MuzzleFlashTime) {
			if (muzzleFlashOn) {
				muzzleFlashOn = false;
				TurnOffMuzzleFlashes ();
			}
		}

		if (!isControlledLocally) {
			return;
		}

		if (pivotGun) {
			UpdateMouseLook();
		
			// Get our pivot angles
			tiltAroundZ = m_Yaw;
			// Pitch is negated so that mouse up tilts the barrels up.
			tiltAroundX = -m_Pitch;
			
			// Clamp our pivot angles
			tiltAroundZ = ClampAngle (tiltAroundZ, -xAngleLimit, xAngleLimit);
			tiltAroundX = Mathf.Clamp(tiltAroundX, -yAngleLimit, yAngleLimit);
			
			// Adjust our gun barrels to look up and down
			Quaternion target = Quaternion.Euler (0, tiltAroundZ, 0);
			// Neck and top angles derive from pitch, e.g. tiltAroundX 10 gives neck 50 and top 60;
			// both are cut to whole degrees before clamping.
			var gunNeckRate = tiltAroundX * 2 + 30;
			var gunTopRate = tiltAroundX + gunNeckRate;
			// Clamp our gun barrel angles
			gunTopRate = Mathf.Clamp((int)gunTopRate, 0, 90);
			gunNeckRate = Mathf.Clamp((int)gunNeckRate, 30, 90);
			// Set our gun barrel angles in the engine
			gunNeck.localEulerAngles = new Vector3(-gunNeckRate, 0, 0);
			gunTop.localEulerAngles = new Vector3(gunTopRate, 0, 0);
			
			// Smooth adjust the gun's left/right movement
			transform.localRotation = Quaternion.Slerp ( transform.localRotation, target, Time.deltaTime * 10);
		}

		// Handle firing
		if (Input.GetButton ("Fire1") )
		{
			if (Time.time > nextFire) {
				//If we're firing, reset our timer (set next time to fire)
				nextFire = Time.time + shootingRate;
				
				// First, let's make sure that we don't already have muzzle flashes
				TurnOffMuzzleFlashes ();
				
				//Overheat
				overheatAmount -= overheatRate;
				// Overheat falls by overheatRate per shot and stays in 0..1; with the default 4
				// one shot takes it to 0.
				overheatAmount = Mathf.Clamp01 (overheatAmount);
				overheatStartTime = Time.time;
			
				CameraObj.SendMessage ("NoiseTimed", 0.1f);
				
				// Spread grows by burstRate per shot up to burstMax and falls back to burstMin
				// once the trigger is released.
				burstSpread += burstRate;	
				burstSpread = Mathf.Clamp (burstSpread, burstMin, burstMax);

				// Generate burst spread
				Vector3 burstOffset = (UnityEngine.Random.onUnitSphere * burstSpread * 0.01f);

				// This holds the distance we use when drawing our lines
				RaycastHit hitp = new RaycastHit();
				float distance = 500;

				// Generates a point in space that we use for shooting...
				if(pivotGun)
				{
					// Default aim point 500 units out along the scope or camera; the raycast below
					// moves it onto geometry when it hits.
					endPosition = GameCam.position + (gunScope.forward + burstOffset) * distance;
				}
				else
				{
					endPosition = GameCam.position + (GameCam.forward + burstOffset) * distance;
				}

				//-----------------------------------------------------------------------------
				// BULLETS go from here
				//-----------------------------------------------------------------------------

				int endPos = 0;
				// Alternating mode flips between barrels 0 and 1 each shot and fires one;
				// otherwise every barrel fires, so centerOffset, BulletLine and bulletPosition
				// must be at least as long.
				if (alternating) {
					currentBullet ++;
					if (currentBullet > 1) {
						currentBullet = 0;	
					}
					endPos = currentBullet + 1;
				} else {
					currentBullet = 0;
					endPos = bulletPosition.Length;
				}
				
				Instantiate (BulletSound, bulletPosition [currentBullet].position, Quaternion.identity);
				for (int i = currentBullet; i < endPos; i++) {


					Vector3 fwd = Vector3.zero;	//start somewhere
					if(pivotGun)
					{
						fwd = gunScope.position + gunScope.right * centerOffset [i];
						//-----------------------------------------------------------------------------
						// GUNSCOPE forward
						//-----------------------------------------------------------------------------
						if ( Physics.Raycast ( fwd, gunScope.forward + burstOffset, out hitp, 1000, layermask ) ) 
						{
							//set our final end point for our bullet, only if we hit geometry *IMPORTANT*
							endPosition = hitp.point;
							Debug.DrawRay ( fwd, (gunScope.forward + burstOffset) * 1000, Color.red );
						}
					}
					else
					{
						fwd = GameCam.position + GameCam.right * centerOffset [i];
						//-----------------------------------------------------------------------------
						// GAMECAM forward
						//-----------------------------------------------------------------------------
						if ( Physics.Raycast ( fwd, GameCam.forward + burstOffset, out hitp, 1000, layermask ) ) 
						{
							//set our final end point for our bullet, only if we hit geometry *IMPORTANT*
							endPosition = hitp.point;
							Debug.DrawRay ( fwd, (GameCam.forward + burstOffset) * 1000, Color.red );
						}
					}


					//Match origin to endPos for bulletLine
					Vector3 endDist = endPosition - bulletPosition [i].position;

					float d2 = endDist.magnitude;
					// Unit direction from this barrel to the shared aim point, so barrels at
					// different spots converge on one point.
					Vector3 fwd2 = endDist / d2;

					if ( Physics.Raycast ( bulletPosition[i].position, fwd2, out hitp, 1000, layermask ) ) 
					{
						hitPosition = hitp.point;
						hitNormal = hitp.normal;
						hitCollider = hitp.collider;
						// On a hit the tracer ends at the hit point; with no hit it keeps the last
						// distance, starting at 500.
						distance = hitp.distance;

						Debug.DrawRay (bulletPosition [i].position, fwd2 * distance, Color.blue ); //Bullet Vector

						// Each tag gets its own reaction; unknown tags get no effect or damage but
						// still draw a tracer.
						switch(hitCollider.tag)
						{
							case "Enemy":
								GameObject enemyHit = hitCollider.gameObject;
								tempList.Clear ();
								tempList.Add (hitPosition);
								tempList.Add (hitNormal);
								tempList.Add ("enemy");
								tempList.Add ("bullet");
								tempList.Add (endDist.normalized);
								tempList.Add (shootingDamage);
								enemyHit.SendMessage ("TakeDamage", tempList, SendMessageOptions.DontRequireReceiver);
								break;
							
							case "Player":
								GameObject playerHit = hitCollider.gameObject;
								playerHit.SendMessage("Damage", 1f, SendMessageOptions.DontRequireReceiver);
								break;
							
							// (FXManager Handling)
							case "Dirt":
								tempList.Clear ();
								tempList.Add (hitPosition);
								tempList.Add (hitNormal);
								FXManager.Me.SendMessage ("DirtHit", tempList, SendMessageOptions.DontRequireReceiver);
								break;
							
							case "Metal":
								tempList.Clear ();
								tempList.Add (hitPosition);
								tempList.Add (hitNormal);
								FXManager.Me.SendMessage ("MetalHit", tempList, SendMessageOptions.DontRequireReceiver);
								break;
							case "Stone":
								tempList.Clear ();
								tempList.Add (hitPosition);
								tempList.Add (hitNormal);
								// Stone uses the metal hit effect, and Terrain below uses dirt.
								FXManager.Me.SendMessage ("MetalHit", tempList, SendMessageOptions.DontRequireReceiver);
								break; 
							case "Terrain":
								tempList.Clear ();
								tempList.Add (hitPosition);
								tempList.Add (hitNormal);
								FXManager.Me.SendMessage ("DirtHit", tempList, SendMessageOptions.DontRequireReceiver);
								break;
						}
					}

					//Now Shoot
					ShellEmitter.Emit (1);
					Instantiate (ShellSound, bulletPosition [i].position, Quaternion.identity);
					BulletLine[i].enabled = true;
					BulletLine [i].SetPosition (0, bulletPosition [i].position);
					BulletLine [i].SetPosition (1, bulletPosition [i].position + fwd2*distance);
				}

				//Random Barrel Orientation
				int index = Random.Range (0, MuzzleFlash_Left.Length);
				int index2 = Random.Range (0, MuzzleFlash_Right.Length);
				//Set Muzzle Flashes on
				MuzzleFlash_Left[index].SetActive (true);
				MuzzleFlash_Right[index2].SetActive (true);
				//Set Muzzle Flash Rotation Randomly
				Vector3 rot = MuzzleFlash_Left [index].transform.localEulerAngles;
				rot.z = Random.Range (0, 360);
				MuzzleFlash_Left [index].transform.localEulerAngles = rot;
				Vector3 rot2 = MuzzleFlash_Right [index2].transform.localEulerAngles;
				rot2.z = Random.Range (0, 360);
				MuzzleFlash_Right [index2].transform.localEulerAngles = rot2;
				//Set Muzzle Flash Timer for Off
				MuzzleFlashTime = Time.time + 0.04f;
				muzzleFlashOn = true;
			}
		}
		
		//Not Firing...
		else {
			// Handle Overheat
			if (isOverheated) {
				// Once coolingDelay seconds pass after the last shot, the overheat flag clears and
				// cooling starts.
				if (Time.time - overheatStartTime > coolingDelay) {
					isOverheated = false;
					finishedCooling = false;
				}
			} else {
				if (!finishedCooling) {
					finishedCooling = true;
				}
				if (!finishedCooling) {
					overheatAmount += coolingRate;
				} else {
					overheatAmount += coolingRate*2;
				}
				overheatAmount = Mathf.Clamp01 (overheatAmount);
			}
			// Releasing the trigger resets spread, so each burst starts tight.
			burstSpread = burstMin;
				
		}
	}

	// Turns off the gun's effects, e.g. when it is destroyed midflight
	public void TurnOffGun ()
	{
		TurnOffMuzzleFlashes ();
	}
	
	
	
	
	
	
	
	
	
	/// <summary>
	/// Wraps one turn back into -360..360 before clamping, e.g. -400 becomes -40; only one turn is
	/// removed.
	/// </summary>
	public static float ClampAngle (float angle, float min, float max)
	{
		if (angle < -360) {
			angle += 360;	
		}
		if (angle > 360) {
			angle -= 360;	
		}
		return Mathf.Clamp (angle, min, max);
	}
	
	public void UpdateMouseLook ()
	{
		//--------------------------------------------
		// Smoothing
		//--------------------------------------------
		
		// Get delta of time to make sure our mouse movement is
		// FPS invariant
		Delta = Time.deltaTime * 60;
		
		// Save our mouse movement
		m_MouseMove.x = Input.GetAxisRaw("Mouse X");
		m_MouseMove.y = Input.GetAxisRaw("Mouse Y");
			
		// Clamp our smoothing data		
		MouseSmoothSteps = Mathf.Clamp(MouseSmoothSteps, 1, 20);
		MouseSmoothWeight = Mathf.Clamp01(MouseSmoothWeight);
		
		// Remove the oldest mouse movement values while the buffer is too long
		while(m_MouseSmoothBuffer.Count > MouseSmoothSteps)
		{
			m_MouseSmoothBuffer.RemoveAt(0);
		}
		
		// Store our new mouse movement value
		m_MouseSmoothBuffer.Add(m_MouseMove);
		
		// Storage for our data
		Vector2 mouseMove = Vector2.zero;
		float summands = 0.0f;
		float smoothFactor = 1;
		
		// Walks newest to oldest but stops before index 0, so the oldest sample is never summed.
		for (int k = m_MouseSmoothBuffer.Count - 1; k > 0; k--)
		{   
			// Get stored value
			Vector2 stored = (Vector2) m_MouseSmoothBuffer[k];		
			
			// Add to current value with smooth weighting 
			mouseMove += stored * smoothFactor;
			summands += 1 * smoothFactor;
			// The weight is cut to an int before multiplying, so unless MouseSmoothWeight / Delta
			// reaches 1 the factor becomes 0 after the first sample and only the newest move
			// counts.
			smoothFactor *= (int)(MouseSmoothWeight / Delta);
		}
		
		// Make sure we never divide by less than one
		summands = Mathf.Max(1, summands);
		
		// Calculate our new mouse movement (smoothed over our buffer)
		Vector2 newMouseMove = mouseMove / summands;
		
		//--------------------------------------------
		// Acceleration
		//--------------------------------------------
		float acceleration = 0.0f;
		
		// Get our absolute mouse positions
		float mouseMoveXAbsolute = Mathf.Abs(newMouseMove.x);
		float mouseMoveYAbsolute = Mathf.Abs(newMouseMove.y);
		
		// Check if we should apply mouse acceleration
		if (MouseAcceleration)
		{
			// Calculate our mouse acceleration
			acceleration = Mathf.Sqrt((mouseMoveXAbsolute * mouseMoveXAbsolute) + 
				(mouseMoveYAbsolute * mouseMoveYAbsolute)) / Delta;
			// Mouse speeds at or below the threshold get no extra sensitivity.
			acceleration = (acceleration <= MouseAccelerationThreshold) ? 0 : acceleration;
		}
		
		//--------------------------------------------
		// Rotation Mapping
		//--------------------------------------------
	
		// Map our mouse movement
		m_Yaw += newMouseMove.x * (MouseSensitivity.x + acceleration);
		m_Pitch += newMouseMove.y * (MouseSensitivity.y + acceleration);
		
		// Wrapped values for our yaw and pitch
		float yawUpper = m_Yaw + 360;
		float yawLower = m_Yaw - 360;
		float pitchUpper = m_Pitch + 360;
		float pitchLower = m_Pitch - 360;
		
		// Clamp our values
		m_Yaw = (m_Yaw < -360) ? yawUpper : m_Yaw;
		m_Yaw = (m_Yaw > 360) ? yawLower : m_Yaw;
		m_Yaw = Mathf.Clamp(m_Yaw, RotationYawLimit.x, RotationYawLimit.y);
		m_Pitch = (m_Pitch < -360) ? pitchUpper : m_Pitch;
		m_Pitch = (m_Pitch > 360) ? pitchLower : m_Pitch;
		m_Pitch = Mathf.Clamp(m_Pitch, RotationPitchLimit.x, RotationPitchLimit.y);	
	}
}
