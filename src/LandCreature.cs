/*
 * Moves a Rigidbody creature through a state machine of idle, wander, pursue, attack, evade, hide,
 * recoil, ragdoll and player control. Outside debugLocal, its update loop runs only on the Photon
 * master client. Each FixedUpdate passes speed and turn rate to the AIMovementController,
 * recomputes directions and distances to the current path node, the prey and the target position,
 * and then runs the current state's handler. Handlers choose a new m_targetPosition and call
 * GetPositionNodePath, which rebuilds m_path; steering toward the new node begins on the next
 * physics step. Damage, leg loss and hiding spots come in through public methods.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LandCreature : MonoBehaviour {
	// debug hooks
	public bool overrideInitState;
	public bool debugLocal;
	public bool acceptDebugHotKeys;
	public bool debugMode;
	public bool testMode;
	public Transform testTarget;
	public Transform testLookAtTarget;

	// data
	public bool isTamed;
	public GameObject prey;
	public State state;
	public AttackState attackState;
	public Animation animComponent;

	/// <summary>
	/// Set to true the first time the creature takes damage from the player, and never cleared in
	/// this class; Pursue reads it to decide whether hiding is allowed.
	/// </summary>
	private bool m_engagedByPrey;
	/// <summary>
	/// Set by RemoveLimb. Once set, damage from the player still assigns the prey but no longer
	/// starts a pursuit.
	/// </summary>
	private bool m_isMissingLimb;

	// node control system
	public AINodeControl control;
	public IOAS_struct IOAS;

	// movement
	public float currentSpeed;

	private Rigidbody m_creatureRB;
	public Rigidbody creatureRB { get { return m_creatureRB; } }

	private AIMovementController m_movementController;
	public AIMovementController movementController { get { return m_movementController; } }

	private float m_nextWanderChance;
	public bool wanderOnArrive;

	private float m_nextIdleChance;

	// misc
	public bool canDisableTestModeOnShoot = true;

	// interactions
	public GameObject attackLeg;

	// individual leg management
	public LegManager legManager;

	public GameObject[] legs;
	/// <summary>
	/// Alive flags that run parallel to legs. The array stays null when legs is empty, so
	/// activeLegs returns -1 and RemoveLimb does nothing.
	/// </summary>
	private bool[] m_activeLegs;

	public bool engagedByPrey { get { return m_engagedByPrey; } }
	public bool isMissingLimb { get { return m_isMissingLimb; } }

	/// <summary>
	/// Counts the legs still alive. For example, with four legs and one removed it returns 3.
	/// </summary>
	public int activeLegs {
		get {
			if (m_activeLegs == null)
				return -1;

			int count = 0;
			for (int i = 0; i < m_activeLegs.Length; i++) {
				if (m_activeLegs[i])
					count++;
			}

			return count;
		}
	}

	public AudioSource audioSource;
	public AudioClip audioClipScream;

	private List<HidingSpot> m_hidingSpots = new List<HidingSpot>();
	/// <summary>
	/// Waypoints from the creature toward m_targetPosition. Index 0 is skipped because in the
	/// fallback path it is the creature's own position.
	/// </summary>
	private List<Vector3> m_path = new List<Vector3>();

	/// <summary>
	/// Seconds between path rebuilds in Pursue and Evade, so the path is not recomputed on every
	/// physics step.
	/// </summary>
	public float pathCheckInterval = 0.5f;
	/// <summary>
	/// When the creature comes within this distance of the current node, it moves on to the next
	/// one.
	/// </summary>
	public float nodeDistanceThreshold = 10.0f;

	public float speedSmooth = 5.0f;

	public Transform gemPrefab;


	// directions and distances
	private Vector3 m_directionToPrey;
	public Vector3 directionToPrey { get { return m_directionToPrey; } }

	private float m_distanceToPrey;
	public float distanceToPrey { get { return m_distanceToPrey; } }

	private Vector3 m_directionToTarget;
	public Vector3 directionToTarget { get { return m_directionToTarget; } }
	private float m_distanceToTarget;
	public float distanceToTarget { get { return m_distanceToTarget; } }

	private Vector3 m_directionToPathNode;
	public Vector3 directionToPathNode { get { return m_directionToPathNode; } }

	private float m_distanceToPathNode;
	public float distanceToPathNode { get { return m_distanceToPathNode; } }

	private Vector3 m_targetPosition;
	public Vector3 targetPosition { get { return m_targetPosition; } }

	// rotation
	public float turnSpeed = 1.2f;

	// wandering variables
	public float wanderChanceRate = 5.0f;

	[Range(0.0f, 1.0f)]
	public float wanderChance = 0.3f;
	public float wanderDistance = 20.0f;
	public float wanderRadius = 10.0f;
	public float wanderRate = 0.5f;
	public float wanderSpeed = 8.0f;
	public float wanderTurnAroundThreshold = 3.0f;
	public float wanderArriveTolerance = 0.2f;

	protected float m_nextWander = 0.0f;

	// idle variables
	public float idleChanceRate = 5.0f;

	[Range(0.0f, 1.0f)]
	public float idleChance = 0.3f;

	// pursue variables
	public float pursueSpeed = 80.0f;
	public float playerCheckRate = 1.0f;
	public float targetArriveDistance = 10.0f;

	// attack variables
	public bool attackEnabled = true;
	public int attackDamage = 5;
	public float attackRange = 50.0f;
	public float attackRate = 0.8f;
	public float attackSpeed = 160.0f;

	// hide variables
	public bool hideEnabled = true;
	public float hidingRate = 2.0f;
	public float hideSpeed = 20.0f;

	protected float m_nextHide = 0.0f;

	// hit variables
	public float hitDistance = 25.0f;

	// recover variables
	public float retreatDistance = 40.0f;
	public float retreatSpeed = 160.0f;

	// hit variables
	public float hitSpeed = 20.0f;
	public float hitDuration = 0.2f;
	/// <summary>
	/// Time at which PreparingForAttack picks a new sideways strafe point.
	/// </summary>
	protected float m_nextStrafe = 0.0f;
	/// <summary>
	/// Holds two deadlines in turn: the end of the strafing phase and then the end of the tell.
	/// </summary>
	protected float m_nextAttack = 0.0f;

	// gem drop variables
	public float gemDropChanceTerrain = 0.08f;
	public float gemDropChanceHive = 0.18f;

	private Vector3 m_currentNodePosition = Vector3.zero;
	private int m_currentPathNodeIndex = 0;
	private float m_nextPlayerCheck = 0.0f;
	private float m_checkTime = 0.0f;

	/// <summary>
	/// FixedUpdate uses the movement controller without a null check, so both components must be on
	/// this GameObject.
	/// </summary>
	protected virtual void Awake() {
		m_creatureRB = GetComponent<Rigidbody>();
		m_movementController = GetComponent<AIMovementController>();
	}

	protected virtual void Start() {
		if (!debugLocal) {
			if (World.CurrentWorld != null)
				transform.parent = World.CurrentWorld.transform.Find("Creatures");

			// Non-master clients switch the component off, so Update and FixedUpdate do not run
			// for them, but the public methods can still be called.
			if (!PhotonNetwork.isMasterClient) {
				enabled = false;
				return;
			}
		}

		//Initialize target position to closeby area
		m_targetPosition = transform.position + Random.insideUnitSphere * 200.0f;
		m_targetPosition.y = transform.position.y;

		// All legs start out alive. Leg numbers passed to RemoveLimb count from 1 and line up with
		// this array.
		if (legs != null && legs.Length > 0) {
			m_activeLegs = new bool[legs.Length];
			for (int i = 0; i < m_activeLegs.Length; i++) {
				m_activeLegs[i] = true;
			}
		}

		if (testMode) {
			// Test mode needs scene objects named exactly TestTarget and TestLookAtTarget.
			testTarget = GameObject.Find("TestTarget").transform;
			testLookAtTarget = GameObject.Find("TestLookAtTarget").transform;
			ChangeState(State.Pursue);
		} else if (overrideInitState) {
			// Runs ChangeState again with the state set in the Inspector, so that state's entry
			// setup (speed, timers) still happens.
			ChangeState(state);
		} else {
			ChangeState(State.Idle);
		}

		if (control == null)
			control = AINodeControl.Instance;
		
		Messenger.use.Listen("gameplay", this);
	}
	
	protected virtual void OnCollisionEnter(Collision collision) {

	}

	protected virtual void OnDrawGizmos() {
		if (!debugMode)
			return;

		// Path markers exist only at runtime. The target is drawn as a size-2 sphere and the
		// current node as a size-1 sphere, each with a line from the creature.
		if (Application.isPlaying) {
			// movement
			DrawGizmoHelper(m_targetPosition, 2.0f, new Color(0.0f, 1.0f, 0.0f, 0.5f), new Color(0.0f, 0.0f, 1.0f, 0.5f), Color.magenta, Color.red);
			DrawGizmoHelper(m_currentNodePosition, 1.0f, new Color(1.0f, 0.0f, 1.0f, 0.5f), new Color(0.0f, 0.0f, 1.0f, 0.5f), Color.red, Color.yellow);
		}

		// detection
		switch (state) {
		case State.Idle:
			break;
		case State.Wander:
			DebugExtension.DrawCircle(transform.position + transform.forward * wanderDistance, Vector3.up, Color.blue, wanderRadius);
			break;
		case State.Pursue:
			DebugExtension.DrawCircle(transform.position, Vector3.up, Color.red, attackRange);
			break;
		case State.Attack:
			DebugExtension.DrawCircle(transform.position, Vector3.up, Color.blue, attackRange);
			break;
		case State.Recoil:
			break;
		case State.Evade:
			break;
		}
	}

	protected virtual void Update() {
		if (God.Cheat && acceptDebugHotKeys)
			DebugInput();
	}

	/// <summary>
	/// Order matters here. Movement settings go first, then the distances are recomputed, then the
	/// state handler runs, so each handler sees values from this step.
	/// </summary>
	protected virtual void FixedUpdate() {
		m_movementController.movementSpeed = currentSpeed;
		m_movementController.rotationSpeed = turnSpeed;

		// Only in Pursue does the creature stop targetArriveDistance short of the target (10 by
		// default). Every other state drives to the exact point.
		if (state == State.Pursue)
			m_movementController.arriveDistanceThreshold = targetArriveDistance;
		else
			m_movementController.arriveDistanceThreshold = 0.0f;
	
		InitializeUpdateParameters();
		CreatureStateUpdate();
	}

	private void DrawGizmoHelper(Vector3 destination, float targetGizmoSize, Color normalTargetColor, Color normalLineColor, Color projectedTargetColor, Color projectedLineColor) {
		Gizmos.color = normalTargetColor;
		Gizmos.DrawWireSphere(destination, targetGizmoSize);

		Gizmos.color = normalLineColor;
		Gizmos.DrawLine(transform.position, destination);
	}

	protected virtual void DebugInput() {
		if (Input.GetKeyDown(KeyCode.F9))
			ChangeState(State.Idle);
		else if (Input.GetKeyDown(KeyCode.F10))
			ChangeState(State.Wander);
		else if (Input.GetKeyDown(KeyCode.F11))
			ChangeState(State.Pursue);
	}

	private void InitializeUpdateParameters() {
		if (m_path.Count > 0) {
			// debug
			if (debugMode) {
				for (int i = 0; i < m_path.Count - 1; i++) {
					Debug.DrawLine(m_path[i], m_path[i + 1], Color.white, 0.01f);
				}
			}

			// get next node position
			if (m_currentPathNodeIndex < m_path.Count) {
				m_currentNodePosition = m_path[m_currentPathNodeIndex];

				// if creature is within node proximity, set next node for pursuit
				if (Vector3.Distance(transform.position, m_currentNodePosition) < nodeDistanceThreshold) {
					m_currentPathNodeIndex++;
				}
			}

			IOAS.nextPosition = m_currentNodePosition;

			// update the directions and distances between the creature and the path node
			Vector3 directionToPathNode = m_currentNodePosition - transform.position;
			m_directionToPathNode = directionToPathNode.normalized;
			m_distanceToPathNode = directionToPathNode.magnitude;
		} else {
			m_directionToPathNode = Vector3.zero;
			m_distanceToPathNode = 0.0f;
		}

		// set/get target position
		Vector3 testProjectTarget = Vector3.zero;
		Vector3 testDirectionTarget = Vector3.zero;
		if (testMode) {
			// Removes the look-at target's offset along the creature's up axis, so height
			// differences do not change the facing direction or the distance.
			testProjectTarget = testLookAtTarget.position - Vector3.Project(testLookAtTarget.position - transform.position, transform.up);

			testDirectionTarget = testProjectTarget - transform.position;
			m_directionToPrey = testDirectionTarget.normalized;
			m_distanceToPrey = testDirectionTarget.magnitude;
		} else if (prey != null) {
			testProjectTarget = ProjectOntoWalkingPlane(prey.transform.position);

			testDirectionTarget = testProjectTarget - transform.position;
			m_directionToPrey = testDirectionTarget.normalized;
			m_distanceToPrey = testDirectionTarget.magnitude;
		} else {
			m_directionToPrey = Vector3.zero;
			m_distanceToPrey = 0.0f;
		}

		// update the directions and distances between the creature and the target
		Vector3 directionToTarget = m_targetPosition - transform.position;
		m_directionToTarget = directionToTarget.normalized;
		m_distanceToTarget = directionToTarget.magnitude;
	}

	private void CreatureStateUpdate() {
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
			Evade();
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
		case State.UnderPlayerControl:
			Mounted();
			break;
		}
	}

	/// <summary>
	/// Applies entry actions for the new state. States that set no speed here, such as Evade,
	/// Recoil and Ragdoll, keep the speed from the previous state.
	/// </summary>
	protected virtual void ChangeState(State newState) {
		state = newState;

		switch (state) {
		case State.Idle:
			m_nextWanderChance = Time.time + wanderChanceRate;
			break;
		case State.Wander:
			m_nextIdleChance = Time.time + idleChanceRate;
			currentSpeed = wanderSpeed;
			break;
		case State.Pursue:
			currentSpeed = pursueSpeed;
			break;
		case State.Attack:
			StartPreparingForAttack();
			break;
		case State.Evade:
			FindEvadePosition();
			break;
		case State.Recoil:
			break;
		case State.Hide:
			currentSpeed = hideSpeed;
			break;
		case State.Ragdoll:
			break;
		}
	}

	/// <summary>
	/// Offsets each hiding spot by its hideRadius against the creature-to-prey direction, then
	/// picks the offset point nearest the prey. For example, with spots at 30 and 12 units from the
	/// prey it chooses the second. It returns false only when no spots are registered.
	/// </summary>
	private bool SetHideLocation() {
		if (m_hidingSpots.Count <= 0)
			return false;

		m_nextHide = Time.time + hidingRate;

		List<Vector3> tempHidingSpotPositions = new List<Vector3>();
		for (int i = 0; i < m_hidingSpots.Count; i++) {
			tempHidingSpotPositions.Add(m_hidingSpots[i].transform.position - m_directionToPrey * m_hidingSpots[i].hideRadius);
		}

		Vector3 pursueTarget = testMode ? testTarget.position : prey.transform.position;
		float closestDistance = Vector3.Distance(pursueTarget, tempHidingSpotPositions[0]);
		int closestHidePosition = 0;
		for (int i = 1; i < tempHidingSpotPositions.Count; i++) {
			float temp = Vector3.Distance(pursueTarget, tempHidingSpotPositions[i]);
			if (temp < closestDistance) {
				closestDistance = temp;
				closestHidePosition = i;
			}
		}

		m_targetPosition = tempHidingSpotPositions[closestHidePosition];
		GetPositionNodePath();

		return true;
	}

	/// <summary>
	/// Refreshes the target to the prey's current position once per playerCheckRate seconds and
	/// rebuilds the path.
	/// </summary>
	private void PlayerCheck() {
		m_nextPlayerCheck = Time.time + playerCheckRate;

		//Update player position
		if (prey != null) {
			m_targetPosition = prey.transform.position;
			GetPositionNodePath();
		}
	}

	/// <summary>
	/// Picks a random point on a sphere of wanderRadius centred wanderDistance ahead. With the
	/// defaults that is 20 ahead and ±10, so 10 to 30 units away before the wall projection.
	/// </summary>
	private void SetNewWanderTarget() {
		m_nextWander = Time.time + wanderRate;

		Vector3 wanderSphere = transform.position + (transform.forward * wanderDistance) + Random.onUnitSphere * wanderRadius;
		wanderSphere = movementController.ProjectTargetOffWall(wanderSphere);
		float f = Vector3.Distance(wanderSphere, transform.position);

		// invert the targeted wander position if it is too close to the creature
		if (f < wanderTurnAroundThreshold) {
			wanderSphere = transform.position + (-transform.forward * wanderDistance) + Random.onUnitSphere * wanderRadius;
			wanderSphere = movementController.ProjectTargetOffWall(wanderSphere);
		}

		m_targetPosition = wanderSphere;
		GetPositionNodePath();
	}

	/// <summary>
	/// Targets a point 20 units directly away from the prey and holds it for one second. With no
	/// prey, m_directionToPrey is zero, so the target is the creature's own position.
	/// </summary>
	private void FindEvadePosition() {
		m_nextPlayerCheck = Time.time + 1.0f;
		m_targetPosition = transform.position - m_directionToPrey * 20.0f;
	}

	/// <summary>
	/// Without a node control, the path is a straight line of two points, from here to the target.
	/// In both cases steering restarts at index 1.
	/// </summary>
	private void GetPositionNodePath() {
		if (control != null)
			m_path = control.GetPathToTarget(transform.position, m_targetPosition, IOAS);
		else {
			m_path.Clear();
			m_path.Add(transform.position);
			m_path.Add(m_targetPosition);
		}

		m_currentPathNodeIndex = 1;
	}

	protected virtual void ActivateRagdoll() {
		movementController.enabled = false;
	}

	/// <summary>
	/// Removes the component along the creature's up axis. For example, with the creature at the
	/// origin and up (0,1,0), the point (5,3,2) becomes (5,0,2).
	/// </summary>
	protected virtual Vector3 ProjectOntoWalkingPlane(Vector3 point) {
		return point - Vector3.Project(point - transform.position, transform.up);
	}

	// idle state of AI
	protected void StopAndIdle() {
		m_targetPosition = transform.position;
		GetPositionNodePath();
		ChangeState(State.Idle);
	}

	/// <summary>
	/// Keeps feeding the path to the movement controller so any leftover motion finishes. It rolls
	/// for wandering every wanderChanceRate seconds; with the defaults that is a 30% chance every 5
	/// seconds.
	/// </summary>
	protected virtual void Idle() {
		m_movementController.MoveToTarget(m_directionToPathNode, m_distanceToTarget);
		m_movementController.RotateToTarget(m_directionToPathNode, m_distanceToPathNode);

		// chance to change state when the timer passes the cooldown
		if (Time.time > m_nextWanderChance) {
			// if chance hits, switch to wander mode
			if (Random.value < wanderChance) {
				ChangeState(State.Wander);
			} else {
				m_nextWanderChance = Time.time + wanderChanceRate;
			}
		}
	}

	/// <summary>
	/// Picks a new target every wanderRate seconds (0.5 by default). With wanderOnArrive, it also
	/// picks one on arrival within wanderArriveTolerance.
	/// </summary>
	protected virtual void Wander() {
		// if the creature is close to the target position, choose another random position
		if (Time.time > m_nextWander || (wanderOnArrive && m_movementController.HasArrived(m_distanceToTarget, wanderArriveTolerance))) {
			SetNewWanderTarget();
		}

		m_movementController.MoveToTarget(m_directionToPathNode, m_distanceToTarget);
		m_movementController.RotateToTarget(m_directionToPathNode, m_distanceToPathNode);
		
		// chance to change state when the timer passes the cooldown
		if (Time.time > m_nextIdleChance) {
			// if chance hits, switch to idle mode
			if (Random.value < idleChance) {
				ChangeState(State.Idle);
			} else {
				m_nextIdleChance = Time.time + idleChanceRate;
			}
		}
	}

	/// <summary>
	/// Moves along the path while facing the prey. In test mode m_nextPlayerCheck is never pushed
	/// forward, so the target follows testTarget on every step once that time has passed.
	/// </summary>
	protected virtual void Pursue() {
		if (testMode) {
			if (Time.time > m_nextPlayerCheck) {
				m_targetPosition = testTarget.position;
			}
			
			if (Time.time > m_checkTime) {
				m_checkTime = Time.time + pathCheckInterval;
				GetPositionNodePath();
			}
		} else {
			if (Time.time > m_nextPlayerCheck) {
				PlayerCheck();
			}
			
			// check the node path if possible
			if (Time.time > m_checkTime) {
				m_checkTime = Time.time + pathCheckInterval;
				GetPositionNodePath();
			}
		}

		m_movementController.MoveToTarget(m_directionToPathNode, m_distanceToTarget);
		m_movementController.RotateToTarget(m_directionToPrey, m_distanceToPrey);

		//Check to see if we're in attack range (or within hide radius)
		if (attackEnabled) {
			if (distanceToPrey < attackRange) {
				ChangeState(State.Attack);
			}
		} else if (hideEnabled) {
			if (!m_engagedByPrey || m_isMissingLimb) {
				if (SetHideLocation())
					ChangeState(State.Hide);
			}
		}
	}

	/// <summary>
	/// The sub-states cycle as follows: preparing, tell, attacking, recovering, delay, and back to
	/// preparing.
	/// </summary>
	protected virtual void Attack() {
		switch (attackState) {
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

	protected virtual void Evade() {
		if (Time.time > m_nextPlayerCheck) {
			FindEvadePosition();
		}

		if (Time.time > m_checkTime) {
			m_checkTime = Time.time + pathCheckInterval;
			GetPositionNodePath();
		}

		m_movementController.MoveToTarget(m_directionToPathNode, m_distanceToTarget);
		m_movementController.RotateToTarget(m_directionToPrey, m_distanceToPrey);
	}

	protected virtual void Hide() {
		if (Time.time > m_nextHide) {
			if (!SetHideLocation())
				ChangeState(State.Pursue);
		}

		m_movementController.MoveToTarget(m_directionToPathNode, m_distanceToTarget);
		m_movementController.RotateToTarget(m_directionToPrey, m_distanceToPrey);
	}

	protected virtual void Recoil() {
		ChangeState(State.Pursue);
	}

	protected virtual void Ragdoll() {

	}

	protected virtual void Mounted() {

	}

	/// <summary>
	/// Strafes until m_nextAttack and then starts the tell. If the current target position lies
	/// beyond 1.2 × attackRange (60 with the defaults), it falls back to Pursue.
	/// </summary>
	protected virtual void PreparingForAttack() {
		if (Time.time > m_nextAttack) {
			StartTell();
		} else {
			if (Time.time >= m_nextStrafe) {
				SetStrafeTarget();
			}

			m_movementController.MoveToTarget(m_directionToPathNode, m_distanceToTarget);
			m_movementController.RotateToTarget(m_directionToPrey, m_distanceToPrey);

			if (m_distanceToTarget > attackRange * 1.2f) {
				ChangeState(State.Pursue);
			}
		}
	}

	/// <summary>
	/// Backs away until the 0.65-second tell set in StartTell runs out, then lunges.
	/// </summary>
	protected virtual void Tell() {
		if (Time.time >= m_nextAttack) {
			StartAttack();
		} else {
			m_movementController.MoveToTarget(m_directionToPathNode, m_distanceToTarget);
			m_movementController.RotateToTarget(m_directionToPrey, m_distanceToPrey);
		}
	}

	/// <summary>
	/// The target is the prey position captured in StartAttack and is not refreshed during the
	/// lunge. Within hitDistance, StrikeTarget is broadcast to this object and its children, and
	/// recovery begins.
	/// </summary>
	protected virtual void Attacking() {
		if (m_distanceToTarget < hitDistance) {
			gameObject.BroadcastMessage("StrikeTarget", m_targetPosition);
			StartRecover();
		} else {
			m_movementController.MoveToTarget(m_directionToPathNode, m_distanceToTarget);
			m_movementController.RotateToTarget(m_directionToTarget, m_distanceToTarget);
		}
	}

	/// <summary>
	/// Retreats toward a point 100 units behind the creature until the prey is at least
	/// retreatDistance away (40 by default).
	/// </summary>
	protected virtual void Recovering() {
		m_movementController.MoveToTarget(m_directionToPathNode, m_distanceToTarget);
		m_movementController.RotateToTarget(m_directionToPrey, m_distanceToPrey);

		if (m_distanceToPrey >= retreatDistance) {
			StartDelayAfterAttack();
		}
	}

	/// <summary>
	/// Goes straight back to preparing, so the pause between attacks comes only from the random
	/// m_nextAttack chosen there.
	/// </summary>
	protected virtual void DelayBeforeNextAttack() {
		StartPreparingForAttack();
	}
	
	protected virtual void StartPreparingForAttack() {
		attackState = AttackState.PreparingForAttack;
		currentSpeed = pursueSpeed;
		// The wait is spread evenly around attackRate. For example, 0.8 gives a value between 0.4
		// and 1.2 seconds.
		m_nextAttack = Time.time + Random.Range(attackRate / 2.0f, attackRate + attackRate / 2.0f);
		SetStrafeTarget();
	}

	protected virtual void StartTell() {
		attackState = AttackState.Tell;
		m_nextAttack = Time.time + 0.65f;
		m_targetPosition = transform.position - m_directionToTarget * 2.0f;
		GetPositionNodePath();
	}

	protected virtual void StartAttack() {
		attackState = AttackState.Attacking;
		currentSpeed = attackSpeed;
		m_targetPosition = prey.transform.position;
		GetPositionNodePath();
	}

	protected virtual void StartRecover() {
		attackState = AttackState.Recovering;
		currentSpeed = retreatSpeed;
		m_targetPosition = transform.position - transform.forward * 100.0f;
		GetPositionNodePath();
	}
	
	protected virtual void StartDelayAfterAttack() {
		attackState = AttackState.DelayBeforeNextAttack;
	}

	private void SetStrafeTarget() {
		m_nextStrafe = Time.time + Random.Range(1.0f, 2.0f);
		// The integer Random.Range returns 1 to 19, so -1 raised to it is ±1. Odd values (10 of
		// them) strafe left and even values (9) strafe right, 10 units to the side and 3 units
		// forward.
		m_targetPosition = transform.position + transform.right * 10.0f * Mathf.Pow(-1, UnityEngine.Random.Range(1, 20)) + transform.forward * 3.0f;
		GetPositionNodePath();
	}

	/// <summary>
	/// Passing engage as false only records the prey and leaves the current state unchanged.
	/// </summary>
	public void AssignPrey(GameObject newPrey, bool engage = true) {
		prey = newPrey;
		if (engage)
			ChangeState(State.Pursue);
	}

	public virtual void SetToHiveAI() {
	}

	public void AddHidingSpot(HidingSpot newHidingSpot) {
		m_hidingSpots.Add(newHidingSpot);
	}

	public void RemoveHidingSpot(HidingSpot oldHidingSpot) {
		m_hidingSpots.Remove(oldHidingSpot);
	}

	/// <summary>
	/// When canDisableTestModeOnShoot is false, damage is ignored in test mode. Otherwise it leaves
	/// test mode, and it retargets only when the creature is not already pursuing or ragdolled.
	/// </summary>
	public void CreatureTookDamageFromPlayer(GameObject playerObj) {
		if (testMode && !canDisableTestModeOnShoot)
			return;

		m_engagedByPrey = true;
		testMode = false;

		if (state != State.Pursue && state != State.Ragdoll)
			AssignPrey(playerObj, !m_isMissingLimb);
	}

	/// <summary>
	/// deadLimb counts from 1, so it must lie between 1 and legs.Length. For example, once two of
	/// four legs are gone, the two left trigger the ragdoll, which happens only once.
	/// </summary>
	public void RemoveLimb(int deadLimb) {
		if (m_activeLegs == null || m_activeLegs.Length <= 0)
			return;

		m_isMissingLimb = true;
		m_activeLegs[deadLimb - 1] = false;

		if (activeLegs <= 2 && state != State.Ragdoll) {
			ChangeState(State.Ragdoll);
			ActivateRagdoll();
		}
	}

	/// <summary>
	/// The receiver reads the entries by position: hit position, normal, heading, then damage.
	/// DontRequireReceiver means a target without TakeDamage raises no error.
	/// </summary>
	public virtual void DamagePlayer(GameObject playerObj, Vector3 hitPosition, Vector3 hitNormal, Vector3 heading) {
		ArrayList entries = new ArrayList();
		entries.Clear();
		entries.Add(hitPosition);
		entries.Add(hitNormal);
		entries.Add(heading);
		entries.Add(attackDamage);
		playerObj.SendMessage("TakeDamage", entries, SendMessageOptions.DontRequireReceiver);
	}
}
