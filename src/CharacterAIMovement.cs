using UnityEngine;

/// <summary>
/// Physics mover for a creature. Root motion is collected in Move and applied once per FixedUpdate.
/// Only the PhotonView owner simulates it.
/// </summary>
public class CharacterAIMovement : CharacterBase 
{
    [Header("References")]
    public CharacterAnimationBase characterAnimation;

    [Header("Movement")]
    public bool smoothPhysics = true;
    public float smoothAccelerationTime = 0.2f;
    public float linearAccelerationSpeed = 3f;
    public float platformFriction = 7f;
    public float groundStickyEffect = 4f;
    public float maxVerticalVelocityOnGround = 3f;
	public float velocityToGroundTangentWeight = 0f;

	[Header("Rotation")]
	public float turnSpeedLimiterAmount = 2f;
	public float stationaryTurnSpeedMlp = 1f;

	[Header("Jumping and Falling")]
	public float airSpeed = 6f;
    public float airControl = 2f;
    public float jumpPower = 12f;
    public float jumpRepeatDelayTime;

	[SerializeField]
	[Header("Wall Running")]
	private LayerMask wallRunLayers;
	public float wallRunMaxLength = 1f;
	public float wallRunMinMoveMag = 0.6f;
	public float wallRunMinVelocityY = -1f;
	public float wallRunRotationSpeed = 1.5f;
	public float wallRunMaxRotationAngle = 70f;
	public float wallRunWeightSpeed = 5f;

	[Header("Crouching")]
	public float crouchCapsuleScaleMlp = 0.6f;

	// Output vector
	protected Vector3 moveDirection;

	// Private properties
	private Vector3 normal;
	private Vector3 wallNormal = Vector3.up;
	private Vector3 platformVelocity;
	private Vector3 platformAngularVelocity;
	private RaycastHit hit;
	private float jumpLeg = 0f;
	private float jumpEndTime;
	private float forwardMlp;
	private float groundDistance = 0f;
	private float lastAirTime = 0f;
	private float stickyForce = 0f;
	private Vector3 moveDirectionVelocity;
	private float wallRunWeight;
	private float lastWallRunWeight;
	private Vector3 fixedDeltaPosition;
	private Quaternion fixedDeltaRotation;
	private float wallRunEndTime;


	// Initialize values
	protected override void Start()
	{
		base.Start();

		// When no animator is assigned, characterAnimation must be a CharacterAnimationSimple, or
		// this line throws.
		if (animator == null)
			animator = (characterAnimation as CharacterAnimationSimple).animator;

		wallNormal = Vector3.up;
	}

	private void OnEnable()
	{
		// Clears root motion gathered before a disable so it is not applied on the first step
		// after re-enabling.
		fixedDeltaPosition = Vector3.zero;
		fixedDeltaRotation = Quaternion.identity;
	}

	/// <summary>
	/// Sends deltaRotation and deltaPosition when animating
	/// </summary>
	private void OnAnimatorMove()
	{
		// Defining OnAnimatorMove stops Unity from applying root motion itself, so it goes through
		// Move instead.
		Move(animator.deltaPosition, animator.deltaRotation);
	}

	/// <summary>
	/// Store root motion information until the next fixed timestep where we 
	/// apply it. Calculates acceleration-based velocity for the rigidbody.
	/// </summary>
	public override void Move(Vector3 deltaPosition, Quaternion deltaRotation)
	{
		// Adds up deltas between physics steps, scaled by moveSpeed. FixedUpdate consumes and
		// clears them.
		fixedDeltaPosition += deltaPosition * moveSpeed;
		fixedDeltaRotation *= deltaRotation;
	}

	/// <summary>
	/// Handle physics stuff
	/// </summary>
	private void FixedUpdate()
	{
		// Remote copies are kinematic and follow the network, so local forces cannot fight the
		// owner's state.
		if (!photonView.isMine)
		{
			r.isKinematic = true;
			return;
		}
		r.isKinematic = false;

		if (animator != null && animator.updateMode == AnimatorUpdateMode.AnimatePhysics)
		{
			smoothPhysics = false;
			characterAnimation.smoothFollow = false;
		}

		r.interpolation = smoothPhysics ? RigidbodyInterpolation.Interpolate : RigidbodyInterpolation.None;
		characterAnimation.smoothFollow = smoothPhysics;

		MoveFixed(fixedDeltaPosition);
		fixedDeltaPosition = Vector3.zero;

		// Rotate
		transform.rotation *= fixedDeltaRotation;
		fixedDeltaRotation = Quaternion.identity;
		this.Rotate();

		// Determine how high from ground we are
		GroundCheck();

		// Friction stays high only when there is no steering and the creature is within half the
		// airborne threshold, so it does not slide while standing.
		if (characterBrain.state.steer.direction == Vector3.zero && groundDistance < airborneThreshold * 0.5f)
			HighFriction();
		else
			ZeroFriction();

		// Add extra gravity to make the character fall faster
		if (onGround)
		{
			// Play the jump animation
			animState.jump = Jump();
		}
		else
		{
			// Adds gravity*(multiplier-1), so the total pull is gravity*multiplier. For example,
			// multiplier 2 doubles it.
			r.AddForce(Physics.gravity * gravityMultiplier - Physics.gravity);
		}
	}

	protected override void Update()
	{
		if (!photonView.isMine)
		{
			return;
		}
		base.Update();

		animState.onGround = onGround;
		animState.moveDirection = GetMoveDirection();
		// Smoothed, so the animator does not see single-step spikes in vertical speed.
		animState.yVelocity = Mathf.Lerp(animState.yVelocity, r.velocity.y, Time.deltaTime * 10);
		animState.crouch = characterBrain.state.crouch;
		animState.isStrafing = moveMode == MoveMode.Strafe;
	}

	/// <summary>
	/// Movement in a fixed world space
	/// </summary>
	private void MoveFixed(Vector3 deltaPosition)
	{
		WallRun();

		// Turns the accumulated delta into a velocity. Time.deltaTime equals the fixed step inside
		// FixedUpdate.
		Vector3 v = (deltaPosition / Time.deltaTime);

		// Add velocity of the rigidbody the character is standing on
		v += new Vector3(platformVelocity.x, 0, platformVelocity.z);

		if (onGround)
		{
			// Rotate the velocity to be based on the ground normal
			if (velocityToGroundTangentWeight > 0)
			{
				Quaternion rotation = Quaternion.FromToRotation(transform.up, normal);
				v = Quaternion.Lerp(Quaternion.identity, rotation, velocityToGroundTangentWeight) * v;
			}
		}
		else
		{
			// Air movement
			Vector3 airVelocity = new Vector3(characterBrain.state.steer.direction.x * airSpeed, 0, characterBrain.state.steer.direction.z * airSpeed);
			// Airborne steering only blends toward the target. With airControl 2 and a 0.02 s
			// step, it moves 4% of the way per step.
			v = Vector3.Lerp(r.velocity, airVelocity, Time.deltaTime * airControl);
		}

		// Sticky force
		if (onGround && Time.time > jumpEndTime)
			r.velocity = r.velocity - transform.up * stickyForce * Time.deltaTime;

		// Clamp y velocity
		v.y = Mathf.Clamp(r.velocity.y, r.velocity.y, onGround ? maxVerticalVelocityOnGround : r.velocity.y);

		r.velocity = v;
		// forwardMlp is smoothed here and later scales the directional speed sent to the animator.
		float slopeDamper = !onGround ? 1f : GetSlopeDamper(-deltaPosition / Time.deltaTime, normal);
		forwardMlp = Mathf.Lerp(forwardMlp, slopeDamper, Time.deltaTime * 5);
	}

	private void WallRun()
	{
		bool runWall = CanWallRun();

		// Stopping a wall run starts a 0.5 s lockout before another can begin.
		if (wallRunWeight > 0 && !runWall)
			wallRunEndTime = Time.time;

		if (Time.time < wallRunEndTime + 0.5f)
			runWall = false;

		// Increase/decrese wallrun weight
		wallRunWeight = Mathf.MoveTowards(wallRunWeight, runWall ? 1 : 0, Time.deltaTime * wallRunWeightSpeed);

		// Reset to up when the character has stopped wall running
		if (wallRunWeight <= 0 && lastWallRunWeight > 0)
		{
			// Leaving the wall restores an upright pose while keeping the flat heading.
			transform.rotation = Quaternion.LookRotation(new Vector3(transform.forward.x, 0, transform.forward.z), Vector3.up);
			wallNormal = Vector3.up;
		}
		lastWallRunWeight = wallRunWeight;

		if (wallRunWeight <= 0)
			return;

		// Increase vertical velocity if on a wall
		if (onGround)
		{
			// On ground during a wall run, downward velocity is cancelled.
			if (r.velocity.y < 0)
				r.velocity = new Vector3(r.velocity.x, 0, r.velocity.z);
		}

		// Raycast to find the current wall
		Vector3 rayDirection = transform.forward;
		rayDirection.y = 0;
		RaycastHit wallHit = new RaycastHit();
		wallHit.normal = Vector3.up;
		Physics.Raycast(onGround ? transform.position : capsule.bounds.center, rayDirection, out wallHit, 3, wallRunLayers);
		wallNormal = Vector3.Lerp(wallNormal, wallHit.normal, Time.deltaTime * wallRunRotationSpeed);
		// Limits the tilt from vertical to wallRunMaxRotationAngle; the default is 70°.
		wallNormal = Vector3.RotateTowards(Vector3.up, wallNormal, wallRunMaxRotationAngle * Mathf.Deg2Rad, 0);

		// Rotate to look up the wall
		Vector3 xLook = transform.forward;
		Vector3 yLook = wallNormal;
		// Makes the forward vector perpendicular to the wall normal so LookRotation gets a valid
		// up.
		Vector3.OrthoNormalize(ref yLook, ref xLook);
        
		// Weight 0 gives the flat heading and weight 1 aligns fully with the wall.
		transform.rotation =
			Quaternion.Slerp
			(
				Quaternion.LookRotation(rayDirection, Vector3.up),
				Quaternion.LookRotation(xLook, wallNormal),
				wallRunWeight
			);
	}

	private bool CanWallRun()
	{
		// Raising the jump leg is first part of the wall jump
		if (Time.time < jumpEndTime - 0.1f)
			return false;

		// The wall run window opens at the jump and lasts wallRunMaxLength. A jump at t=10 sets
		// jumpEndTime to 10.1, giving the window 10 to 11.
		if (Time.time > jumpEndTime - 0.1f + wallRunMaxLength)
			return false;

		if (r.velocity.y < wallRunMinVelocityY)
			return false;

		// Player always have to move to wall run
		if (characterBrain.state.steer.direction.magnitude < wallRunMinMoveMag)
			return false;

		return true;
	}

	/// <summary>
	/// Returns movement speeds for the animator
	/// </summary>
	private Vector3 GetMoveDirection()
	{
		switch (moveMode)
		{
			case MoveMode.Directional:
				// Directional mode sends only speed on z. SmoothDamp followed by MoveTowards
				// guarantees a minimum approach rate.
				moveDirection = Vector3.SmoothDamp(moveDirection, new Vector3(0f, 0f, characterBrain.state.steer.direction.magnitude), ref moveDirectionVelocity, smoothAccelerationTime);
				moveDirection = Vector3.MoveTowards(moveDirection, new Vector3(0f, 0f, characterBrain.state.steer.direction.magnitude), Time.deltaTime * linearAccelerationSpeed);
				return moveDirection * forwardMlp;

			case MoveMode.Strafe:
				moveDirection = Vector3.SmoothDamp(moveDirection, characterBrain.state.steer.direction, ref moveDirectionVelocity, smoothAccelerationTime);
				moveDirection = Vector3.MoveTowards(moveDirection, characterBrain.state.steer.direction, Time.deltaTime * linearAccelerationSpeed);
				// Strafe mode sends the world direction converted to local axes.
				return transform.InverseTransformDirection(moveDirection);
		}

		return Vector3.zero;
	}

	protected virtual void Rotate()
	{
		// Take manually rotation by the platform the creature is standing on
		if (platformAngularVelocity != Vector3.zero)
			transform.rotation = Quaternion.Euler(platformAngularVelocity) * transform.rotation;

		// Rotate the character
		float angle = GetAngleFromForward(GetForwardDirection());
		// Turning scales with steer distance. A distance of 1 with limiter 2 gives half of
		// turnSpeed.
		float speedLimit = turnSpeed * Mathf.Clamp01(characterBrain.state.steer.distance / turnSpeedLimiterAmount);
		if (characterBrain.state.steer.direction == Vector3.zero)
			angle *= (1.01f - Mathf.Abs(angle) / 180) * stationaryTurnSpeedMlp;

		RigidbodyRotateAround(characterAnimation.GetPivotPoint(), transform.up, angle * Time.deltaTime * speedLimit);
	}

	/// <summary>
	/// Gets the forward direction based on camera look and velocity
	/// </summary>
	private Vector3 GetForwardDirection()
	{
		bool hasInput = characterBrain.state.steer.direction != Vector3.zero;

		switch (moveMode)
		{
			case MoveMode.Directional:
				if (hasInput)
					return characterBrain.state.steer.direction;
				return transform.forward;

			case MoveMode.Strafe:
				// Strafing keeps the creature facing the look target.
				return characterBrain.state.lookPos - r.position;
		}
		return Vector3.zero;
	}

	/// <summary>
	/// Checks if jumping is possible and returns true when it have 
	/// </summary>
	protected virtual bool Jump()
	{
		if (!characterBrain.state.jump)
			return false;

		if (characterBrain.state.crouch)
			return false;

		// Jump only if we are on ground
		if (!characterAnimation.animationGrounded)
			return false;

		// Check if we are still allowed to jump or if we are messing back to back jumps
		if (Time.time < lastAirTime + jumpRepeatDelayTime)
			return false;

		// Trigger jumping
		jumped = true;
		onGround = false;
		// While this 0.1 s runs, GroundCheck and the sticky force are skipped so takeoff is not
		// snapped back down.
		jumpEndTime = Time.time + 0.1f;

		// Jump direction
		Vector3 velocity = characterBrain.state.steer.direction * airSpeed;
		// Add upwards force
		r.velocity = velocity;
		r.velocity += transform.up * jumpPower;

		return true;
	}

	/// <summary>
	/// Outputs the distance from ground (surface) to rigidbody position as a mapped range
	/// </summary>
	private void GroundCheck()
	{
		// These locals hold this step's raw values. The fields take smoothed or final values at
		// the end.
		Vector3 platformVelocity = Vector3.zero;
		platformAngularVelocity = Vector3.zero;
		float stickyForce = 0;

		hit = GetSpherecastHit();
		normal = transform.up;
		groundDistance = r.position.y - hit.point.y;

		// Ground detection is off during takeoff and while rising faster than half of jumpPower,
		// which is 6 with the default of 12.
		bool jumpCheck = Time.time > jumpEndTime && r.velocity.y < jumpPower * 0.5f;
		if (jumpCheck)
		{
			bool onGroundCache = onGround;
			onGround = false;

			// Hysteresis: staying grounded uses the full threshold, but landing requires half of
			// it, to avoid flicker.
			float threshold = onGroundCache ? airborneThreshold : airborneThreshold * 0.5f;
			Vector3 v = r.velocity; v.y = 0;
			float sqrVelMag = v.magnitude;

			if (groundDistance < threshold)
			{
				// For example, 4 × speed 2 × threshold 0.5 gives a sticky force of 4.
				stickyForce = groundStickyEffect * sqrVelMag * threshold;

				// Transfer the velocity using the parent character's rigidbody to this character
				if (hit.rigidbody != null)
				{
					// Takes the platform's velocity at the contact point, so spinning platforms
					// carry the creature correctly.
					platformVelocity = hit.rigidbody.GetPointVelocity(hit.point);
					platformAngularVelocity = Vector3.Project(hit.rigidbody.angularVelocity, transform.up);
				}

				onGround = true;
				if (jumped)
					JustLandedFromJump();
			}
		}

		// Interpolate
		this.platformVelocity = Vector3.Lerp(this.platformVelocity, platformVelocity, Time.deltaTime * platformFriction);
		this.stickyForce = stickyForce;

		// Updated every airborne step, so jumpRepeatDelayTime counts from landing.
		if (!onGround)
			lastAirTime = Time.time;
	}
}
