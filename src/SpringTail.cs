using UnityEngine;

/// <summary>
/// Sways each listed bone with its own position and rotation springs, driven by the velocity of
/// root.
/// </summary>
public class SpringTail : MonoBehaviour
{
	// the update mode (The position/rotation of the spring follows what kind of time, normal deltaTime or fixedDeltaTime)
	public vp_Spring.UpdateMode PositionUpdateMode;
	public vp_Spring.UpdateMode RotationUpdateMode;

	protected float m_LastBobSpeed = 0.0f;
	protected float m_BobSpeed;

	// determines how much it will modify the force on opposite axis, by using cosine() in combination with inverse Axis, the effect is to change
	// from horizontal to veritcal back and forth, rotation is column Y Pos Z
	public float StepMinVelocity = 0.0f;
	public float StepPositionBalance = 0.0f;
	public float StepRotationBalance = 0.0f;
	// for calculating the bob
	protected float m_LastUpBob = 0;
	protected bool m_BobWasElevating = false;

	public Rigidbody root;
	// the bones and their springs
	[System.Serializable]
	public class Spring
	{
		public Transform boneTransform;
		// springs for rotational and positional sway of boneTransform, not private if you want to add multiple bones from a manager
		public vp_Spring m_RotationSpring;
		public vp_Spring m_PositionSpring;
		public float Weight;
		// offset that needs to be added to anchor for position, not private if you want to add multiple bones from a manager
		public Vector3 PositionOffset = Vector3.zero;
		public Vector3 RotationOffset = Vector3.zero;
	}
	public Spring[] bone;

	[Header("Debug")]
	// Resets from component in game, for testing
	public bool resetSprings = false;

	[Range(0, 0.1f)]
	public float SpringStiffness = 0.01f;		// how fast the spring reacts to velocity changes
	[Range(0, 1f)]
	public float SpringDamping = 0.25f;			// how much the spring is used to its rest state over time
	// amount of weapon sway from input, higher = more sway
	[Range(0, 10)]
	public float InputVelocityScale = 1f;
	// maximum weapon sway from input
	public float MaxInputVelocity = 25f;

	protected Vector3 m_SwayVel = Vector3.zero;
	public Vector3 RotationLookSway = new Vector3(1f, 0.7f, 0f);
    // shake strafing, z for side to side, higher x = up and down
    public Vector3 RotationStrafeSway = new Vector3(0.3f, 1f, 1.5f);
	public Vector3 RotationFallSway = new Vector3(1f, -0.5f, -3f);

	[Range(0, 1f)]
	public float RotationSlopeSway = 0.5f;

	// for calculating the bob
	public Vector4 BobRate = new Vector4(0.9f, 0.45f, 0, 0);
	public Vector4 BobAmplitude = new Vector4(0.35f, 0.5f, 0, 0);
	public float BobInputVelocityScale = 1f;
	public float BobMaxInputVelocity = 100f;
	protected Vector4 m_CurrentBobAmp = Vector4.zero;
	protected Vector4 m_CurrentBobVal = Vector4.zero;
	
	// the force used on the tail to step into the bob
	public Vector3 StepPositionForce = new Vector3(0, -0.0012f, -0.0012f);
	public Vector3 StepRotationForce = new Vector3(0, 0, 0);
	// steps are soft applied like most recoil
	public int StepSoftness = 4;
	public float StepForceScale = 1f;

	protected Vector3 m_PosStep = Vector3.zero;
	protected Vector3 m_RotStep = Vector3.zero;

	void Start ()
	{
		// loop through the bones and setup the springs 
		for(int i = 0; i < bone.Length; i++)
		{
			// Every bone gets its own pair of springs, so bones sway independently but share the
			// stiffness and damping values.
			bone[i].m_PositionSpring = new vp_Spring(bone[i].boneTransform, PositionUpdateMode, true);
			bone[i].m_PositionSpring.RestState = bone[i].PositionOffset;

			bone[i].m_RotationSpring = new vp_Spring(bone[i].boneTransform, RotationUpdateMode, true);
			bone[i].m_RotationSpring.RestState = bone[i].RotationOffset;
		}

		// Same order as SpringMovement: snap first, then apply inspector settings.
		SnapSprings();
		Refresh();
	}
	


	void Update()
	{
		// The inspector flag is cleared at once, so ticking it applies the settings only once.
		if(resetSprings)
		{
			resetSprings = false;
			Refresh();
		}
	}

	// physics increments happen only in FixedUpdate()
	public void FixedUpdate ()
	{
		// Sway forces must be added before the springs step, so they take effect in this physics
		// tick.
		UpdateSwaying();
		UpdateSprings();
	}

	protected void UpdateSprings()
	{
		for(int i = 0; i < bone.Length; i++)
		{
			bone[i].m_PositionSpring.FixedUpdate();
			bone[i].m_RotationSpring.FixedUpdate();
		}
	}
	
	// update cycle, used to add stepping, allows bob to be active without stepping
	protected virtual void UpdateBob()
	{
		// don't update bob if no input in y or x
		if(BobAmplitude == Vector4.zero || BobRate == Vector4.zero)
			return;
		
		// This is squared speed, so bob grows with the square of velocity. For example, 3 units/s
		// gives 9.
		m_BobSpeed = root.velocity.sqrMagnitude;
		
		// limit
		m_BobSpeed = Mathf.Min(m_BobSpeed * BobInputVelocityScale, BobMaxInputVelocity);
		
		// Round
		m_BobSpeed = (Mathf.Round( m_BobSpeed * 1000 )) / 1000;

		// When stopped, the previous speed decays by 7% per call instead of dropping to zero at
		// once.
		if(m_BobSpeed == 0)
			m_BobSpeed = Mathf.Min(m_LastBobSpeed * 0.93f, BobMaxInputVelocity);
		
		// x
		m_CurrentBobAmp.x = m_BobSpeed * (BobAmplitude.x * -0.0001f);
		m_CurrentBobVal.x = Mathf.Cos(Time.time * (BobRate.x * 10)) * m_CurrentBobAmp.x;
		
		// y
		m_CurrentBobAmp.y = m_BobSpeed * (BobAmplitude.y * 0.0001f);
		m_CurrentBobVal.y = Mathf.Cos(Time.time * (BobRate.y * 10)) * m_CurrentBobAmp.y;
		
		// z
		m_CurrentBobAmp.z = m_BobSpeed * (BobAmplitude.z * 0.0001f);
		m_CurrentBobVal.z = Mathf.Cos(Time.time * (BobRate.z * 10)) * m_CurrentBobAmp.z;
		
		// w
		m_CurrentBobAmp.w = m_BobSpeed * (BobAmplitude.w * 0.0001f);
		m_CurrentBobVal.w = Mathf.Cos(Time.time * (BobRate.w * 10)) * m_CurrentBobAmp.w;

		m_LastBobSpeed = m_BobSpeed;
	}

	// update step from bop
	protected virtual void UpdateStep()
	{
		if(StepMinVelocity <= 0 || root.velocity.sqrMagnitude < StepMinVelocity)
			return;
	
		bool m_BobIsElevating = (m_LastUpBob < m_CurrentBobVal.x);

		m_LastUpBob = m_CurrentBobVal.x;

		if(m_BobIsElevating && !m_BobWasElevating)
		{
			// add step fall
			if(Mathf.Cos(Time.time * (BobRate.x * 5)) > 0)
			{
				m_PosStep = (StepPositionForce) - (StepPositionForce * StepPositionBalance);
				m_RotStep = (StepRotationForce) - (StepPositionForce * StepRotationBalance);
			}
			else
			{
				m_PosStep = (StepPositionForce) + (StepPositionForce * StepPositionBalance);
				m_RotStep = Vector3.Scale((StepRotationForce) - (StepPositionForce * StepRotationBalance), -Vector3.one + (Vector3.right * 2)); 
			}
		}     

		m_BobWasElevating = m_BobIsElevating;
        
	}

	protected virtual void UpdateSwaying()
	{
		// move away from
		m_SwayVel = root.velocity * InputVelocityScale;
		
		// limit
		m_SwayVel = Vector3.Min (m_SwayVel, (Vector3.one) * MaxInputVelocity);
		// The clamp is per component. For example, with a limit of 25, (40, -30, 5) becomes (25,
		// -25, 5).
		m_SwayVel = Vector3.Max (m_SwayVel, (Vector3.one) * -MaxInputVelocity);
		
		// Scaling by timeScale makes sway shrink in slow motion and vanish when paused.
		m_SwayVel *= Time.timeScale;

		// Converted into this object's local space and divided by 60, so forward/back and sideways
		// motion stay relative to facing.
		Vector3 dir = transform.InverseTransformDirection(m_SwayVel / 60);
       
		for(int i = 0; i < bone.Length; i++)
		{
			// add rotation
			bone[i].m_RotationSpring.AddForce(new Vector3(-dir.z * (RotationStrafeSway.x * 0.16f), 0, dir.x * (RotationStrafeSway.z * 0.16f)));
		}
	}

	// used for when making changes in editor, but not when changing settings through code
	public void Refresh()
	{
		for(int i = 0; i < bone.Length; i++)
		{
			bone[i].m_PositionSpring.Stiffness = new Vector3 (SpringStiffness, SpringStiffness, SpringStiffness);
			// Damping is inverted here as well. For example, 0.25 becomes 0.75.
			bone[i].m_PositionSpring.Damping = Vector3.one - new Vector3 (SpringDamping, SpringDamping, SpringDamping);
			bone[i].m_PositionSpring.RestState = bone[i].PositionOffset;

			bone[i].m_RotationSpring.Stiffness = new Vector3 (SpringStiffness, SpringStiffness, SpringStiffness);
			bone[i].m_RotationSpring.Damping = Vector3.one - new Vector3 (SpringDamping, SpringDamping, SpringDamping);
			bone[i].m_RotationSpring.RestState = bone[i].RotationOffset;
		}
	}



	// snaps the spring to its rest state with no forces
	protected virtual void SnapSprings()
	{ 
		for(int i = 0; i < bone.Length; i++)
		{
			bone[i].m_PositionSpring.RestState = bone[i].PositionOffset;
			bone[i].m_PositionSpring.State = bone[i].PositionOffset;
			bone[i].m_PositionSpring.Stop(true);

			bone[i].m_RotationSpring.RestState = bone[i].RotationOffset;
			bone[i].m_RotationSpring.State = bone[i].RotationOffset;
			bone[i].m_RotationSpring.Stop(true);

			// Bone local poses are zeroed so that the spring state alone defines the offset.
			bone[i].boneTransform.localPosition = Vector3.zero;
			bone[i].boneTransform.localEulerAngles = Vector3.zero;
		}
	}
}
