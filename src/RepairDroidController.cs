/*
 * Drives a droid's behaviour as a state machine of idle, wander, follow, flank, repair, mine and
 * patrol, with nested sub-states for wander, repair, mine and patrol. Each fixed update either
 * hands control to an active droid chip or runs the update method of the current state.
 * ChangeState always runs the old state's exit and the new state's enter before the new value is
 * stored. Player menu options call Command methods, which show a popup, lock further commands for
 * a moment and broadcast a SendCommand RPC. Only the owning client's copy applies the command
 * through an Activate method, which then switches state.
 */
using UnityEngine;
using System.Collections.Generic;

public class RepairDroidController : AIBrain, ICustomizable, IInteractable {
	// Droid Waiting For Target: When droid is waiting for a target to repair or mine, they are waiting in a stationary position
	public static RepairDroidController DroidWaitingForTarget;
	// Left and Right Flanking Droids: When droids are flanking the player, they are flanking to the (player's) left and
	//									to the (player's) right. A droid will flank once per position.
	public static RepairDroidController LeftFlankingDroid;
	/// <summary>
	/// Each slot is set locally by CommandFlankLeft or CommandFlankRight and cleared by
	/// ReturnFlankingDroids; interactOptions hides a flank option while its slot is taken.
	/// </summary>
	public static RepairDroidController RightFlankingDroid;
	
	public enum EBehaviourState { IDLE, WANDER, FOLLOW_PLAYER, FLANK_PLAYER, REPAIR_STRUCTURE, MINE_MINERAL, PATROL_AREA };
	/// <summary>
	/// Sub-states: each is read only while eBehaviourState is the matching top-level state, and
	/// each is reset by that state's enter or begin method.
	/// </summary>
	public enum EWanderState { RANDOM_WANDER, RETURN_TO_BASE };
	public enum ERepairState { SEEK_REPAIR_TARGET, MOVE_TO_REPAIR_SITE, REPAIR_AT_SITE, RETURN_FROM_REPAIR_SITE };
	public enum EMineState { SEEK_MINE_TARGET, MINE_MINERAL, DROP_OFF };
	public enum EPatrolState { SEEK_PATROL_TARGET, WANDER_AROUND_PATROL_AREA };
	/// <summary>
	/// Chooses what patrolling scans for once per second: REPAIR looks for damaged structure
	/// fragments, MINE looks for nature fragments, and NONE scans for nothing.
	/// </summary>
	public enum EPatrolObjective { NONE, REPAIR, MINE };

	[Header("Droid State")]
	public EBehaviourState eBehaviourState = EBehaviourState.IDLE;
	public EWanderState eWanderState = EWanderState.RANDOM_WANDER;
	public EPatrolState ePatrolState = EPatrolState.SEEK_PATROL_TARGET;
	public EPatrolObjective ePatrolObjective = EPatrolObjective.NONE; // Use this to test for target types

	public ERepairState eRepairState = ERepairState.SEEK_REPAIR_TARGET;
	public EMineState eMineState = EMineState.SEEK_MINE_TARGET;

	/// <summary>
	/// When true, DroidStateUpdate skips the state machine and only faces the player; it is set
	/// while the player interacts with this droid.
	/// </summary>
	private bool m_stopAndLookAtPlayer = false;

	[Header("Visuals")]
	public Sprite icon;
	public HighlightingSystem.Highlighter highlighter;
	public ParticleSystem[] sparkFX;

	[Header("Audio")]
	public GameObject audioHello;
	public GameObject audioTakeOrder;
	public GameObject audioTakeDamage;
	public GameObject audioFoundTarget;
	public GameObject audioBuildRepair;
	public GameObject audioBuildRepairComplete;
	public GameObject audioLowHealth;

	// Droid State Default Behaviour Properties
	[Header("Idle")]
	public Vector2 ambientIdleDirectionRate = new Vector2(0.2f, 1f);
	/// <summary>
	/// Every wanderChanceRate seconds an idle droid rolls once; with wanderChance 0.3 it starts
	/// wandering on about 30% of rolls.
	/// </summary>
	public float wanderChanceRate = 5f;
	[Range(0, 1)]
	public float wanderChance = 0.3f;
	float m_nextUpdateAmbientDirectionTime;
	Vector3 m_ambientDirection = Vector3.zero;
	float m_nextWanderChance;
	float m_nextIdleChance;

	[Header("Wander")]
	public float wanderMovementSpeed = 2f;
	public float wanderTurnSpeed = 5f;
	public float wanderDistance = 20f;
	public float wanderRadius = 10f;
	public float wanderRate = 0.5f;
	public float idleChanceRate = 5f;
	[Range(0, 1)]
	public float idleChance = 0.3f;
	/// <summary>
	/// Distance from m_basePosition beyond which a wandering droid turns back; it is checked only
	/// every wanderThresholdCheckRate seconds, not every update.
	/// </summary>
	public float wanderThresholdFromBase = 150f;
	public float wanderThresholdCheckRate = 2f;
	public float patrolThresholdCheckRate = 0.5f;
	float m_nextWanderTime;
	float m_nextWanderDistanceCheck;
	/// <summary>
	/// Set in Start and again by ActivateStayCommand, so "stay" moves the point the droid wanders
	/// around.
	/// </summary>
	Vector3 m_basePosition;

	[Header("Interaction")]
	public float interactThreshold = 4f;

	[Header("Follow Player")]
	public float followPlayerMovementSpeed = 3f;
	public float followPlayerTurnSpeed = 5f;
	public float followDistance = 4f;
	Vector3 m_followPosition = Vector3.zero;
	/// <summary>
	/// Hysteresis flag for following: once true, the droid arrives at a fixed m_followPosition and
	/// stops refreshing its path until the player moves out of range again.
	/// </summary>
	bool m_arrivingAtFollowPosition = false;

	[Header("Flank Player")]
	public Vector2 flankMovementSpeed = new Vector2(5f, 8f);
	public float flankTurnSpeed = 5f;
	public float flankArriveDistance = 3f;
	public float flankPredictionMultiplier = 0.2f; // % multiplier for next predicted position
	public float flankUpdateRate = 0.2f; // In seconds
	public FlankPosition eFlankPosition = FlankPosition.LEFT;
	Vector3 m_flankTarget = Vector3.zero;
	Vector3 m_flankPredictionOffset = Vector3.zero;
	float m_nextFlankUpdateTime;

	GameObject m_playerTarget;

	[Header("Repair Structure")]
	public float repairStructureMovementSpeed = 2.5f;
	public float repairStructureTurnSpeed = 5f;
	public float moveToRepairSiteTime = 1f;
	public float repairSiteTurnSpeed = 5f;
	public float distanceFromRepairSite = 1f;
	/// <summary>
	/// Bounds, in seconds, of the random time spent at one repair spot before the droid moves to
	/// another spot on the same fragment.
	/// </summary>
	public Vector2 repairSiteChangeRate = new Vector2(3f, 6f);
	public float repairRate = 1f;
	public float repairAmount = 1f;

	Vector3 m_repairStartPosition = Vector3.zero;
	Vector3 m_repairSitePosition = Vector3.zero;
	float m_startRepairMoveTime;
	float m_moveToNextRepairSiteTime;
	float m_nextRepairTime;

	// Target
	StructureFragment m_repairTarget = null;
	/// <summary>
	/// Index of the current spot on m_repairTarget; -1 means no spot was chosen yet and is passed
	/// to GetRandomIndex as the previous index.
	/// </summary>
	int m_repairIdx;

	[Header("Mine Mineral")]
	public float mineMineralMovementSpeed = 2.5f;
	public float mineMineralTurnSpeed = 5f;
	public float mineDistance = 1f;
	public float mineRate = 1f;
	public int mineralCapacity = 12;

	// Target
	NatureObject m_mineTarget = null;
	/// <summary>
	/// Mined items held by the droid until drop-off; their summed amounts are compared with
	/// mineralCapacity.
	/// </summary>
	List<ItemPair> m_mineralsCollected = new List<ItemPair>();

	// Depository
	ObjectInventory m_depositoryTarget = null;

	float m_nextDestroyFragmentTime;

	public float scanRadius = 16f;
	public float seekInitialPatrolTargetMovementSpeed = 3f;
	public float seekInitialPatrolTargetTurnSpeed = 5f;
	public float patrolMovementSpeed = 2f;
	public float patrolTurnSpeed = 5f;
	[Header("Patrol Area")]
	public LayerMask repairLayerMask;
	public LayerMask mineLayerMask;

	Vector3 m_patrolPosition = Vector3.zero;
	float m_patrolRadius;

	/// <summary>
	/// Time after which UpdateTestForTarget may scan again.
	/// </summary>
	float nextScanForTarget { get; set; }

	// Droid
	DroidHealth m_droidHealth;
	/// <summary>
	/// Looks up the DroidHealth component on first use and caches it for later reads.
	/// </summary>
	public DroidHealth health {
		get {
			if(m_droidHealth == null) {
				m_droidHealth = GetComponent<DroidHealth>();
			}
			return m_droidHealth;
		}
	}
		
	Rigidbody m_rigidbody;

	public int primaryColor { get; set; }
	public int secondaryColor { get; set; }
	public int detailColor { get; set; }

	/// <summary>
	/// Paired with m_delayCommandsTime: after a command the flag stays false for 2 seconds, which
	/// gives the RPC time to reach the owner and change state.
	/// </summary>
	bool m_canReceiveCommands = true; // Use as a wait, even if droids can't mine/collect
	float m_delayCommandsTime; // Use this to time updates after a command is sent but receiving from photonView is slower


	// FX Spark
	void SetSparkFXActive(bool value) {
		if(value) {
			foreach(ParticleSystem fx in sparkFX) {
				fx.Play();
			}
		} else {
			foreach(ParticleSystem fx in sparkFX) {
				fx.Stop();
			}
		}
	}

	// Droid Chips
	DroidChip activeDroidChip;
	public bool hasActiveDroidChip {	
		get {
			return activeDroidChip != null;
		}
	}

	/// <summary>
	/// Only one chip can hold the droid: the first caller gets steeringBehaviours to steer with,
	/// and any later caller gets null until DeactivateDroidChip releases the slot.
	/// </summary>
	public SteeringBehaviours ActivateDroidChip(DroidChip newChip) {
		if(!hasActiveDroidChip) {
			activeDroidChip = newChip;
			return steeringBehaviours;
		} else {
			return null;
		}
	}

	/// <summary>
	/// Only the chip that holds the slot can release it; passing any other chip changes nothing.
	/// </summary>
	public void DeactivateDroidChip(DroidChip chip) {
		if(IsActiveChip(chip)) {
			activeDroidChip = null;
		}
	}

	public bool IsActiveChip(DroidChip chip) {
		if(!hasActiveDroidChip) {
			return false;
		} else {
			return (activeDroidChip == chip);
		}
	}

	protected override void Awake() {
		base.Awake();
		m_rigidbody = GetComponent<Rigidbody>();
		// Sparks start off so they show only once a repair or mining step turns them on.
		SetSparkFXActive(false);
	}

	void Start() {
		// The base position is read after reparenting, so it is the droid's world position where
		// it first starts.
		transform.parent = World.DroidParent;
		m_basePosition = transform.position;
		ChangeState(EBehaviourState.IDLE);
	}

	void OnEnable() {
		// Every enable restarts idle, which runs the exit method of whatever state was stored
		// before.
		ChangeState(EBehaviourState.IDLE);
	}

	public UnityEngine.GameObject messageObject {
		get {
			return gameObject;
		}
	}
	
	/// <summary>
	/// Returns null while flanking, so no menu is offered then. Outside tool mode it lists movement
	/// and work orders, and the mine order appears only if the local avatar owns a depository; in
	/// tool mode it lists inventory, customisation and nickname.
	/// </summary>
	public List<MenuOption> interactOptions {
		get {
			if(eBehaviourState == EBehaviourState.FLANK_PLAYER) {
				return null; // Don't show Flank Player options since they are actively doing something
			}
			List<MenuOption> menuOptions = new List<MenuOption>();
			if(!PlayerTargetHUDDisplay.Me.toolMode) {
				menuOptions.Add(new MenuOption("Stay", "CommandStay"));
				menuOptions.Add(new MenuOption("Follow", "CommandFollow"));
				if(LeftFlankingDroid == null) {
					menuOptions.Add(new MenuOption("Flank Left", "CommandFlankLeft"));
				}
				if(RightFlankingDroid == null) {
					menuOptions.Add(new MenuOption("Flank Right", "CommandFlankRight"));
				}
				menuOptions.Add(new MenuOption("Patrol & Repair", "CommandWaitForRepairTarget"));
				if(doesPlayerOwnDepository) {
					menuOptions.Add(new MenuOption("Patrol & Mine", "CommandWaitForMineTarget"));
				}
			} else {
				menuOptions.Add(new MenuOption("Open Inventory", "OpenInventory"));
				menuOptions.Add(new MenuOption("Customize", "Customize"));
				menuOptions.Add(new MenuOption("Nickname", "ChangeNickname"));
			}
			return menuOptions;
		}
	}

	/// <summary>
	/// Scans every ObjectInventory under World.UtilityParent on each read and returns true at the
	/// first one whose StructureObject is owned by the local avatar; with none found it returns
	/// false.
	/// </summary>
	private bool doesPlayerOwnDepository {
		get {
			ObjectInventory[] depositoriesAvailable = World.UtilityParent.GetComponentsInChildren<ObjectInventory>();
			if(depositoriesAvailable.Length > 0) {
				foreach(ObjectInventory depository in depositoriesAvailable) {
					if(depository.GetComponent<StructureObject>().IsOwnedByAvatar(UserStats.AvatarID)) {
						return true;
					}
				}
			}
			return false;
		}
	}

	public float interactDistance {
		get {
			return interactThreshold;
		}
	}

	public bool hudHideOnInteract {
		get {
			return false;
		}
	}

	/// <summary>
	/// Reading re-opens the lock once more than 2 seconds have passed since it was set, so a
	/// command at time 10 blocks until just after 12. Even when unlocked, it returns false while
	/// the droid is repairing, mining or flanking. Setting false records the current time as the
	/// start of the lock.
	/// </summary>
	public bool canReceiveCommands {
		get {
			if(!m_canReceiveCommands) {
				m_canReceiveCommands = Time.time > m_delayCommandsTime + 2f;
			}
			return m_canReceiveCommands && 
					(eBehaviourState != EBehaviourState.REPAIR_STRUCTURE && eBehaviourState != EBehaviourState.MINE_MINERAL && eBehaviourState != EBehaviourState.FLANK_PLAYER);
		}
		set {
			if(!value) {
				m_delayCommandsTime = Time.time;
			}
			m_canReceiveCommands = value;
		}
	}

	/// <summary>
	/// Draws only while the game runs and drawDebugGizmos is set: a circle at the wander target
	/// area in WANDER, or around the flank target in FLANK_PLAYER.
	/// </summary>
	void OnDrawGizmos() {
		if(!Application.isPlaying) {
			return;
		}
		if(drawDebugGizmos) {
			switch(eBehaviourState) {
				case EBehaviourState.IDLE:
					break;
				case EBehaviourState.WANDER:
					DebugExtension.DrawCircle(transform.position + transform.forward * wanderDistance, Vector3.up, Color.blue, wanderRadius);
					break;
				case EBehaviourState.FOLLOW_PLAYER:
					break;
				case EBehaviourState.FLANK_PLAYER:
					DebugExtension.DrawCircle(m_flankTarget, Vector3.up, Color.blue, arriveDistance);
					break;
				case EBehaviourState.REPAIR_STRUCTURE:
					break;
				case EBehaviourState.MINE_MINERAL:
					break;
				case EBehaviourState.PATROL_AREA:
					break;
			}
		}
	}

	/// <summary>
	/// An active chip replaces the whole state machine for this update; the state fields stay as
	/// they are until the chip is released.
	/// </summary>
	protected override void BrainFixedUpdate() {
		if(hasActiveDroidChip) {
			activeDroidChip.ChipFixedUpdate();
		} else {
			DroidStateUpdate();
		}
	}

	void DroidStateUpdate() {
		// Interaction and waiting for a target both pause the current state without leaving it, so
		// its timers and targets remain and resume afterwards.
		if(m_stopAndLookAtPlayer || this == DroidWaitingForTarget) {
			UpdateLookAtPlayer();
			return;
		}
		switch(eBehaviourState) {
			case EBehaviourState.IDLE:
				UpdateIdleState();
				break;
			case EBehaviourState.WANDER:
				UpdateWanderState();
				break;
			case EBehaviourState.FOLLOW_PLAYER:
				UpdateFollowPlayerState();
				break;
			case EBehaviourState.FLANK_PLAYER:
				UpdateFlankPlayerState();
				break;
			case EBehaviourState.REPAIR_STRUCTURE:
				UpdateRepairStructureState();
				break;
			case EBehaviourState.MINE_MINERAL:
				UpdateMineMineralState();
				break;
			case EBehaviourState.PATROL_AREA:
				UpdatePatrolAreaState();
				break;
		}
	}

	/// <summary>
	/// The enter method runs while eBehaviourState still holds the old state, which is why it
	/// receives that state as an argument. Calling this with the current state runs its exit and
	/// enter again, which restarts it; SetRepairTarget and OnDeactivateInteraction rely on that.
	/// </summary>
	void ChangeState(EBehaviourState newState) {
		switch(eBehaviourState) {
			case EBehaviourState.IDLE:
				ExitIdleState();
				break;
			case EBehaviourState.WANDER:
				ExitWanderState();
				break;
			case EBehaviourState.FOLLOW_PLAYER:
				ExitFollowPlayerState();
				break;
			case EBehaviourState.FLANK_PLAYER:
				ExitFlankPlayerState();
				break;
			case EBehaviourState.REPAIR_STRUCTURE:
				ExitRepairStructureState();
				break;
			case EBehaviourState.MINE_MINERAL:
				ExitMineMineralState();
				break;
			case EBehaviourState.PATROL_AREA:
				ExitPatrolAreaState();
				break;
		}
		switch(newState) {
			case EBehaviourState.IDLE:
				EnterIdleState(eBehaviourState);
				break;
			case EBehaviourState.WANDER:
				EnterWanderState(eBehaviourState);
				break;
			case EBehaviourState.FOLLOW_PLAYER:
				EnterFollowPlayerState(eBehaviourState);
				break;
			case EBehaviourState.FLANK_PLAYER:
				EnterFlankPlayerState(eBehaviourState);
				break;
			case EBehaviourState.REPAIR_STRUCTURE:
				EnterRepairStructureState(eBehaviourState);
				break;
			case EBehaviourState.MINE_MINERAL:
				EnterMineMineralState(eBehaviourState);
				break;
			case EBehaviourState.PATROL_AREA:
				EnterPatrolAreaState(eBehaviourState);
				break;
		}
		eBehaviourState = newState;
	}

	void EnterIdleState(EBehaviourState transitionState) {
		// The first wander roll happens wanderChanceRate seconds after entering idle, not at once.
		m_nextWanderChance = Time.time+wanderChanceRate;
		UpdateAmbientDirection(transform.forward, Mathf.PI);
	}

	void UpdateIdleState() {
		// Faces a point 10 units along the ambient direction, so the droid only turns in place
		// while idle.
		steeringBehaviours.RotateToTarget(this, transform.position + m_ambientDirection * 10f);
		if(Time.time > m_nextUpdateAmbientDirectionTime) {
			UpdateAmbientDirection(transform.forward, Mathf.PI);
		}
		if(Time.time > m_nextWanderChance) {
			if(Random.value < wanderChance) {
				ChangeState(EBehaviourState.WANDER);
			} else {
				m_nextWanderChance = Time.time+wanderChanceRate;
			}
		}
	}

	/// <summary>
	/// Schedules the next change after a random delay within ambientIdleDirectionRate, then turns
	/// fromDirection toward its opposite by a random angle between -maxAngleRad and maxAngleRad to
	/// get the new look direction.
	/// </summary>
	void UpdateAmbientDirection(Vector3 fromDirection, float maxAngleRad) {
		m_nextUpdateAmbientDirectionTime = Time.time + Random.Range(ambientIdleDirectionRate.x, ambientIdleDirectionRate.y);
		m_ambientDirection = Vector3.RotateTowards(fromDirection, -fromDirection, Random.Range(-maxAngleRad, maxAngleRad), 0f);
	}

	void ExitIdleState() {
	}

	// Idle/Wander State
	void EnterWanderState(EBehaviourState transitionState) {
		// Movement speeds are shared by all states, so every enter method writes its own values.
		baseMovement.moveSpeed = wanderMovementSpeed;
		baseMovement.turnSpeed = wanderTurnSpeed;
		BeginRandomWander();
	}

	void UpdateWanderState() {
		switch(eWanderState) {
			case EWanderState.RANDOM_WANDER:
				UpdateRandomWander();
				break;
			case EWanderState.RETURN_TO_BASE:
				UpdateReturnToBase();
				break;
		}
	}

	void BeginRandomWander() {
		eWanderState = EWanderState.RANDOM_WANDER;
		m_nextIdleChance = Time.time+idleChanceRate;
		SetNextWanderTarget(true);
	}

	/// <summary>
	/// Path targets are refreshed on their own schedule, and a new wander point is picked every
	/// wanderRate seconds. The idle roll is skipped on any update where the base-distance check
	/// runs, because the two checks are joined by else-if.
	/// </summary>
	void UpdateRandomWander() {
		if(Time.time > nextUpdateTargetTime) {
			UpdateTarget(targetPosition);
		}
		if(Time.time > m_nextWanderTime) {
			SetNextWanderTarget(true);
		}
		steeringBehaviours.Seek(this, currentNodePosition);

		if(Time.time > m_nextWanderDistanceCheck) {
			m_nextWanderDistanceCheck = Time.time + wanderThresholdCheckRate;
			if(Vector3.Distance(transform.position, m_basePosition) > wanderThresholdFromBase) {
				ReturnToBase();
			}
		} else if(Time.time > m_nextIdleChance) {
			if(Random.value < idleChance) {
				ChangeState(EBehaviourState.IDLE);
			} else {
				m_nextIdleChance = Time.time+idleChanceRate;
			}
		}
	}

	/// <summary>
	/// With forward only, the point lies wanderDistance ahead plus a random offset up to
	/// wanderRadius; with defaults that is 20 units ahead and up to 10 to the side. Otherwise the
	/// heading is first turned by a random angle. The height is flattened to the droid's own, so
	/// the target stays level.
	/// </summary>
	void SetNextWanderTarget(bool useForwardDirectionOnly) {
		m_nextWanderTime = Time.time + wanderRate;
		Vector3 direction = transform.forward;
		if(!useForwardDirectionOnly) {
			direction = Vector3.RotateTowards(transform.forward, -transform.forward, Random.Range(-Mathf.PI, Mathf.PI), 0f);
		}
		Vector3 wanderPosition = transform.position + direction * wanderDistance + Random.onUnitSphere * wanderRadius;
		wanderPosition.y = transform.position.y;
		UpdateTarget(wanderPosition);
	}

	void ReturnToBase() {
		eWanderState = EWanderState.RETURN_TO_BASE;
		UpdateTarget(m_basePosition);
	}

	/// <summary>
	/// Once the droid comes within thresholdBeforeArrive of its base, it resumes random wandering;
	/// it leaves the wander state only by the idle roll in random wander.
	/// </summary>
	void UpdateReturnToBase() {
		if(Time.time > nextUpdateTargetTime) {
			UpdateTarget(m_basePosition);
		}
		steeringBehaviours.Seek(this, currentNodePosition);
		if(Vector3.Distance(transform.position, steeringBehaviours.ProjectOnXZ(targetPosition)) < thresholdBeforeArrive) {
			BeginRandomWander();
		}
	}

	void ExitWanderState() {
	}

	/// <summary>
	/// The 22.5 degree limit keeps the droid looking roughly at the player with a small random
	/// wobble.
	/// </summary>
	void EnterLookAtPlayer() {
		Vector3 direction = steeringBehaviours.ProjectOnXZ(Player.Transform.position) - transform.position;
		UpdateAmbientDirection(direction, 22.5f * Mathf.Deg2Rad);
	}

	void UpdateLookAtPlayer() {
		if(Time.time > m_nextUpdateAmbientDirectionTime) {
			Vector3 direction = steeringBehaviours.ProjectOnXZ(Player.Transform.position) - transform.position;
			UpdateAmbientDirection(direction, 22.5f * Mathf.Deg2Rad);
		}
		steeringBehaviours.RotateToTarget(this, transform.position + m_ambientDirection * 10f);
	}

	// Follow Player State
	void EnterFollowPlayerState(EBehaviourState transitionState) {
		baseMovement.moveSpeed = followPlayerMovementSpeed;
		baseMovement.turnSpeed = followPlayerTurnSpeed;
		Vector3 direction = steeringBehaviours.ProjectOnXZ(Player.Transform.position) - transform.position;
		UpdateAmbientDirection(direction, 22.5f * Mathf.Deg2Rad);
		
		m_arrivingAtFollowPosition = false;
	}

	/// <summary>
	/// The path to the player is refreshed only while the droid is not yet arriving. Distance is
	/// taken before normalising the direction. When the player is within thresholdBeforeArrive plus
	/// followDistance, a stop point is fixed followDistance short of the player along that
	/// direction, and the droid arrives there until the player moves beyond that range again. Both
	/// branches face the ambient direction.
	/// </summary>
	void UpdateFollowPlayerState() {
		if(!m_arrivingAtFollowPosition && Time.time > nextUpdateTargetTime) {
			UpdateTarget(m_playerTarget);
		}

		Vector3 direction = steeringBehaviours.ProjectOnXZ(m_playerTarget.transform.position) - transform.position;
		float distance = direction.magnitude;
		direction.Normalize();
		if(Time.time > m_nextUpdateAmbientDirectionTime) {
			UpdateAmbientDirection(direction, 22.5f * Mathf.Deg2Rad);
		}
		if(distance > thresholdBeforeArrive+followDistance) {
			m_arrivingAtFollowPosition = false;
		} else if(!m_arrivingAtFollowPosition) {
			m_arrivingAtFollowPosition = true;
			m_followPosition = m_playerTarget.transform.position - direction * followDistance;
		}
		if(!m_arrivingAtFollowPosition) {
			steeringBehaviours.Seek(this, currentNodePosition, transform.position + m_ambientDirection * 10f);
		} else {
			steeringBehaviours.Arrive(this, m_followPosition, arriveDistance, transform.position + m_ambientDirection * 10f);
		}
	}

	void ExitFollowPlayerState() {
	}
	
	// Flank Player State
	void EnterFlankPlayerState(EBehaviourState transitionState) {
		// Starts at the lowest flank speed; UpdateFlankSpeed raises it from the next update on.
		baseMovement.moveSpeed = flankMovementSpeed.x;
		baseMovement.turnSpeed = flankTurnSpeed;
		UpdateAmbientDirection(m_playerTarget.transform.forward, 22.5f * Mathf.Deg2Rad);
	}

	/// <summary>
	/// Reads the player's velocity from the Animator when root motion is on, otherwise from the
	/// Rigidbody. Speed is SmoothStep(x, y, speed/10): with the default 5 to 8, a player moving at
	/// 5 gives 6.5. The velocity times flankPredictionMultiplier becomes the lead offset used by
	/// the next flank target.
	/// </summary>
	void UpdateFlankSpeed() {
		Vector3 playerVelocity = Vector3.zero;
		Animator playerAnimator = m_playerTarget.GetComponent<Animator>();
		if(playerAnimator.applyRootMotion) {
			playerVelocity = playerAnimator.velocity;
		} else {
			playerVelocity = m_playerTarget.GetComponent<Rigidbody>().velocity;
		}

		baseMovement.moveSpeed = Mathf.SmoothStep(flankMovementSpeed.x, flankMovementSpeed.y, playerVelocity.magnitude/10f);
		m_flankPredictionOffset = playerVelocity * flankPredictionMultiplier;
	}

	/// <summary>
	/// The flank target is recomputed only every flankUpdateRate seconds, but speed and prediction
	/// change each update. With a direct path the droid arrives straight at the target; otherwise
	/// it follows the path nodes.
	/// </summary>
	void UpdateFlankPlayerState() {
		if(Time.time > nextUpdateTargetTime) {
			UpdateTarget(m_flankTarget);
		}

		if(Time.time > m_nextUpdateAmbientDirectionTime) {
			UpdateAmbientDirection(m_playerTarget.transform.forward, 22.5f * Mathf.Deg2Rad);
		}

		// Update Flank Target & Prediction
		if(Time.time > m_nextFlankUpdateTime) {
			UpdateFlankTarget();
		}

		UpdateFlankSpeed();

		if(hasDirectPathToTarget) {
			steeringBehaviours.Arrive(this, m_flankTarget, flankArriveDistance, transform.position + m_ambientDirection * 10f);
		} else {
			steeringBehaviours.Seek(this, currentNodePosition, transform.position + m_ambientDirection * 10f);
		}
	}

	/// <summary>
	/// The target is the player position plus the prediction offset, then 7 units ahead and 4 to
	/// the player's left or right. For example, a player at the origin facing +z and moving at 5
	/// along z, with multiplier 0.2, gives a left target of (-4, 0, 8). The velocityMultiplier
	/// argument is not read.
	/// </summary>
	void UpdateFlankTarget(float velocityMultiplier = 0f) { // Use the player's last velocity to extrapolate next pos
		m_nextFlankUpdateTime = Time.time + flankUpdateRate;
		m_flankTarget = m_playerTarget.transform.position + m_flankPredictionOffset;

		switch(eFlankPosition) {
			case FlankPosition.LEFT:
				m_flankTarget += m_playerTarget.transform.forward * 7f - m_playerTarget.transform.right*4f;
				break;
			case FlankPosition.RIGHT:
				m_flankTarget += m_playerTarget.transform.forward * 7f + m_playerTarget.transform.right*4f;
				break;
		}
	}

	void ExitFlankPlayerState() {
	}

	// Repair Structure State
	void EnterRepairStructureState(EBehaviourState transitionState) {
		baseMovement.moveSpeed = repairStructureMovementSpeed;
		baseMovement.turnSpeed = repairStructureTurnSpeed;
		BeginSeekingRepairTarget();
	}

	void UpdateRepairStructureState() {
		switch(eRepairState) {
			case ERepairState.SEEK_REPAIR_TARGET:
				UpdateSeekRepairTarget();
				break;
			case ERepairState.MOVE_TO_REPAIR_SITE:
				UpdateMoveToRepairSite();
				break;
			case ERepairState.REPAIR_AT_SITE:
				UpdateRepairAtSite();
				break;
			case ERepairState.RETURN_FROM_REPAIR_SITE:
				UpdateReturnFromRepairSite();
				break;
		}
	}

	/// <summary>
	/// The spot index is reset so the first GetRandomIndex call is made with -1.
	/// </summary>
	void BeginSeekingRepairTarget() {
		eRepairState = ERepairState.SEEK_REPAIR_TARGET;
		m_repairIdx = -1;
	}

	/// <summary>
	/// Moves to the fragment's seek position: seeking while beyond thresholdBeforeArrive, arriving
	/// while beyond thresholdBeforeArriveFinish, then starting the move to a spot on the fragment.
	/// </summary>
	void UpdateSeekRepairTarget() {
		if(Time.time > nextUpdateTargetTime) {
			UpdateTarget(targetPosition);
		}
		float distance = Vector3.Distance(transform.position, steeringBehaviours.ProjectOnXZ(targetPosition));
		if(distance > thresholdBeforeArrive) {
			steeringBehaviours.Seek(this, currentNodePosition);
		} else if(distance > thresholdBeforeArriveFinish) {
			steeringBehaviours.Arrive(this, currentNodePosition, arriveDistance);
		} else {
			BeginMoveToRepairSite();
		}
	}

	/// <summary>
	/// Steering and physics are turned off and the body made kinematic so the droid can be placed
	/// directly on the transform. ExitRepairStructureState turns them back on, so every way out of
	/// this state passes through it.
	/// </summary>
	void BeginMoveToRepairSite() {
		eRepairState = ERepairState.MOVE_TO_REPAIR_SITE;
		steeringBehaviours.Stop(this);
		baseMovement.enabled = false;
		m_rigidbody.useGravity = false;
		m_rigidbody.isKinematic = true;

		m_repairIdx = m_repairTarget.GetRandomIndex(m_repairIdx);
		m_startRepairMoveTime = Time.time;
		m_repairStartPosition = transform.position;
		m_repairSitePosition = m_repairTarget.GetTargetPosition(m_repairIdx);
		SetSparkFXActive(false);
	}

	/// <summary>
	/// The fraction grows with time, so with moveToRepairSiteTime 1 the droid is halfway after 0.5
	/// seconds. It stops distanceFromRepairSite in front of the spot along the fragment's forward.
	/// The turn rate scales with how far the spot lies to the right or left.
	/// </summary>
	void UpdateMoveToRepairSite() {
		float percentMoved = (Time.time - m_startRepairMoveTime) / moveToRepairSiteTime;
		transform.position = Vector3.Slerp(m_repairStartPosition, m_repairSitePosition + m_repairTarget.forward*distanceFromRepairSite, percentMoved);
		// face the repair site 
		float dotDir = Vector3.Dot(transform.right, (m_repairSitePosition-transform.position).normalized);
		transform.Rotate(Vector3.up * dotDir * repairSiteTurnSpeed * Time.deltaTime);
		if(percentMoved >= 1f) {
			BeginRepairAtTarget();
		}
	}

	void BeginRepairAtTarget() {
		eRepairState = ERepairState.REPAIR_AT_SITE;
		// Picks how long to stay at this spot and when the first repair tick happens.
		m_moveToNextRepairSiteTime = Time.time + Random.Range(repairSiteChangeRate.x, repairSiteChangeRate.y);
		m_nextRepairTime = Time.time + repairRate;
		SetSparkFXActive(true);
	}

	/// <summary>
	/// Turns toward the spot; when the forward direction is more than about 37 degrees off (dot
	/// below 0.8) it turns at full rate. A repair tick takes priority, so the move to a new spot
	/// waits for the next update in which no tick is due.
	/// </summary>
	void UpdateRepairAtSite() {
		Vector3 dirToTarget = (m_repairSitePosition-transform.position).normalized;
		float dotDir = Vector3.Dot(transform.right, dirToTarget);
		if(Vector3.Dot(transform.forward, dirToTarget) < 0.8f) {
			dotDir = 1f * Mathf.Sign(dotDir);
		}
		transform.Rotate(Vector3.up * dotDir * repairSiteTurnSpeed * Time.deltaTime);
		if(Time.time > m_nextRepairTime) {
			RepairTarget();
		} else if(Time.time > m_moveToNextRepairSiteTime) {
			BeginMoveToRepairSite();
		}
	}

	/// <summary>
	/// Each tick either heals the fragment by repairAmount, cut to a whole number, or starts the
	/// return once the fragment reports full health.
	/// </summary>
	void RepairTarget() {
		m_nextRepairTime = Time.time + repairRate;
		if(m_repairTarget != null) {
			if(m_repairTarget.hasFullHealth) {
				BeginReturnFromRepairSite();
			} else {
				m_repairTarget.Repair((int)repairAmount);
			}
		}
	}

	void BeginReturnFromRepairSite() {
		eRepairState = ERepairState.RETURN_FROM_REPAIR_SITE;
		m_startRepairMoveTime = Time.time;
		m_repairStartPosition = transform.position;
		SetSparkFXActive(false);
	}

	/// <summary>
	/// Glides back to the seek position stored in targetPosition while turning to match the
	/// fragment's facing. On arrival it frees the fragment, then repairs the next damaged fragment
	/// of the same structure; if there is none, it patrols when an objective is set and idles
	/// otherwise.
	/// </summary>
	void UpdateReturnFromRepairSite() {
		float percentMoved = (Time.time - m_startRepairMoveTime) / moveToRepairSiteTime;
		transform.position = Vector3.Slerp(m_repairStartPosition, targetPosition, percentMoved);
		// face the same rotation as the repaired structure fragment
		float dotDir = Vector3.Dot(transform.right, m_repairTarget.forward);
		if(Vector3.Dot(transform.forward, m_repairTarget.forward) < 0.8f) {
			dotDir = 1f * Mathf.Sign(dotDir);
		}
		transform.Rotate(Vector3.up * dotDir * repairSiteTurnSpeed * Time.deltaTime);
		if(percentMoved >= 1f) {
			m_repairTarget.isBeingFixed = false;
			StructureFragment nextStructureTarget = m_repairTarget.structureObject.GetFirstDamagedFragment();
			if(nextStructureTarget != null) {
				SetRepairTarget(nextStructureTarget);
			} else if(ePatrolObjective != EPatrolObjective.NONE) {
				ChangeState(EBehaviourState.PATROL_AREA);
			} else {
				ChangeState(EBehaviourState.IDLE);
			}
		}
	}

	/// <summary>
	/// Restores the movement and physics that BeginMoveToRepairSite turned off and clears leftover
	/// velocity.
	/// </summary>
	void ExitRepairStructureState() {
		baseMovement.enabled = true;
		m_rigidbody.velocity = Vector3.zero;
		m_rigidbody.useGravity = true;
		m_rigidbody.isKinematic = false;
	}

	// Mine Mineral State
	void EnterMineMineralState(EBehaviourState transitionState) {
		baseMovement.moveSpeed = mineMineralMovementSpeed;
		baseMovement.turnSpeed = mineMineralTurnSpeed;
		BeginSeekingMiningTarget();
	}

	void UpdateMineMineralState() {
		switch(eMineState) {
			case EMineState.SEEK_MINE_TARGET:
				UpdateSeekMiningTarget();
				break;
			case EMineState.MINE_MINERAL:
				UpdateMineMineral();
				break;
			case EMineState.DROP_OFF:
				UpdateDropOff();
				break;
		}
	}

	void BeginSeekingMiningTarget() {
		eMineState = EMineState.SEEK_MINE_TARGET;
	}

	/// <summary>
	/// Same seek and arrive bands as repairing, but each band is widened by mineDistance so the
	/// droid stops that much short of the mineral.
	/// </summary>
	void UpdateSeekMiningTarget() {
		if(Time.time > nextUpdateTargetTime) {
			UpdateTarget(targetPosition);
		}
		float distance = Vector3.Distance(transform.position, steeringBehaviours.ProjectOnXZ(targetPosition));
		if(distance > thresholdBeforeArrive+mineDistance) {
			steeringBehaviours.Seek(this, currentNodePosition);
		} else if(distance > thresholdBeforeArriveFinish+mineDistance) {
			steeringBehaviours.Arrive(this, currentNodePosition, arriveDistance);
		} else {
			BeginMiningMineral();
		}
	}

	void BeginMiningMineral() {
		eMineState = EMineState.MINE_MINERAL;
		m_nextDestroyFragmentTime = Time.time + mineRate;
		SetSparkFXActive(true);
	}

	void UpdateMineMineral() {
		steeringBehaviours.RotateToTarget(this, m_mineTarget.transform.position);
		if(Time.time > m_nextDestroyFragmentTime) {
			MineMineralFragment();
		}
	}

	/// <summary>
	/// Stops if nothing is left to mine. Otherwise it destroys the first living fragment and keeps
	/// what it yields, then heads to drop off when the mineral is used up or the load is full.
	/// </summary>
	void MineMineralFragment() {
		m_nextDestroyFragmentTime = Time.time + mineRate;
		if(m_mineTarget.GetFirstLivingFragment() == null) {
			ReturnAndDropOffMinerals();
			return;
		}
		m_mineralsCollected.Add(m_mineTarget.GetFirstLivingFragment().DroidDestroy());
		if(m_mineTarget.GetFirstLivingFragment() == null || DroidCapacityReached()) {
			ReturnAndDropOffMinerals();
		}
	}

	/// <summary>
	/// Sums the amounts of all held items; for example 5 + 4 + 3 = 12 meets the default capacity of
	/// 12.
	/// </summary>
	bool DroidCapacityReached() {
		int countTotal = 0;
		foreach(ItemPair pair in m_mineralsCollected) {
			countTotal += pair.amount;
		}
		return countTotal >= mineralCapacity;
	}

	/// <summary>
	/// With no owned depository the droid shows a message and goes idle while still holding its
	/// minerals. Otherwise it heads to the seek position of the first StructureFragment under the
	/// depository.
	/// </summary>
	void ReturnAndDropOffMinerals() {
		SetSparkFXActive(false);
		m_depositoryTarget = FindNearestOwnedDepository();
		if(m_depositoryTarget == null) {
			PlayerGUI.Me.SpawnPopupMessage("Droid: Cannot find Depository for drop-off", FXManager.Me.invalidColor);
			ChangeState(EBehaviourState.IDLE);
		} else {
			eMineState = EMineState.DROP_OFF;
			UpdateTarget(m_depositoryTarget.GetComponentInChildren<StructureFragment>().GetSeekTargetPosition());
		}
	}

	/// <summary>
	/// Once within the finish threshold, the droid faces the depository and tries to unload on
	/// every update until it succeeds.
	/// </summary>
	void UpdateDropOff() {
		if(Time.time > nextUpdateTargetTime) {
			UpdateTarget(targetPosition);
		}
		float distance = Vector3.Distance(transform.position, steeringBehaviours.ProjectOnXZ(targetPosition));
		if(distance > thresholdBeforeArrive) {
			steeringBehaviours.Seek(this, currentNodePosition);
		} else if(distance > thresholdBeforeArriveFinish) {
			steeringBehaviours.Arrive(this, currentNodePosition, arriveDistance);
		} else {
			steeringBehaviours.RotateToTarget(this, m_depositoryTarget.transform.position);
			DropOffMineralsWhenReady();
		}
	}

	/// <summary>
	/// Compares squared distances, which is enough to find the nearest. The first owned depository
	/// found sets the starting value. Returns null when there are none or none is owned by the
	/// local avatar.
	/// </summary>
	ObjectInventory FindNearestOwnedDepository() {
		ObjectInventory nearestDepository = null;
		ObjectInventory[] depositoriesAvailable = World.UtilityParent.GetComponentsInChildren<ObjectInventory>();
		if(depositoriesAvailable.Length > 0) {
			float nearestDist = 0f;
			float distToDepo = 0f;
			for(int i = 0; i < depositoriesAvailable.Length; i++) {
				if(depositoriesAvailable[i].GetComponent<StructureObject>().IsOwnedByAvatar(UserStats.AvatarID)) {
					distToDepo = (depositoriesAvailable[i].transform.position - transform.position).sqrMagnitude;
					if(nearestDepository == null || distToDepo < nearestDist) {
						nearestDepository = depositoriesAvailable[i];
						nearestDist = distToDepo;
					}
				}
			}
		}
		return nearestDepository;
	}

	/// <summary>
	/// Waits while the depository is busy. After unloading, it mines the same mineral again if
	/// fragments remain; otherwise it forgets it and goes back to patrolling.
	/// </summary>
	void DropOffMineralsWhenReady() {
		if(m_depositoryTarget.isBusy) {
			return;
		}
		FormatDropOffMessage(m_depositoryTarget.AddInventory(m_mineralsCollected));
		m_mineralsCollected.Clear();
		if(m_mineTarget.GetFirstLivingFragment() != null) {
			SetMiningTarget(m_mineTarget);
		} else {
			m_mineTarget = null;
			ChangeState(EBehaviourState.PATROL_AREA);
		}
	}

	void ExitMineMineralState() {
	}

	/// <summary>
	/// Builds one line listing each amount and item name, then cuts the trailing comma and space
	/// before adding the depository text.
	/// </summary>
	void FormatDropOffMessage(Dictionary<string,int> itemsAdded) {
		string msg = "Droid: Dropped off ";
		foreach(KeyValuePair<string,int> pair in itemsAdded) {
			msg += pair.Value+" "+pair.Key+", ";
		}
		msg = msg.Substring(0, msg.Length-2) + " at Depository";
		PlayerGUI.Me.SpawnPopupMessage(msg);
	}

	// Patrol Area State
	void EnterPatrolAreaState(EBehaviourState transitionState) {
		baseMovement.moveSpeed = seekInitialPatrolTargetMovementSpeed;
		baseMovement.turnSpeed = seekInitialPatrolTargetTurnSpeed;
		SeekPatrolTarget();
	}

	/// <summary>
	/// The target scan runs in both patrol sub-states, so a target can be found on the way to the
	/// patrol area as well as inside it.
	/// </summary>
	void UpdatePatrolAreaState() {
		switch(ePatrolState) {
			case EPatrolState.SEEK_PATROL_TARGET:
				UpdateSeekPatrolTarget();
				break;
			case EPatrolState.WANDER_AROUND_PATROL_AREA:
				UpdateWanderPatrolArea();
				break;
		}
		UpdateTestForTarget();
	}

	void SeekPatrolTarget() {
		ePatrolState = EPatrolState.SEEK_PATROL_TARGET;
		UpdateTarget(m_patrolPosition);
	}

	void UpdateSeekPatrolTarget() {
		if(Time.time > nextUpdateTargetTime) {
			UpdateTarget(m_patrolPosition);
		}
		float distance = Vector3.Distance(transform.position, steeringBehaviours.ProjectOnXZ(targetPosition));
		if(distance > thresholdBeforeArrive) {
			steeringBehaviours.Seek(this, currentNodePosition);
		} else if(distance > thresholdBeforeArriveFinish) {
			steeringBehaviours.Arrive(this, currentNodePosition, arriveDistance);
		} else {
			StartWanderingAroundPatrolArea();
		}
	}

	/// <summary>
	/// The first wander point uses a random heading; later ones follow the current forward.
	/// </summary>
	void StartWanderingAroundPatrolArea() {
		ePatrolState = EPatrolState.WANDER_AROUND_PATROL_AREA;
		baseMovement.moveSpeed = patrolMovementSpeed;
		baseMovement.turnSpeed = patrolTurnSpeed;
		SetNextWanderTarget(false);
	}

	void UpdateWanderPatrolArea() {
		if(Time.time > nextUpdateTargetTime) {
			UpdateTarget(targetPosition);
		}
		if(Time.time > m_nextWanderTime) {
			SetNextWanderTarget(true);
		}
		steeringBehaviours.Seek(this, currentNodePosition);
		// Leaving the circle of m_patrolRadius around m_patrolPosition sends the droid back to
		// seek its centre.
		if(Vector3.Distance(transform.position, m_patrolPosition) > m_patrolRadius) {
			SeekPatrolTarget();
		}
	}

	void UpdateTestForTarget() {
		// Scans at most once per second; with objective NONE nothing is scanned.
		if(Time.time < nextScanForTarget) {
			return;
		}
		nextScanForTarget = Time.time + 1f;
		switch(ePatrolObjective) {
			case EPatrolObjective.MINE:
				TestForMineTarget();
				break;
			case EPatrolObjective.REPAIR:
				TestForRepairTarget();
				break;
		}
	}

	/// <summary>
	/// Overlaps colliders on repairLayerMask within scanRadius. It takes the first damaged fragment
	/// hit or, failing that, the first damaged fragment of that fragment's structure. The first
	/// match ends the scan.
	/// </summary>
	void TestForRepairTarget() {
		Collider[] structuresNearby = Physics.OverlapSphere(transform.position, scanRadius, repairLayerMask);
		if(structuresNearby == null || structuresNearby.Length <= 0) {
			return;
		}
		foreach(Collider collider in structuresNearby) {
			StructureFragment fragment = collider.GetComponent<StructureFragment>();
			if(fragment != null) {
				if(fragment.isDamaged) {
					SetRepairTarget(fragment);
					return;
				} else {
					fragment = fragment.structureObject.GetFirstDamagedFragment();
					if(fragment != null) {
						SetRepairTarget(fragment);
						return;
					}
				}
			}
		}
	}

	/// <summary>
	/// Takes the nature object of the first collider on mineLayerMask that carries a NatureFragment
	/// and starts mining it.
	/// </summary>
	void TestForMineTarget() {
		Collider[] spawnersNearby = Physics.OverlapSphere(transform.position, scanRadius, mineLayerMask);
		if(spawnersNearby == null || spawnersNearby.Length <= 0) {
			return;
		}
		foreach(Collider collider in spawnersNearby) {
			NatureFragment fragment = collider.GetComponent<NatureFragment>();
			if(fragment != null) {
				SetMiningTarget(fragment.natureObject);
				return;
			}
		}
	}

	void ExitPatrolAreaState() {
	}


	// Set Tagets
	public void SetRepairTarget(StructureFragment newRepairTarget) {
		// Marks the fragment as being fixed and sets the path target before changing state.
		// Because this runs from within repair too, the state is left and entered again, which
		// resets the repair sub-state.
		m_repairTarget = newRepairTarget;
		m_repairTarget.isBeingFixed = true;
		UpdateTarget(m_repairTarget.GetSeekTargetPosition());
		ChangeState(EBehaviourState.REPAIR_STRUCTURE);

		audioFoundTarget.SendMessage("PlayRandom", SendMessageOptions.DontRequireReceiver);
	}

	public void SetMiningTarget(NatureObject newMiningTarget) {
		m_mineTarget = newMiningTarget;
		UpdateTarget(m_mineTarget.gameObject);
		ChangeState(EBehaviourState.MINE_MINERAL);

		audioFoundTarget.SendMessage("PlayRandom", SendMessageOptions.DontRequireReceiver);
	}

	void SetFollowTarget(GameObject newTarget) {
		m_playerTarget = newTarget;
		UpdateTarget(m_playerTarget);
		ChangeState(EBehaviourState.FOLLOW_PLAYER);
	}

	/// <summary>
	/// The flank target is computed before the state change so the first path request already
	/// points to a flank spot.
	/// </summary>
	void SetFlankTarget(GameObject newTarget, FlankPosition flankPosition) {
		eFlankPosition = flankPosition;
		m_playerTarget = newTarget;
		UpdateFlankTarget();
		UpdateTarget(m_flankTarget);
		ChangeState(EBehaviourState.FLANK_PLAYER);
	}

	/// <summary>
	/// Position and radius are stored first because entering the patrol state at once seeks
	/// m_patrolPosition.
	/// </summary>
	void SetPatrolTargetPosition(Vector3 newPatrolPosition, float newPatrolRadius) {
		m_patrolPosition = newPatrolPosition;
		m_patrolRadius = newPatrolRadius;
		ChangeState(EBehaviourState.PATROL_AREA);
	}

	// Menu Async Commands - Droid commands are always received before sending out to update AI, but update AI immediately per local

	void ReceivedCommand() {
		canReceiveCommands = false;
		audioTakeOrder.SendMessage("PlayRandom", SendMessageOptions.DontRequireReceiver);	
	}

	public void CommandStay() {
		if(printDebugMessages) {
			print(name+": Received Command Stay");
		}
		PlayerGUI.Me.SpawnPopupMessage(health.droidName+" Received Command Stay");
		ReceivedCommand();
		// The RPC carries the local player's view ID; SendCommand uses it to find which player to
		// act on.
		photonView.RPC("SendCommand", PhotonTargets.All, "stay", PlayerControl.Me.photonView.viewID, Vector3.zero, 0f);
	}

	public void CommandFollow() {
		if(printDebugMessages) {
			print(name+": Received Command Follow");
		}
		PlayerGUI.Me.SpawnPopupMessage(health.droidName+" Received Command Follow");
		ReceivedCommand();
		photonView.RPC("SendCommand", PhotonTargets.All, "follow", PlayerControl.Me.photonView.viewID, Vector3.zero, 0f);
	}

	public void CommandFlankLeft() {
		// The slot is claimed before the RPC, so the menu stops offering this side at once.
		LeftFlankingDroid = this;
		PlayerGUI.Me.SpawnPopupMessage(health.droidName+" Received Command Flank Left");
		ReceivedCommand();
		photonView.RPC("SendCommand", PhotonTargets.All, "flankLeft", PlayerControl.Me.photonView.viewID, Vector3.zero, 0f);
	}

	public void CommandFlankRight() {
		RightFlankingDroid = this;
		PlayerGUI.Me.SpawnPopupMessage(health.droidName+" Received Command Flank Right");
		ReceivedCommand();
		photonView.RPC("SendCommand", PhotonTargets.All, "flankRight", PlayerControl.Me.photonView.viewID, Vector3.zero, 0f);
	}

	/// <summary>
	/// Orders both flanking droids to follow and then empties both slots, so the flank options
	/// reappear.
	/// </summary>
	public static void ReturnFlankingDroids() {
		if(LeftFlankingDroid != null) {
			LeftFlankingDroid.CommandFollow();
		}
		if(RightFlankingDroid != null) {
			RightFlankingDroid.CommandFollow();
		}
		LeftFlankingDroid = null;
		RightFlankingDroid = null;
	}

	public void CommandWaitForRepairTarget() {
		// The order goes ahead only if PlayerControl accepts putting this droid into waiting;
		// otherwise nothing changes.
		if(!PlayerControl.Me.CommandDroidToWaitForTarget()) {
			return;
		}
		DroidWaitingForTarget = this;
		ePatrolObjective = EPatrolObjective.REPAIR;
		PlayerGUI.Me.SpawnPopupMessage(health.droidName+" Received Command Wait For Repair Target");
		ReceivedCommand();
		photonView.RPC("SendCommand", PhotonTargets.All, "waitForRepairTarget", PlayerControl.Me.photonView.viewID, Vector3.zero, 0f);
	}

	public void CommandWaitForMineTarget() {
		if(!PlayerControl.Me.CommandDroidToWaitForTarget()) {
			return;
		}
		DroidWaitingForTarget = this;
		ePatrolObjective = EPatrolObjective.MINE;
		PlayerGUI.Me.SpawnPopupMessage(health.droidName+" Received Command Wait For Mine Target");
		ReceivedCommand();
		photonView.RPC("SendCommand", PhotonTargets.All, "waitForMineTarget", PlayerControl.Me.photonView.viewID, Vector3.zero, 0f);
	}

	public void CommandCancelWaitForTarget() {
		if(printDebugMessages) {
			print(name+": Received Command CANCEL Wait For Target");
		}
		DroidWaitingForTarget = null;
		ePatrolObjective = EPatrolObjective.NONE;
		PlayerGUI.Me.SpawnPopupMessage(health.droidName+" Received Command Cancel Target");
		ReceivedCommand();
		photonView.RPC("SendCommand", PhotonTargets.All, "cancelWaitForTarget", PlayerControl.Me.photonView.viewID, Vector3.zero, 0f);
	}

	/// <summary>
	/// The parameters carry the chosen area's centre and radius and hide the fields of the same
	/// names; they are only sent in the RPC, and the fields are set when the owner handles it.
	/// </summary>
	public void CommandVisitTarget(Vector3 m_patrolPosition, float m_patrolRadius) {
		if(printDebugMessages) {
			print(name+": Received Command Visit Target");
		}
		DroidWaitingForTarget = null;
		switch(ePatrolObjective) {
			case EPatrolObjective.MINE:
				PlayerGUI.Me.SpawnPopupMessage(health.droidName+" Received Command Mine In Zone");
				break;
			case EPatrolObjective.REPAIR:
				PlayerGUI.Me.SpawnPopupMessage(health.droidName+" Received Command Repair In Zone");
				break;
		}
		ReceivedCommand();

		photonView.RPC("SendCommand", PhotonTargets.All, "visitTarget", PlayerControl.Me.photonView.viewID, m_patrolPosition, m_patrolRadius);
	}

	// Photon RPC

	[PunRPC]
	public void SendCommand(string command, int senderViewID, Vector3 position, float radius) {
		// The RPC goes to every client, but only the owning client acts on it. The state change
		// happens there and is not repeated elsewhere by this method.
		if(!photonView.isMine) {
			return;
		}
		switch(command) {
			case "stay":
				ActivateStayCommand();
				break;
			case "follow":
				ActivateFollowCommand(PhotonView.Find(senderViewID).gameObject);
				break;
			case "flankLeft":
				ActivateFlankLeftCommand(PhotonView.Find(senderViewID).gameObject);
				break;
			case "flankRight":
				ActivateFlankRightCommand(PhotonView.Find(senderViewID).gameObject);
				break;
			case "waitForRepairTarget":
				ActivateWaitForRepairTargetCommand();
				break;
			case "waitForMineTarget":
				ActivateWaitForMineTargetCommand();
				break;
			case "cancelWaitForTarget":
				ActivateCancelWaitForTargetCommand();
				break;
			case "visitTarget":
				ActivateVisitTargetCommand(position, radius);
				break;
		}
	}

	/// <summary>
	/// Moving the base to the current position makes later wandering centre on where the droid was
	/// told to stay.
	/// </summary>
	public void ActivateStayCommand() {
		m_basePosition = transform.position;
		ChangeState(EBehaviourState.IDLE);
	}

	public void ActivateFollowCommand(GameObject target) {
		SetFollowTarget(target);
	}

	public void ActivateFlankLeftCommand(GameObject target) {
		CommandFlank(target, FlankPosition.LEFT);
	}

	public void ActivateFlankRightCommand(GameObject target) {
		CommandFlank(target, FlankPosition.RIGHT);
	}
	 
	void CommandFlank(GameObject flankTarget, FlankPosition flankPosition) {
		if(printDebugMessages) {
			print(name+": Received Command Flank "+flankPosition);
		}
		SetFlankTarget(flankTarget, flankPosition);
	}
	
	/// <summary>
	/// Only the objective is set here; patrolling starts once the visit command gives an area.
	/// </summary>
	public void ActivateWaitForRepairTargetCommand() {
		ePatrolObjective = EPatrolObjective.REPAIR;
	}

	public void ActivateWaitForMineTargetCommand() {
		ePatrolObjective = EPatrolObjective.MINE;
	}

	public void ActivateCancelWaitForTargetCommand() {
		ePatrolObjective = EPatrolObjective.NONE;
	}
	
	public void ActivateVisitTargetCommand(Vector3 position, float radius) {
		SetPatrolTargetPosition(position, radius);
	}

	// Commands
	public void OpenInventory() {
		// Test for container
		ObjectInventory inventory = GetComponent<ObjectInventory>();
		if(inventory == null) {
			return;
		}
		// Names the inventory after the droid before it opens; droids without an ObjectInventory
		// ignore the request.
		inventory.objectName = health.droidName+" Inventory";
		inventory.OpenInventory();
	}

    public void Customize() {
        PlayerGUI.Me.ActivateCustomizationMenu(this);
    }

	public void ChangeNickname() {
		PlayerGUI.Me.ActivateNicknameMenu(gameObject, health.droidName);
	}

	/// <summary>
	/// Pauses the current state through m_stopAndLookAtPlayer and turns toward the player.
	/// </summary>
	public void OnActivateInteraction() {
		m_stopAndLookAtPlayer = true;
		EnterLookAtPlayer();
		audioHello.SendMessage("PlayRandom", SendMessageOptions.DontRequireReceiver);
	}
	
	/// <summary>
	/// Wandering falls back to idle; any other state is restarted by entering it again, which
	/// reruns its exit and enter.
	/// </summary>
	public void OnDeactivateInteraction() {
		m_stopAndLookAtPlayer = false;
		if(eBehaviourState == EBehaviourState.WANDER) {
			ChangeState(EBehaviourState.IDLE);
		} else {
			ChangeState(eBehaviourState);
		}
	}

	public void DebugDestroyObject() {
		Destroy(gameObject);
	}
	
	public void DroidTookDamage() {
		audioTakeDamage.SendMessage("PlayRandom", SendMessageOptions.DontRequireReceiver);
	}
	
	public void DroidEnteredLowHealthMode() {
		audioLowHealth.SendMessage("PlayRandom", SendMessageOptions.DontRequireReceiver);
	}

    public void ActivateInitColor()
    {
    }

    public void SetColor(ColorPacket colorPkt)
    {
			// Stores the colour id in the slot named by the packet's colour type; other types are
			// ignored.
			switch(colorPkt.colorType) {
				case ColorType.Primary:
					primaryColor = colorPkt.id;
					break;
				case ColorType.Secondary:
					secondaryColor = colorPkt.id;
					break;
				case ColorType.Detail:
					detailColor = colorPkt.id;
					break;
			}
    }

	public void OnChangeNickname(string newName) {
		// Writes the new name to the DroidHealth component, which popups and the inventory title
		// read it from.
		health.droidName = newName;
	}

	public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info) {
	}
}
