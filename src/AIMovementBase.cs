using UnityEngine;
using System;
using System.Collections;

[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(CapsuleCollider))]
public abstract class AIMovementBase : MonoBehaviour
{
	[System.Serializable]
	public enum MoveMode
	{
		Directional,
		Strafe
	}

	public delegate void OnJump();
	public event OnJump onJump;
	public delegate void OnLandFromJump();
	public event OnLandFromJump onLandFromJump;

	protected const int CAPSULE_UPRIGHT = 1;
	private bool m_jumped = false;
	
	[Header("AIMovementBase")]
	public AIBrain characterBrain;
	public MoveMode moveMode = MoveMode.Directional;
	public ParticleSystem movementDust;
	[SerializeField] [Header("Movement Base Parameters")] [Range(1f, 4f)]
	protected float gravityMultiplier = 2.0f; // stronger gravity can be applied which can be useful for improving the 'feel' of jumps and falling
	[SerializeField]
	protected float airborneOffset = 0.6f; // the height above the detected floor at which the character is to be considered airborne (depending on slopes, this can happen in many cases)
	[SerializeField] protected float airborneThreshold = 0.6f; // the height above the detected height that a transition to the airborne method will occur
	[SerializeField] protected float slopeStartAngle = 50f; // the slope angle below which a character is not to be thought of as being on a slope (depending on effects like root motion and surface influence, this is not always the case)
	[SerializeField] protected float slopeEndAngle = 85f; // for all intents and purposes, the angle above which the character is assumed to be no longer on a slope
	[SerializeField] protected float spherecastRadius = 0.1f; // the radius of the sphere cast used to check if floors are to be objects counted when estimating heights
	public float walkSpeed = 2.8f;
	public float runSpeed = 5.0f;
	public float turnSpeed = 5f;
	public bool updateHeight = true;
	public float desiredHeight = 2f; // The desired height of the character which goes through proper transition upon changing the value in the inspector
	public float bodyEncapsulationHeight = 1f; // The height of the character body above the height desired (rather, the capsule collider)
	public LayerMask groundLayers; // Layermask containing all layers recognized as floors for ground detection
	public float heightLerpSpeed = 4f;// The transition speed for the upgrade transition of the body
	public float dustAmount = 80f;
	public int onLandEmitAmount = 100;
	public int onRunFromStopEmitAmount = 100;
	public int onStopFromRunEmitAmount = 100;
	public int onHardDirectionChangeEmitAmount = 100;

	public struct AnimState
	{
		public Vector3 moveDirection;                                                                       // which way the character is currently moving
		public bool jump;                                                                                   // whether the jump button is currently pressed
		public bool crouch;																									// whether the character is going to attempt to crouch
		public bool onGround;                                                                               // whether the character is on the ground
		public bool isStrafing;                                                                             // whether the character is strafing instead of moving forwards
		public float yVelocity;                                                                            // the vertical velocity of the character (for jump anims)
	}
	public AnimState animState = new AnimState();
	[HideInInspector] public Animator animator;
	protected Rigidbody m_rigidbody;
	private PhysicMaterial zeroFrictionMaterial;
	private PhysicMaterial highFrictionMaterial;
	private Vector3 m_prevDirection = Vector3.zero;
	private float m_prevDirectionMagnitude;
	private Coroutine m_heightTransition;

	// Former properties of CapsuleBody
	protected Vector3 originalCenter;
	protected CapsuleCollider capsule;

	private float m_speedMagnitude = 1.0f;

	public bool preparingForJump
	{
		get;
		protected set;
	}

	protected bool jumped
	{
		get { return m_jumped; }
		set
		{
			// onJump fires only on a false-to-true change, so setting jumped to true again while
			// already jumping raises no second event.
			if (!m_jumped && value && onJump != null) onJump();

			m_jumped = value;
		}
	}

	public bool onGround { get; protected set; }
	public float moveSpeed
	{
		get
		{
			// Up to 1, speedMagnitude scales walkSpeed; above 1, it blends toward runSpeed. With
			// the defaults, 1.5 gives 3.9 and 2 gives runSpeed.
			if (speedMagnitude > 1)
				return Mathf.Lerp(walkSpeed, runSpeed, speedMagnitude - 1);

			return walkSpeed * speedMagnitude;
		}
		// The setter changes only walkSpeed, so reading moveSpeed back returns the value set only
		// when speedMagnitude is 1.
		set
		{
			walkSpeed = value;
		}
	}

	public Rigidbody rigidbody
	{
		get { return m_rigidbody; }
	}

	protected Rigidbody r
	{
		get { return m_rigidbody; }
	}

	public float speedMagnitude
	{
		get { return m_speedMagnitude; }
		protected set { m_speedMagnitude = value; }
	}

	public PhotonView photonView
	{
		get;
		private set;
	}

	protected virtual void Awake()
	{
		this.photonView = GetComponent<PhotonView>();
		animator = GetComponent<Animator>();
		m_rigidbody = GetComponent<Rigidbody>();
		capsule = GetComponent<Collider>() as CapsuleCollider;
	}

	protected virtual void Start()
	{
		originalCenter = capsule.center;
		zeroFrictionMaterial = new PhysicMaterial();
		zeroFrictionMaterial.dynamicFriction = 0;
		zeroFrictionMaterial.staticFriction = 0;
		// Minimum combine keeps contact friction and bounce at zero whatever the other surface
		// uses.
		zeroFrictionMaterial.frictionCombine = PhysicMaterialCombine.Minimum;
		zeroFrictionMaterial.bounciness = 0;
		zeroFrictionMaterial.bounceCombine = PhysicMaterialCombine.Minimum;

		highFrictionMaterial = new PhysicMaterial();

		if (movementDust)
		{
			// Continuous emission starts at zero. Update sets it from speed only while grounded,
			// and bursts come from Emit.
			movementDust.SetEmissionRate(0);
			movementDust.Play();
		}

		// initial rigidbody configuration
		m_rigidbody.constraints = RigidbodyConstraints.FreezeRotation;

		// The character starts as grounded, so no landing is detected on the first frame.
		onGround = true;
		animState.onGround = true;
	}

	protected virtual void Update()
	{
		if(updateHeight) 
			UpdateHeight();

		if (onGround)
			UpdateDetectMovementChanges();

		if (movementDust != null && onGround)
			movementDust.SetEmissionRate(dustAmount * (speedMagnitude / 2.0f));
	}

	protected virtual void JustLostGround()
	{
		if (movementDust != null)
		{
			movementDust.Stop();
		}
	}

	protected virtual void JustLandedOnGround()
	{
		if (movementDust != null)
		{
			StartCoroutine(EmitMovementDust(onLandEmitAmount, 0f, 0.1f));
		}
	}

	protected void JustLandedFromJump()
	{
		// This writes the field directly rather than through jumped, so landing clears the flag
		// without raising onJump.
		m_jumped = false; // to handle legacy reasons with the animator

		if(onLandFromJump != null)
			onLandFromJump();
	}

	protected virtual void OnRunFromStop(Vector3 runDirection)
	{
		if (movementDust != null)
		{
			StartCoroutine(EmitMovementDust(onRunFromStopEmitAmount, 0.2f, 0.1f, 0.05f));
		}
	}

	protected virtual void OnStopFromRun(Vector3 runDirection)
	{
		if (movementDust != null)
		{
			StartCoroutine(EmitMovementDust(onStopFromRunEmitAmount, 0.2f, 0.05f));
		}
	}

	protected virtual void OnHardDirectionChange(Vector3 prevDirection, Vector3 newDirection)
	{
		if (movementDust != null)
		{
			StartCoroutine(EmitMovementDust(onHardDirectionChangeEmitAmount, 0.2f, 0.1f, 0.05f));
		}
	}

	protected void HighFriction()
	{
		capsule.material = highFrictionMaterial;
	}

	protected void ZeroFriction()
	{
		capsule.material = zeroFrictionMaterial;
	}

	private IEnumerator EmitMovementDust(int amount, float time = 0f, float delay = 0f, float intervalTime = 0f)
	{
		if (delay > 0f) yield return new WaitForSeconds(delay);

		float m_endEmitTime = Time.time + time;

		// The do-while emits at least once, even when time is 0. For a start from stop, this means
		// about five bursts of 100, 0.05 s apart, after a 0.1 s delay.
		do
		{
			movementDust.Emit(amount);
			movementDust.Play();
			yield return new WaitForSeconds(intervalTime);
		}
		while (Time.time < m_endEmitTime);
	}

	public void SetNewHeight(float newDesiredHeight, float transitionTime)
	{
		if (Mathf.Approximately(desiredHeight, newDesiredHeight))	return;
		
		// Only one transition runs at a time, so the newest call wins.
		if (m_heightTransition != null)
		{
			StopCoroutine(m_heightTransition);
			m_heightTransition = null;
		}

		// A time no longer than one frame is applied at once, which also keeps zero or negative
		// times out of the division in the coroutine.
		if (transitionTime <= Time.deltaTime)
		{
			desiredHeight = newDesiredHeight;
		}
		else m_heightTransition = StartCoroutine(TransitionToNewHeight(newDesiredHeight, transitionTime));
	}

	private IEnumerator TransitionToNewHeight(float newDesiredHeight, float transitionTime)
	{
		float originalDesiredHeight = desiredHeight;
		float startTime = Time.time;
		float lerpValue = 0f;

		while (lerpValue < 1f)
		{
			desiredHeight = Mathf.Lerp(originalDesiredHeight, newDesiredHeight, lerpValue);

			yield return null;
			lerpValue = (Time.time - startTime) / transitionTime;
		}

		// The loop exits before writing a lerp of 1 or more, so the exact target is set here.
		desiredHeight = newDesiredHeight;
		m_heightTransition = null;
	}

	private void UpdateHeight()
	{
		// desiredHeight is in world units and the capsule is in local units. At scale 2, a height
		// of 2 becomes 1, and with bodyEncapsulationHeight 1 the target capsule height is 2.
		float adjustedHeight = desiredHeight / transform.localScale.y;

		// Adjusts capsule collider height on adjustments to the desired height
		if (capsule.direction == CAPSULE_UPRIGHT)
		{
			float height = adjustedHeight + bodyEncapsulationHeight;
			if(capsule.height != height)
			{
				// Height and center move at heightLerpSpeed units per second each, so they reach
				// their targets over several frames.
				capsule.height = Mathf.MoveTowards(capsule.height, height, (Time.deltaTime * heightLerpSpeed));
				capsule.center = Vector3.MoveTowards(capsule.center, originalCenter.SetHeight(bodyEncapsulationHeight - height / 2.0f), (Time.deltaTime * heightLerpSpeed));
			}
		}
		else
		{
			float radius = (adjustedHeight + bodyEncapsulationHeight) / 2.0f;
			if (capsule.radius != radius)
			{
				capsule.radius = Mathf.MoveTowards(capsule.radius, radius, (Time.deltaTime * heightLerpSpeed));
				capsule.center = Vector3.MoveTowards(capsule.center, originalCenter.SetHeight(bodyEncapsulationHeight - radius), (Time.deltaTime * heightLerpSpeed));
			}
		}

		// This overwrites the serialized airborneThreshold every frame while updateHeight is on.
		airborneThreshold = desiredHeight + airborneOffset;
	}

	private void UpdateDetectMovementChanges()
	{
		Vector3 direction = characterBrain.state.steer.direction;
		float newMagnitude = direction.magnitude;
		// The brain's steer magnitude is compared against exactly 0 and 2, so a change from 0 to 1
		// or from 1 to 2 raises neither start nor stop.
		if (Mathf.Approximately(newMagnitude, 2f) && Mathf.Approximately(m_prevDirectionMagnitude, 0f))
		{
			OnRunFromStop(direction.normalized);
		}
		else if (Mathf.Approximately(newMagnitude, 0f) && Mathf.Approximately(m_prevDirectionMagnitude, 2f))
		{
			OnStopFromRun(m_prevDirection.normalized);
		}
		else if (Vector3.Distance(direction, m_prevDirection) > 1f && Vector3.Dot(direction.normalized, m_prevDirection.normalized) < 0f)
		{
			OnHardDirectionChange(m_prevDirection.normalized, direction.normalized);
		}

		// This runs only while grounded, so the first grounded frame after a fall compares against
		// the direction from before leaving the ground.
		m_prevDirection = direction; m_prevDirectionMagnitude = newMagnitude;
	}
}
