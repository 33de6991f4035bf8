/*
 * Drives a flying creature through a state machine and passes the result to the required
 * FlyingCreatureMovement component on every physics step. FixedUpdate first copies speed, turn
 * rate and the pursue-only arrive settings into the movement component. It then recomputes the
 * vector to the current target point, and finally runs either the debug pursuit or the handler for
 * the current state. State handlers pick a target point, either a random wander point or a sampled
 * position of the pursued transform, and call MoveToTarget and RotateToTarget. The movement
 * component applies the resulting forces in its own FixedUpdate, while ChangeState resets
 * per-state timers and speed on entry.
 */
using UnityEngine;


[RequireComponent(typeof(FlyingCreatureMovement))]
public class FlyingCreatureController : MonoBehaviour {
	

	/// <summary>
	/// Has effect only while God.Cheat is also true; pressing F5 then makes the player the pursue
	/// target.
	/// </summary>
	public bool acceptDebugHotKeys = false;
	
	/// <summary>
	/// When set, FixedUpdate skips the state machine entirely and flies toward debugTarget, which
	/// must then be assigned.
	/// </summary>
	public bool pursueDebugTarget = false;
	public Transform debugTarget;


	//--------------
	// STATES

	public State state = State.Idle;
	public AttackState attackState;



	// STATE MACHINE

	public float currentSpeed;

	/// <summary>
	/// Handed to the movement component as its steer speed on every physics step, replacing that
	/// component's own default.
	/// </summary>
	public float turnSpeed = 1.2f;

    //Wander State
    public float wanderChanceRate = 5.0f;
    private float m_nextWanderChance = 0.0f;
	[Range(0.0f,1.0f)]
	public float wanderChance = 0.3f;
	public float wanderSpeed = 8.0f;
	
	public float wanderDistance = 20.0f;
	public float wanderRadius = 10.0f;
	/// <summary>
	/// Seconds between new wander points; a point placed behind the creature adds one more second.
	/// </summary>
	public float wanderRate = 0.5f;

    public float wanderHeightDistance = 20.0f;
    /// <summary>
    /// x is the lowest and y the highest world height a wander point may have.
    /// </summary>
    public Vector2 heightWanderLimits = new Vector2(0, 1000);

	public bool wanderOnArrive = false;
	/// <summary>
	/// Wander picks a new point early once the distance, minus the arrive threshold, is within this
	/// tolerance; the threshold is zero outside pursuit, so this is a plain distance check.
	/// </summary>
	public float wanderArriveTolerance = 0.2f;
   

    private float m_nextWanderTime = 0.0f;

	//Idle State
    public float idleChanceRate = 5.0f;
    private float  m_nextIdleChance = 0.0f;
	[Range(0.0f,1.0f)]
	public float idleChance = 0.3f;


	
	//Pursue State
	public float pursueSpeed = 80.0f;
	/// <summary>
	/// Seconds between samples of pursueTarget's position; between samples the creature heads for
	/// the old sample.
	/// </summary>
	public float pursueCheckRate = 1.0f;

	/// <summary>
	/// During pursuit, MoveToTarget begins slowing at this distance plus the movement's arrive
	/// distance, and speed reaches zero at this distance. For example, with arrive distance 10,
	/// speed is halved at 15 units and zero at 10, and it turns negative below 10.
	/// </summary>
	public float targetArriveDistance = 10.0f;
	public float heightAboveTarget = 10.0f;
	
	public Transform pursueTarget;

	private float m_nextPursueCheckTime = 0.0f;


	// Attack

	public bool attackEnabled = true;
	public int attackDamage = 1;
	/// <summary>
	/// Pursue switches to Attack once the target is closer than this.
	/// </summary>
	public float attackRange = 50.0f;
	public float attackRate = 0.8f;

	public float attackSpeed = 160.0f;


	

    /// <summary>
    /// Target point followed by its offset, direction and distance; the last three change only in
    /// SetTargetValues.
    /// </summary>
    private Vector3 m_targetPosition = Vector3.zero;
    private Vector3 m_toTarget = Vector3.zero;
    private Vector3 m_directionToTarget = Vector3.zero;
    private float m_distanceToTarget = 0.0f;

	private FlyingCreatureMovement m_movementController = null;
	public FlyingCreatureMovement movementController {
		get { return m_movementController; }
	}

	
	void Awake() {
		m_movementController = GetComponent<FlyingCreatureMovement>();
	}

	void Start() {

		m_targetPosition = transform.position;

		ChangeState(State.Idle);
	}

	void Update() {

		if (God.Cheat && acceptDebugHotKeys) {
			DebugInput();
		}
	}

	void FixedUpdate() {

		m_movementController.movementSpeed = currentSpeed;
		m_movementController.steerSpeed = turnSpeed;
		// Both pursuit paths use the arrive and height settings; every other state zeroes them, so
		// the creature flies to the point itself, at that point's own height.
		m_movementController.arriveDistanceThreshold = (pursueDebugTarget || state == State.Pursue ? targetArriveDistance : 0.0f);
		m_movementController.desiredHeightAboveTarget = (pursueDebugTarget || state == State.Pursue ? heightAboveTarget : 0.0f);

		// Runs before the state handler, so a target changed during this step shows in distance
		// and direction only on the next step. The exception is entry into Pursue, which refreshes
		// these values itself.
		SetTargetValues();

		if (pursueDebugTarget) {
			Update_PursueDebugTarget();
		}
		else {
			CreatureStateUpdate();
		}
	}

	void DebugInput() {
		
		//Debug Button F5 for debug pursuiting
		if (Input.GetKeyDown(KeyCode.F5)) {
            BeginPursuingPlayer(Player.Transform);
        }
	}

    void BeginPursuingPlayer(Transform playerTrans)
    {
        // Without a target, RefreshPursueTarget would fail on pursueTarget.position, so the state
        // stays as it was.
        if(playerTrans == null)
        {
            return; 
        }

        pursueTarget = playerTrans;
        ChangeState(State.Pursue);
    }

	void SetTarget(Vector3 newTargetPosition) {
		m_targetPosition = newTargetPosition;
	}

	void SetTargetValues() {
		m_toTarget = (m_targetPosition - transform.position);
		m_directionToTarget = m_toTarget.normalized;
		m_distanceToTarget = m_toTarget.magnitude;
	}

	void Update_PursueDebugTarget() {
		SetTarget(debugTarget.position);
		currentSpeed = pursueSpeed;
		m_movementController.MoveToTarget(m_targetPosition.y, m_distanceToTarget);
		m_movementController.RotateToTarget(m_directionToTarget, m_distanceToTarget);
	}

	void CreatureStateUpdate() {
		
		switch (state) {
		
			case State.Idle:
			Idle();
			break;
			
			case State.Wander:
			Wander();
			break;
			
			case State.Pursue:
			Pursue();
			break;
			
			case State.Attack:
			Attack();
			break;
			
			case State.Evade:
			Evade ();
			break;
			
			case State.Recoil:
			Recoil();
			break;
			
			case State.Hide:
			Hide();
			break;

            case State.Ragdoll:
            Ragdoll();
			break;
		}
	}
	
	void ChangeState(State newState) {
		
		state = newState;
		
		switch(state) {
		
		case State.Idle:
            // Idle keeps currentSpeed, so the creature still homes on its last target and the
            // arrive slowdown brings it to rest there. At Start that target is the creature's own
            // position, which gives zero speed.
            m_nextWanderChance = Time.time + wanderChanceRate;
			break;
		
		case State.Wander:
			m_nextIdleChance = Time.time + idleChanceRate;
			currentSpeed = wanderSpeed;
			break;
		
		case State.Pursue:
			currentSpeed = pursueSpeed;
			RefreshPursueTarget();
			SetTargetValues();
			break;
		
		case State.Attack:
			StartPreparingForAttack();
			break;
		
		case State.Evade:
			break;
		
		case State.Recoil:
			break;
		
		case State.Hide:
			break;

        case State.Ragdoll:
            break;
		}
	}

	void SetNewWanderTarget() {
		m_nextWanderTime = Time.time + wanderRate;
		
		Vector3 targetPos = transform.forward;
		// A fixed 30% chance, separate from wanderChance, aims the point behind the creature and
		// waits one extra second before the next pick.
		if (Random.value < 0.3f) {
			targetPos *= -1.0f;
			m_nextWanderTime++;
		}

        // The point lies wanderDistance along the chosen facing plus a random offset of up to
        // wanderRadius, e.g. 20 ahead and within 10 of that spot.
        targetPos = transform.position + (targetPos * wanderDistance) + (Random.onUnitSphere * wanderRadius);
        // The sphere offset's height is replaced by the current height plus a random amount within
        // ±wanderHeightDistance, clamped to heightWanderLimits.
        targetPos.y = Mathf.Clamp(transform.position.y + Mathf.Lerp(-wanderHeightDistance, wanderHeightDistance, Random.value), heightWanderLimits.x, heightWanderLimits.y);
		
		SetTarget(targetPos);
	}
	
    void RefreshPursueTarget()
    {
		m_nextPursueCheckTime = Time.time + pursueCheckRate;
		SetTarget(pursueTarget.position);
	}

	void Idle() {
		
		m_movementController.MoveToTarget(m_targetPosition.y, m_distanceToTarget);
		m_movementController.RotateToTarget(m_directionToTarget, m_distanceToTarget);
		
		// One roll against wanderChance every wanderChanceRate seconds; with 5 s and 0.3, the
		// creature idles about 16.7 s on average before wandering.
		if (Time.time > m_nextWanderChance) {
			
			if (Random.value < wanderChance) {
				ChangeState(State.Wander);
			}
			else {
                m_nextWanderChance = Time.time + wanderChanceRate;
			}
		}
		
	}

	void Wander() {
		
		if (Time.time > m_nextWanderTime || (wanderOnArrive && m_movementController.HasArrived(m_distanceToTarget, wanderArriveTolerance))) {
			SetNewWanderTarget();
		}
		
		m_movementController.MoveToTarget(m_targetPosition.y, m_distanceToTarget);
		m_movementController.RotateToTarget(m_directionToTarget, m_distanceToTarget);
		
		
		// Same roll pattern as Idle, with idleChanceRate and idleChance deciding the return to
		// Idle.
		if (Time.time > m_nextIdleChance) {

			if (Random.value < idleChance) {
				ChangeState(State.Idle);
			}
			else {
				m_nextIdleChance = Time.time + idleChanceRate;
			}
		}
	}
	
	void Pursue() {
		
		if (Time.time >= m_nextPursueCheckTime)
        {
			RefreshPursueTarget();
		}
		
		m_movementController.MoveToTarget(m_targetPosition.y, m_distanceToTarget);
		m_movementController.RotateToTarget(m_directionToTarget, m_distanceToTarget);

		// ChangeState(Attack) resets attackState to PreparingForAttack, so each entry starts the
		// attack sequence from its first step.
		if (attackEnabled && m_distanceToTarget < attackRange) {
			ChangeState(State.Attack);
		}
	}
	
	/// <summary>
	/// Attack and the handlers below make no movement calls, so the movement component keeps
	/// applying the forces from the last MoveToTarget and RotateToTarget.
	/// </summary>
	void Attack() {
		
		switch(attackState) {
		
		case AttackState.PreparingForAttack:
			PreparingForAttack();
			break;
		
		case AttackState.Tell:
			Tell();
			break;
		
		case AttackState.Attacking:
			Attacking();
			break;
		
		case AttackState.Recovering:
			Recovering();
			break;
		
		case AttackState.DelayBeforeNextAttack:
			DelayBeforeNextAttack();
			break;
		}
	}

	void Evade() {
		
	}
	
	void Hide() {
	}
	
	void Recoil() {
	}

    void Ragdoll() {
    }

	void Mounted() {
	}

	void PreparingForAttack() {
	}

	void Tell() {
	}
	
	void Attacking() {
	}

	void Recovering() {
	}

	/// <summary>
	/// Sends the attack sequence back to its first step.
	/// </summary>
	void DelayBeforeNextAttack() {
		StartPreparingForAttack();
	}

	void StartPreparingForAttack() {
		attackState = AttackState.PreparingForAttack;
	}

	void StartTell() {
		attackState = AttackState.Tell;
	}

	void StartAttack() {
		attackState = AttackState.Attacking;
	}

	void StartRecover() {
		attackState = AttackState.Recovering;
	}

	void StartDelayAfterAttack() {
		attackState = AttackState.DelayBeforeNextAttack;
	}
}
