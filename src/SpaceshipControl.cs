/*
 * Flies a rigidbody spaceship through a planet-to-orbit cycle whose current stage lives in the
 * shared Player.LocationType, which CalculateAltitude advances and every force method reads. Each
 * frame Update checks for landing, turns throttle into curve-driven force values and engine tilt,
 * keeps altitude bands and changes stage, then sets dust speed. FixedUpdate applies roll, yaw,
 * pitch, thrust and hover from those stored values. Input comes from a VehicleInput on the same
 * object. Activation and deactivation toggle physics, engines and this component, and deactivation
 * is reported back to the VehicleManager.
 */
using UnityEngine;
using Rewired;

public class SpaceshipControl : MonoBehaviour 
{
	[Header("References")]
	public Transform centerOfMass;
	/// <summary>
	/// Every engine adds its own thrust, turbo and strafeThrust, so most forces below scale with
	/// the engine count, and every engine is tilted by the same curve value.
	/// </summary>
	public VehicleEngine[] vehicleEngine;
	public VehicleStabilizer[] vehicleStabilizer;
	public VehicleLandingGear vehicleLandingGear;
	public AnimationCurve throttleCurve;
	/// <summary>
	/// The four curves below are all sampled at vehicleInput.ThrottlePercentage and only while on a
	/// planet, so in other stages these fields keep their last planet values.
	/// </summary>
	public AnimationCurve upForceCurve;
	public AnimationCurve forwardForceCurve;
	public AnimationCurve engineRotationCurve;
	public AnimationCurve lateralForceCurve;
	
	#region Private Dynamics
	private float speed;
	/// <summary>
	/// Start stores degrees here from startingEngineAngle, but CalculateForces replaces that with a
	/// curve value it multiplies by -90; hover and pitch then read it as a plain factor.
	/// </summary>
	private float engineAngle;
	private float upForce;
	private float forwardForce;
	private float lateralForce;
	
	private float m_Yaw;
    private float m_Pitch;
    private float m_Roll;
	
	/// <summary>
	/// Starts true so the first planet frame whose engine angle falls below 0.5 retracts the gear
	/// and turns gravity off.
	/// </summary>
	private bool m_LandingGearDeployed = true;
	#endregion
	
	#region Public Dynamics
	[Header("Dynamics")]
	[Range(10f, 5000f)] public float yawTorque = 1000f;
	[Range(10f, 5000f)] public float pitchTorque = 1000f;
	[Range(10f, 5000f)] public float rollTorque = 1000f;
	/// <summary>
	/// Pushes the ship back inside altitude limits: above maxFlightAltitude on a planet, and
	/// outside the 100-unit band around low orbit.
	/// </summary>
	[Range(100f, 5000f)] public float boundingForce = 1000f;
	public float startingEngineAngle = -90f;
	#endregion
	
	#region Hover
	[Header("Hover")]
    public LayerMask hoverMask;
    public float hoverHeight;
    /// <summary>
    /// Length of the downward landing ray; GetLanded sets it to 2 while throttle input is negative
    /// and to 0.1 otherwise.
    /// </summary>
    private float m_GroundCheckDistance = .1f;
    #endregion
	
	/// <summary>
	/// Starts landed, so the first frame with throttle above zero and no ground below activates the
	/// vehicle.
	/// </summary>
	bool m_IsLanded = true;
	
	public bool IsGrounded()
	{
		return m_IsLanded;
	}
    
	#region FX
	[Header("FX")]
	public ParticleSystem SpaceDust;
	public ParticleSystem ReEntryFire, ReEntryDistortion, ReEntryStreaks;
	public Light [ ] ReEntryLight;
	#endregion
		
	#region Special
	[Header("Special")]
	public bool isEscapePod;
	#endregion
	
	#region Hidden
	Rigidbody rigidbody;
	bool enterAtmosphere;
	bool exitAtmosphere;

	VehicleManager vehicleManager;
	VehicleInput vehicleInput;
	#endregion

	#region Properties
	public float HoverAmount
	{ 
		get { return upForce; } 
	}

	/// <summary>
	/// Both atmosphere flags are true only while the nose is pointed far enough for the Jump
	/// prompt, and are cleared each frame their stage runs.
	/// </summary>
	public bool EnterAtmosphere
	{
		get { return enterAtmosphere; }
	}

	public bool ExitAtmosphere
	{
		get { return exitAtmosphere; }
	}
	#endregion


	public void Awake() 
	{
		vehicleManager = GetComponent<VehicleManager>();
		vehicleInput = GetComponent<VehicleInput>();
		rigidbody = GetComponent<Rigidbody>();
		// Re-entry effects stay off until the switch from LowOrbit to PlanetEscape starts them.
		ReEntryFire.Stop();
		ReEntryDistortion.Stop();
		ReEntryStreaks.Stop();

		for(int i=0; i<ReEntryLight.Length; i++)
		{
			ReEntryLight[i].enabled = false;
		}
	}

	public void Start() 
	{
		// ActivateVehicle later calls ResetCenterOfMass, which has the rigidbody compute its
		// center of mass from its colliders again.
		rigidbody.centerOfMass = centerOfMass.localPosition;

		engineAngle = startingEngineAngle;

		// Sets the starting tilt of every engine, reading startingEngineAngle as degrees.
		for(int i=0; i<vehicleEngine.Length; i++)
		{
			vehicleEngine[i].transform.localRotation = Quaternion.Euler(engineAngle, 0, 0);
		}
	}

	// When the player enters or exits the vehicle, deactivate or activate the engine.
	public void SetIsBoarded(bool boarded)
	{
		if(boarded)
		{
			ActivateVehicle();
		}
		else
		{
			DeactivateVehicle();
		}
	}

	public void ActivateVehicle()
	{
		for(int i=0; i<vehicleEngine.Length; i++)
		{
			vehicleEngine[i].ActivateVehicle();
		}

		// Turning kinematic off lets forces act again, and zeroing both velocities starts the ship
		// from rest.
		rigidbody.ResetInertiaTensor();
		rigidbody.ResetCenterOfMass();
		rigidbody.isKinematic = false;
		rigidbody.velocity = Vector3.zero;
		rigidbody.angularVelocity = Vector3.zero;
		SpaceDust.Play();
		enabled = true;
	}

	public void DeactivateVehicle()
	{
		for(int i=0; i<vehicleEngine.Length; i++)
		{
			vehicleEngine[i].DeactivateVehicle();
		}

		// Kinematic mode holds the ship against physics, and disabling the component stops Update
		// and FixedUpdate until something enables it again.
		rigidbody.isKinematic = true;
		SpaceDust.Stop();
		enabled = false;

		// call back to "VehicleManager" so it knows the engine is finished deactivating.
		vehicleManager.OnFinishDeactivateVehicle();
	}

	public void Update() 
	{
		// The landing check runs first because it may disable the ship; the values computed next
		// are what FixedUpdate applies on the following physics steps.
		GetLanded();
		CalculateForces();
		CalculateAltitude();
		ApplyFX();
	}

	public void FixedUpdate() 
	{
		ApplyRoll();
		ApplyYaw();
		ApplyPitch();
		ApplyThrust();
		ApplyHover();
	}

	private void GetLanded()
	{
		// A throttle above 1 skips the ground check entirely, so the ship neither lands nor takes
		// off while powered past that value.
		if(vehicleInput.Throttle > 1)
		{
			return;
        }

		// Reaching further down while throttling downward lets a descending ship count as landed
		// before it touches.
		m_GroundCheckDistance = (vehicleInput.ThrottleInput < 0f) ? 2f : 0.1f;

		Debug.DrawRay(transform.position, -Vector3.up * m_GroundCheckDistance, Color.red);
		
		// Ground below with throttle at zero lands the ship, and DeactivateVehicle then disables
		// this component so Update stops running; no ground with throttle above zero takes off
		// again.
		if (Physics.Raycast(transform.position, -Vector3.up, m_GroundCheckDistance, hoverMask))
        {
            if (!m_IsLanded && Mathf.Approximately(vehicleInput.Throttle, 0))
            {
            	DeactivateVehicle();
                m_IsLanded = true;
            }
		}
        else
        {
            if (m_IsLanded && vehicleInput.Throttle > 0)
        	{
        		ActivateVehicle();
        		m_IsLanded = false;
        	}
        }
	}

	// Update the force results from the throttle curves.
	void CalculateForces()
	{
		// Off the planet these values stay frozen, so roll, thrust and FX keep using the last
		// planet forwardForce.
		if(Player.LocationType != LocationType.Planet)
		{
			return;
		}

        upForce = upForceCurve.Evaluate(vehicleInput.ThrottlePercentage); 
		forwardForce = forwardForceCurve.Evaluate(vehicleInput.ThrottlePercentage); 
		engineAngle = engineRotationCurve.Evaluate(vehicleInput.ThrottlePercentage);
		lateralForce = lateralForceCurve.Evaluate(vehicleInput.ThrottlePercentage);

		for(int i=0; i<vehicleEngine.Length; i++)
		{
			// A curve value of 1 gives -90 degrees, 0.5 gives -45, and 0 leaves the engines
			// untilted.
			vehicleEngine[i].transform.localRotation = Quaternion.Euler(-90 * engineAngle, 0, 0);
		}

		// At exactly 0.5 neither branch runs, so the gear and gravity stay as they were.
		if(engineAngle < 0.5f && m_LandingGearDeployed)
		{
			m_LandingGearDeployed = false;
			vehicleLandingGear.Retract();
			rigidbody.useGravity = false;
		}
		else if(engineAngle > 0.5f && !m_LandingGearDeployed)
		{
			m_LandingGearDeployed = true;
			vehicleLandingGear.Deploy();
			rigidbody.useGravity = true;
		}
	}

	// Change atmosphere modes depending on the ships flight.
	void CalculateAltitude()
	{
		// Flight state sequence: Planet, then SpaceEscape, then LowOrbit, then PlanetEscape,
		// then back to Planet. Each transition sets physics such as gravity and drag for the
		// next state.
		switch(Player.LocationType)
		{
		case LocationType.Planet:
			if(isEscapePod)
			{
				DetectCrash();
			}

			// Called from Update, this force is added once per rendered frame while the ship is
			// above the ceiling.
			if(Player.Vehicle.position.y > World.CurrentWorld.maxFlightAltitude)
			{
				rigidbody.AddForce(-Vector3.up * boundingForce);
			}

			exitAtmosphere = false;
			// A dot above 0.8 means the nose is within about 37 degrees of straight up; the flag
			// lets other code show the prompt, and holding Jump starts the climb.
			if(Vector3.Dot(transform.forward, Vector3.up) > 0.8f)
			{
				print("Press Jump to Exit Atmosphere");
				exitAtmosphere = true;
				if(PlayerInput.RewiredPlayer.GetButton("Jump"))
				{
					exitAtmosphere = false;
					Player.LocationType = LocationType.SpaceEscape;
					print(Player.LocationType);
				}
			}
			break;
		case LocationType.SpaceEscape:
			// Crossing lowOrbitAltitude ends the climb: gravity goes off, drag rises to 2, and the
			// world switches to its orbit state.
			if(Player.Vehicle.position.y > World.CurrentWorld.lowOrbitAltitude)
			{
				rigidbody.useGravity = false;
				Player.LocationType = LocationType.LowOrbit;
				World.CurrentWorld.EnterLowOrbit();
				rigidbody.drag = 2f;
				print(Player.LocationType);
			}
			break;
		case LocationType.LowOrbit:
			if(Player.Vehicle.position.y > (World.CurrentWorld.lowOrbitAltitude + 100.0f))
			{
				rigidbody.AddForce(-Vector3.up * boundingForce);
			}
			else if(Player.Vehicle.position.y < (World.CurrentWorld.lowOrbitAltitude - 100.0f))
			{
				rigidbody.AddForce(Vector3.up * boundingForce);
			}

			enterAtmosphere = false;
			// A nose within about 37 degrees of straight down arms the descent; Jump then starts
			// the re-entry effects and lights and sets gravity on and drag to 1.
			if(Vector3.Dot(transform.forward, Vector3.up) < -0.8f)
			{
				print("Press Jump to Enter Atmosphere");
				enterAtmosphere = true;
				if(PlayerInput.RewiredPlayer.GetButton("Jump"))
				{
					enterAtmosphere = false;
					ReEntryFire.Play();
					ReEntryDistortion.Play();
					ReEntryStreaks.Play();
					for(int i=0; i<ReEntryLight.Length; i++)
					{
						ReEntryLight[i].enabled = true;
					}
					rigidbody.useGravity = true;
					rigidbody.drag = 1f;
					Player.LocationType = LocationType.PlanetEscape;
					print(Player.LocationType);
				}
			}
			break;
		case LocationType.PlanetEscape:
			// Below entryAltitude the descent ends with velocity zeroed and gravity off; back on
			// the planet, CalculateForces turns gravity on again when the gear deploys.
			if(Player.Vehicle.position.y < World.CurrentWorld.entryAltitude)
			{
				ReEntryFire.Stop();
				ReEntryDistortion.Stop();
				ReEntryStreaks.Stop();
				rigidbody.velocity = Vector3.zero;
				rigidbody.useGravity = false;
				for(int i=0; i<ReEntryLight.Length; i++)
				{
					ReEntryLight[i].enabled = false;
				}
				Player.LocationType = LocationType.Planet;
				World.CurrentWorld.EnterPlanet();
				TOD_WeatherManager.Me.EnterAtmosphere();
				print(Player.LocationType);
			}
			break;
		}
	}

	// Calculate force based on each engine.
	void ApplyThrust()
	{
		switch(Player.LocationType)
		{
		case LocationType.Planet:
			for(int i=0; i<vehicleEngine.Length; i++)
			{
				// Turbo adds each engine's extra thrust only on the planet and in low orbit; here
				// the result is scaled by the forward curve.
				float thrust = vehicleEngine[i].thrust + (vehicleInput.TurboInput ? vehicleEngine[i].turbo : 0f);
				rigidbody.AddRelativeForce(Vector3.forward * thrust * forwardForce);
			}
			break;
		case LocationType.SpaceEscape:
			for(int i=0; i<vehicleEngine.Length; i++)
			{
				// The climb pushes with 2.5 times the thrust, no turbo, and forwardForce held at
				// its last planet value.
				rigidbody.AddRelativeForce(Vector3.forward * vehicleEngine[i].thrust * forwardForce * 2.5f);
			}
			break;
		case LocationType.LowOrbit:
			for(int i=0; i<vehicleEngine.Length; i++)
			{
				float thrust = vehicleEngine[i].thrust + (vehicleInput.TurboInput ? vehicleEngine[i].turbo : 0f);
				// In orbit the throttle divided by 100 scales thrust in place of the forward
				// curve.
				rigidbody.AddRelativeForce(Vector3.forward * thrust * (vehicleInput.Throttle / 100));
			}
			break;
		case LocationType.PlanetEscape:
			for(int i=0; i<vehicleEngine.Length; i++)
			{
				rigidbody.AddRelativeForce(Vector3.forward * vehicleEngine[i].thrust * forwardForce);
			}
			break;
		case LocationType.Space:
			break;
		}
	}

	void ApplyThurstSpace()
	{
	}

	void ApplyRoll()
	{
        // forwardForce scales roll input, so planet roll authority follows the throttle curve, and
        // elsewhere it uses the last planet value.
        m_Roll = vehicleInput.RollInput * forwardForce;

        switch(Player.LocationType)
		{
		case LocationType.Planet:
			// On the planet yaw input also banks the ship, and for non-pods the height of the
			// right wing is subtracted; a wing raised 30 degrees gives a dot of 0.5.
			m_Roll -= vehicleInput.YawInput * forwardForce;

			if(!isEscapePod)
			{
				m_Roll -= Vector3.Dot(transform.right, Vector3.up);
			}
			break;
		case LocationType.LowOrbit:
		case LocationType.Space:
			break;
		case LocationType.SpaceEscape:
		case LocationType.PlanetEscape:
			m_Roll -= vehicleInput.YawInput;
			break;
		}

        rigidbody.AddRelativeTorque(Vector3.forward * m_Roll * rollTorque);
	}

	void ApplyYaw()
	{
		m_Yaw = vehicleInput.YawInput;

        switch(Player.LocationType)
		{
		case LocationType.Planet:
			// On the planet yaw turns about world up, so heading changes without tilting the ship;
			// in orbit it turns about the ship's own up.
			rigidbody.AddTorque(Vector3.up * m_Yaw * yawTorque);
			break;
		case LocationType.LowOrbit:
		case LocationType.Space:
			rigidbody.AddRelativeTorque(Vector3.up * m_Yaw * yawTorque);
			break;
		case LocationType.SpaceEscape:
		case LocationType.PlanetEscape:
			// The escape stages use a fixed 0.2 factor in place of yawTorque.
			rigidbody.AddRelativeTorque(transform.up * m_Yaw * 0.2f);
			break;
		}
	}

	void ApplyPitch()
	{
		m_Pitch = vehicleInput.PitchInput;

        switch(Player.LocationType)
		{
		case LocationType.Planet:
			
			for(int i=0; i<vehicleEngine.Length; i++)
			{
				// Pitch input also pushes along the ship's forward axis, scaled by each engine's
				// thrust and by lateralForce.
				rigidbody.AddRelativeForce(Vector3.forward * vehicleEngine[i].thrust * m_Pitch * lateralForce);
			}
			
			if(!isEscapePod)
			{
				// Stick pitch fades as the engines tilt, so engineAngle 1 cancels it and 0.5
				// halves it; nose elevation is then added, so a nose 30 degrees up adds 0.5.
				m_Pitch *= 1f - engineAngle;

				m_Pitch += Vector3.Dot(transform.forward, Vector3.up);
			}
			// Forward crossed with world up gives a horizontal axis; with the nose straight up it
			// is zero, so no pitch torque is applied.
			Vector3 rollVector = Vector3.Cross(transform.forward, Vector3.up).normalized;
			rigidbody.AddTorque(rollVector * -m_Pitch * pitchTorque);
			break;
		case LocationType.SpaceEscape:
			// The escape stages replace pitch input with an attitude term from the ship's up axis
			// against world up, at twice pitchTorque.
			m_Pitch = Vector3.Dot(transform.up, -Vector3.up);
			rigidbody.AddRelativeTorque(Vector3.right * m_Pitch * pitchTorque * 2f);
			break;
		case LocationType.LowOrbit:
		case LocationType.Space:
			rigidbody.AddRelativeTorque(Vector3.right * m_Pitch * pitchTorque);
			break;
		case LocationType.PlanetEscape:
			m_Pitch = Vector3.Dot(transform.up, Vector3.up);
			rigidbody.AddRelativeTorque(Vector3.right * m_Pitch * pitchTorque * 2f);
			break;
		}
	}

	void ApplyHover()
	{
		// Only appy force on the planet.
		if(Player.LocationType != LocationType.Planet)
		{
			return;
		}
		
		// With untilted engines there is neither hover nor strafe force.
		if(Mathf.Approximately(engineAngle, 0f))
		{
			return;
        }

		for(int i=0; i<vehicleStabilizer.Length; i++)
		{
			// Each stabilizer gets its index, the hover height, the tilt and upForce.
			vehicleStabilizer[i].UpdateHover(hoverHeight, i, engineAngle, upForce);
		}

		Vector3 strafeVector = Vector3.Cross(transform.forward, Vector3.up).normalized;
		for(int i=0; i<vehicleEngine.Length; i++)
		{
			// Strafe force scales with engine tilt, so it vanishes as the engines point forward.
			rigidbody.AddForce(strafeVector * vehicleEngine[i].strafeThrust * -vehicleInput.StrafeInput * engineAngle);
		}
	}

    void ApplyFX()
    {
    	// Update speed FX
    	if(Player.LocationType == LocationType.Planet)
    	{
    		// Dust moves against the motion: driven by the forward curve on the planet and by raw
    		// throttle elsewhere, both times 4.
    		SpaceDust.startSpeed = -forwardForce * 4;
    	}
    	else
    	{
    		SpaceDust.startSpeed = -vehicleInput.Throttle * 4;
    	}
	}

	// Detect surface in front of spaceship. If detect surface, switch scene to crash site.
	void DetectCrash()
	{
		RaycastHit hit = new RaycastHit();
		Debug.DrawRay(transform.position, transform.forward * 20, Color.blue);
		// Only escape pods call this, while on the planet; a hit within 20 units ahead disables
		// the ship, fades the screen and loads the crash site.
		if(Physics.Raycast(transform.position, transform.forward, out hit, 20f, hoverMask))
		{
			enabled = false;
			PlayerGUI.Me.ActivateFadePanel();
			Narator.Me.LoadLevelAtCrashsite();
		}
	}
}
