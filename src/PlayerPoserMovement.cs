/*
 * Physics-driven locomotion fed by PlayerPoserControl. CleanInput turns a 2D move vector and
 * crouch, jump and sprint flags into smoothed forward, strafe and turn values. FixedUpdate then
 * applies grounded or airborne forces, re-checks the ground, resizes the capsule, pushes state to
 * the animator and blends layers toward weights that SwapWeapon chooses from the stance. While
 * grounded, OnAnimatorMove turns root motion into rigidbody velocity. Ground transitions go
 * through EnterGround and EnterAir, and an attack ends either by an animation event arriving
 * through SendEvent or by a timer set to the clip's length.
 */
using UnityEngine;
using System;
using System.Linq;
using Rewired;

public class PlayerPoserMovement : MonoBehaviour {

	public int m_WeaponType = 0;
	[Header("References")]
	public PlayerPoserControl playerPoserControl;
	public Animator animator;
	public Rigidbody rigidbody;
	public CapsuleCollider collider;

	[Serializable]
	public enum MoveMode
	{
		Directional = 0,
		Strafe = 1
	}
	[Header("Movement")]
	public MoveMode moveMode;

	public LayerMask groundMask;			
	float jumpTime;

	/// <summary>
	/// Earliest Time.time at which a grounded jump may start; each landing pushes it
	/// jumpRepeatDelayTime ahead.
	/// </summary>
	float nextJump;
	
	/// <summary>
	/// Shared 0.5 factor used by the headroom probes and by the foot-plant cycle split.
	/// </summary>
	float k_Half = 0.5f;					

	[Header("Hovering")]

	public Vector3 jetPackThrust;
	/// <summary>
	/// Absolute times that bound the hover window, both set in EnterAir.
	/// </summary>
	float m_HoverDelay;
	float m_HoverDuration;

	[Header("Crouching")]
	public LayerMask HeadRoomMask;

	/// <summary>
	/// Standing capsule size, captured in Start; crouching scales from these values and standing
	/// restores them.
	/// </summary>
	float m_CapsuleHeight;				
	Vector3 m_CapsuleCenter;			

	Vector3 m_Move;
	bool m_IsGrounded;
	bool m_Jump;

	/// <summary>
	/// Inspector value of the ground probe length, kept so airborne handling can restore it once
	/// falling.
	/// </summary>
	float m_OrigGroundCheckDistance;	
	float m_StrafeAmount;
	float m_ForwardAmount;

	float m_InputMagnitude;
	float groundDistance;
	/// <summary>
	/// Downward speed taken off in OnAnimatorMove to hold the body to the ground; computed in
	/// CheckGroundStatus.
	/// </summary>
	float stickyForce;
	Vector3 fixedDeltaPosition;
	Quaternion fixedDeltaRotation;

	[HideInInspector]
	public float m_TurnAmount;		
	[HideInInspector]
	public bool m_Crouch;	
	[HideInInspector]
	public bool m_Attacking;	
	[HideInInspector]
	public bool m_Jumping;
	bool m_Hovering;
	
	/// <summary>
	/// Current and target blend per slot: entries 0 to 2 feed animator layers 1 to 3, and entries 4
	/// and 5 feed layers 4 and 5.
	/// </summary>
	float[] layerWeight = new float[6];
	float[] targetWeight = new float[6];
	/// <summary>
	/// 1 or -1 depending on which half of the walk cycle the animation is in.
	/// </summary>
	int m_FootPlant = -1;

	[Header("Melee")]
	public AnimationClip[] meleeAnimation;
	int m_MeleeIndex;

	
	[Range(0, 4)]
	[Header("Base Parameters")]
	public float m_GravityMultiplier = 2;	
	public float m_GroundCheckDistance = 0.3f;
	public float airborneThreshold = 0.1f;
	public float m_MoveSpeedMultiplier = 1;
	public float m_AnimSpeedMultiplier = 1;
	public float m_RunCycleLegOffset = 0.2f;
	public float groundStickyEffect = 4f;
	public float groundStickyMinThreshold = 0.05f;

	[Header("Rotation")]
	public float m_MovingTurnSpeed = 360;			
	public float m_StationaryTurnSpeed = 180;

	[Header("Jumping and Falling")]
	public float airSpeed = 6;					
	public float airControl = 2; 				
	public float m_JumpPower = 12;			
	public float jumpRepeatDelayTime = 0.5f;	
	
	//Hover

	public float m_MaxHoverHeight = 20.0f;
	public float bounceDamp = 0.2f;

	public float undulationOffset = 0.5f;
	public float undulationSpeed = 2.0f;
	public float gravityModifier = 50.0f;

	public float hoverDelay = 0.35f;
	public float hoverDuration = 2.5f;

	float nextMeleeSendEvent;

	public float m_CapsuleCrouchModifier = 0.65f; 

	public bool IsHovering()
	{
		// True only while airborne with jump held inside an active hover.
		return !m_IsGrounded && m_Jump && m_Hovering;
	}

	public float ForwardVelocity()
	{
		// The world velocity is turned into local space, so z is the speed along the character's
		// facing.
		return this.transform.InverseTransformDirection(this.rigidbody.velocity).z;
	}

	public void Start()
	{
		m_CapsuleHeight = collider.height;
		m_CapsuleCenter = collider.center;
		
		
	
		// All rotation axes are frozen so physics never spins or tips the body; turning is done
		// through the transform.
		rigidbody.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ | RigidbodyConstraints.FreezeRotationY;
		
		m_OrigGroundCheckDistance = m_GroundCheckDistance;
		animator.SetLayerWeight(1, 0f);
		animator.SetLayerWeight(2, 0f);
		animator.SetLayerWeight(3, 0f);
	}

	public void SetControlType()
	{
		rigidbody.interpolation = RigidbodyInterpolation.Interpolate;
	}

	public void SetVehicleState()
	{
		// Puts the character back on foot: it clears input and pushes it to the animator,
		// re-enables physics and the animator, levels pitch and roll, and enables this component.
		CleanInput(Vector3.zero, false, false, false);
		UpdateAnimator();

		rigidbody.isKinematic = false;
		animator.enabled = true;
		rigidbody.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ | RigidbodyConstraints.FreezeRotationY;
		rigidbody.angularDrag = 0.05f;

		Vector3 euler = transform.eulerAngles;
		euler.x = 0;
		euler.z = 0;
		transform.eulerAngles = euler;

		this.enabled = true;

	}

	public void OnAnimatorMove()
	{
		  // we implement this function to override the default root motion.
		  // this allows us to modify the positional speed before it's applied.
		if (m_IsGrounded)
		{
			if(m_Attacking)
			{
				m_InputMagnitude = 1;

			}
			// we preserve the existing y part of the current velocity.
			Vector3 v = (animator.deltaPosition * m_MoveSpeedMultiplier) / Time.fixedDeltaTime;
			v.y = rigidbody.velocity.y;
			// The sticky force acts as an extra downward speed for this step.
			v -= transform.up * stickyForce * Time.fixedDeltaTime;
			rigidbody.velocity  = v;
		}

	}



	void FixedUpdate()
	{
		

		// Forces use the ground state from the previous step, and CheckGroundStatus then updates
		// it for the next one. The capsule is scaled before the headroom check so a forced crouch
		// still reaches UpdateAnimator.
		if (m_IsGrounded)
		{
			HandleGroundedMovement();
		}
		else
		{
			HandleAirborneMovement();
		}

		CheckGroundStatus();
		ScaleCapsuleForCrouching();
		PreventStandingInLowHeadroom();

		// send input and other state parameters to the animator
		UpdateAnimator();

		UpdateLayerWeights();

	}
	
	public void CleanInput(Vector2 inputMove, bool crouch, bool jump, bool sprint)
	{
		m_Move = new Vector3(inputMove.x, 0f, inputMove.y);
		
		// When airborne or armed, the turn comes from the body's yaw against world forward, scaled
		// to -1..1; facing +90° gives DeltaAngle(90, 0) = -90, so -0.5. Otherwise the turn is the
		// input's angle in radians.
		if(!m_IsGrounded || playerPoserControl.hasWeaponEquipped)
		{
			Vector3 b = transform.rotation * Vector3.forward;

			Vector3 a = Quaternion.identity * Vector3.forward;
			float ang = Mathf.Atan2(a.x, a.z) * Mathf.Rad2Deg;

			float ang2 = Mathf.Atan2(b.x, b.z) * Mathf.Rad2Deg;
			float angle = Mathf.DeltaAngle(ang2, ang);

			m_TurnAmount = angle / 180f;
		}
		else
		{
			m_TurnAmount = Mathf.Atan2(inputMove.x, inputMove.y);
		
			// Input pointing almost straight back gives no turn; (0, -1) yields π ≈ 3.14, which
			// exceeds 3.1 and becomes 0.
			if(Mathf.Abs(m_TurnAmount) > 3.1f)
			{
				m_TurnAmount = 0;
			}

		}

		m_InputMagnitude = playerPoserControl.inputMagnitude;


		m_Jump = jump;				
		m_Crouch = crouch;

		// Sprinting doubles the forward target, so full input eases toward 2 instead of 1. Both
		// values move a fraction of 5 × deltaTime toward their target each call.
		m_ForwardAmount = Mathf.Lerp(m_ForwardAmount, sprint ? inputMove.y * 2f : inputMove.y, Time.deltaTime * 5);
		m_StrafeAmount = Mathf.Lerp(m_StrafeAmount, inputMove.x, Time.deltaTime * 5);

	}

	public void UpdateAnimator()
	{


		animator.SetFloat("Forward", m_ForwardAmount, 0.2f, Time.deltaTime);
		animator.SetFloat("Strafe", m_StrafeAmount, 0.2f, Time.deltaTime);
		animator.SetBool("Crouch", m_Crouch);
		animator.SetBool("OnGround", m_IsGrounded);
		animator.SetFloat("InputMagnitude", m_InputMagnitude);
		animator.SetInteger("FootPlant", m_FootPlant);
				
		// Grounded animation speed eases toward a multiplier chosen in priority order: attacking,
		// then sprinting, then aiming, then the default. In the air it eases toward zero.
		if (m_IsGrounded)
		{
			
			float magAdd = 1f;

			if(m_Attacking)
				magAdd = 1.3f;
			else if(playerPoserControl.isSprinting)
			{
				magAdd = m_AnimSpeedMultiplier * 1.2f;
			}
			else if(playerPoserControl.isAiming)
			{
				magAdd = m_AnimSpeedMultiplier * 0.65f;
			}
			else
			{
				magAdd = m_AnimSpeedMultiplier;
			}

			
			animator.speed = Mathf.Lerp(animator.speed, magAdd, Time.deltaTime * 5f);
		}
		else
		{
			jumpTime = Mathf.Lerp(jumpTime, rigidbody.velocity.y, Time.deltaTime * 3f);
			animator.speed = Mathf.Lerp(animator.speed, 0, Time.deltaTime * 5f);
		}


	}

	public void StartAttack()
	{
		if(m_Attacking)
			return;
		
		m_Attacking = true;
		// The integer range gives 0 to 4, so meleeAnimation needs at least five clips, and the
		// MeleeIndex blend value runs 0, 0.25 … 1.
		m_MeleeIndex = UnityEngine.Random.Range(0,5);
		animator.SetFloat("MeleeIndex", m_MeleeIndex * 0.25f);
		animator.SetBool("Attack", m_Attacking);
		
		// Fallback that ends the attack after the chosen clip's length if no AttackComplete event
		// arrives first.
		Invoke("SetAttackComplete", meleeAnimation[m_MeleeIndex].length);
	}
	
	public void SendEvent(string eventMessage)
	{
		// Expects "index:name", for example "2:AttackComplete". Events for another melee index, or
		// arriving within one fixed step of the last accepted one, are ignored, and only
		// AttackComplete acts.
		string[] msgParts = eventMessage.Split(':');
		
		if(Time.time > nextMeleeSendEvent && int.Parse(msgParts[0]) == m_MeleeIndex)
		{
			nextMeleeSendEvent = Time.time + Time.fixedDeltaTime;
			
			if(msgParts[1] == "AttackComplete")
			{

				print(eventMessage + ": AttackComplete " + Time.time + " " + gameObject.name);
				SetAttackComplete();
				
			}
		}
	}
	
	void SetAttackComplete()
	{
		// Cancelling keeps the fallback timer from firing again after an event has already ended
		// the attack.
		CancelInvoke("SetAttackComplete");
		m_Attacking = false;
		animator.SetBool("Attack", m_Attacking);
	}


	void UpdateLayerWeights()
	{
		// The weapon layers blend at 10 × deltaTime per step and layer 4 blends at 3 × deltaTime.
		layerWeight[0] = Mathf.Lerp(layerWeight[0], targetWeight[0], Time.deltaTime * 10);
		layerWeight[1] = Mathf.Lerp(layerWeight[1], targetWeight[1], Time.deltaTime * 10);
		layerWeight[2] = Mathf.Lerp(layerWeight[2], targetWeight[2], Time.deltaTime * 10);

		animator.SetLayerWeight(1, layerWeight[0]);
		animator.SetLayerWeight(2, layerWeight[1]);
		animator.SetLayerWeight(3, layerWeight[2]);

		layerWeight[4] = Mathf.Lerp(layerWeight[4], targetWeight[4], Time.deltaTime * 3);
		animator.SetLayerWeight(4, layerWeight[4]);

		// The tool stance uses full layer weight in the two idle states and half weight everywhere
		// else.
		if(playerPoserControl.stanceType == PlayerPoserControl.StanceType.TOOL)
		{
			if(animator.GetCurrentAnimatorStateInfo(0).IsName("Idle") || animator.GetCurrentAnimatorStateInfo(0).IsName("CouchIdleAndTurnInPlace"))
			{
				targetWeight[5] = 1;
			}
			else
			{
				targetWeight[5] = 0.5f;
			}
		}
		layerWeight[5] = Mathf.Lerp(layerWeight[5], targetWeight[5], Time.deltaTime * 10);
		animator.SetLayerWeight(5, layerWeight[5]);
	}

	public void SwapWeapon() 
	{
		// Every target is cleared first so only the current stance's layer keeps weight, and NONE
		// leaves them all at zero.
		targetWeight[0] = 0;
		targetWeight[1] = 0;
		targetWeight[2] = 0;
		targetWeight[3] = 0;
		targetWeight[4] = 0;
		targetWeight[5] = 0;


		switch (playerPoserControl.stanceType) 
		{
		case PlayerPoserControl.StanceType.RIFLE:
			targetWeight[0] = 1;
			break;
		case PlayerPoserControl.StanceType.PISTOL:
			targetWeight[1] = 1;
			break;
		case PlayerPoserControl.StanceType.MELEE:
			targetWeight[2] = 1;
			break;
		case PlayerPoserControl.StanceType.TOOL:
			targetWeight[5] = 1;
			break;
		}


	}

	public void EnterGround()
	{
		
		nextJump = Time.time + jumpRepeatDelayTime;
		m_IsGrounded = true;
		
		// The landing clip is chosen from local velocity. Above 4 forward with a fall faster than
		// -9, it plays the land-into-walk clip, and above 4 with a softer fall it plays none.
		// Otherwise a fall faster than -9 plays the hard landing and anything else the soft one.
		// Below a squared speed of 0.1, no clip is played.
		Vector3 lv = transform.InverseTransformDirection(rigidbody.velocity);
		
		if(lv.sqrMagnitude > 0.1f)
		{
			if(lv.z > 4.0f)
			{
				if(lv.y < -9f)
				{
					animator.Play("JumpIdleLand2Walk");
				}
			}
			else if(lv.y < -9f)
			{
				animator.Play("JumpIdleLandHard");
			}
			else
			{
				animator.Play("JumpIdleLand");
			}
		}
	}

	public void HandleGroundedMovement()
	{
		// check whether conditions are right to allow a jump:
		if (Time.time > nextJump && m_Jump && !m_Crouch) {

			// Jumps start only from the Idle or WalkWithStrafe states: the vertical velocity is
			// set to m_JumpPower and the character enters the air at once.
			if (animator.GetCurrentAnimatorStateInfo(0).IsName("Idle") || animator.GetCurrentAnimatorStateInfo(0).IsName("WalkWithStrafe")) {
				rigidbody.velocity = new Vector3(rigidbody.velocity.x, m_JumpPower, rigidbody.velocity.z);
				EnterAir();
			}
		}

		if (animator.GetCurrentAnimatorStateInfo(0).IsName("WalkWithStrafe")) {
			// A phase offset of 0.2 shifts the split point; normalized time 0.5 becomes 0.7, which
			// gives -1.
			float cycle = Mathf.Repeat(animator.GetCurrentAnimatorStateInfo(0).normalizedTime + 0.2f, 1);
			m_FootPlant = cycle < k_Half ? 1 : -1;
		}
	
	}

	void EnterAir()
	{
		m_IsGrounded = false;
		// A short ground probe right after leaving the ground; HandleAirborneMovement sets it
		// again each step.
		m_GroundCheckDistance = 0.1f;
		m_HoverDelay = Time.time + hoverDelay;
		m_HoverDuration = m_HoverDelay + hoverDuration;
	}


	public void HandleAirborneMovement()
	{
		RaycastHit hit = new RaycastHit();
		// Hover applies only while jump is held, inside the delay-to-duration window, with ground
		// found below.
		if(m_Jump && Time.time > m_HoverDelay && Time.time < m_HoverDuration && Physics.Raycast(transform.position, -Vector3.up, out hit, Mathf.Infinity, groundMask))
		{

			if(!m_Hovering)
			{	
				m_Hovering = true;
			}
			// Lift scales with how far the wobbling height lies below the maximum; at 5 units
			// under a 20 maximum it is 0.75, and above the maximum it turns negative and pushes
			// down.
			float undulate = (hit.distance - (Mathf.Sin(Time.time * undulationSpeed) * undulationOffset));
			
			float useHeight = ((m_MaxHoverHeight - undulate) / m_MaxHoverHeight);
			
			
			rigidbody.AddForce((-Physics.gravity * gravityModifier) * useHeight * bounceDamp);
			
			// Horizontal jetpack thrust is cut to 30% when PlayerWeaponController.Me reports an
			// equipped weapon.
			Vector3 f = m_Move * (PlayerWeaponController.Me.hasEquippedWeapon ? jetPackThrust.x * 0.3f : jetPackThrust.x);
			f.y = 0;
			rigidbody.AddRelativeForce(f);
		}
		else
		{
			
			if(m_Hovering)
			{
				m_Hovering = false;
			}
			
			Vector3 f = m_Move * airControl;
			f.y = 0;
			rigidbody.AddRelativeForce(f);
		}
		// apply extra gravity from multiplier:
		Vector3 extraGravityForce = ((Physics.gravity * m_GravityMultiplier ) - Physics.gravity);
		rigidbody.AddForce(extraGravityForce);
		
		// While rising, the probe is only 0.01 long, so the character cannot register as grounded
		// until it starts falling.
		m_GroundCheckDistance = rigidbody.velocity.y <= 0 ? m_OrigGroundCheckDistance : 0.01f;
	}

	public void PlayAnim(string animName)
	{
		animator.Play(animName);
	}
	
	public void ScaleCapsuleForCrouching()
	{

		if (m_IsGrounded && m_Crouch)
		{
			// Grounded crouching scales both height and center, by 0.65 at the default.
			collider.height = m_CapsuleHeight * m_CapsuleCrouchModifier;
			collider.center = m_CapsuleCenter * m_CapsuleCrouchModifier;
			
			m_Crouch = true;
		}
		else
		{
			
			// Sphere-casts upward from half a radius above the base over roughly standing height;
			// any hit on HeadRoomMask keeps the crouch and leaves the capsule small.
			Ray crouchRay = new Ray(rigidbody.position + Vector3.up * collider.radius * k_Half, Vector3.up);
			float crouchRayLength = m_CapsuleHeight - collider.radius * k_Half;        
			if (Physics.SphereCast(crouchRay, collider.radius * k_Half, crouchRayLength, HeadRoomMask))
			{
				m_Crouch = true;
				return;
			}

			collider.height = m_CapsuleHeight;
			collider.center = m_CapsuleCenter;
			m_Crouch = false;
		}
	}

	public void PreventStandingInLowHeadroom()
	{
		// prevent standing up in crouch-only zones
		if (!m_Crouch)
		{
			Ray crouchRay = new Ray(rigidbody.position + Vector3.up * collider.radius * k_Half, Vector3.up);
			float crouchRayLength = m_CapsuleHeight - collider.radius * k_Half;       
			// Uses the same probe as ScaleCapsuleForCrouching, so the animator receives Crouch
			// when there is no room to stand.
			if (Physics.SphereCast(crouchRay, collider.radius * k_Half, crouchRayLength, HeadRoomMask))
			{
				m_Crouch = true;
			}
		}
	}

  	void CheckGroundStatus()
    {
        RaycastHit hitInfo;
        // 0.1f is a small offset to start the ray from inside the character
        // it is also good to note that the transform position in the sample assets is at the base of the character
        if (Physics.Raycast(transform.position + (Vector3.up * 0.1f), Vector3.down, out hitInfo, m_GroundCheckDistance, groundMask))
        {
			// EnterGround runs only on the air-to-ground transition, which is when landing clips
			// and the jump delay apply.
			if(!m_IsGrounded)
			{
				EnterGround();
			}
			m_IsGrounded = true;
			groundDistance = transform.position.y - hitInfo.point.y;
			
			if(groundDistance < airborneThreshold)
			{
				// The pull grows with height above the hit point; 0.05 above the ground at the
				// default effect of 4 gives 0.2.
				stickyForce = groundStickyEffect * groundDistance;

				if(m_InputMagnitude < groundStickyMinThreshold)
				{
					stickyForce = Mathf.Clamp(stickyForce, 1, stickyForce *= 0.5f);
				}
			}
			
			
        }
        else
        {
			// EnterAir runs only on the ground-to-air transition.
			if(m_IsGrounded)
				EnterAir();
			
			m_IsGrounded = false;
        }
    }
    
}
