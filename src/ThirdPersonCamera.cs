using UnityEngine;
using ScionEngine;
using UnityStandardAssets.CinematicEffects;

/// <summary>
/// Follows the local player's PhotonView owner only; every other copy destroys itself in Awake, so
/// the static Me always points at the local instance.
/// </summary>
public class ThirdPersonCamera : MonoBehaviour
{
	[System.Serializable]
	public class CameraSettings
	{
		[Header("Offsets")]
		public Transform pivot;

		[Header("Rotation")]
		public Vector2 rotationPitchLimit = new Vector2(-90, 90);
		public Vector2 rotationYawLimit = new Vector2(-360, 360);
		[Range(1,20)]public float rotationSpeed = 10;
		[Range(1,20)]public float moveSpeed = 10;
		[Range(1,20)]public float heightSpeed = 10;
		[Range(0,45)]public float angleOffset = 30;
		[Range(0,10)]public float heightOffset = 1.5f;
		[Range(-1,1)]public float crouchHeightOffset = -0.1f;

		[Header("Zoom")]
		[Range(0.1f,10)]public float zoomInDistance = 1.2f;
		[Range(30,60)]public float zoomInFOV = 45;
		[Range(0.1f,1)]public float zoomInSpeed = 0.3f;

		[Range(1,20)]public float zoomOutDistance = 10;
		[Range(45,80)]public float zoomOutFOV = 60;
		[Range(0.5f,5)]public float zoomOutSpeed = 1;

		public Vector2 minMaxSprintVelocity = new Vector2(3.5f,5);

		[Header("Rendering")]
		public Vector2 nearFarClipPlaneMain = new Vector2(0.2f, 2000);
		public Vector2 nearFarClipPlaneDistance = new Vector2(100, 5000);
		[Range(1,10)]public float shadowDistanceModifier = 1;
	}
	[System.Serializable]
	public class SpaceTravelFX
	{

		[Range(0f,1f)][Header("Vignette")]
		public float intensity;
		[Range(0f,1f)]
		public float blur;
		[Range(0f,20f)]
		public float chromaticAberration;

		[Range(0f,1f)]
		[Header("Distortion")]
		public float Amount;

		[Range(0f,20f)]
		[Header("Shake")]
		public float shakeSpeed;
		public Vector3 shakeAmplitude;

		[Range(0.1f,5f)]
		[Header("FOV")]
		public float zoomDistance = 1.2f;
		[Range(30,60)]
		public float zoomFOV = 45;
	}
	public static ThirdPersonCamera Me;
	
	public CameraSettings m_CurrentSettings; // The current settings of the camera. landing settings and flight settings differ.
	[Header("References")]
	public Camera mainCamera;
	public Camera spaceCamera;
	public AudioListener listener;	
	public Transform positionTarget;
	public Transform mouseLook;
	public Transform lookAtTarget;
	public Transform positionOffset;
	public Transform antiClipRaycaster;
	public LayerMask groundMask; // The allowed layers of collision that the Raycast ignores

	[Header("Player Settings")]
	public CameraSettings footSettings;
	public CameraSettings spacewalkSettings;

	[Header("Aim")]
	public LayerMask aimMask; // The allowed layers of collision that the Raycast ignores for Aim Target
	public Transform raycastAimTarget;
	public Transform aimTarget;

	[Header("FX")]
	public ScionPostProcess Scion;
	public SENaturalBloomAndDirtyLens dirtyLense;
	public ScreenWater lenseWaterMain;
	public float shakeSpeed;
	public Vector3 shakeAmplitude;
	public float defaultShakeSpeed = 10;

	//spacetravel FX
	public SpaceTravelFX enterAtmosphere;
	public SpaceTravelFX exitAtmosphere;

	// player input:
	private float m_Pitch; // The pitch in degrees obtained by controller input
	private float m_Yaw; // The yaw in degrees obtained by controller input

	// camera tracking/positioning
	private Quaternion m_LastRotation; // Rotation of the camera last frame, for motion blur
	private Quaternion m_DesiredRotation;
	private float m_ZoomStartTime;
	private bool m_ZoomActive = false;
	private float m_SmoothedHeight;
	private float m_SmoothedTargetHeight;
	private float m_SmoothSprintZoom;
	private float m_SprintVelocity;

	private float shakeTime{get;set;}
	private float shakeStartTime{get;set;}

	[Header("DOF")]
	public DepthOfField worldDOF;
	public DOFstate[] dofState;

	private float m_ZoomStartPosition = 1;
	private float m_ZoomStartFOV = 60;

	// Velocity for SmoothDamping
	private Vector3 velocity = Vector3.zero;

	[System.Serializable]
	public class DOFstate
	{
		public string name;
		public float fStop;
		public float nearBlur;
		public float farBlur;
	}

	/// <summary>
	/// Runs before the object is ever shown: the local copy parks itself inactive until Activate,
	/// remote copies are removed outright.
	/// </summary>
	private void Awake()
	{
		// GetComponentInParent must find a PhotonView above this object, or this line throws.
		if(GetComponentInParent<PhotonView>().isMine == true)
		{
			Me = this;
			//assure no initial activation
			gameObject.SetActive(false);
		}
		else
		{
			Destroy(gameObject);
		}
	}

	private void Start()
	{
		//set zoom out distance
		positionOffset.localPosition = new Vector3(0,0,-m_CurrentSettings.zoomInDistance);
		SetZoomState(false);
	}
	
	private void OnDrawGizmos()
	{
		Gizmos.color = Color.yellow;
		if(mainCamera == null) return;
		Gizmos.DrawLine(mainCamera.transform.position,positionTarget.position);
		Gizmos.DrawLine(mainCamera.transform.position,aimTarget.position);
	}

	public void Activate()
	{
		Player.ControlType = ControlType.ThirdPerson;
		CameraCompositor.Me.ActivateNewCamera();
		//parent positionTarget and camera to World.Players so that we can control its forward without screwing up the player's 
		positionTarget.parent = World.CurrentWorld.transform.Find("Players");
		transform.parent = World.CurrentWorld.transform.Find("Players");
		SetVehicleState();

		//move position target to our head
		positionTarget.rotation = Player.Transform.rotation;
		positionTarget.position = Player.Transform.position;
		float heightOffset =  PlayerControl.Me.IsCrouching() ? m_CurrentSettings.crouchHeightOffset : m_CurrentSettings.heightOffset;
		positionTarget.SetPositionY(Player.Transform.position.y + heightOffset);
		m_SmoothedTargetHeight = Player.Transform.position.y + heightOffset;
		// This adds heightOffset on top of a position that already includes it, so the first
		// smoothed camera height starts one offset higher than the target height.
		m_SmoothedHeight = positionTarget.position.y + heightOffset;

		//set camera position/rotation
		mouseLook.rotation = Player.Transform.rotation;
		transform.rotation = Player.Transform.rotation;
		m_LastRotation = transform.rotation;
		transform.position = positionTarget.position;
		transform.SetPositionY(transform.position.y + m_CurrentSettings.heightOffset);
		
		//set zoom out distance
		positionOffset.localPosition = new Vector3(0,0,-m_CurrentSettings.zoomInDistance);
		// Zoom interpolation starts from the distance just applied, so the first UpdateZoom eases
		// from here toward the zoom-out distance instead of jumping.
		m_ZoomStartPosition = -m_CurrentSettings.zoomInDistance;
		m_ZoomStartTime = Time.time;
		antiClipRaycaster.localEulerAngles = Vector3.zero;
		mainCamera.transform.localEulerAngles = Vector3.zero;

		//implement as default camera
		Player.Camera = mainCamera;

		// listener enabled to hear sounds
		listener.enabled = true;

		// don't forget to activate shit.
		gameObject.SetActive(true); // If not set active, parent Attached.cs will not be Execute()'d
		mainCamera.enabled = true;
	}

	public void Deactivate()
	{
		//reset so that we dont inherit 'other things', uggh :(
		transform.position = Player.Transform.position;
		transform.parent = Player.Transform;
		// Deactivating triggers OnDisable, which turns off the camera and the audio listener.
		gameObject.SetActive(false); // This will unregister from Player.Camera, and let another camera be active.
	}

	public void EnterVehicle(CameraSettings newVehicleSettings)
	{
		m_CurrentSettings = newVehicleSettings;
		SetRenderSettings();
	}

	/// expected to be called each time player's location/vehicle state changes
	public void SetVehicleState()
	{
		if(Player.VehicleState == VehicleState.ON_FOOT)
		{
			if(Player.LocationType == LocationType.Planet)
			{
				m_CurrentSettings = footSettings;
			}
			else if(Player.LocationType == LocationType.Space)
			{
				m_CurrentSettings = spacewalkSettings;
			}
		}
		SetRenderSettings();
	}

	private void SetRenderSettings()
	{
		mainCamera.nearClipPlane = m_CurrentSettings.nearFarClipPlaneMain.x;
		mainCamera.farClipPlane = m_CurrentSettings.nearFarClipPlaneMain.y;
		spaceCamera.nearClipPlane = m_CurrentSettings.nearFarClipPlaneDistance.x;
		spaceCamera.farClipPlane = m_CurrentSettings.nearFarClipPlaneDistance.y;
		// Shadow distance scales from a base of 100, so a modifier of 3 gives 300 units.
		QualitySettings.shadowDistance = 100 * m_CurrentSettings.shadowDistanceModifier;
	}
	
	public void OnDisable()
	{
		mainCamera.enabled = false;
		listener.enabled = false; // no more sound
	}
	
	private void Update()
	{
		if(Player.Transform == null) return;
		// Input runs in Update so that mouse look and zoom state are current before LateUpdate
		// positions the camera.
		GetInput();
		UpdateFX();
		UpdateShake();
	}
	
	private void LateUpdate()
	{
		if(Player.Transform == null) return;
		// Order matters: the target must move before zoom and aim read it, and position/rotation
		// must be set before DOF and shake offsets.
		UpdateTargetPosition();
		UpdateZoom();
		UpdateAimPosition();
		UpdatePositionRotation();
		UpdateDOF();
		if(Input.GetKey(KeyCode.P))
		{
			ShakeCamera();
		}
	}

	private void GetInput()
	{
		if(Player.IsDead) return;
		if(PlayerGUI.IsInMenu || ChatPanel.IsChatActive) return;
		
		// Mouse Input
		var mouseInput = PlayerInput.Me.GetMouseLook();
		// Yaw is rebuilt each frame from the current local angle, while pitch accumulates in a
		// field; Unity reports Euler angles in 0..360, so pitch cannot be read back the same way.
		m_Yaw = mouseLook.localEulerAngles.y + mouseInput.x;
		m_Pitch += mouseInput.y;

		// Limit looping
		m_Yaw = m_Yaw < -360 ? m_Yaw += 360 : m_Yaw;
		m_Yaw = m_Yaw > 360 ? m_Yaw -= 360 : m_Yaw;
		
		// Clamp
		m_Yaw = Mathf.Clamp(m_Yaw,m_CurrentSettings.rotationYawLimit.x,m_CurrentSettings.rotationYawLimit.y);

		// Limit looping
		m_Pitch = m_Pitch < -360 ? m_Pitch += 360 : m_Pitch;
		m_Pitch = m_Pitch > 360 ? m_Pitch -= 360 : m_Pitch;

		// Clamp
		m_Pitch = Mathf.Clamp (m_Pitch, m_CurrentSettings.rotationPitchLimit.x, m_CurrentSettings.rotationPitchLimit.y);
		
		// Pitch is negated because positive mouse Y should tilt the view up, which is a negative
		// rotation about X.
		mouseLook.localEulerAngles = new Vector3(-m_Pitch,m_Yaw,0);
		
		// Zoom
		if (PlayerControl.Me.IsSprinting() || Player.VehicleState == VehicleState.Flighting)
		{
			if(m_ZoomActive)
			{
				SetZoomState(false);
			}
		}
		else if ((PlayerControl.Me.isCameraZoom))
		{
			if (!m_ZoomActive)
			{
				SetZoomState(true);
			}
		}
		else if (m_ZoomActive)
		{
			SetZoomState(false);
		}
	}

	private void UpdateFX()
	{
		dirtyLense.bloomIntensity = TOD_WeatherManager.Me.lensBloomAmount;
		dirtyLense.lensDirtIntensity = TOD_WeatherManager.Me.lensDirtAmount;
		
		if(TOD_WeatherManager.Me.dropEmission <= 0 && lenseWaterMain.enabled)
		{
			lenseWaterMain.enabled = false;
		}
		else if(TOD_WeatherManager.Me.dropEmission > 0 && !lenseWaterMain.enabled)
		{
			lenseWaterMain.enabled = true;
		}

		// Lerp clamps its factor, so emission above 1 caps speed at 0.3 and intensity at 0.2.
		lenseWaterMain.Speed = Mathf.Lerp(0,0.3f,TOD_WeatherManager.Me.dropEmission);
		lenseWaterMain.Intens = Mathf.Lerp(0,0.2f,TOD_WeatherManager.Me.dropEmission);

	}

	private void UpdateDOF()
	{
		int state = 0;
		//select index to find camera state for current camera state it
		if(PlayerGUI.IsInMenu)
		{
			state = (int)DepthOfFieldState.inMenu;
		}
		else if(PlayerInput.RewiredPlayer.GetButton("Zoom") && PlayerWeaponController.Me.hasZoomableWeapon)
		{
			state = (int)DepthOfFieldState.useZoom;
		}
		else
		{
			state = (int)DepthOfFieldState.normal;
		}

		//select and lerp by current selected state
		float stateFStop = dofState[state].fStop;
		float stateNearBlur = dofState[state].nearBlur;
		float stateFarBlur = dofState[state].farBlur;

		// A factor of deltaTime*5 closes about 8% of the gap per frame at 60 fps, giving a gradual
		// ease rather than a fixed-duration transition.
		worldDOF.focus.fStops = Mathf.Lerp(worldDOF.focus.fStops,stateFStop,Time.deltaTime*5f);
		worldDOF.blur.nearRadius = Mathf.Lerp(worldDOF.blur.nearRadius,stateNearBlur,Time.deltaTime*5f);
		worldDOF.blur.farRadius = Mathf.Lerp(worldDOF.blur.farRadius,stateFarBlur,Time.deltaTime*5f);

	}
	
	private void UpdateShake()
	{
		switch(Player.LocationType)
		{
			case LocationType.Planet:
			// When shakeTime is 0 this divides to infinity (or NaN at the very start), and the
			// check below then stops shaking.
			float normalizedTime = (Time.time-shakeStartTime)/shakeTime;
			if(normalizedTime > 1) return;
			// Each frame lerps from the already decayed value, so the shake fades faster than
			// linearly; at normalizedTime 0.5 it halves in that frame alone.
			shakeSpeed = Mathf.Lerp(shakeSpeed,0f,normalizedTime);
			shakeAmplitude = Vector3.Lerp(shakeAmplitude,Vector3.zero,normalizedTime);
			ShakeCamera();
			break;
			case LocationType.PlanetEscape:
			//no limit shake in enter atmosphere
			shakeSpeed = Mathf.Lerp(shakeSpeed,enterAtmosphere.shakeSpeed,Time.deltaTime*3);
			shakeAmplitude = Vector3.Lerp(shakeAmplitude,enterAtmosphere.shakeAmplitude,Time.deltaTime*3);
			ShakeCamera();
			// Restarting the timer every frame keeps a 2 second tail, so the shake fades out over
			// 2 seconds once the player leaves this state.
			shakeStartTime = Time.time;
			shakeTime = 2;
			break;
			case LocationType.Space:
			goto case LocationType.Planet;
			case LocationType.SpaceEscape:
			shakeSpeed = Mathf.Lerp(shakeSpeed,exitAtmosphere.shakeSpeed,Time.deltaTime*5);
			shakeAmplitude = Vector3.Lerp(shakeAmplitude,exitAtmosphere.shakeAmplitude,Time.deltaTime*5);
			ShakeCamera();

			shakeStartTime = Time.time;
			shakeTime = 2;
			break;
			default:break;
		}
	}

	private void UpdatePositionRotation()
	{
		// Movement
		if(Player.VehicleState == VehicleState.ON_FOOT)
		{
			if(Player.LocationType == LocationType.Planet)
			{
				UpdateCameraPosition();
				UpdateCameraRotation();
			}
			else
			{
				UpdateSpaceWalkCamera();
			}
		}

		else if(Player.VehicleState == VehicleState.Flighting)
		{
			UpdateFlightSmoothCamera();
		}
		else
		{
			UpdateCameraPosition();
			UpdateCameraRotation();
		}
	}

	/// <summary>
	/// Recording the current distance and FOV lets the next transition start from wherever the last
	/// one stopped, even mid-zoom.
	/// </summary>
	public void SetZoomState(bool state)
	{
		m_ZoomActive = state;
		m_ZoomStartTime = Time.time;
		m_ZoomStartPosition = positionOffset.localPosition.z;
		m_ZoomStartFOV = mainCamera.fieldOfView;
	}

	private void UpdateZoom()
	{
		float normalizedTime = 0;
		if(m_ZoomActive)
		{
			float currentDistance = 0;
			float currentFOV = 0;
			//zoom time, bro.
			currentDistance = m_CurrentSettings.zoomInDistance;
			currentFOV = m_CurrentSettings.zoomInFOV;
			//current offset approaches target offset over time
			normalizedTime = (Time.time - m_ZoomStartTime)/m_CurrentSettings.zoomInSpeed;
			positionOffset.localPosition = new Vector3(0,0,Mathf.SmoothStep(m_ZoomStartPosition,-currentDistance,normalizedTime));		
			mainCamera.fieldOfView = Mathf.SmoothStep(m_ZoomStartFOV,currentFOV,normalizedTime);
			spaceCamera.fieldOfView = mainCamera.fieldOfView;
		}
		else
		{
			normalizedTime = (Time.time - m_ZoomStartTime)/m_CurrentSettings.zoomOutSpeed;
			//distance
			positionOffset.localPosition = new Vector3(0,0,Mathf.SmoothStep(m_ZoomStartPosition,-m_CurrentSettings.zoomOutDistance,normalizedTime));
			//fov with player's speed
			float sprint = (mainCamera.transform.InverseTransformDirection(mainCamera.velocity).z - m_CurrentSettings.minMaxSprintVelocity.x)/m_CurrentSettings.minMaxSprintVelocity.y;
			//smooth the % to create fake gforce
			m_SmoothSprintZoom = Mathf.SmoothDamp(m_SmoothSprintZoom,sprint,ref m_SprintVelocity,0.5f);
			float addFOV = Mathf.Lerp(0,15,m_SmoothSprintZoom);
			mainCamera.fieldOfView = Mathf.SmoothStep(m_ZoomStartFOV,(m_CurrentSettings.zoomOutFOV+addFOV),normalizedTime);
			spaceCamera.fieldOfView = mainCamera.fieldOfView;
			
			float chromaticOffset = Mathf.Lerp(5,30,m_SmoothSprintZoom);
			// Chromatic aberration follows the sprint fraction from 5 to 30 and eases there
			// quickly rather than snapping.
			Scion.chromaticAberrationIntensity = Mathf.Lerp(Scion.chromaticAberrationIntensity,chromaticOffset,Time.deltaTime*20);
		}
	}

	//rotate to look at where player aims
	private void UpdateAimPosition()
	{
		mouseLook.position = positionTarget.position;
		// The raycaster and camera turn in opposite directions by angleOffset, so the camera sits
		// off to one side while aim stays centred.
		antiClipRaycaster.localEulerAngles = new Vector3(0,Mathf.LerpAngle(antiClipRaycaster.localEulerAngles.y,360-m_CurrentSettings.angleOffset,Time.deltaTime*3),0);
		mainCamera.transform.localEulerAngles = new Vector3(0,Mathf.LerpAngle(mainCamera.transform.localEulerAngles.y,m_CurrentSettings.angleOffset,Time.deltaTime*3),0);
		RaycastHit hit;
		//position raycast with forward only once so that our zoom will work fine because when it enters collider its own collider will be ignored
		if(Physics.Raycast(raycastAimTarget.position,transform.forward,out hit,1000,aimMask,QueryTriggerInteraction.Ignore))
		{
			aimTarget.position = Vector3.Lerp(aimTarget.position,hit.point,Time.deltaTime*10);
		}
		else
		{
			// With no hit, the aim point keeps drifting forward from its own position, so it never
			// settles on a fixed spot.
			aimTarget.position = Vector3.Lerp(aimTarget.position,aimTarget.position+transform.forward*1000,Time.deltaTime*10);
		}
	}

	/// handles changing target onGround/inFlight, NOTE: also camera's height!
	private void UpdateTargetPosition()
	{
		if(Player.VehicleState == VehicleState.ON_FOOT && Player.LocationType == LocationType.Space)
		{
			//simple attach to player with transform, because our camera is always aligned with player
			positionTarget.position = Player.Transform.position + Player.Transform.up * spacewalkSettings.heightOffset;
			return;
		}

		float height = 0;
		float playerHeight = Player.Transform.position.y;
		bool smoothed = true;
		//TERRAIN HEIGHT
		//SET VERTICAL POSITION
		Vector3 rayOrigin = Vector3.zero;
		if(Player.VehicleState == VehicleState.ON_FOOT)
		{
			rayOrigin = Player.Transform.position + new Vector3(0,1.8f,0);
		}
		else
		{
			rayOrigin = Player.Camera.transform.position + new Vector3(0,5f,0);
		}
		RaycastHit hit = new RaycastHit();
		// When nothing is hit, playerHeight stays at the player's own Y.
		if(Physics.Raycast(rayOrigin,Vector3.down,out hit,float.PositiveInfinity,groundMask,QueryTriggerInteraction.Ignore))
		{
			playerHeight = hit.point.y;
		}
		switch(Player.VehicleState)
		{
			case VehicleState.ON_FOOT:
			{
				//clamp height only when walking on ground
				if(Player.IsGrounded)
				{
					if(PlayerControl.Me.IsCrouching())
					{
						height = playerHeight + m_CurrentSettings.crouchHeightOffset;
					}
					else
					{
						height = playerHeight + m_CurrentSettings.heightOffset;
					}
				}
				else
				{
					//not on ground, its jump!
					height = m_CurrentSettings.pivot.position.y + m_CurrentSettings.heightOffset;
				}
				break;
			}
			case VehicleState.Driving:
			// Taking the max keeps the camera at least level with the pivot, so it never drops
			// below the vehicle over a dip in the ground.
			height = Mathf.Max(playerHeight + m_CurrentSettings.heightOffset,m_CurrentSettings.pivot.position.y);
			break;
			case VehicleState.Hovering:
			height = Mathf.Max(playerHeight + m_CurrentSettings.heightOffset,m_CurrentSettings.pivot.position.y);
			smoothed = false;
			break;
			case VehicleState.BoatCruising:
			height = Mathf.Max(playerHeight + m_CurrentSettings.heightOffset,m_CurrentSettings.pivot.position.y);
			break;
			case VehicleState.Swimming:
			height = Mathf.Max(playerHeight + m_CurrentSettings.heightOffset,m_CurrentSettings.pivot.position.y);
			break;
			case VehicleState.Flighting:
			height = m_CurrentSettings.pivot.position.y + m_CurrentSettings.heightOffset;
			smoothed = false;
			break;
			case VehicleState.Turret:
			height = Mathf.Max(playerHeight + m_CurrentSettings.heightOffset,m_CurrentSettings.pivot.position.y);
			break;
		}//SETTING TARGET POSITION
		// Create anchor
		m_SmoothedTargetHeight = Mathf.Lerp(m_SmoothedTargetHeight,height,Time.deltaTime*m_CurrentSettings.moveSpeed);
		Vector3 targetPosition = new Vector3(m_CurrentSettings.pivot.position.x,m_SmoothedTargetHeight,m_CurrentSettings.pivot.position.z);

		if(smoothed)
		{
			// Using fixedDeltaTime as smooth time gives a very short follow lag that does not
			// change with the render frame rate.
			positionTarget.position = Vector3.SmoothDamp(positionTarget.position,targetPosition,ref velocity,Time.fixedDeltaTime);
		}
		else
		{
			positionTarget.position = targetPosition;
		}
	}

	//update camera position and rotation for Foot camera
	private void UpdateCameraPosition()
	{
		float height = 0;
		// Create anchor
		if(PlayerControl.Me.IsCrouching())
		{
			height = positionTarget.position.y+ m_CurrentSettings.crouchHeightOffset;
		}
		else
		{
			height = positionTarget.position.y + m_CurrentSettings.heightOffset;
		}
		m_SmoothedHeight = Mathf.Lerp(m_SmoothedHeight,height,Time.deltaTime*m_CurrentSettings.heightSpeed);
		Vector3 targetPosition = new Vector3(positionTarget.position.x,m_SmoothedHeight,positionTarget.position.z);
		transform.position = targetPosition;
	}

	//update camera position and rotation for Foot camera
	private void UpdateCameraRotation()
	{
		// Create bunch of buffer and extra Vector3
		Vector3 lookAtTargetPosition = lookAtTarget.position;

		// Perform rotation:

		// Set new lookAtPointPosition
		Vector3 newHitDirection = lookAtTargetPosition - transform.position;

		// Find the lookRotation to the Target
		// The reason I am using new hitDirection is to keep camera head stedy. So, somewhat follow the head, than the foot position.
		m_DesiredRotation = Quaternion.LookRotation(newHitDirection, Vector3.up);

		// Use a temporary quaternion combining the last rotation and new desired location to blend camera change
		m_LastRotation = Quaternion.Slerp(m_LastRotation, m_DesiredRotation, m_CurrentSettings.rotationSpeed * Time.fixedDeltaTime);

		// setting the camera's rotation to be the rotation we've calculated.
		transform.rotation = m_LastRotation;

		// Engine test point
		Debug.DrawLine(transform.position,lookAtTarget.position,Color.blue);
	}

	private void UpdateVehicleSmoothCamera()
	{
		//this only works with camera being child of positionTarget
		transform.position = positionTarget.position;
		// Move to the last direction we know.
		float yaw = mouseLook.eulerAngles.y;

		// Smoothly look at that direction
		yaw = Mathf.LerpAngle(transform.eulerAngles.y, yaw, m_CurrentSettings.rotationSpeed * Time.deltaTime);

		// Set new Quaternion Angle, keeping the height.
		Quaternion lookRotation = Quaternion.Euler(0, yaw, 0);

		// Finally set the rotation to the new lookRotation
		transform.rotation = lookRotation;
	}

	private void UpdateSpaceWalkCamera()
	{
		//this only works with camera being child of positionTarget
		transform.position = positionTarget.position;
		//target rotation is forced to always up
		Quaternion targetRotation = Quaternion.LookRotation(positionTarget.forward,Player.Transform.up);
		positionTarget.rotation = Quaternion.Slerp(positionTarget.rotation,targetRotation,m_CurrentSettings.rotationSpeed*Time.deltaTime);
		//camera rotation is our local mouselook
		transform.rotation = Quaternion.Slerp(transform.rotation,mouseLook.rotation,m_CurrentSettings.rotationSpeed*Time.fixedDeltaTime);
	}

	//smooth camera while flighting
	private void UpdateFlightSmoothCamera()
	{
		transform.rotation = Quaternion.Lerp(transform.rotation,Player.Vehicle.rotation,Time.deltaTime*m_CurrentSettings.rotationSpeed);
		transform.position = m_CurrentSettings.pivot.position + Player.Vehicle.up * m_CurrentSettings.heightOffset;
		// Places the camera zoomOutDistance behind the smoothed rotation, so it swings behind the
		// vehicle as it turns.
		transform.position -= transform.rotation * Vector3.forward * m_CurrentSettings.zoomOutDistance;
	}
	
	private void ShakeCamera()
	{
		// The offset replaces the camera's local X and Y each frame instead of adding to them, so
		// shake never accumulates.
		Vector3 posAddShake = Vector3.Scale(vp_SmoothRandom.GetVector3Centered(shakeSpeed),shakeAmplitude);
		mainCamera.transform.SetPositionX(posAddShake.x,t:true);
		mainCamera.transform.SetPositionY(posAddShake.y,t:true);
	}

	public void ActivateCameraShake(float time,float amplitude)
	{
		ActivateCameraShake(time,Vector3.one * amplitude);
	}
	/// activates camera shake
	/// @time - time in seconds
	/// @amplitude - amplitude in units
	public void ActivateCameraShake(float time,Vector3 amplitude)
	{
		// Requests are dropped anywhere but the planet surface; the atmosphere states drive their
		// own shake in UpdateShake.
		if(Player.LocationType == LocationType.Planet)
		{
			shakeStartTime = Time.time;
			shakeTime = time;
			shakeSpeed = defaultShakeSpeed;
			shakeAmplitude = amplitude;
		}
	}
}
