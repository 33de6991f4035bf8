/*
 * Runs a land creature's AI as a nested state machine: a top-level behaviour (idle, wander, hunt,
 * hide, engage, rise from underground) with sub-states for hiding, patrolling, attacking,
 * charging, regrouping and spitting. Each physics step, BrainFixedUpdate either hands steering to
 * a mounted chip or calls CreatureStateUpdate, which dispatches to the Update method of the
 * current top-level state. Every top-level switch goes through ChangeState, which runs the old
 * state's Exit and the new state's Enter before storing the new value. Movement is driven by
 * steeringBehaviours toward targets set through the base class's UpdateTarget. Other objects feed
 * it prey, hiding spots, damage, caging and underground spawning through the public methods at the
 * end.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;

/// <summary>
/// Abstract base: subclasses supply enemyType and may override the virtual Enter, Update and Exit
/// hooks, PerformAttack, DamagePrey and the jump callbacks.
/// </summary>
public abstract class LandCreatureBrain : AIBrain {
	/// <summary>
	/// Top-level state, dispatched by CreatureStateUpdate and switched only through ChangeState.
	/// </summary>
	public enum EBehaviourState {
		IDLE = 0,
		WANDER = 1,
		HUNT = 2,
		HIDE = 3,
		ENGAGE = 4,
		SPAWN_UNDERGROUND = 5
	}
	/// <summary>
	/// Sub-state used only while eBehaviourState is HUNT.
	/// </summary>
	public enum EHuntState {
		MOVE_TO_HIDING_SPOT = 0,
		UPDATE_HIDE = 1,
		PATROL_HIDE_SPOT = 2,
		PURSUE_PREY = 3
	}
	public enum EHideState {
		SEEK_ESCAPE_TARGET = 0,
		EVADE_DANGER = 1
	}
	/// <summary>
	/// Sub-state of the ATTACK engage state; PERFORM and RECOVER are the phases in which
	/// isPerformingAttack lets collisions deal damage.
	/// </summary>
	public enum EAttackState {
		PREPARE = 0,
		PERFORM = 1,
		RECOVER = 2
	}
	/// <summary>
	/// Sub-state of PERFORM when the default charge attack is used.
	/// </summary>
	public enum EChargeAttackState {
		CHARGE = 0,
		BITE = 1,
		REGROUP = 2
	}
	public enum EEngageState {
		IDLE = 0,
		MOVE_TO_ATTACK_SPOT = 1,
		ATTACK = 2,
		SPIT = 3
	}
	public enum ESpitState {
		STEP_BACK = 0,
		STEP_FORWARD = 1,
		SPIT = 2
	}

	public abstract EnemyType enemyType { get; }

	/// <summary>
	/// Start enters this state on the owner if nothing else initialised the brain first. With no
	/// prey, EnterHuntState returns early and the first UpdateHuntState drops to IDLE.
	/// </summary>
	public EBehaviourState eBehaviourState = EBehaviourState.HUNT;
	public EHuntState eHuntState;
	public EHideState eHideState = EHideState.SEEK_ESCAPE_TARGET;
	public EEngageState eEngageState = EEngageState.IDLE;
	public EAttackState eAttackState = EAttackState.PREPARE;
	public EChargeAttackState eChargeAttackState = EChargeAttackState.CHARGE;
	public ESpitState eSpitState = ESpitState.STEP_BACK;

	public CreatureZone creatureZone;

	[Header("Animator")]
	public Animator animator;

	/// <summary>
	/// Seconds between calm emotes, randomised from half to one and a half times this value; 10
	/// gives 5 to 15 seconds.
	/// </summary>
	public float emoteRate = 10;

	[Header("Sound")]
	public CreatureSound creatureSound;
	private float nextEmoteTime = 0;

	[Header("Defaults")]
	public float normalBodyHeight = 2;
	public float transitionTimeToNormalHeight = 0.2f;
	public float normalBodyPitch = 40;
	public float transitionTimeToNormalPitch = 0.2f;
	
	[Header("Idle")]
	public bool useAmbientIdleDirection = true;
	/// <summary>
	/// Range in seconds, x to y, between picks of a new ambient facing while idle.
	/// </summary>
	public Vector2 ambientIdleDirectionRate = new Vector2(1, 2);
	public float idleAnimationChangeRate = 3;
	public float wanderChanceRate = 5;
	/// <summary>
	/// Chance rolled once every wanderChanceRate seconds while idle; 0.3 with a rate of 5 means a
	/// 30% roll every 5 seconds.
	/// </summary>
	[Range(0, 1)]
	public float wanderChance = 0.3f;
	private Vector3 m_ambientDirection = Vector3.zero;
	private float m_nextIdleAnimationTime = 0;
	private float m_nextUpdateAmbientDirectionTime = 0;
	private float m_nextWanderChance = 0;
	private float m_nextIdleChance = 0;

	[Header("Wander")]
	public float wanderTurnSpeed = 5;
	public float wanderDistance = 20;
	public float wanderRadius = 10;
	public float wanderRate = 0.5f;
	public float wanderTurnAroundThreshold = 3;
	public float idleChanceRate = 5;
	[Range(0, 1)]
	public float idleChance = 0.3f;
	private float m_nextWander = 0;

	[Header("Hunt")]
	public float huntTurnSpeed = 5;
	/// <summary>
	/// Summed as cumulative thresholds in DecideWhatToDoAtHidingSpot; with all four at 0.25,
	/// whatever probability remains after the first three (0.25) keeps the creature hiding.
	/// </summary>
	public float chanceToEngagePrey = 0.25f;
	public float chanceToFindNewHidingSpot = 0.25f;
	public float chanceToPatrolHidingSpot = 0.25f;
	public float chanceToFindNewHidingSpotWhenEscaping = 0.25f;
	/// <summary>
	/// Filled by AddNearbyPrey and pruned of destroyed or dead entries by CheckForNearbyPrey.
	/// </summary>
	private List<GameObject> m_nearbyPrey = new List<GameObject>();

	[Header("Hunt - Pursue")]
	public float distanceUntilEngage = 20;

	[Header("Hunt - Hide")]
	[Tooltip("When deciding to just hide behind hiding spot, how long until going back to branch to make new action decision.")]
	public Vector2 timeSpentHiding = new Vector2(3, 7);
	[Tooltip("Rate at which to check to see if new location behind hiding spot should be seeked.")]
	public float hideCheckRate = 0.5f;
	[Tooltip("When hiding, do not change location behind hiding spot unless the new desired location is at least this far away from the current one.")]
	public float newHidingPositionDistanceThreshold = 2;
	/// <summary>
	/// Reading hasPrey sets this to null once the player is dead; entering IDLE or WANDER also
	/// clears it.
	/// </summary>
	public GameObject prey;
	public HidingSpot currentHidingSpot;
	private float m_nextDecisionAtHidingSpot = 0;
	private float m_nextHideCheckTime = 0;
	private bool m_isReturningToHidingSpot = false;
	
	[Header("Hunt - Patrol")]
	public Vector2 patrolDistanceRadiusMultiplier = new Vector2(0.9f, 1.2f);
	public Vector2 timeAtPatrolPoint = new Vector2(1.5f, 2.5f);
	public float chanceToEngageFromPatrolTarget = 0.4f;
	private bool m_arrivedAtPatrolTarget = false;
	private float m_returnFromPatrolPointTime = 0;

	[Header("Hide")]
	public float hideTurnSpeed = 5;
	/// <summary>
	/// While hiding, prey farther than this ends the flight and returns to IDLE.
	/// </summary>
	public float distanceUntilFleePursuer = 200;
	public float escapeDistance = 50;
	/// <summary>
	/// Degrees either side of the prey's forward within which an escape point is picked.
	/// </summary>
	public float escapeMaxAngle = 75;
	public Vector2 seekRandomEscapeTargetTime = new Vector2(2, 5);
	public float evadeTargetRate = 0.5f;
	public float evadeFeelerDistance = 5;
	private Vector3 m_escapeTarget = Vector3.zero;
	private float m_beginEvadingTime = 0;
	private float m_nextUpdateEvadeTarget = 0;
	private Vector3 m_currentEvadeTarget = Vector3.zero;
	private SteeringResult m_currentEvadeSteeringResult;
	private List<HidingSpot> m_hidingSpots = new List<HidingSpot>();

	[Header("Engage")]
	public float engageTurnSpeed = 5;
	public float engageBodyHeight = 1.25f;
	public float transitionTimeToEngageHeight = 0.25f;
	public float engageBodyPitch = 80;
	public float transitionTimeToEngagePitch = 0.25f;
	public float aggroDistance = 6;
	public bool shouldHideWhenLowOnHealth = true;
	public float chanceToAttack = 0.4f;
	public float chanceToSpit = 0.25f;
	public int baseAttackDamage = 5;
	public int attackDamage = 5;
	public Vector2 engageDecisionDelay = new Vector2(0.5f, 1);
	/// <summary>
	/// Checked only when creatureZone is set: prey must stay beyond this distance for escapeTime
	/// seconds before the creature gives up.
	/// </summary>
	public float preyEscapeDistance = 200;
	public float escapeTime = 3;
	private float m_nextEngageDecision = 0;
	private bool m_isPreyOutsideEscapeDistance = false;
	private float m_preyReachedEscapeDistanceTime = 0;

	[Header("Engage - Attack Circle")]
	public Vector2 pursueAttackSpotTimeOut = new Vector2(1, 2);
	public float attackCircleMaxAngle = 60;
	public Vector2 attackCircleDistance = new Vector2(4, 8);
	public float attackCircleOffsetCheckRate = 0.2f;
	private float m_nextAttackCircleOffsetCheck = 0;
	private bool m_reachedAttackCircleTarget = false;
	private Vector3 m_currentAttackCircleOffset = Vector3.zero;

	[Header("Engage - Attack Circle Runtime")]
	public Vector3 attackCircleOffsetDirection;
	public float attackCircleOffsetDistance;

	[Header("Engage - Attack")]
	public float prepareForAttackTime = 0.5f;
	public float recoverFromAttackTime = 0.5f;
	public string prepareToAttackPose = "PrepareAttack";
	public float unlockPrepareForAttackPoseDelay = 0.2f;
	private float m_performAttackTime = 0;
	private float m_finishRecoilTime = 0;
	/// <summary>
	/// Allows at most one successful hit per attack; cleared by PerformAttack and StartCharge and
	/// set from the TakeDamage result.
	/// </summary>
	protected bool m_impartedDamage = false;

	[Header("Attack - Prepare")]
	public bool usePrepareToAttackPose = false;
	public bool waitForAttackPose = false;

	[Header("Attack - Charge")]
	public float chargeBodyHeight = 2.5f;
	public float transitionTimeToChargeHeight = 1;
	public float transitionTimeToChargePitch = 1;
	public float chargeBodyPitch;
	public float chargeTime = 1.5f;
	/// <summary>
	/// distanceToBitePose is larger so the legs are placed around the prey before the bite begins.
	/// </summary>
	public float distanceToBite = 8;
	public float distanceToBitePose = 12;
	/// <summary>
	/// x is the sideways spread of the two posed legs around the prey and y the forward shift, both
	/// scaled by the leg hub's scale.
	/// </summary>
	public Vector2 bitePoseStopOffset = new Vector2(2, 0);
	public Vector2 bitePoseIdleOffset = new Vector2(2, 0);
	public float holdTimeOnBiteStopPose = 0.25f;
	public bool playBiteAnimation = false;
	public string biteAnimationState = "Bite";
	public float biteWaitTime = 1;
	public bool waitForBiteEndAnimEvent = false;
	private float m_startChargeAttackTime = 0;
	private bool m_hasPosedBiteLegs = false;
	private bool m_hasReachedBiteStopPose = false;
	private float m_activateBiteIdlePoseTime = 0;
	private float m_biteEndTime = 0;

	[Header("Attack - Regroup")]
	public float regroupDistance = 20;
	public float regroupDirectionRate = 0.5f;
	/// <summary>
	/// Degrees, x to y, by which the regroup direction is turned from straight away from the prey.
	/// </summary>
	public Vector2 regroupAngleDeg = new Vector2(45, 90);
	private float m_nextRegroupDirection = 0;
	private Vector3 m_regroupDirection = Vector3.zero;

	[Header("Attack - Spit")]
	public ParticleSystem spitFX;
	public int spitEmitAmount = 20;
	private float spitTimeStamp;

	[Header("Spawn Underground")]
	public GameObject spawnFromUndergroundFX;
	public float spawnHeightBelowGround = 2;
	public float finishedRisingHeight = 2;
	public float riseFromGroundVelocity = 5;
	public float deformRate = 0.2f;
	/// <summary>
	/// State entered when the rise out of the ground finishes; set by SpawnUnderground.
	/// </summary>
	private EBehaviourState m_stateAfterSpawnUnderground;
	private Collider[] groundObjectColliders;
	private float m_originalGroundHeight = 0;
	private bool m_foundGround = false;

	[Header("Tamed Settings")]
	public bool isTamed = false;
	public CreatureChipMount creatureChipMount;
    public CreatureCage cage;

    [Header("Creature State")]
	public bool docileMode = false;
	/// <summary>
	/// False until the first ChangeState; it stops Exit running for the default state and makes
	/// Start skip its initial ChangeState if SpawnUnderground already ran.
	/// </summary>
	private bool m_stateInit = false;

	protected LandCreatureBrain() : base () {
	}

	protected CreatureHealth creatureHealth { get { return m_creatureHealth; } }
	/// <summary>
	/// Uses an "as" cast, so it is null if baseMovement is another movement type.
	/// </summary>
	protected LandCreatureMovementController landCreatureMovement { get { return baseMovement as LandCreatureMovementController; } }
	private CreatureHealth m_creatureHealth;

	public int zoneId { get; set; }
	public int ownerId { get; set; }

	/// <summary>
	/// Next time Update may consider handing network ownership to another client.
	/// </summary>
	private float nextAttemptOwnerTransferTime { get; set; }

	/// <summary>
	/// True only while the engage state is attacking and in PERFORM or RECOVER, including the bite
	/// and regroup phases of a charge.
	/// </summary>
	public bool isPerformingAttack {
		get { return eBehaviourState == EBehaviourState.ENGAGE && eEngageState == EEngageState.ATTACK && (eAttackState == EAttackState.PERFORM || eAttackState == EAttackState.RECOVER); }
	}

	/// <summary>
	/// True only when bite animation is enabled and the movement controller has an animator to play
	/// it on.
	/// </summary>
	private bool isBiteAnimEligible {
		get { return playBiteAnimation && baseMovement.animator != null; }
	}

	public Transform mountTransform {
		get {
			return creatureChipMount == null ? transform : creatureChipMount.mountTransform;
		}
	}

	public bool hasAttacked { get; set; }

	/// <summary>
	/// Has a side effect: a dead player target is cleared here, so callers then see no prey on
	/// every later check.
	/// </summary>
	public bool hasPrey {
		get {
			if ( prey == null ) return false;
			
			PlayerHealth playerHealth = prey.GetComponent<PlayerHealth>();
			if ( playerHealth != null && playerHealth.isDead ) {
				prey = null;
				return false;
			}
			
			return true;
		}
	}

	public bool isEngagingPrey { get { return eBehaviourState == EBehaviourState.ENGAGE; } }

	#region Main

	/// <summary>
	/// Both ids start at -1 as "unassigned": Update links a zone only once zoneId is 0 or more, and
	/// leaving the underground state transfers ownership only for an ownerId of 0 or more.
	/// </summary>
	protected override void Awake() {
		base.Awake();

		m_creatureHealth = GetComponent<CreatureHealth>();

		zoneId = -1;
		ownerId = -1;

		baseMovement.onJump += OnJump;
		baseMovement.onLandFromJump += OnLandFromJump;
	}
	
	/// <summary>
	/// Unsubscribes the jump handlers added in Awake, guarded because the movement component may
	/// already be gone.
	/// </summary>
	protected virtual void OnDestroy() {
		if ( baseMovement != null ) {
			baseMovement.onJump -= OnJump;
			baseMovement.onLandFromJump -= OnLandFromJump;
		}
	}

	/// <summary>
	/// Height and pitch are set with a transition time of 0 so the creature starts in its normal
	/// posture.
	/// </summary>
	protected virtual void Start() {
		transform.parent = World.CreatureParent; // so they synchronize correctly between clients.
		
		baseMovement.SetNewHeight(normalBodyHeight, 0);
		landCreatureMovement.SetNewPitch(normalBodyPitch, 0);
		
		// Only the owner, or an offline game, starts the state machine, and not when stayStill or
		// testMode are set.
		if ( !PhotonNetwork.connected || photonView.isMine ) {
			if ( !m_stateInit && !stayStill && !testMode ) {
				ChangeState(eBehaviourState);
			}
		}
		
		if ( Messenger.use != null ) Messenger.use.Listen( "gameplay", this );
	}

	/// <summary>
	/// Only the first contact is used: its point and normal go to DamagePrey and the heading is the
	/// reversed normal.
	/// </summary>
	protected virtual void OnCollisionEnter(Collision collision) {
		if ( isPerformingAttack && !m_impartedDamage ) {
			if ( collision.gameObject.CompareTag("Player") ||
				 collision.gameObject.CompareTag("Droid") ) {
				DamagePrey(collision.gameObject, collision.contacts[0].point, collision.contacts[0].normal, -collision.contacts[0].normal);
			}
		}
	}

	protected virtual void OnDrawGizmos() {
		if (drawDebugGizmos) {
			if ( Application.isPlaying ) {
				Gizmos.color = Color.blue;
				Gizmos.DrawSphere(targetPosition, 1);
			}

			switch (eBehaviourState) {
				case EBehaviourState.WANDER:
					DebugExtension.DrawCircle(transform.position + transform.forward * wanderDistance, Vector3.up, Color.blue, wanderRadius);
					break;
			}
		}
	}

	/// <summary>
	/// Zone linking runs on every client; the destroy and ownership logic below runs only on the
	/// owner or offline.
	/// </summary>
	protected virtual void Update() {
		if ( creatureZone == null && zoneId >= 0 ) {
            CreatureZone.LinkZone(this);
		}
		
		// if connected and this is not our agent, we're done
		if ( PhotonNetwork.connected && !photonView.isMine ) return;

		if ( eBehaviourState != EBehaviourState.SPAWN_UNDERGROUND ) {
			PhotonView creatureOwnerView = null;
			// creatureOwnerView is filled only by CheckForDeactivation, so without a zone it stays
			// null and no transfer can happen below.
			if ( (creatureZone != null && creatureZone.CheckForDeactivation(out creatureOwnerView)) || !landCreatureMovement.IsAboveGround() ) {
                PhotonNetwork.Destroy( gameObject );
				return;
			}
			
			// try to transfer ownership if we weren't the last owner of the agent
			if ( PhotonNetwork.connected && Time.time > nextAttemptOwnerTransferTime && Player.Transform != null ) {
				// Limits ownership checks to once every 3 seconds.
				nextAttemptOwnerTransferTime = Time.time + 3f;
				// 90000 is a squared distance, so the handover needs the local player more than
				// 300 units away and the zone's owner to be another client.
				if ( (Player.Transform.position - transform.position).sqrMagnitude > 90000f
				    && creatureOwnerView != null && creatureOwnerView.ownerId != photonView.ownerId ) {
					TransferOwnership(creatureOwnerView.ownerId);
				}
			}
		}

		if ( God.Cheat && Input.GetKey(KeyCode.RightShift) ) {
			DebugInput();
		}
	}

	/// <summary>
	/// While a chip mount is mounted, it steers instead and the state machine does not advance.
	/// </summary>
	protected override void BrainFixedUpdate () {
		if ( creatureChipMount != null && creatureChipMount.isMounted ) {
			creatureChipMount.ChipFixedUpdate( steeringBehaviours );
		} else {
			CreatureStateUpdate();
		}
	}

	protected virtual void DebugInput() {
		if ( Input.GetKeyDown(KeyCode.Backslash) ) {
			docileMode = !docileMode;
		}
	}

	/// <summary>
	/// Fires a calm emote on its timer, forces IDLE in docile mode, then runs the current state's
	/// update.
	/// </summary>
	private void CreatureStateUpdate() {
		if ( Time.time > nextEmoteTime ) {
			nextEmoteTime = Time.time + UnityEngine.Random.Range(emoteRate * 0.5f, emoteRate * 1.5f);
			creatureSound.FireEmote( CreatureEmote.CALM );
		}

		// The underground rise is exempt so docile mode cannot interrupt it halfway.
		if ( docileMode && eBehaviourState != EBehaviourState.IDLE && eBehaviourState != EBehaviourState.SPAWN_UNDERGROUND ) {
			ChangeState(EBehaviourState.IDLE);
		}

		switch (eBehaviourState) {
		case EBehaviourState.IDLE:
			UpdateIdleState();
			break;
		case EBehaviourState.WANDER:
			UpdateWanderState();
			break;
		case EBehaviourState.HUNT:
			UpdateHuntState();
			break;
		case EBehaviourState.HIDE:
			UpdateHideState();
			break;
		case EBehaviourState.ENGAGE:
			UpdateEngageState();
			break;
		case EBehaviourState.SPAWN_UNDERGROUND:
			UpdateSpawnUnderground();
			break;
		}
	}

	/// <summary>
	/// Enter receives the previous state, and eBehaviourState is only overwritten after Enter
	/// returns. Switching to the current state runs its Exit and Enter again.
	/// </summary>
	private void ChangeState(EBehaviourState newBehaviourState) {
		if (m_stateInit) {
			switch (eBehaviourState) {
			case EBehaviourState.IDLE:
				ExitIdleState();
				break;
			case EBehaviourState.WANDER:
				ExitWanderState();
				break;
			case EBehaviourState.HUNT:
				ExitHuntState();
				break;
			case EBehaviourState.HIDE:
				ExitHideState();
				break;
			case EBehaviourState.ENGAGE:
				ExitEngageState();
				break;
			case EBehaviourState.SPAWN_UNDERGROUND:
				ExitSpawnUndergroundState();
				break;
			}
		}

		switch (newBehaviourState) {
		case EBehaviourState.IDLE:
			EnterIdleState(eBehaviourState);
			break;
		case EBehaviourState.WANDER:
			EnterWanderState(eBehaviourState);
			break;
		case EBehaviourState.HUNT:
			EnterHuntState(eBehaviourState);
			break;
		case EBehaviourState.HIDE:
			EnterHideState(eBehaviourState);
			break;
		case EBehaviourState.ENGAGE:
			EnterEngageState(eBehaviourState);
			break;
		case EBehaviourState.SPAWN_UNDERGROUND:
			EnterSpawnUndergroundState(eBehaviourState);
			break;
		}

		eBehaviourState = newBehaviourState;
		m_stateInit = true;
	}

	public virtual void OnJump() {
	}

	public virtual void OnLandFromJump() {
	}

	/// <summary>
	/// Walks the list backwards one index after each removal so no entry is skipped. The first live
	/// prey in list order within aggroDistance is engaged, not the nearest.
	/// </summary>
	private bool CheckForNearbyPrey() {
		if (m_nearbyPrey.Count > 0) {
			for (int i = 0; i < m_nearbyPrey.Count; i++) {
				if (m_nearbyPrey[i] == null) {
					m_nearbyPrey.RemoveAt(i);
					--i;
				} else {
					var playerHealth = m_nearbyPrey[i].GetComponent<PlayerHealth>();
					if (playerHealth != null && playerHealth.isDead) {
						m_nearbyPrey.RemoveAt(i);
						--i;
						continue;
					}

					float cachedDist = Vector3.Distance(transform.position, m_nearbyPrey[i].transform.position);
					if (cachedDist < aggroDistance) {
						EngageNewPrey(m_nearbyPrey[i]);
						return true;
					}
				}
			}
		}

		return false;
	}

	private void EngageNewPrey(GameObject newPrey) {
		// When the cheat flag is set, nothing happens, and the zone is not notified.
		if ( God.Me.creaturesIgnorePlayer ) return;
		// The zone hears about the prey only when this creature was not already engaging.
		if ( eBehaviourState != EBehaviourState.ENGAGE && creatureZone != null ) {
			creatureZone.CreatureEngaged(newPrey);
		}
		Engage(newPrey);
	}

	/// <summary>
	/// Does nothing if already engaging this prey, so an attack in progress is not restarted by
	/// repeat calls.
	/// </summary>
	public void Engage(GameObject newPrey) {
		if ( eBehaviourState != EBehaviourState.ENGAGE || newPrey != prey ) {
			m_isPreyOutsideEscapeDistance = false;
			AssignPrey(newPrey);
			ChangeState(EBehaviourState.ENGAGE);
		}
	}

	/// <summary>
	/// Drops prey and the attack flag and schedules the first wander roll wanderChanceRate seconds
	/// ahead.
	/// </summary>
	protected virtual void EnterIdleState(EBehaviourState transitionState) {
		prey = null;
		hasAttacked = false;
		m_nextWanderChance = Time.time + wanderChanceRate;
		// A maximum of PI radians lets the first ambient facing be any turn up to a half turn.
		UpdateAmbientDirection( transform.forward, Mathf.PI );

		PlayNewIdleAnimation();
	}

	protected virtual void UpdateIdleState() {
		if ( docileMode ) {
			steeringBehaviours.Stop(this);
			return;
		}
		
		// A tamed creature stands still and never looks for prey.
		if ( isTamed ) {
			steeringBehaviours.Stop(this);
			return;
		}

		if ( CheckForNearbyPrey() ) return;

		// Faces a point 10 units along the ambient direction; only rotation is steered here.
		steeringBehaviours.RotateToTarget(this, transform.position + m_ambientDirection * 10);

		if ( Time.time > m_nextUpdateAmbientDirectionTime ) {
			UpdateAmbientDirection( transform.forward, Mathf.PI );
		}

		if (Time.time > m_nextIdleAnimationTime) {
			PlayNewIdleAnimation();
		}

		// A failed roll re-arms the timer; a successful one changes state, and the early return
		// skips the rest of this frame.
		if (Time.time > m_nextWanderChance) {
			if (UnityEngine.Random.value < wanderChance) {
				ChangeState(EBehaviourState.WANDER);
			} else {
				m_nextWanderChance = Time.time + wanderChanceRate;
			}

			return;
		}
	}
	
	/// <summary>
	/// Only schedules the next idle animation change time.
	/// </summary>
	private void PlayNewIdleAnimation() {
		m_nextIdleAnimationTime = Time.time + idleAnimationChangeRate;
	}

	/// <summary>
	/// Reschedules itself, then turns fromDirection by a random angle of up to maxAngleRad radians
	/// with a random sign, or keeps it unchanged when ambient direction is off.
	/// </summary>
	private void UpdateAmbientDirection( Vector3 fromDirection, float maxAngleRad ) {
		m_nextUpdateAmbientDirectionTime = Time.time + UnityEngine.Random.Range( ambientIdleDirectionRate.x, ambientIdleDirectionRate.y );

		if ( useAmbientIdleDirection ) {
			m_ambientDirection = Vector3.RotateTowards(fromDirection, -fromDirection, UnityEngine.Random.Range(-maxAngleRad, maxAngleRad), 0f);
		} else {
			m_ambientDirection = fromDirection;
		}
	}

	protected virtual void ExitIdleState() {
	}

	/// <summary>
	/// Clears prey like IDLE and schedules the first chance to go back to idle.
	/// </summary>
	protected virtual void EnterWanderState(EBehaviourState transitionState) {
		prey = null;
		hasAttacked = false;
		baseMovement.turnSpeed = wanderTurnSpeed;
		m_nextIdleChance = Time.time + idleChanceRate;
	}

	protected virtual void UpdateWanderState() {
		if ( CheckForNearbyPrey() ) return;

		if (Time.time > m_nextWander) {
			SetNewWanderTarget();
		}

		// currentNodePosition is the next node of the path the base class plans to the last
		// UpdateTarget.
		steeringBehaviours.Seek(this, currentNodePosition, false);

		if (Time.time > m_nextIdleChance) {
			if (UnityEngine.Random.value < idleChance) {
				ChangeState(EBehaviourState.IDLE);
			} else {
				m_nextIdleChance = Time.time + idleChanceRate;
			}

			return;
		}
	}

	/// <summary>
	/// Retargets every wanderRate seconds. Outside the zone's vicinity it heads back to a random
	/// point in it; otherwise it aims wanderDistance ahead plus a point on a sphere of
	/// wanderRadius, e.g. 20 ahead and exactly 10 off in a random direction.
	/// </summary>
	private void SetNewWanderTarget() {
		m_nextWander = Time.time + wanderRate;
		Vector3 newPos = Vector3.zero;
		
		if ( creatureZone != null && creatureZone.HasLeftVicinity( transform.position ) ) {
			newPos = creatureZone.randomPositionInVicinity;
		} else {
			newPos = transform.position + transform.forward * wanderDistance + UnityEngine.Random.onUnitSphere * wanderRadius;
		}

		UpdateTarget( newPos );
	}

	protected virtual void ExitWanderState() {
	}

	/// <summary>
	/// currentHidingSpot is cleared so GetNearestHidingSpot excludes nothing. Coming from HIDE it
	/// goes to a hiding spot; from any other state it pursues directly.
	/// </summary>
	protected virtual void EnterHuntState(EBehaviourState transitionState) {
		if ( !hasPrey ) return;

		baseMovement.turnSpeed = huntTurnSpeed;
		
		currentHidingSpot = null;

		if (transitionState == EBehaviourState.HIDE) {
			FindNewHidingSpot();
		} else {
			StartPursuingPrey();
		}
	}

	protected virtual void UpdateHuntState() {
		if (!hasPrey) {
			ChangeState(EBehaviourState.IDLE);
			return;
		}

		switch (eHuntState) {
		case EHuntState.PURSUE_PREY:
			PursuePrey();
			break;
		case EHuntState.MOVE_TO_HIDING_SPOT:
			MoveToHidingSpot();
			break;
		case EHuntState.UPDATE_HIDE:
			UpdateHideLocation();
			break;
		case EHuntState.PATROL_HIDE_SPOT:
			UpdateHideSpotPatrol();
			break;
		}
	}

	private void StartPursuingPrey() {
		eHuntState = EHuntState.PURSUE_PREY;
		UpdateTarget(prey);
	}

	/// <summary>
	/// With a direct path, it engages once the XZ-projected target is within distanceUntilEngage.
	/// If the prey is farther and any hiding spot is known, pursuit is dropped for a hiding spot on
	/// that same frame.
	/// </summary>
	private void PursuePrey() {
		if ( Time.time > nextUpdateTargetTime ) {
			UpdateTarget(prey);
		}

		if (hasDirectPathToTarget) {
			steeringBehaviours.Pursue(this, prey, false);

			if ( Vector3.Distance(transform.position, steeringBehaviours.ProjectOnXZ(targetPosition)) < distanceUntilEngage ) {
				ChangeState(EBehaviourState.ENGAGE);
			} else if (m_hidingSpots.Count > 0) {
				FindNewHidingSpot();
			}
		} else {
			steeringBehaviours.Seek(this, currentNodePosition, false);
		}
	}

	/// <summary>
	/// With no hiding spots this returns without changing the sub-state.
	/// </summary>
	private void FindNewHidingSpot() {
		if (m_hidingSpots.Count < 1) return;

		eHuntState = EHuntState.MOVE_TO_HIDING_SPOT;

		HidingSpot nextHidingSpot = GetNearestHidingSpot(currentHidingSpot);
		if( nextHidingSpot != null ){
			currentHidingSpot = nextHidingSpot;
		}

		UpdateTarget(GetSeekTargetBehindHidingSpot());
	}

	/// <summary>
	/// Three distance bands from the base class thresholds: beyond thresholdBeforeArrive it seeks
	/// and refreshes the target behind the spot, between the two thresholds it arrives, and inside
	/// thresholdBeforeArriveFinish it starts hiding.
	/// </summary>
	private void MoveToHidingSpot() {
		float cachedDist = Vector3.Distance(transform.position, steeringBehaviours.ProjectOnXZ(targetPosition));

		if ( cachedDist > thresholdBeforeArrive ) {
			if ( Time.time > nextUpdateTargetTime ) {
				UpdateTarget( GetSeekTargetBehindHidingSpot() );
			}
			
			steeringBehaviours.Seek(this, currentNodePosition, false);
		} else if ( cachedDist > thresholdBeforeArriveFinish ) {
			steeringBehaviours.Arrive(this, currentNodePosition, arriveDistance);
		} else {
			StartHiding();
		}
	}

	/// <summary>
	/// Uses one random roll against cumulative thresholds. With each chance at 0.25, below 0.25
	/// engages, below 0.5 finds a new spot, below 0.75 patrols, and anything else keeps hiding. Low
	/// on health, only the escape-spot chance is tried before hiding again.
	/// </summary>
	private void DecideWhatToDoAtHidingSpot() {
		float decideValue = UnityEngine.Random.value;
		float chanceValue;

		if ( creatureHealth.isLowOnHealth ) {
			chanceValue = chanceToFindNewHidingSpotWhenEscaping;
			if ( decideValue < chanceValue ) {
				FindNewHidingSpot();
				return;
			}
		} else {
			chanceValue = chanceToEngagePrey;
			if (decideValue < chanceValue) {
				ChangeState(EBehaviourState.ENGAGE);
				return;
			}

			chanceValue += chanceToFindNewHidingSpot;
			if (decideValue < chanceValue) {
				FindNewHidingSpot();
				return;
			}

			chanceValue += chanceToPatrolHidingSpot;
			if (decideValue < chanceValue) {
				PatrolHidingSpot();
				return;
			}
		}

		StartHiding();
	}

	/// <summary>
	/// Needs a non-empty list, which callers check, and compares squared distances. It seeds with
	/// index 1 when index 0 is excluded, then scans from 1, skipping the excluded spot; with a
	/// single spot that is excluded, that same spot is returned.
	/// </summary>
	private HidingSpot GetNearestHidingSpot(HidingSpot excludedHidingSpot) {
		Vector3 ourPosition = transform.position;
		int nearestID;
		float nearestDist;
		float cachedDist = 0;
		if (excludedHidingSpot != null && excludedHidingSpot == m_hidingSpots[0] && m_hidingSpots.Count > 1) {
			nearestID = 1;
			nearestDist = (ourPosition - m_hidingSpots[1].transform.position).sqrMagnitude;
		} else {
			nearestID = 0;
			nearestDist = (ourPosition - m_hidingSpots[0].transform.position).sqrMagnitude;
		}

		for (int i = 1; i < m_hidingSpots.Count; i++) {
			if ( excludedHidingSpot == m_hidingSpots[i] ) continue;

			cachedDist = (ourPosition - m_hidingSpots[i].transform.position).sqrMagnitude;
			if (cachedDist < nearestDist) {
				nearestDist = cachedDist;
				nearestID = i;
			}
		}

		return m_hidingSpots[nearestID];
	}

	/// <summary>
	/// Returns the point hideRadius beyond the spot on the side away from the prey; spot at the
	/// origin, prey at (0,0,-10) and radius 3 give (0,0,3).
	/// </summary>
	private Vector3 GetSeekTargetBehindHidingSpot() {
		Vector3 dirToPrey = (currentHidingSpot.transform.position - prey.transform.position).normalized;
		return currentHidingSpot.transform.position + dirToPrey * currentHidingSpot.hideRadius;
	}

	/// <summary>
	/// Starts both timers: the next decision after a random timeSpentHiding and the next position
	/// check after hideCheckRate.
	/// </summary>
	private void StartHiding() {
		eHuntState = EHuntState.UPDATE_HIDE;
		m_nextDecisionAtHidingSpot = Time.time + UnityEngine.Random.Range(timeSpentHiding.x, timeSpentHiding.y);
		m_nextHideCheckTime = Time.time + hideCheckRate;
	}

	private void UpdateHideLocation() {
		// Arrive takes the prey position as a fourth argument, as the other hiding and patrol
		// calls do.
		steeringBehaviours.Arrive(this, currentNodePosition, arriveDistance, prey.transform.position);

		// A due decision takes priority, so no position check runs on the frame a decision is
		// made.
		if (Time.time > m_nextDecisionAtHidingSpot) {
			DecideWhatToDoAtHidingSpot();
		} else if (Time.time > m_nextHideCheckTime) {
			UpdateHideCheck();
		}
	}

	private void UpdateHideCheck() {
		m_nextHideCheckTime = Time.time + hideCheckRate;
		Vector3 desiredHidePos = GetSeekTargetBehindHidingSpot();
		if (Vector3.Distance(targetPosition, desiredHidePos) > newHidingPositionDistanceThreshold) {
			UpdateTarget(desiredHidePos);
		}
	}

	private void PatrolHidingSpot() {
		eHuntState = EHuntState.PATROL_HIDE_SPOT;
		GetNextPatrolLocation( false );
	}

	/// <summary>
	/// Patrolling ends either in ENGAGE or in a walk back behind the hiding spot.
	/// </summary>
	private void DecideToEngageOrHide() {
		float decideValue = UnityEngine.Random.value;

		if (decideValue < chanceToEngageFromPatrolTarget) {
			ChangeState(EBehaviourState.ENGAGE);
		} else {
			GetNextPatrolLocation( true );
		}
	}

	/// <summary>
	/// Three phases: a walk back ends in hiding once inside thresholdBeforeArriveFinish; arriving
	/// at the patrol point starts a random wait; after that wait, DecideToEngageOrHide runs.
	/// </summary>
	private void UpdateHideSpotPatrol() {
		steeringBehaviours.Arrive(this, currentNodePosition, arriveDistance, prey.transform.position);

		float cachedDist = Vector3.Distance(transform.position, steeringBehaviours.ProjectOnXZ(targetPosition));

		if (m_isReturningToHidingSpot) {
			if ( cachedDist <= thresholdBeforeArriveFinish ) {
				StartHiding();
			}
		} else if ( !m_arrivedAtPatrolTarget && cachedDist <= thresholdBeforeArriveFinish ) {
			m_arrivedAtPatrolTarget = true;
			m_returnFromPatrolPointTime = Time.time + UnityEngine.Random.Range( timeAtPatrolPoint.x, timeAtPatrolPoint.y );
		} else if (m_arrivedAtPatrolTarget && Time.time > m_returnFromPatrolPointTime) {
			DecideToEngageOrHide();
		}
	}

	/// <summary>
	/// For a patrol point, the cross product of the spot-to-target direction with up gives a
	/// horizontal sideways vector, scaled by hideRadius times a random multiplier; radius 3 with
	/// multiplier 1 moves 3 units sideways.
	/// </summary>
	private void GetNextPatrolLocation( bool returnToHidingSpot ) {
		if (!returnToHidingSpot) {
			m_arrivedAtPatrolTarget = false;
			Vector3 cross = Vector3.Cross((targetPosition - currentHidingSpot.transform.position).normalized, Vector3.up);
			// Random.Range(1, 10) over integers yields 1 to 9, so -1 raised to it picks the left
			// or right side, negative for the five odd values.
			UpdateTarget(targetPosition + cross * currentHidingSpot.hideRadius * UnityEngine.Random.Range(patrolDistanceRadiusMultiplier.x, patrolDistanceRadiusMultiplier.y) * Mathf.Pow(-1, UnityEngine.Random.Range(1, 10)));
		} else {
			UpdateTarget(GetSeekTargetBehindHidingSpot());
		}

		m_isReturningToHidingSpot = returnToHidingSpot;
	}

	protected virtual void ExitHuntState() {
	}

	#endregion

	#region Engage

	/// <summary>
	/// With no prey it returns without setting anything, and the next UpdateEngageState drops to
	/// IDLE.
	/// </summary>
	protected virtual void EnterEngageState( EBehaviourState transitionState ) {
		if ( !hasPrey ) return;

		baseMovement.turnSpeed = engageTurnSpeed;

		PursueAttackCircleOffset();

		baseMovement.SetNewHeight(engageBodyHeight, transitionTimeToEngageHeight);
		landCreatureMovement.SetNewPitch(engageBodyPitch, transitionTimeToEngagePitch);
	}

	/// <summary>
	/// Low health with shouldHideWhenLowOnHealth set always flees. Otherwise, with chances 0.4 and
	/// 0.25, a roll below 0.4 attacks, below 0.65 spits if spitFX is set, and anything else picks a
	/// new circle spot.
	/// </summary>
	private void DecideEngageAction() {
		if ( creatureHealth.isLowOnHealth && shouldHideWhenLowOnHealth ) {
			ChangeState(EBehaviourState.HIDE);
			return;
		}
		
		float decision = UnityEngine.Random.value;
		
		if ( decision < chanceToAttack ) {
			BeginAttack();
		} else if ( spitFX != null && decision < chanceToAttack + chanceToSpit ) {
			BeginSpit();
		} else {
			PursueAttackCircleOffset();
		}
	}
	
	/// <summary>
	/// Stops steering and switches to Strafe mode, then waits a random engageDecisionDelay before
	/// the next decision.
	/// </summary>
	private void BeginEngageIdle() {
		eEngageState = EEngageState.IDLE;
		m_nextEngageDecision = Time.time + Vector2Extensions.RandomFromRange( engageDecisionDelay );
		
		state.steer.direction = Vector3.zero;
		
		baseMovement.moveMode = AIMovementBase.MoveMode.Strafe;
	}

	private void PursueAttackCircleOffset() {
		eEngageState = EEngageState.MOVE_TO_ATTACK_SPOT;
		// The random pursueAttackSpotTimeOut forces a new decision even if the spot is never
		// reached.
		m_nextEngageDecision = Time.time + Vector2Extensions.RandomFromRange( pursueAttackSpotTimeOut );

		SetNewAttackCircleTarget();
		UpdateTarget(GetAttackCirclePosition());
	}

	private void BeginAttack() {
		eEngageState = EEngageState.ATTACK;
		PrepareForAttack();
	}

	/// <summary>
	/// The escape timer restarts whenever the prey comes back inside preyEscapeDistance. With 200
	/// and 3, the prey must stay beyond 200 units for over 3 seconds in a row.
	/// </summary>
	protected virtual void UpdateEngageState() {
		if ( !hasPrey ) {
			ChangeState(EBehaviourState.IDLE);
			return;
		}

		if ( creatureZone != null ) {
			if ( !m_isPreyOutsideEscapeDistance ) {
				if ( Vector3.Distance( transform.position, prey.transform.position ) > preyEscapeDistance ) {
					m_isPreyOutsideEscapeDistance = true;
					m_preyReachedEscapeDistanceTime = Time.time;
				}
			} else {
				if ( Vector3.Distance( transform.position, prey.transform.position ) < preyEscapeDistance ) {
					m_isPreyOutsideEscapeDistance = false;
				} else if ( Time.time > m_preyReachedEscapeDistanceTime + escapeTime ) {
					ChangeState( EBehaviourState.IDLE );
					return;
				}
			}
		}

		switch (eEngageState) {
		case EEngageState.IDLE:
			UpdateEngageIdle();
			break;
		case EEngageState.MOVE_TO_ATTACK_SPOT:
			UpdateMoveToAttackCirclePosition();
			break;
		case EEngageState.ATTACK:
			UpdateAttackPrey();
			break;
		case EEngageState.SPIT:
			UpdateSpit();
			break;
		}
	}

	/// <summary>
	/// Resetting the check time to 0 makes the next GetAttackCircleOffset recompute at once. The
	/// direction is forward turned toward right by up to attackCircleMaxAngle degrees, and a
	/// negative draw turns it toward the left.
	/// </summary>
	private void SetNewAttackCircleTarget() {
		m_reachedAttackCircleTarget = false;
		m_nextAttackCircleOffsetCheck = 0;
		
		attackCircleOffsetDirection = Vector3.RotateTowards( Vector3.forward, Vector3.right, UnityEngine.Random.Range( -attackCircleMaxAngle, attackCircleMaxAngle ) * Mathf.Deg2Rad, 0f );
		attackCircleOffsetDistance = UnityEngine.Random.Range( attackCircleDistance.x, attackCircleDistance.y );
	}

	/// <summary>
	/// Clears the Hit flag that CreatureTookDamageFromPlayer sets on the animator.
	/// </summary>
	public void HitFinish() {
		baseMovement.animator.SetBool( "Hit", false );
	}

	/// <summary>
	/// Keeps looking at the prey with no movement until the decision timer expires.
	/// </summary>
	private void UpdateEngageIdle() {
		state.lookPos = prey.transform.position;
		state.steer.distance = Vector3.Distance(state.lookPos, transform.position);
		
		if (Time.time > m_nextEngageDecision) {
			DecideEngageAction();
		}
	}
	
	private void UpdateMoveToAttackCirclePosition() {
		// Once the spot is reached, the target stops following the prey so the creature settles
		// where it is.
		if ( !m_reachedAttackCircleTarget && Time.time > nextUpdateTargetTime ) {
			UpdateTarget(GetAttackCirclePosition());
		}

		if (hasDirectPathToTarget) {
			// Reaching the spot latches, so later drift does not switch the creature back to
			// pursuing.
			if ( !m_reachedAttackCircleTarget && Vector3.Distance( transform.position, steeringBehaviours.ProjectOnXZ(targetPosition) ) < thresholdBeforeArrive ) {
				m_reachedAttackCircleTarget = true;
			}

			if ( !m_reachedAttackCircleTarget ) {
				steeringBehaviours.Pursue(this, prey, prey.transform.position, GetAttackCircleOffset() );
			} else {
				steeringBehaviours.Arrive(this, targetPosition, arriveDistance, prey.transform.position);
				if ( Vector3.Distance(transform.position, steeringBehaviours.ProjectOnXZ(targetPosition)) < thresholdBeforeArriveFinish ) {
					BeginEngageIdle();
					return;
				}
			}
		} else {
			steeringBehaviours.Seek(this, currentNodePosition, false);
		}

		// Runs even while moving, so the timeout can replace the approach with another action.
		if (Time.time > m_nextEngageDecision) {
			DecideEngageAction();
		}
	}

	private void UpdateAttackPrey() {
		switch (eAttackState) {
		case EAttackState.PREPARE:
			UpdatePrepareAttack();
			break;
		case EAttackState.PERFORM:
			UpdatePerformAttack();
			break;
		case EAttackState.RECOVER:
			UpdateRecoverFromAttack();
			break;
		}
	}

	/// <summary>
	/// Stops steering, fires a tense emote and schedules the strike prepareForAttackTime later; the
	/// pose and animator flag are optional.
	/// </summary>
	private void PrepareForAttack() {
		creatureSound.FireEmote( CreatureEmote.TENSE );
		
		eAttackState = EAttackState.PREPARE;
		state.steer.direction = Vector3.zero;
		baseMovement.moveMode = AIMovementBase.MoveMode.Strafe;

		m_performAttackTime = Time.time + prepareForAttackTime;

		if ( usePrepareToAttackPose && landCreatureMovement.proceduralLegHub != null ) {
			landCreatureMovement.proceduralLegHub.SetPose(prepareToAttackPose);
		}

		if (animator != null) {
			animator.SetBool("IsAttacking", true);
		}
	}

	/// <summary>
	/// When waiting for the pose, the timer restarts at the moment the pose locks, so the delay is
	/// pose time plus prepareForAttackTime; while locked the creature steers backwards.
	/// </summary>
	private void UpdatePrepareAttack() {
		state.lookPos = prey.transform.position;
		state.steer.distance = Vector3.Distance(state.lookPos, transform.position);

		if ( waitForAttackPose && usePrepareToAttackPose && landCreatureMovement.proceduralLegHub != null ) {
			if (landCreatureMovement.proceduralLegHub.isPoseReady && !landCreatureMovement.proceduralLegHub.isLocked) {
				landCreatureMovement.proceduralLegHub.isLocked = true;
				m_performAttackTime = Time.time + prepareForAttackTime;
			} else if (landCreatureMovement.proceduralLegHub.isLocked) {
                state.steer.direction = -transform.forward;
				
				if (Time.time > m_performAttackTime) {
					// The pose is released unlockPrepareForAttackPoseDelay seconds after the
					// strike starts, not immediately.
					Invoke("UnlockPose", unlockPrepareForAttackPoseDelay);
					PerformAttack();
				}
			}
		} else if (Time.time > m_performAttackTime) {
			PerformAttack();
		}
	}

	private void UnlockPose() {
		if (landCreatureMovement.proceduralLegHub != null) {
			landCreatureMovement.proceduralLegHub.UnlockAllLegs();
			landCreatureMovement.proceduralLegHub.DismissPose();
		}
	}
	
	/// <summary>
	/// Subclasses can pass false to use their own attack instead of the default charge.
	/// </summary>
	protected virtual void PerformAttack( bool performDefaultChargeAttack = true ) {
		eAttackState = EAttackState.PERFORM;
		m_impartedDamage = false;
		hasAttacked = true;

		if ( performDefaultChargeAttack ) {
			StartCharge();
		}
	}

	protected virtual void UpdatePerformAttack() {
		switch (eChargeAttackState) {
		case EChargeAttackState.CHARGE:
			UpdateCharge();
			break;
		case EChargeAttackState.BITE:
			UpdateBite();
			break;
		case EChargeAttackState.REGROUP:
			UpdateRegroup();
			break;
		}
	}

	/// <summary>
	/// Records the start time for the chargeTime timeout and raises and pitches the body for the
	/// charge.
	/// </summary>
	private void StartCharge() {
		eChargeAttackState = EChargeAttackState.CHARGE;
		m_startChargeAttackTime = Time.time;
		m_impartedDamage = false;
		m_hasPosedBiteLegs = false;

		baseMovement.SetNewHeight(chargeBodyHeight, transitionTimeToChargeHeight);
		landCreatureMovement.SetNewPitch(chargeBodyPitch, transitionTimeToChargePitch);
	}

	/// <summary>
	/// Bite legs are placed once inside distanceToBitePose; inside distanceToBite the bite starts.
	/// Otherwise, after chargeTime (e.g. 1.5 s), the charge is abandoned: posture resets and the
	/// attack moves to RECOVER.
	/// </summary>
	private void UpdateCharge() {
		steeringBehaviours.Seek(this, prey.transform.position, true);

		float cachedDist = Vector3.Distance(transform.position, steeringBehaviours.ProjectOnXZ(prey.transform.position));

		if ( landCreatureMovement.proceduralLegHub != null && !m_hasPosedBiteLegs && cachedDist < distanceToBitePose ) {
			ActivateBitePoseLegs(bitePoseStopOffset);
		}
		
		if ( cachedDist < distanceToBite ) {
			StartBite();
		} else if ( Time.time > m_startChargeAttackTime + chargeTime ) {
			UnlockPose();
			baseMovement.SetNewHeight(engageBodyHeight, transitionTimeToEngageHeight);
			landCreatureMovement.SetNewPitch(engageBodyPitch, transitionTimeToEngagePitch);
			if (animator != null) {
				animator.SetBool("IsAttacking", false);
			}
			RecoverFromAttack();
		}
	}

	/// <summary>
	/// Places two legs either side of the prey; offset (2,0) with scale 1 puts them 2 units to the
	/// creature's left and right of the prey.
	/// </summary>
	private void ActivateBitePoseLegs( Vector2 legOffset ) {
		m_hasPosedBiteLegs = true;
		ProceduralLegHub.CustomLegPose[] legPoses = new ProceduralLegHub.CustomLegPose[2];
		legPoses[0] = new ProceduralLegHub.CustomLegPose( true, prey.transform.position + ( transform.forward * legOffset.y - transform.right * legOffset.x ) * landCreatureMovement.proceduralLegHub.scale );
		legPoses[1] = new ProceduralLegHub.CustomLegPose( true, prey.transform.position + ( transform.forward * legOffset.y + transform.right * legOffset.x ) * landCreatureMovement.proceduralLegHub.scale );
		landCreatureMovement.proceduralLegHub.CreateCustomPose(	legPoses, true );
	}

	/// <summary>
	/// Poses the legs if the charge skipped that step, then clears the flag so UpdateBite can apply
	/// the idle pose later.
	/// </summary>
	private void StartBite() {
		if ( landCreatureMovement.proceduralLegHub != null && !m_hasPosedBiteLegs ) {
			ActivateBitePoseLegs(bitePoseStopOffset);
		}
		
		creatureSound.FireEmote( CreatureEmote.ATTACK );
		
		eChargeAttackState = EChargeAttackState.BITE;

		if (isBiteAnimEligible) {
			baseMovement.animator.Play(biteAnimationState);
		}

		m_biteEndTime = Time.time + biteWaitTime;
		m_hasPosedBiteLegs = false;
		m_hasReachedBiteStopPose = false;
	}

	/// <summary>
	/// After the stop pose is ready, holds it for holdTimeOnBiteStopPose, then applies the idle
	/// pose once, because ActivateBitePoseLegs sets the flag again.
	/// </summary>
	private void UpdateBite() {
		steeringBehaviours.RotateToTarget(this, prey.transform.position);
		
		if ( landCreatureMovement.proceduralLegHub != null && !m_hasPosedBiteLegs && landCreatureMovement.proceduralLegHub.isPoseReady ) {
			if ( !m_hasReachedBiteStopPose ) {
				m_hasReachedBiteStopPose = true;
				m_activateBiteIdlePoseTime = Time.time + holdTimeOnBiteStopPose;
			} else if ( Time.time > m_activateBiteIdlePoseTime ) {
				ActivateBitePoseLegs(bitePoseIdleOffset);
			}
		}

		// When waiting for the animation event with an eligible animator, the timer is ignored and
		// BiteFinished must be called from outside.
		if (!waitForBiteEndAnimEvent || !isBiteAnimEligible) {
			if (Time.time > m_biteEndTime) {
				BiteFinished();
			}
		}
	}
	
	public void BiteFinished() {
		StartRegroup();
		UnlockPose();
	}
	
	/// <summary>
	/// eAttackState stays PERFORM while regrouping, so a collision in this phase can still deal
	/// damage if none landed yet.
	/// </summary>
	protected void StartRegroup() {
		eChargeAttackState = EChargeAttackState.REGROUP;
		UpdateRegroupDirection();

		baseMovement.SetNewHeight(engageBodyHeight, transitionTimeToEngageHeight);
		landCreatureMovement.SetNewPitch(engageBodyPitch, transitionTimeToEngagePitch);

		if (animator != null) {
			animator.SetBool("IsAttacking", false);
		}
	}

	/// <summary>
	/// Backs away until more than regroupDistance from the prey, then picks a new engage action.
	/// </summary>
	private void UpdateRegroup() {
		if ( Time.time > m_nextRegroupDirection ) {
			UpdateRegroupDirection();
		}

		steeringBehaviours.Seek(this, transform.position + m_regroupDirection * 10, prey.transform.position);

		if ( Vector3.Distance(transform.position, steeringBehaviours.ProjectOnXZ(prey.transform.position)) > regroupDistance ) {
			DecideEngageAction();
		}
	}

	/// <summary>
	/// Starts from the horizontal direction away from the prey and rotates it by a random
	/// regroupAngleDeg with a random sign, renewed every regroupDirectionRate seconds.
	/// </summary>
	private void UpdateRegroupDirection() {
		m_nextRegroupDirection = Time.time + regroupDirectionRate;
        Vector3 currentDir = Vector3.Normalize( transform.position - steeringBehaviours.ProjectOnXZ(prey.transform.position) );
        m_regroupDirection = Vector3.RotateTowards( currentDir, -currentDir, UnityEngine.Random.Range(regroupAngleDeg.x, regroupAngleDeg.y) * Mathf.Deg2Rad * ( UnityEngine.Random.value > 0.5f ? -1 : 1 ), 0f );
	}

	private void RecoverFromAttack() {
		eAttackState = EAttackState.RECOVER;
		m_finishRecoilTime = Time.time + recoverFromAttackTime;
	}

	private void UpdateRecoverFromAttack() {
		// Eases the leftover steering toward zero, by 2 times the frame time each frame.
		state.steer.direction = Vector3.Lerp(state.steer.direction, Vector3.zero, Time.deltaTime * 2);

		if (Time.time > m_finishRecoilTime) {
			PursueAttackCircleOffset();
		}
	}

	/// <summary>
	/// Spitting steps back for 0.25 s, forward for 0.4 s, emits spit 0.275 s after that, and
	/// returns to circling 0.5 s after the spit begins.
	/// </summary>
	private void BeginSpit() {
		eEngageState = EEngageState.SPIT;
		BeginStepBack();
	}

	private void UpdateSpit() {
		switch (eSpitState) {
		case ESpitState.STEP_BACK:
			UpdateStepBack();
			break;
		case ESpitState.STEP_FORWARD:
			UpdateStepForward();
			break;
		case ESpitState.SPIT:
			UpdatePerformSpit();
			break;
		}
	}

	private void BeginStepBack() {
		eSpitState = ESpitState.STEP_BACK;
		spitTimeStamp = Time.time;
	}

	private void UpdateStepBack() {
		Vector3 myPosition = transform.position;
		Vector3 preyPosition = steeringBehaviours.ProjectOnXZ( prey.transform.position );
		Vector3 dirToPrey = preyPosition - myPosition;
		
		// Seeks the point mirrored behind the creature, away from the prey, while facing the prey.
		steeringBehaviours.Seek(this, myPosition - dirToPrey, prey.transform.position);

		if (Time.time > spitTimeStamp + 0.25f) {
			BeginStepForward();
		}
	}

	private void BeginStepForward() {
		eSpitState = ESpitState.STEP_FORWARD;
		spitTimeStamp = Time.time;
	}

	private void UpdateStepForward() {
		Vector3 myPosition = transform.position;
		Vector3 preyPosition = steeringBehaviours.ProjectOnXZ(prey.transform.position);
		Vector3 dirToPrey = preyPosition - myPosition;

		steeringBehaviours.Seek(this, myPosition + dirToPrey, true);

		if (Time.time > spitTimeStamp + 0.4f) {
			PerformSpit();
		}
	}

	private void PerformSpit() {
		eSpitState = ESpitState.SPIT;
		Invoke("EmitSpit", 0.275f);
		spitTimeStamp = Time.time;
		// Movement stops for the spit while EmitSpit is already scheduled.
		steeringBehaviours.Stop(this);
	}

	/// <summary>
	/// Aims the particle system along the creature's facing at the moment of emission.
	/// </summary>
	private void EmitSpit() {
		spitFX.transform.forward = transform.forward;
		spitFX.Emit(spitEmitAmount);
	}

	private void UpdatePerformSpit() {
		if (Time.time > spitTimeStamp + 0.5f) {
			PursueAttackCircleOffset();
		}
	}

	private Vector3 GetAttackCirclePosition() {
		return prey.transform.position + GetAttackCircleOffset();
	}

	/// <summary>
	/// Cached and refreshed every attackCircleOffsetCheckRate seconds, so the spot turns with the
	/// prey's facing.
	/// </summary>
	private Vector3 GetAttackCircleOffset() {
		if ( Time.time > m_nextAttackCircleOffsetCheck ) {
			m_nextAttackCircleOffsetCheck = Time.time + attackCircleOffsetCheckRate;
		
			m_currentAttackCircleOffset = prey.transform.TransformDirection(attackCircleOffsetDirection) * attackCircleOffsetDistance;
		}

		return m_currentAttackCircleOffset;
	}

	/// <summary>
	/// Only objects with IDamageable take damage; m_impartedDamage holds TakeDamage's result, so a
	/// refused hit leaves later contacts in the same attack free to try again.
	/// </summary>
	public virtual void DamagePrey(GameObject preyHit, Vector3 hitPosition, Vector3 hitNormal, Vector3 heading) {
		var victimDamageIface = preyHit.GetComponent<IDamageable>();
		if (victimDamageIface != null) {
			DamagePacket damage = new DamagePacket( false, preyHit, gameObject, attackDamage, hitPosition, hitNormal, heading );
			m_impartedDamage = victimDamageIface.TakeDamage( damage );
			if ( m_impartedDamage )
				PlayerGUI.SpawnDamageUI(damage, Color.green);
		}
	}

	/// <summary>
	/// Restores normal height and pitch and releases any leg pose so no attack posture carries into
	/// the next state.
	/// </summary>
	protected virtual void ExitEngageState() {
		baseMovement.SetNewHeight(normalBodyHeight, transitionTimeToNormalHeight);
		landCreatureMovement.SetNewPitch(normalBodyPitch, transitionTimeToNormalPitch);
		UnlockPose();
	}

	#endregion
	#region Hide

	/// <summary>
	/// Flight starts by running to a random point, then switches to evasion after
	/// seekRandomEscapeTargetTime.
	/// </summary>
	private void EnterHideState(EBehaviourState transitionState) {
		baseMovement.turnSpeed = hideTurnSpeed;
		SeekRandomEscapeTarget();
	}

	private void UpdateHideState() {
		if (!hasPrey) {
			ChangeState(EBehaviourState.IDLE);
			return;
		}

		// Prey beyond distanceUntilFleePursuer ends the flight.
		if (Vector3.Distance(transform.position, prey.transform.position) > distanceUntilFleePursuer) {
			ChangeState(EBehaviourState.IDLE);
			return;
		}

		switch (eHideState) {
		case EHideState.SEEK_ESCAPE_TARGET:
			UpdateSeekEscapeTarget();
			break;
		case EHideState.EVADE_DANGER:
			UpdateEvadeDanger();
			break;
		}
	}

	private void SeekRandomEscapeTarget() {
		eHideState = EHideState.SEEK_ESCAPE_TARGET;
		m_beginEvadingTime = Time.time + UnityEngine.Random.Range( seekRandomEscapeTargetTime.x, seekRandomEscapeTargetTime.y );

		m_escapeTarget = GetEscapeTarget();
		UpdateTarget(m_escapeTarget);
	}

	private void UpdateSeekEscapeTarget() {
		if (Time.time > nextUpdateTargetTime) {
			UpdateTarget(m_escapeTarget);
		}

		// The final true argument is also passed in the charge and step-forward seeks.
		steeringBehaviours.Seek(this, currentNodePosition, true);

		if (Time.time > m_beginEvadingTime) {
			BeginEvadingDanger();
		}
	}

	private void BeginEvadingDanger() {
		eHideState = EHideState.EVADE_DANGER;
		UpdateEvadeTarget();
	}

	private void UpdateEvadeDanger() {
		if (Time.time > nextUpdateTargetTime) {
			UpdateTarget(m_currentEvadeTarget);
		}

		if (Time.time > m_nextUpdateEvadeTarget) {
			UpdateEvadeTarget();
		}

		steeringBehaviours.Seek(this, currentNodePosition, true);

		// Once any hiding spot is known, it switches to HUNT, whose Enter coming from HIDE heads
		// to a hiding spot.
		if (m_hidingSpots.Count > 0) {
			ChangeState(EBehaviourState.HUNT);
		}
	}

	/// <summary>
	/// The point lies escapeDistance from the prey within escapeMaxAngle of the prey's forward, so
	/// it is in front of the prey.
	/// </summary>
	private Vector3 GetEscapeTarget() {
		Vector3 dirToUsFromPrey = Vector3.RotateTowards( prey.transform.forward, prey.transform.right, UnityEngine.Random.Range( -escapeMaxAngle, escapeMaxAngle ) * Mathf.Deg2Rad, 0f );
		return prey.transform.position + dirToUsFromPrey * escapeDistance;
	}

	/// <summary>
	/// Looks evadeFeelerDistance along the evade direction computed from the prey and renews it
	/// every evadeTargetRate seconds.
	/// </summary>
	private void UpdateEvadeTarget() {
		m_nextUpdateEvadeTarget = Time.time + evadeTargetRate;
		m_currentEvadeSteeringResult = steeringBehaviours.EvadeResult(prey);
		m_currentEvadeTarget = transform.position + m_currentEvadeSteeringResult.direction * evadeFeelerDistance;
		UpdateTarget(m_currentEvadeTarget);
	}

	protected virtual void ExitHideState() {
	}

	#endregion

	#region Spawn Underground

	/// <summary>
	/// Turns off movement, leg animation, gravity and the collider so the body can pass through the
	/// ground, then places it spawnHeightBelowGround under the found ground.
	/// </summary>
	private void EnterSpawnUndergroundState(EBehaviourState transitionState) {
		creatureSound.FireEmote( CreatureEmote.CALM );
		
		baseMovement.enabled = false;

		ProceduralLegHub legHub = GetComponentInChildren<ProceduralLegHub>();
		if (legHub != null) {
			legHub.isPaused = true;
		}

		((baseMovement.rigidbody)).useGravity = false;
        GetComponent<Collider>().enabled = false;

		if (spawnFromUndergroundFX) spawnFromUndergroundFX.SetActive(true);

		FindGround();

		// If no ground was hit, m_originalGroundHeight keeps its previous value, 0 on first use.
		transform.SetPositionY( m_originalGroundHeight - spawnHeightBelowGround );
	}

	/// <summary>
	/// Casts down from 10 units above for 100 units, so ground up to 90 units below is found.
	/// </summary>
	private void FindGround() {
		RaycastHit raycastHit;
		if (Physics.Raycast(transform.position + Vector3.up * 10, -Vector3.up, out raycastHit, 100, baseMovement.groundLayers)) {
            m_foundGround = true;
            m_originalGroundHeight = raycastHit.point.y;
		} 
	}

	/// <summary>
	/// Retries the ground search while none is found and lifts at a fixed speed. With ground at 0,
	/// 2 below and 2 above, it rises 4 units, about 0.8 s at 5 units per second.
	/// </summary>
	private void UpdateSpawnUnderground() {
		if ( !m_foundGround ) {
			FindGround();
		}

		baseMovement.rigidbody.velocity = Vector3.up * riseFromGroundVelocity;

		if ( ( transform.position.y >= m_originalGroundHeight + finishedRisingHeight ) ) {
			ChangeState( m_stateAfterSpawnUnderground );
		}
	}

	/// <summary>
	/// Undoes each change made on entry and, when an owner id was assigned, hands ownership back
	/// 0.2 s later.
	/// </summary>
	private void ExitSpawnUndergroundState() {
		creatureSound.FireEmote( CreatureEmote.TENSE );
		
		baseMovement.enabled = true;

		ProceduralLegHub legHub = GetComponentInChildren<ProceduralLegHub>();
		if (legHub != null) {
			legHub.isPaused = false;
		}

		((baseMovement.rigidbody)).useGravity = true;
        GetComponent<Collider>().enabled = true;

        if (ownerId >= 0) {
            Invoke("TransferOwnershipDelayed", 0.2f);
        }
	}

	private void TransferOwnershipDelayed() {
		TransferOwnership(ownerId);
	}

	#endregion

	public void AssignPrey(GameObject newPrey) {
		prey = newPrey;
	}

	/// <summary>
	/// Sets the follow-up state before the switch, because the rise's completion reads it.
	/// </summary>
	public void SpawnUnderground(EBehaviourState stateAfterSpawn) {
		m_stateAfterSpawnUnderground = stateAfterSpawn;
		ChangeState(EBehaviourState.SPAWN_UNDERGROUND);
	}

	/// <summary>
	/// Duplicates are not checked; Remove takes out only one matching entry.
	/// </summary>
	public void AddHidingSpot(HidingSpot newHidingSpot) {
		m_hidingSpots.Add(newHidingSpot);
	}

	public void RemoveHidingSpot(HidingSpot oldHidingSpot) {
		m_hidingSpots.Remove(oldHidingSpot);
	}

	/// <summary>
	/// Dead players are ignored, and the same object can be added more than once.
	/// </summary>
	public void AddNearbyPrey(GameObject newPrey) {
		var playerHealth = newPrey.GetComponent<PlayerHealth>();
		if (playerHealth != null && playerHealth.isDead) {
			return;
		}

		m_nearbyPrey.Add(newPrey);
	}

	public void RemoveNearbyPrey(GameObject leftPrey) {
		m_nearbyPrey.Remove(leftPrey);
	}

	/// <summary>
	/// Releases any pose and goes idle; the creature only becomes tamed if it has a chip mount.
	/// </summary>
	public void CreatureTrappedInCage( CreatureCage newCage ) {
		UnlockPose();
		cage = newCage;
		ChangeState(EBehaviourState.IDLE);
		if (creatureChipMount != null) {
			isTamed = true;
		}
	}

	/// <summary>
	/// The hurt emote plays even when tamed. Otherwise the attacker is engaged, unless players are
	/// ignored, and the Hit flag is set regardless; HitFinish clears it.
	/// </summary>
	public void CreatureTookDamageFromPlayer(GameObject playerObj) {
		creatureSound.FireEmote( CreatureEmote.HURT );
		
		if ( isTamed ) return;
		
		hasAttacked = true;
		EngageNewPrey(playerObj);
		
		if (baseMovement.animator != null) {
			baseMovement.animator.SetBool("Hit", true);
		}
	}
	
	public void CreatureDead() {
	}
}
