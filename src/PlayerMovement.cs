/*
 * Drives the locally owned player character's movement, animation and collider on planets and in
 * space through a Rigidbody and an Animator. CleanInput turns stick input into a character-local
 * move vector, a turn amount and forward/strafe values. FixedUpdate then applies grounded or
 * airborne physics on planets, or thrust and torque in space, probes the ground, resizes the
 * crouch capsule and feeds the animator. On planets, OnAnimatorMove collects root-motion deltas
 * and MoveFixed turns them into Rigidbody velocity. Ground and air transitions pass through
 * EnterGround and EnterAir, which reset jump and hover timers and notify the IK manager.
 */
using UnityEngine;
using System;
using Rewired;

public class PlayerMovement : MonoBehaviour {

	/// <summary>
	/// Assigned in Awake only on the instance whose PhotonView is locally owned; remote copies
	/// leave it untouched.
	/// </summary>
	public static PlayerMovement Me;

	[Header("Base Parameters")]
    [Range(0, 4)]
    public float m_GravityMultiplier = 2f;             
    /// <summary>
    /// Length of the downward ray in CheckGroundStatus. EnterAir and HandleAirborneMovement
    /// overwrite it while airborne, and m_OrigGroundCheckDistance keeps the Inspector value to
    /// restore when falling.
    /// </summary>
    public float m_GroundCheckDistance = 0.3f;          
    /// <summary>
    /// stickyForce is recomputed only when the height above the ground hit is below this value.
    /// </summary>
    public float airborneThreshold = 0.1f;              
    public LayerMask groundMask;
    public float m_MoveSpeedMultiplier = 1f;            
    public float m_AnimSpeedMultiplier = 1f;            
    public float m_RunCycleLegOffset = 0.2f;            
    /// <summary>
    /// Multiplied by groundDistance to form stickyForce, which MoveFixed subtracts along
    /// transform.up so the body is pressed onto the ground.
    /// </summary>
    public float groundStickyEffect = 4f;               
    public float groundStickyMinThreshold = 0.05f;      
	public int m_WeaponType;
    public float rifleBaseAnimSpeed = 1.1f;
    public float meleeBaseAnimSpeed = 1.1f;


    [Header("Rotation")]
	public float m_MovingTurnSpeed = 360f;
    public float m_StationaryTurnSpeed = 180f;


    [Header("References")]
	public Animator animator;
    public Rigidbody rigidbody;
    public CapsuleCollider collider;


    [Header("Jumping and Falling")]
    public float airSpeed = 6f;
    public float airControl = 2f;
    public float m_JumpPower = 12f;
	public float jumpRepeatDelayTime = 0.5f;
	/// <summary>
	/// Hover lift scales with (m_MaxHoverHeight - distance) / m_MaxHoverHeight, so lift falls to
	/// zero at this height and turns downward above it.
	/// </summary>
	public float m_MaxHoverHeight = 20f;
	public float bounceDamp = 0.2f;
	public float undulationOffset = 0.5f;
	public float undulationSpeed = 2f;
	public float gravityModifier = 50f;
	/// <summary>
	/// hoverDelay and hoverDuration are measured from EnterAir. With 0.35 and 2.5, hovering is
	/// possible from 0.35 s to 2.85 s after leaving the ground.
	/// </summary>
	public float hoverDelay = 0.35f;
	public float hoverDuration = 2.5f;


    [Header("Movement")]
    public MoveMode moveMode;
    public ParticleSystem dustParticle;


    [Header("Melee")]
	public AnimationClip[] meleeAnimation;
	public AnimationClip[] meleeAnimationIdle;
	/// <summary>
	/// A random 0–4 from StartMeleeAttack, plus 10 when the attack began while standing still;
	/// SendEvent matches animation-event prefixes against it.
	/// </summary>
	int m_MeleeIndex;


    [Header("Hovering")]
	public Vector3 jetPackThrust;
	/// <summary>
	/// Both hold absolute Time.time values, not durations.
	/// </summary>
	float m_HoverDelay;
	float m_HoverDuration;


	[Header("Crouching")]
    public LayerMask HeadRoomMask;
	public float m_CapsuleCrouchModifier = 0.65f;
    /// <summary>
    /// Captured once in Start, so crouch scaling always works from the standing size and never
    /// compounds.
    /// </summary>
    float m_CapsuleHeight;
    Vector3 m_CapsuleCenter;


    [Header("Space Walk")]
    public Vector3 spacewalkThrust;


    [Header("Explosions")]
    public float m_ExplosionPower = 5000f;
    public float m_ExplosionTorque = 1000f;
    public float m_MaxExplosionDistance = 100f;


    [HideInInspector]
    public float m_TurnAmount;
    [HideInInspector]
    public bool m_Crouch;
    [HideInInspector]
    public bool m_Attacking;
    [HideInInspector]
    public bool m_Jumping;


    private float jumpTime;
    private float nextJump;
    private bool m_Hovering;

    /// <summary>
    /// True only while airborne with jump held and the hover flag set by HandleAirborneMovement.
    /// </summary>
    public bool IsHovering() {
        return (!m_IsGrounded && m_Jump && m_Hovering);
    }

    Vector3 m_Move;
    bool m_IsGrounded;
    bool m_Jump;

    float m_OrigGroundCheckDistance;
    /// <summary>
    /// Used both as the half-cycle split for foot plants and to halve the collider radius for
    /// headroom sphere casts.
    /// </summary>
    float k_Half = 0.5f;
    float m_StrafeAmount;
    float m_ForwardAmount;
    float m_InputMagnitude;
    float groundDistance;
    float stickyForce;

    /// <summary>
    /// OnAnimatorMove accumulates root-motion deltas here, and MoveFixed is the only place that
    /// resets them.
    /// </summary>
    Vector3 fixedDeltaPosition;
    Quaternion fixedDeltaRotation;

    /// <summary>
    /// Indices 0–2 drive animator layers 1–3, and indices 4 and 5 drive layers 4 and 5.
    /// UpdateLayerWeights eases each current weight toward its target.
    /// </summary>
    private float[] layerWeight = new float[6];
    private float[] targetWeight = new float[6];

    public float ForwardVelocity() {
        // Converts world velocity to local space, so the result is speed along the facing
        // direction and is negative when moving backward.
        return transform != null ? transform.InverseTransformDirection(rigidbody.velocity).z : 0;
    }

    /// <summary>
    /// Set only when CheckGroundStatus first misses the ground after being grounded; it delays the
    /// under-surface check by one second.
    /// </summary>
    public float enterAirTime {
        get;
        private set;
    }

    /// <summary>
    /// Limits the unbounded downward raycast in CheckGroundStatus to at most once per second.
    /// </summary>
    public float lastCheckForUnderSurfaceTime {
        get;
        private set;
    }

    public bool hitReaction {
        get;
        set;
    }

    int m_FootPlant = -1;

    public PhotonView photonView {
        get;
        set;
    }

    /// <summary>
    /// Only the locally owned instance stays enabled; disabling the component stops FixedUpdate on
    /// remote copies, while public calls such as PlayHitReaction still reach them.
    /// </summary>
    void Awake() {

        photonView = GetComponent<PhotonView>();

        if (photonView.isMine) {
            Me = this;
        } else {
            enabled = false;
        }

    }

    public void Start () {

        // The collider size is cached before any crouch scaling, so later restores return to the
        // standing shape.
        m_CapsuleHeight = collider.height;
        m_CapsuleCenter = collider.center;
        m_OrigGroundCheckDistance = m_GroundCheckDistance;

        // Weapon layers start at zero to match the zero-filled layerWeight array.
        animator.SetLayerWeight(1, 0);
        animator.SetLayerWeight(2, 0);
        animator.SetLayerWeight(3, 0);

        // Registers with the message hub on the "gameplay" channel only when the hub exists.
        if (Messenger.use != null)
            Messenger.use.Listen("gameplay", this);
	}

    private void _CameraBombShake(MessageCameraBombShake msg) {


        // Falls off linearly with distance: at half of m_MaxExplosionDistance the strength is half
        // of msg.impact, and beyond that distance it is zero, leaving the player
        // unaffected.
        float strength = Mathf.Max(0f, 1f - Vector3.Distance(transform.position, msg.position) / m_MaxExplosionDistance) * msg.impact;

        // The push points away from the blast. An extra upward push of a quarter of that size
        // follows. With impact 1 at 25 of 100 units, strength is 0.75, giving 3750 outward and
        // 937.5 upward.
        Vector3 direction = (transform.position - msg.position).normalized;

        rigidbody.AddForce(direction * strength * m_ExplosionPower);
        rigidbody.AddForce(Vector3.up * strength * m_ExplosionPower * 0.25f);

    }

    /// <summary>
    /// Rigidbody interpolation is used only on foot and is switched off for every other vehicle
    /// state.
    /// </summary>
    public void SetControlType() {
        if (Player.VehicleState == VehicleState.ON_FOOT) {
            rigidbody.interpolation = RigidbodyInterpolation.Interpolate;
        } else {
            rigidbody.interpolation = RigidbodyInterpolation.None;
        }
    }

    public void SetVehicleState() {

        if (Player.VehicleState == VehicleState.ON_FOOT) {


            // Feeds zero input and pushes it to the animator before physics resumes, so move
            // values from before the vehicle don't carry over.
            CleanInput(Vector3.zero, false, false, false);
            UpdateAnimator();

            rigidbody.isKinematic = false;
            animator.enabled = true;

            // On planets, rotation is frozen and pitch and roll are zeroed so the body stands
            // upright. In space, rotation is free but heavily damped, so torque from
            // HandleSpaceWalkMovement dies out once released.
            if (Player.LocationType == LocationType.Planet) {
                rigidbody.constraints = RigidbodyConstraints.FreezeRotation;
                rigidbody.angularDrag = 0.05f;
                PlayerIKManager.Me.EnterAir();
                Vector3 fixedAngles = transform.eulerAngles;
                fixedAngles.x = 0;
                fixedAngles.z = 0;
                transform.eulerAngles = fixedAngles;
            } else if (Player.LocationType == LocationType.Space) {
                print("SetVehicleState");
                animator.Play("Standing", 0, 0f);
                rigidbody.constraints = RigidbodyConstraints.None;
                rigidbody.angularDrag = 5f;
                rigidbody.interpolation = RigidbodyInterpolation.Interpolate;
                PlayerIKManager.Me.EnterAir();
                PlayerIKManager.Me.StartHover();
            }

            enabled = true;

        } else {

            // Off foot, the body becomes kinematic with the animator off, and input is cleared
            // before the component disables itself.
            animator.enabled = false;

            rigidbody.interpolation = RigidbodyInterpolation.None;
            rigidbody.isKinematic = true;

            CleanInput(Vector3.zero, false, false, false);

            enabled = false;

        }

    }

    /// <summary>
    /// Because this method exists, root motion is routed here instead of being applied to the
    /// transform. Deltas are summed, and on planets they are turned into velocity at once. In space
    /// nothing clears them until a planet frame runs MoveFixed.
    /// </summary>
    public void OnAnimatorMove() {

        fixedDeltaPosition += animator.deltaPosition;
        fixedDeltaRotation *= animator.deltaRotation;

        if (Player.LocationType == LocationType.Planet) {
            MoveFixed();
        }
    }

    void ApplyExtraTurnRotation() {

        // In idle states, aiming down sights turns the body directly at 1000 degrees per second
        // per unit of turn; otherwise the animator's own root rotation is applied.
        if (animator.GetCurrentAnimatorStateInfo(0).IsName("Idle") ||
            animator.GetCurrentAnimatorStateInfo(0).IsName("CouchIdleAndTurnInPlace")) {

            if (PlayerControl.Me.HasWeaponEquiped() && PlayerWeaponController.IsLookingDownSights) {
                transform.Rotate(0, m_TurnAmount * 1000 * Time.deltaTime, 0);
            } else {
                transform.rotation *= animator.deltaRotation;
            }


        } else {

            // Turn speed blends by forward amount: at forward 0.5 it is 270 degrees per second, so
            // turn 0.5 gives 135 degrees per second. Sprinting can push forward to 2, but Lerp
            // clamps its factor, so the rate caps at m_MovingTurnSpeed.
            float turnSpeed = Mathf.Lerp(m_StationaryTurnSpeed, m_MovingTurnSpeed, m_ForwardAmount);
            transform.Rotate(0, m_TurnAmount * turnSpeed * Time.deltaTime, 0);

        }
    }
  
    /// <summary>
    /// Movement for the current grounded state runs before CheckGroundStatus updates that state, so
    /// a take-off or landing found here takes effect on the next step. The capsule is resized
    /// before the headroom check, then the animator is fed.
    /// </summary>
    void FixedUpdate () {

        if (Player.LocationType == LocationType.Planet) {

            if (m_IsGrounded) {
                HandleGroundedMovement();
            } else {
                HandleAirborneMovement();
            }

            CheckGroundStatus();
            ScaleCapsuleForCrouching();
            PreventStandingInLowHeadroom();

            UpdateAnimator();

        } else if (Player.LocationType == LocationType.Space) {

            HandleSpaceWalkMovement();
        }

        UpdateLayerWeights();

    }

    void MoveFixed() {

        if (m_IsGrounded) {

            // While attacking on the ground, any stick input above 0.1 forces full input
            // magnitude.
            if (m_Attacking) {
                if (PlayerInput.InputMove().magnitude > 0.1f) {
                    m_InputMagnitude = 1f;
                }
            }

            // Turns the accumulated displacement into a per-second velocity: 0.02 m over a 0.02 s
            // step gives 1 m/s. The vertical part keeps the physics value so gravity and jumps
            // survive, and sticky force is then subtracted along up.
            Vector3 vel = (fixedDeltaPosition * m_MoveSpeedMultiplier / Time.deltaTime);
            vel.y = rigidbody.velocity.y;
            vel -= transform.up * stickyForce * Time.deltaTime;
            rigidbody.velocity = vel;

            if (Player.ControlType == ControlType.ThirdPerson) {
                rigidbody.velocity = Vector3.Lerp(rigidbody.velocity, vel, Time.deltaTime * 20);
            } else {
                rigidbody.velocity = vel;
            }
        }

        fixedDeltaPosition = Vector3.zero;
        fixedDeltaRotation = Quaternion.identity;
    }

    /// <summary>
    /// Projects stick input onto the character's axes in first person and onto the camera's axes
    /// otherwise. It clamps the result to unit length, then converts it to local space, so z is
    /// forward and x is strafe.
    /// </summary>
    public void CleanInput(Vector2 inputMove, bool crouch, bool jump, bool sprint) {

        Vector3 cameraMove = Vector3.zero;

        switch (Player.ControlType) {
        case ControlType.FirstPerson:
                cameraMove = inputMove.y * transform.forward + inputMove.x * transform.right;
            break;
        case ControlType.ThirdPerson:
                cameraMove = (inputMove.y * Player.Camera.transform.forward) + (inputMove.x * Player.Camera.transform.right);
            break;
        case ControlType.TRADITIONAL_3RD_PERSON:
                cameraMove = (inputMove.y * Player.Camera.transform.forward) + (inputMove.x * Player.Camera.transform.right);
            break;
        }

        // A diagonal such as (1,1) has magnitude 1.414 and is scaled back to 1, so diagonal input
        // isn't faster.
        if (cameraMove.magnitude > 1) {
            cameraMove.Normalize();
        }

        m_Move = transform.InverseTransformDirection(cameraMove);


        // With a weapon, while airborne, or in first person, turn is the signed yaw from body
        // facing to camera facing scaled to -1..1; a camera 90 degrees to the right gives 0.5.
        if (PlayerControl.Me.HasWeaponEquiped() || !m_IsGrounded || Player.ControlType == ControlType.FirstPerson) {

            Vector3 a = Player.Transform.rotation * Vector3.forward;
            Vector3 b = Player.Camera.transform.rotation * Vector3.forward;
            float target = Mathf.Atan2(a.x, a.z) * Mathf.Rad2Deg;
            float current = Mathf.Atan2(b.x, b.z) * Mathf.Rad2Deg;
            float deltaAngle = Mathf.DeltaAngle(target, current);
            m_TurnAmount = deltaAngle / 180f;

        } else {

            // Otherwise turn is the move direction's angle in radians. Input almost straight
            // behind gives a value near ±π whose sign flips with tiny changes, so anything past
            // 3.1 is zeroed.
            m_TurnAmount = Mathf.Atan2(m_Move.x, m_Move.z);

            if (Mathf.Abs(m_TurnAmount) > 3.1f) {
                m_TurnAmount = 0;
            }

        }

        m_InputMagnitude = inputMove.magnitude;

        m_Jump = jump;
        m_Crouch = crouch;

        // Immobilized players lose all movement and jumping and are switched to equip slot 0.
        if (PlayerInventory.Me.isImmobilized) {
            m_ForwardAmount = 0;
            m_StrafeAmount = 0;
            m_Jump = false;
            PlayerInventory.Me.SwapToEquipSlot(0);
        } else if (PlayerWeaponController.IsLookingDownSights ||
            PlayerHealth.Me.IsSuffering() || PlayerInventory.Me.isSeverelyEncumbered) {
            if (PlayerInventory.Me.isSeverelyEncumbered) {
                m_Jump = false;
                PlayerInventory.Me.SwapToEquipSlot(0);
            }
            // Aiming, suffering or heavy encumbrance halves the target speed. The value eases
            // toward it by deltaTime × 5, so at 0.02 s each call covers 10% of the gap.
            m_ForwardAmount = Mathf.Lerp(m_ForwardAmount, m_Move.z * 0.5f, Time.deltaTime * 5f);
            m_StrafeAmount = Mathf.Lerp(m_StrafeAmount, m_Move.x * 0.5f, Time.deltaTime * 5f);
        } else if (Player.ControlType == ControlType.ThirdPerson) {
            // Third-person sprint doubles the forward target to 2 unless encumbered. Other control
            // types take the values at once, without easing.
            m_ForwardAmount = Mathf.Lerp(m_ForwardAmount, (sprint && !PlayerInventory.Me.isEncumbered ? m_Move.z * 2 : m_Move.z), Time.deltaTime * 5f);
            m_StrafeAmount = Mathf.Lerp(m_StrafeAmount, m_Move.x, Time.deltaTime * 5f);
        } else {
            m_ForwardAmount = (sprint && !PlayerInventory.Me.isEncumbered) ? m_Move.z * 2 : m_Move.z;
            m_StrafeAmount = m_Move.x;
        }

    }

    /// <summary>
    /// Repeat calls during an attack are ignored. Random.Range with integers excludes 5, so one of
    /// five clips is chosen, and both clip arrays need at least five entries.
    /// </summary>
    public void StartMeleeAttack() {

        if (m_Attacking) {
            return;
        }

        m_Attacking = true;
        m_MeleeIndex = UnityEngine.Random.Range(0, 5);

        if (PlayerInput.InputMove().magnitude < 0.1f) {
            // Standing still uses the idle clips with MeleeIndex 1.0–1.8, and the stored index
            // gains 10 so SendEvent can tell idle-set events apart. Moving uses 0.0–0.8. The
            // Invoke ends the attack after the clip length unless an AttackComplete event comes
            // first.
            Invoke("SetAttackComplete", meleeAnimationIdle[m_MeleeIndex].length);
            animator.SetFloat("MeleeIndex", 1+ m_MeleeIndex * 0.2f);
            m_MeleeIndex += 10;
        } else {
            Invoke("SetAttackComplete", meleeAnimation[m_MeleeIndex].length);
            animator.SetFloat("MeleeIndex", m_MeleeIndex * 0.2f);
        }

        print(m_MeleeIndex);

        animator.SetBool("Attack", m_Attacking);
    }

    /// <summary>
    /// Gates SendEvent to at most one accepted event per fixed timestep.
    /// </summary>
    float nextMeleeSendEvent = 0f;
    /// <summary>
    /// Expects "index:name" strings, so the text must contain a colon and start with an integer.
    /// Only events whose prefix equals m_MeleeIndex act, which ignores events from other clips;
    /// "12:ProcessImpactStart" acts only during idle attack 2.
    /// </summary>
    public void SendEvent(string eventMessage) {

        
        if (!photonView.isMine) {
            return;
        }

        
        string[] e = eventMessage.Split(new char[] { ':' });

        if ((Time.time > nextMeleeSendEvent) && int.Parse(e[0]) == m_MeleeIndex) {
            nextMeleeSendEvent = Time.time + Time.fixedDeltaTime;
            if (eventMessage.Split(new char[] { ':' })[1] == "ProcessImpactStart") {
                (PlayerWeaponController.Me.currentWeapon as PlayerMelee).ThirdPersonBeginProcessImpact();
            } else if (eventMessage.Split(new char[] { ':' })[1] == "ProcessImpactEnd") {
                (PlayerWeaponController.Me.currentWeapon as PlayerMelee).ThirdPersonEndProcessImpact();
            } else if (eventMessage.Split(new char[] { ':' })[1] == "AttackComplete") {
                SetAttackComplete();
            }
        }

    }

    /// <summary>
    /// Reached either from the Invoke timer or from the AttackComplete event. CancelInvoke keeps
    /// the timer from running it a second time.
    /// </summary>
    void SetAttackComplete() {
        CancelInvoke("SetAttackComplete");
        m_Attacking = false;
        animator.SetBool("Attack", m_Attacking);
        (PlayerWeaponController.Me.currentWeapon as PlayerMelee).ThirdPersonEndProcessImpact();
    }
    
    /// <summary>
    /// Damped SetFloat calls smooth the values over the given time. Turn is smoothed over a full
    /// second, and Suffering rises as stamina falls.
    /// </summary>
    public void UpdateAnimator() {

        animator.SetFloat("Forward", m_ForwardAmount);
        if (Player.ControlType == ControlType.ThirdPerson) {
            animator.SetFloat("Strafe", m_StrafeAmount, 0.2f, Time.deltaTime);
        } else {
            animator.SetFloat("Strafe", m_StrafeAmount);
        }
        animator.SetFloat("Turn", m_TurnAmount, 1f, Time.deltaTime);
        animator.SetBool("Crouch", m_Crouch);
        animator.SetBool("OnGround", m_IsGrounded);
        animator.SetFloat("InputMagnitude", m_InputMagnitude);
        animator.SetInteger("FootPlant", m_FootPlant);
        animator.SetFloat("Suffering", 1f- PlayerHealth.Me.staminaAmount(), 0.2f, Time.deltaTime);
        animator.SetBool("FirstPerson", Player.ControlType == ControlType.FirstPerson);

        // update current animation speed
        if (m_IsGrounded) {
           

            // Base speed depends on weapon type and is multiplied by a state factor. A rifle at
            // 1.1 while sprinting with multiplier 1 targets 1.32, and animator.speed eases toward
            // the target.
            float moveAnimSpeed = 1f;

            if (PlayerWeaponController.Me.isRifle) {
                moveAnimSpeed = rifleBaseAnimSpeed;
            } else if (PlayerWeaponController.Me.isMelee) {
                moveAnimSpeed = meleeBaseAnimSpeed;
            }

            if (m_Attacking || hitReaction) {
                moveAnimSpeed *= 1.3f;
            } else if (PlayerControl.Me.IsSprinting()) {
                moveAnimSpeed *= m_AnimSpeedMultiplier * 1.2f;
            } else if (PlayerWeaponController.IsLookingDownSights && Player.ControlType == ControlType.FirstPerson) {
                moveAnimSpeed *= m_AnimSpeedMultiplier * 0.65f;
            } else if (PlayerHealth.Me.IsSuffering()) {
                moveAnimSpeed *= 1.0f;
            } else {
                moveAnimSpeed *= m_AnimSpeedMultiplier;
            }
           
            animator.speed = Mathf.Lerp(animator.speed, moveAnimSpeed, Time.deltaTime * 5);
            

        } else {

            // In the air, the animator slows toward a frozen pose, while jumpTime follows smoothed
            // vertical velocity.
            jumpTime = Mathf.Lerp(jumpTime, rigidbody.velocity.y, Time.deltaTime * 3);
    
            animator.speed = Mathf.Lerp(animator.speed, 0f, Time.deltaTime * 5);
        }

    }

    void UpdateLayerWeights() {

        // Weapon layers ease at rate 10, the reload layer at 3 and the tool layer at 20, so each
        // settles at its own pace.
        layerWeight[0] = Mathf.Lerp(layerWeight[0], targetWeight[0], Time.deltaTime * 10f);
        layerWeight[1] = Mathf.Lerp(layerWeight[1], targetWeight[1], Time.deltaTime * 10f);
        layerWeight[2] = Mathf.Lerp(layerWeight[2], targetWeight[2], Time.deltaTime * 10f);

        animator.SetLayerWeight(1, layerWeight[0]);
        animator.SetLayerWeight(2, layerWeight[1]);
        animator.SetLayerWeight(3, layerWeight[2]);

        layerWeight[4] = Mathf.Lerp(layerWeight[4], targetWeight[4], Time.deltaTime * 3f);
        animator.SetLayerWeight(4, layerWeight[4]);

        // In tool or map mode, the layer 5 target follows the base state: crouch idle gives 0,
        // aiming or idle gives 1, anything else 0.5. Outside these modes it keeps what SwapWeapon
        // set.
        if (PlayerWeaponController.Me.isInToolMode || PlayerWeaponController.Me.isInMapMode) {
            if (animator.GetCurrentAnimatorStateInfo(0).IsName("CouchIdleAndTurnInPlace")) {
                targetWeight[5] = 0;
            } else if (PlayerWeaponController.IsLookingDownSights || animator.GetCurrentAnimatorStateInfo(0).IsName("Idle")) {
                targetWeight[5] = 1;
            } else {
                targetWeight[5] = 0.5f;
            }
            
        }
        layerWeight[5] = Mathf.Lerp(layerWeight[5], targetWeight[5], Time.deltaTime * 20f);
        animator.SetLayerWeight(5, layerWeight[5]);

    }

    /// <summary>
    /// Clears every target, then raises at most one, from the first matching weapon flag; with no
    /// match all layers fade to zero.
    /// </summary>
    public void SwapWeapon() {

        targetWeight[0] = 0;
        targetWeight[1] = 0;
        targetWeight[2] = 0;
        targetWeight[3] = 0;
        targetWeight[4] = 0;
        targetWeight[5] = 0;

        if (PlayerWeaponController.Me.isRifle) {
            targetWeight[0] = 1;
        } else if (PlayerWeaponController.Me.isPistol) {
            targetWeight[1] = 1;
        } else if (PlayerWeaponController.Me.isMelee) {
            targetWeight[2] = 1;
        } else if (PlayerWeaponController.Me.isInToolMode) {
            targetWeight[5] = 1;
        }


    }

    /// <summary>
    /// Raises layer 4 and restarts the matching reload state from its start; other weapon types
    /// only raise the weight. ReloadWeaponFinish lowers it again.
    /// </summary>
    public void ReloadWeapon() {

        targetWeight[4] = 1;

        if (PlayerWeaponController.Me.isPistol) {
            animator.Play("Pistol_Reload", 4, 0f);
        } else if (PlayerWeaponController.Me.isRifle) {
            animator.Play("Rifle_Reload", 4, 0f);
        }
    }

    public void ReloadWeaponFinish() {
        targetWeight[4] = 0;
    }

    public void EnterGround(GameObject groundObject) {

        // A landing starts the jump cooldown, so HandleGroundedMovement can't jump again for
        // jumpRepeatDelayTime.
        nextJump = Time.time + jumpRepeatDelayTime;
        m_IsGrounded = true;
        PlayerIKManager.Me.EnterGround();

        // handle land by checking velocity
        Vector3 vel = transform.InverseTransformDirection(rigidbody.velocity);
        if (groundObject.CompareTag("Terrain")) {
            float fallVelocity = -Me.rigidbody.velocity.y;
            // Landing on terrain faster than 5 m/s emits dust in proportion to speed: a 7.3 m/s
            // fall rounds up to 8 and emits 40 particles.
            if (fallVelocity > 5) {
                dustParticle.startColor = dustParticle.GetComponent<ParticleLighting>().GetParticleColor();
                dustParticle.Emit(Mathf.CeilToInt(fallVelocity) * 5);
            }
        }

        // Local velocity above about 0.32 m/s picks the landing. Moving forward over 4 m/s while
        // falling over 9 plays land-to-walk; a gentler fall at that speed plays nothing. Slower
        // landings are hard past 12 m/s down and normal otherwise.
        if (vel.sqrMagnitude > 0.1f) {
            if (Player.ControlType == ControlType.FirstPerson) {
                FirstPersonCamera.Me.EnterGround(vel.y);
            }

            if (vel.z > 4f) {
                if (vel.y < -9) {
                    animator.Play("JumpIdleLand2Walk");
                }
            } else {
                if (vel.y < -12) {
                    animator.Play("JumpIdleLandHard");
                } else {
                    animator.Play("JumpIdleLand");
                }
            }
        }
    }

    public void HandleGroundedMovement() {

        // A jump needs the cooldown to have passed, jump held, no crouch, and the base layer in
        // Idle or WalkWithStrafe; it sets vertical velocity directly.
        if ((Time.time > nextJump) && m_Jump && m_Crouch == false) {

            if (animator.GetCurrentAnimatorStateInfo(0).IsName("Idle") || animator.GetCurrentAnimatorStateInfo(0).IsName("WalkWithStrafe")) {
                rigidbody.velocity = new Vector3(rigidbody.velocity.x, m_JumpPower, rigidbody.velocity.z);
                EnterAir();
            }
        }

        if (animator.GetCurrentAnimatorStateInfo(0).IsName("WalkWithStrafe")) {
            // The walk cycle is shifted by 0.2 and split in halves. Normalized time 2.4 becomes
            // 0.6, which gives foot plant -1.
            float repFloat = Mathf.Repeat(animator.GetCurrentAnimatorStateInfo(0).normalizedTime + 0.2f, 1.0f);
            m_FootPlant = repFloat < k_Half ? 1 : -1;
        }

        if (Player.ControlType == ControlType.ThirdPerson) {
            ApplyExtraTurnRotation();
        }

    }

    /// <summary>
    /// The short ground ray keeps take-off from being read as landing, and the hover window is
    /// stamped relative to this moment.
    /// </summary>
    void EnterAir() {

        m_IsGrounded = false;
        m_GroundCheckDistance = 0.1f;
        m_HoverDelay = Time.time + hoverDelay;
        m_HoverDuration = m_HoverDelay + hoverDuration;
        PlayerIKManager.Me.EnterAir();
    }

    public void HandleAirborneMovement() {

        // Hovering needs jump held, the time window open, and ground somewhere below within
        // groundMask.
        if (m_Jump && (Time.time > m_HoverDelay && Time.time < m_HoverDuration)) {

            RaycastHit hit;

			if (Physics.Raycast(transform.position, Vector3.down, out hit, Mathf.Infinity, groundMask)) {

				if (m_Hovering == false) {
                    m_Hovering = true;
                    PlayerIKManager.Me.StartHover();
                }

                float distance = hit.distance;
				// A sine term shifts the measured height by up to ±undulationOffset, so the hover
				// bobs.
				distance -= Mathf.Sin(Time.time * undulationSpeed) * undulationOffset;

				// At height 5 with a maximum of 20, mult is 0.75, and the force is gravity's
				// opposite times 50 × 0.75 × 0.2, that is 7.5 times gravity upward.
				float mult = (m_MaxHoverHeight - distance) / m_MaxHoverHeight;

				rigidbody.AddForce(-Physics.gravity * gravityModifier * mult * bounceDamp);

				// m_Move is local, which matches AddRelativeForce. Carrying a weapon cuts jetpack
				// steering to 30%.
				Vector3 rv = m_Move * (PlayerWeaponController.Me.hasEquippedWeapon ? jetPackThrust.x * 0.3f : jetPackThrust.x);
				rv.y = 0f;
				rigidbody.AddRelativeForce(rv); 

			} else {

                // With no ground below, hovering ends and ordinary air control applies.
                if (m_Hovering == true) {
                    m_Hovering = false;
                    PlayerIKManager.Me.EndHover();
                }

                Vector3 rv = m_Move * airControl;
				rv.y = 0;
				rigidbody.AddRelativeForce(rv);
			}

		} else {

            if (m_Hovering == true) {
                m_Hovering = false;
                PlayerIKManager.Me.EndHover();
            }

            
            Vector3 rv = m_Move * airControl;
			rv.y = 0;
			rigidbody.AddRelativeForce(rv);

        }

        // Adds the gravity beyond the normal amount: a multiplier of 2 adds one extra gravity, for
        // 2g in total.
        Vector3 grav = Physics.gravity * m_GravityMultiplier - Physics.gravity;
        rigidbody.AddForce(grav);

        // While rising, the ground ray is nearly zero so the body can't re-ground on take-off;
        // once falling, the original length is restored.
        m_GroundCheckDistance = rigidbody.velocity.y <= 0 ? m_OrigGroundCheckDistance : 0.01f;

    }

    public void HandleSpaceWalkMovement() {

        // Holding Zoom applies torque toward the camera, with yaw from the body's right against
        // the camera's forward and pitch from the body's forward against the camera's up, plus
        // stick-driven turning.
        if (PlayerInput.RewiredPlayer.GetButton("Zoom")) {
            float yDot = Vector3.Dot(transform.right, Player.Camera.transform.forward);
			rigidbody.AddRelativeTorque(Vector3.up * yDot * spacewalkThrust.z);

            float xDot = Vector3.Dot(transform.forward, Player.Camera.transform.up);
			rigidbody.AddRelativeTorque(Vector3.right * xDot * spacewalkThrust.z);

			rigidbody.AddRelativeTorque(Vector3.up * m_Move.x * spacewalkThrust.z * 0.1f);
			rigidbody.AddRelativeTorque(Vector3.right * m_Move.z * spacewalkThrust.z * 0.5f);
		}

		float thrust = 0f;
		// The shoulder buttons roll in opposite directions, so pressing both cancels out.
		thrust = PlayerInput.RewiredPlayer.GetButton("RightShoulder") ? -1f : 0f;
		thrust += PlayerInput.RewiredPlayer.GetButton("LeftShoulder") ? 1f : 0f;
		rigidbody.AddRelativeTorque(Vector3.forward * thrust * spacewalkThrust.z);

		float thrustUpDown = 0f;

        // Jump thrusts up and crouch down; jump wins when both are held.
        if (m_Jump) {
			thrustUpDown += spacewalkThrust.y;
        } else if (m_Crouch) {
			thrustUpDown -= spacewalkThrust.y;
		}

        // Stick thrust uses raw input along local x and z, not the camera-based m_Move.
        rigidbody.AddRelativeForce(spacewalkThrust.x * PlayerInput.InputMove().x, thrustUpDown, spacewalkThrust.x * PlayerInput.InputMove().y);


    }

    public void PlayAnim(string animName) {
        animator.Play(animName);
    }

    /// <summary>
    /// The local owner in first person gets a camera hit effect instead of the animation. Remote
    /// copies play the animation without IK. The flag speeds ground animation by 1.3 and is cleared
    /// after one second.
    /// </summary>
    public void PlayHitReaction() {
        if (photonView.isMine) {
            if (Player.ControlType == ControlType.FirstPerson) {
                FirstPersonCamera.Me.PlayerHit();
            } else {
                animator.Play("Hit_Strong");
                hitReaction = true;
                PlayerIKManager.Me.EnterHitReaction();
            }
        } else {
            animator.Play("Hit_Strong");
            hitReaction = true;
        }
        Invoke("HitReactionFinish", 1f);
    }


    /// <summary>
    /// First-person play shows nothing here but still schedules HitReactionFinish.
    /// </summary>
    public void PlayVitalHurtReaction() {
        if (Player.ControlType == ControlType.FirstPerson) {
        } else {
            animator.Play("vitals_hurtReaction");
            hitReaction = true;
            PlayerIKManager.Me.EnterHitReaction();
        }
        Invoke("HitReactionFinish", 1f);
    }

    public void HitReactionFinish() {
        hitReaction = false;
        // IK exit runs only for the owner, matching where PlayHitReaction entered it.
        if (photonView.isMine) {
            PlayerIKManager.Me.ExitHitReaction();
        }
    }
    
    public void ScaleCapsuleForCrouching() {
        if (m_IsGrounded && m_Crouch) {
            // Scales height and center from the cached standing values, so a 2 m capsule with 0.65
            // becomes 1.3 m.
            collider.height = m_CapsuleHeight * m_CapsuleCrouchModifier;
            collider.center = m_CapsuleCenter * m_CapsuleCrouchModifier;
            m_Crouch = true;
        } else {
            // A sphere of half the collider radius is cast upward from just above the base over
            // the standing height. If anything on HeadRoomMask blocks it, the player stays
            // crouched and keeps the small capsule.
            Ray crouchRay = new Ray(this.rigidbody.position + Vector3.up * collider.radius * k_Half, Vector3.up);
            float crouchRayLength = m_CapsuleHeight - collider.radius * k_Half;
            if (Physics.SphereCast(crouchRay, collider.radius * k_Half, crouchRayLength, HeadRoomMask)) {
                m_Crouch = true;
                return;
            }
            collider.height = m_CapsuleHeight;
            collider.center = m_CapsuleCenter;
            m_Crouch = false;
        }
    }

    public void PreventStandingInLowHeadroom() {
        // prevent standing up in crouch-only zones
        if (!m_Crouch) {
            Ray crouchRay = new Ray(this.rigidbody.position + Vector3.up * collider.radius * k_Half, Vector3.up);
            float crouchRayLength = m_CapsuleHeight - collider.radius * k_Half;
            if (Physics.SphereCast(crouchRay, collider.radius * k_Half, crouchRayLength, HeadRoomMask)) {
                m_Crouch = true;
            }
        }
    }

    void CheckGroundStatus() {

        RaycastHit hitInfo;

        // The ray starts 0.1 above the pivot and reaches m_GroundCheckDistance down, so its length
        // follows the airborne adjustments. EnterGround runs before the flag is set, so it sees
        // the transition.
        if (Physics.Raycast(transform.position + (Vector3.up * 0.1f), Vector3.down, out hitInfo, m_GroundCheckDistance, groundMask)) {

            if (m_IsGrounded == false) {
                EnterGround(hitInfo.collider.gameObject);
            }

            m_IsGrounded = true;

            // Stored 0.1 above the hit point as the teleport target for the under-surface recovery
            // below.
            Player.LastGroundedPosition = hitInfo.point + Vector3.up * 0.1f;

            groundDistance = transform.position.y - hitInfo.point.y;

            // Sticky force grows with the gap: a 0.02 gap times 4 gives 0.08.
            if (groundDistance < airborneThreshold) {
                stickyForce = groundStickyEffect * groundDistance;
                if (m_InputMagnitude < groundStickyMinThreshold) {
                    stickyForce = Mathf.Clamp(stickyForce, 1f, stickyForce *= 0.5f);
                }
            }

            // if on structure
            if (hitInfo.collider.gameObject.layer == 28) {
                            
                // Hits on layer 28 look for a StructureObject in the parents, and a missing one is
                // treated like leaving any structure.
                StructureObject structureObject = hitInfo.collider.gameObject.GetComponentInParent<StructureObject>();

                if (structureObject != null) {

                    // if not in structure already
                    if (Player.Structure == null || Player.Structure != structureObject.gameObject) {

                        if (Player.Structure != null) {
                            Player.Structure.GetComponent<StructureObject>().OnExitStructure();
                        }

                        if (structureObject.pressurizedSegment.isPressurized) {
                            structureObject.OnEnterStructure();
                        }

                        // if in structure already, but inside pressurized seg
                    } else if (!Player.IsInPressurizedStructure && structureObject.pressurizedSegment.isPressurized) {
                        structureObject.OnEnterStructure();
                    }

                    Player.Structure = structureObject.gameObject;
                    Player.IsInPressurizedStructure = structureObject.pressurizedSegment.isPressurized;

                } else {

                    if (Player.Structure != null) {
                        Player.Structure.GetComponent<StructureObject>().OnExitStructure();
                    }

                    Player.Structure = null;
                    Player.IsInPressurizedStructure = false;

                }

            } else {


                if (Player.Structure != null) {
                    Player.Structure.GetComponent<StructureObject>().OnExitStructure();
                }

                Player.Structure = null;
                Player.IsInPressurizedStructure = false;

            }
            

        } else {

            // Leaving the ground stamps the time and runs EnterAir only on the first missed step.
            if (m_IsGrounded) {
                enterAirTime = Time.time;
                EnterAir();
            }

            m_IsGrounded = false;

            // After one second airborne, and at most once per second, an unbounded ray checks for
            // any ground below. If none is found, the player is teleported to the last grounded
            // position.
            if (Time.time > (enterAirTime + 1f) && Time.time > (lastCheckForUnderSurfaceTime + 1f)) {

                lastCheckForUnderSurfaceTime = Time.time;

                if (!Physics.Raycast(transform.position + (Vector3.up * 0.1f), Vector3.down, Mathf.Infinity, groundMask)) {

                    // player is under the surface
                    PlayerGUI.Me.SpawnPopupMessage("Teleporting back to surface");
                    PlayerControl.Me.TeleportToPosition(Player.LastGroundedPosition, transform.rotation, -1);
                }
            }

        }
        
        // Published every step for other components that read Player.IsGrounded.
        Player.IsGrounded = m_IsGrounded;

    }

    [Serializable]
    public enum MoveMode {

        Directional,
        Strafe
    }
}
