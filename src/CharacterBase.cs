using UnityEngine;

/// <summary>
/// Base of a physics-driven character (a creature steered by its AIBrain): a rigidbody with an
/// upright capsule, a ground check by spherecast, turning and moving helpers, and the state the
/// animation reads (animState). Subclasses decide how root motion, gravity and jumping are
/// applied.
/// </summary>
[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(CapsuleCollider))]
public abstract class CharacterBase : Photon.MonoBehaviour
{
	public struct AnimState
	{
		public Vector3 moveDirection;	// which way the character is moving, in animator terms
		public bool jump;				// whether a jump starts this step
		public bool crouch;				// whether the character crouches
		public bool onGround;			// whether the character is on the ground
		public bool isStrafing;			// whether it strafes instead of turning toward its movement
		public float yVelocity;			// vertical velocity, for the jump and fall animations
	}

	[Header("Base Parameters")]
	public AIBrain characterBrain;
	public Animator animator;
	public MoveMode moveMode = MoveMode.Directional;
	/// <summary>
	/// Scales the root motion the character is moved by.
	/// </summary>
	public float moveSpeed = 1.0f;
	public float turnSpeed = 5.0f;
	[SerializeField] [Range(1f, 4f)]
	protected float gravityMultiplier = 2.0f;	// the character falls this many times as fast as gravity pulls
	[SerializeField]
	protected float airborneThreshold = 0.6f;	// height above the ground at which the character counts as airborne
	[SerializeField]
	protected float slopeStartAngle = 50.0f;	// slopes below this angle do not slow the character
	[SerializeField]
	protected float slopeEndAngle = 85.0f;		// slopes at this angle or steeper stop it
	[SerializeField]
	protected float spherecastRadius = 0.1f;	// radius of the ground check
	[SerializeField]
	protected LayerMask groundLayers = -1;		// layers that count as ground

	public AnimState animState = new AnimState();

	public bool onGround { get; protected set; }

	protected bool jumped { get; set; }

	protected Rigidbody r { get; private set; }

	protected CapsuleCollider capsule { get; private set; }

	private PhysicMaterial zeroFrictionMaterial;
	private PhysicMaterial highFrictionMaterial;

	protected virtual void Start()
	{
		r = GetComponent<Rigidbody>();
		capsule = GetComponent<Collider>() as CapsuleCollider;

		if (characterBrain == null)
			characterBrain = GetComponent<AIBrain>();
		if (animator == null)
			animator = GetComponent<Animator>();

		// Minimum combine keeps contact friction at zero whatever the other surface uses.
		zeroFrictionMaterial = new PhysicMaterial();
		zeroFrictionMaterial.dynamicFriction = 0;
		zeroFrictionMaterial.staticFriction = 0;
		zeroFrictionMaterial.frictionCombine = PhysicMaterialCombine.Minimum;
		zeroFrictionMaterial.bounciness = 0;
		zeroFrictionMaterial.bounceCombine = PhysicMaterialCombine.Minimum;

		highFrictionMaterial = new PhysicMaterial();
		highFrictionMaterial.dynamicFriction = 1;
		highFrictionMaterial.staticFriction = 1;

		// The body is turned by code only, never by contacts.
		r.constraints = RigidbodyConstraints.FreezeRotation;

		// The character starts as grounded, so no landing is detected on the first step.
		onGround = true;
		animState.onGround = true;
	}

	/// <summary>
	/// Per-frame work of the subclass; the base has none.
	/// </summary>
	protected virtual void Update()
	{
	}

	/// <summary>
	/// Moves and turns the character by a root motion delta at once, scaled by moveSpeed.
	/// </summary>
	public virtual void Move(Vector3 deltaPosition, Quaternion deltaRotation)
	{
		transform.position += deltaPosition * moveSpeed;
		transform.rotation *= deltaRotation;
	}

	/// <summary>
	/// Casts a sphere down from airborneThreshold above the body to the same distance below it.
	/// When nothing is there, the hit point is placed twice the threshold below the body with an
	/// upward normal, so the character reads as airborne.
	/// </summary>
	protected RaycastHit GetSpherecastHit()
	{
		Vector3 up = transform.up;
		Ray ray = new Ray(r.position + up * airborneThreshold, -up);
		RaycastHit h;

		if (!Physics.SphereCast(ray, spherecastRadius, out h, airborneThreshold * 2.0f, groundLayers, QueryTriggerInteraction.Ignore))
		{
			h = new RaycastHit();
			h.point = r.position - up * airborneThreshold * 2.0f;
			h.normal = up;
		}
		return h;
	}

	/// <summary>
	/// Signed yaw toward the direction in degrees: positive to the right, ±180 behind.
	/// </summary>
	protected float GetAngleFromForward(Vector3 worldDirection)
	{
		Vector3 localDirection = transform.InverseTransformDirection(worldDirection);
		return Mathf.Atan2(localDirection.x, localDirection.z) * Mathf.Rad2Deg;
	}

	/// <summary>
	/// Turns the rigidbody by angle degrees about axis through point, so the body swings around
	/// the point rather than its own centre.
	/// </summary>
	protected void RigidbodyRotateAround(Vector3 point, Vector3 axis, float angle)
	{
		Quaternion rotation = Quaternion.AngleAxis(angle, axis);
		Vector3 offset = r.position - point;
		r.MovePosition(point + rotation * offset);
		r.MoveRotation(rotation * r.rotation);
	}

	/// <summary>
	/// 1 on flat ground or downhill, falling to 0 as the slope climbed against velocity goes from
	/// slopeStartAngle to slopeEndAngle. velocity is the reversed movement, so uphill movement
	/// gives a positive slope angle.
	/// </summary>
	protected float GetSlopeDamper(Vector3 velocity, Vector3 groundNormal)
	{
		float currentSlopeAngle = 90.0f - Vector3.Angle(velocity, groundNormal);
		currentSlopeAngle -= slopeStartAngle;

		float maximumSlopeAngle = slopeEndAngle - slopeStartAngle;

		return 1.0f - Mathf.Clamp(currentSlopeAngle / maximumSlopeAngle, 0.0f, 1.0f);
	}

	/// <summary>
	/// Grips the ground, so a standing character does not slide.
	/// </summary>
	protected void HighFriction()
	{
		capsule.material = highFrictionMaterial;
	}

	/// <summary>
	/// Lets the character slide along what it touches while it moves or is airborne.
	/// </summary>
	protected void ZeroFriction()
	{
		capsule.material = zeroFrictionMaterial;
	}

	/// <summary>
	/// Ends a jump once the character is back on the ground.
	/// </summary>
	protected void JustLandedFromJump()
	{
		jumped = false;
	}
}
