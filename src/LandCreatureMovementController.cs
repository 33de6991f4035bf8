/*
 * Drives a ground-walking creature's rigidbody from the AI brain's steering state and keeps its
 * animator, FinalIK grounder and procedural leg hub in step with it. Update turns steering into
 * smoothed animation values and queues a per-frame displacement through Move. FixedUpdate consumes
 * that queue, either by easing onto the ground point under root motion or by writing a physics
 * velocity. It then aligns the body to the ground normal, turns it, and runs GroundCheck, which
 * sets onGround, sticky force and platform velocity for the next step. On a networked session only
 * the owning instance simulates; remote copies stay kinematic and receive the leg state through
 * OnPhotonSerializeView.
 */
using UnityEngine;
using RootMotion.FinalIK;

public class LandCreatureMovementController : AIMovementBase
{
    [Header( "References")]
    public GrounderIK grounderIK;
    public ProceduralLegHub proceduralLegHub;

    [Header( "Verify Ground")]
    public LayerMask terrainMask;

    /// <summary>
    /// Weight from 0 to 1 for tilting grounded velocity from the world plane toward the ground's
    /// tangent plane; 0 skips the tilt.
    /// </summary>
    public float velocityToGroundTangentWeight;

    private bool blockRotation = false;
    
    [Header("Animation Stuff")]
    [SerializeField] private float pivotOffset = 0.0f;
    [SerializeField] private AnimationCurve moveSpeedForward, moveSpeedBackward, moveSpeedRun;
    [SerializeField] private string forwardParameter, strafeParameter;

    // hovering
    [SerializeField] private bool doesHover = false;
    [SerializeField] private Transform hoverTransform;
    [SerializeField] private float hoverFrequency, hoverAmplitude;
    private float m_startTime, m_startHeight;

    // Jump
    public float jumpRepeatDelayTime;

    private float m_currentJumpSpeed;

    [Header("Movement")]
    public bool smoothPhysics = true;
    public float smoothAccelerationTime = 0.2f;
    public float linearAccelerationSpeed = 3f;
    public float platformFriction = 7f;
    public float groundStickyEffect = 4f;
    public float maxVerticalVelocityOnGround = 3f;
    public float quickStudderTimeOnStop = 1.5f;

    [Header("Rotation")]
    public float orientationSpeed = 2f;
    public float turnSpeedLimiterAmount = 2f;
    public float stationaryTurnSpeedMlp = 1f;

    [Header("Jumping and Falling")]
    public float airSpeed = 6f;
    public float airControl = 2f;
    public float jumpPower = 12f;
    public float jumpSpeed = 10f;
    public float jumpDecreaseLerpSpeed = 5f;

    protected Vector3 moveDirection;

    /// <summary>
    /// Air speed rises by the jump boost set in StartJump, which FixedUpdate eases back toward
    /// zero.
    /// </summary>
    private float currentAirSpeed { get { return airSpeed + m_currentJumpSpeed; } }


    private Vector3 normal;
    private Vector3 platformVelocity;
    private Vector3 platformAngularVelocity;

    private RaycastHit hit;

    private string continentTerrainTag = "Terrain";
    private string infiniteTerrainTag = "Dirt";

    private float jumpLeg;
    private float jumpEndTime;
    private float forwardMlp = 0.0f;

    /// <summary>
    /// Under root motion the animator's velocity is the real movement, so it is reported instead of
    /// the rigidbody's.
    /// </summary>
    public Vector3 currentVelocity { get { return animator != null && animator.applyRootMotion ? animator.velocity : m_rigidbody.velocity; } }
    /// <summary>
    /// True only when grounded, more than a second since the last airborne step, and moving faster
    /// than about 1.73 units per second (squared speed above 3).
    /// </summary>
    public bool isCurrentlyMoving { get { return onGround && Time.time > lastAirTime + 1.0f && currentVelocity.sqrMagnitude > 3.0f; } }

    private float groundDistance;

    private float lastAirTime;

    private float stickyForce;
    private Vector3 groundPoint;

    public Vector3 GetPivotPoint()
    {
        // A zero offset turns the creature about its own position.
        if(pivotOffset == 0)
        {
            return transform.position;
        }

        return transform.position + transform.forward * pivotOffset;
    }
    private Vector3 moveDirectionVelocity;

    private Vector3 fixedDeltaPosition;
    private Quaternion fixedDeltaRotation;

    /// <summary>
    /// Until this time IsAboveGround answers true without raycasting.
    /// </summary>
    private float checkForAboveGroundTime { get; set; }

    protected override void Start()
    {
        base.Start();
        m_startTime = Time.time;

        // Only hovering creatures need hoverTransform, so its rest height is read only then.
        if (doesHover)
        {
            m_startHeight = hoverTransform.localPosition.y;
        }
    }

    /// <summary>
    /// Clears displacement and rotation left queued from before the component was disabled.
    /// </summary>
    private void OnEnable()
    {
        fixedDeltaPosition = Vector3.zero;
        fixedDeltaRotation = Quaternion.identity;
    }

    /// <summary>
    /// Adds up the displacement queued by each Update, scaled by moveSpeed, until the next
    /// FixedUpdate uses and clears it.
    /// </summary>
    public void Move(Vector3 deltaPosition, Quaternion deltaRotation)
    {
        fixedDeltaPosition += deltaPosition * moveSpeed;
        fixedDeltaRotation *= deltaRotation;
    }

    private void FixedUpdate()
    {
        // Remote copies are moved by the network, so physics is switched off and nothing else runs
        // here.
        if(PhotonNetwork.connected && !photonView.isMine)
        {
            m_rigidbody.isKinematic = true;
            return;
        }else
        {
            m_rigidbody.isKinematic = false;
        }


        // Eases the jump speed boost back toward zero after StartJump sets it.
        m_currentJumpSpeed = Mathf.Lerp(m_currentJumpSpeed, 0.0f, Time.deltaTime * jumpDecreaseLerpSpeed);

        if(animator != null && animator.applyRootMotion)
        {
            RootMotionMove();
        }else
        {
            MoveFixed(fixedDeltaPosition);
        }

        fixedDeltaPosition = Vector3.zero;

        // Tilts the body's up axis toward the ground normal; the normal is the one found by
        // GroundCheck in the previous physics step, since GroundCheck runs later here.
        transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.FromToRotation(transform.up, normal) * transform.rotation, Time.deltaTime * orientationSpeed);

        transform.rotation *= fixedDeltaRotation;
        fixedDeltaRotation = Quaternion.identity;

        Rotate();

        GroundCheck();

        // Friction changes only when the creature is not counted as moving and its feet are within
        // half the airborne threshold of the ground.
        if(!isCurrentlyMoving && groundDistance < airborneThreshold * 0.5f)
        {
            HighFriction();
        }else
        {
            ZeroFriction();
        }


        // Jump input is looked at only while grounded, so a held jump waits until landing.
        if(onGround)
            animState.jump = ActivateJump();

        // Apply extra gravity.
        if (!onGround)
            m_rigidbody.AddForce(Physics.gravity * gravityMultiplier - Physics.gravity);
    }


    protected override void Update()
    {
        if(!enabled) { return; }

        // Runs before the network check so remote copies keep their legs animating from the synced
        // state.
        if (proceduralLegHub != null)
        {
            if (!proceduralLegHub.enabled)
                proceduralLegHub.enabled = true;

            if (proceduralLegHub.isPaused)
                proceduralLegHub.isPaused = false;
        }

        if (PhotonNetwork.connected && !photonView.isMine)
            return;

        base.Update();
        animState.onGround = onGround;
        // Length is capped at 2 when the brain may run and at 1 otherwise; the value above 1 is
        // what selects the run speed below.
        animState.moveDirection = Vector3.ClampMagnitude(GetMoveDirection(), characterBrain.canRun ? 2.0f : 1.0f);

        animState.yVelocity = Mathf.Lerp(animState.yVelocity, m_rigidbody.velocity.y, Time.deltaTime * 10.0f);
        animState.crouch = characterBrain.state.crouch;
        animState.isStrafing = moveMode == MoveMode.Strafe;

        AnimationUpdate();
    }

    private void AnimationUpdate()
    {
        speedMagnitude = animState.moveDirection.magnitude;

        float forward = 0.0f, strafe = 0.0f;

        Vector3 dir = transform.TransformDirection(animState.moveDirection.normalized);
        float ax = Mathf.Abs(animState.moveDirection.z);
        float az = Mathf.Abs(animState.moveDirection.x);

        // Below half speed both blend values ease toward 0. Example: moveDirection (0,0,1.5) has
        // magnitude 1.5, so forward is +2; (0,0,−0.8) gives −1.
        if(speedMagnitude >= 0.5f)
        {
            // az holds the sideways size and ax the forward size, so strafing is picked only when
            // sideways motion is larger.
            if(animState.isStrafing && az > ax) // strafe block on the x axis
            {
                strafe = Mathf.Sign(animState.moveDirection.x);
            }else
            {

                forward = Mathf.Sign(animState.moveDirection.z) * (speedMagnitude > 1.0f ? 2.0f : 1.0f);
            
            }
        }

        if(animator != null)
        {
            if(!string.IsNullOrEmpty(forwardParameter))
                animator.SetFloat(forwardParameter, Mathf.Lerp(animator.GetFloat(forwardParameter), forward, 7.0f * Time.deltaTime));

            if(!string.IsNullOrEmpty(strafeParameter))
                animator.SetFloat(strafeParameter, Mathf.Lerp(animator.GetFloat(strafeParameter), strafe, 7.0f * Time.deltaTime));
        }else
        {
            if(doesHover)
            {
                ApplyHover(speedMagnitude);
            }
        }

        if(proceduralLegHub != null)
        {
            // Thresholds on raw steer length: above 1 runs, above 0.1 walks, else steps in place;
            // a length of 0.5 gives WALK.
            float magnitude = characterBrain.state.steer.direction.magnitude;
            if(magnitude > 1.0f)
            {
                proceduralLegHub.currentMoveState = ELegMoveState.RUN;
            }else if(magnitude > 0.1f)
            {
                proceduralLegHub.currentMoveState = ELegMoveState.WALK;
            }else
            {
                proceduralLegHub.currentMoveState = ELegMoveState.IN_PLACE;
            }
        }

        // The displacement is world direction of unit length per second, so Move's moveSpeed sets
        // the real speed.
        Move( dir * Time.deltaTime, Quaternion.identity);
    }


    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        // Both sides must use the same order: an int leg state then a bool free-fall flag.
        if (stream.isWriting)
        {
            if (proceduralLegHub != null)
            {
                stream.SendNext((int)proceduralLegHub.currentMoveState);
                stream.SendNext(proceduralLegHub.inFreeFallMode);
            }else
            {
                // Without a leg hub the same two values are still written so the receiver always
                // reads a full pair.
                stream.SendNext(0);
                stream.SendNext(false);
            }
        }
        else
        {
            ELegMoveState newState = (ELegMoveState)(int)stream.ReceiveNext();
            bool fallState = (bool)stream.ReceiveNext();

            if (proceduralLegHub != null)
            {
                proceduralLegHub.currentMoveState = newState;
                proceduralLegHub.inFreeFallMode = fallState;
            }
        }
    }

    private void ApplyHover(float speed)
    {
        hoverTransform.localPosition = new Vector3(hoverTransform.localPosition.x, m_startHeight + Mathf.Sin((Time.time - m_startTime) * hoverFrequency) * hoverAmplitude, hoverTransform.localPosition.z);
    }

    private void MoveFixed(Vector3 deltaPosition)
    {
        // Turns the queued displacement into a velocity before platform motion is added.
        Vector3 v = (deltaPosition / Time.deltaTime);
        
        v += new Vector3(platformVelocity.x, 0.0f, platformVelocity.z);
        
        if(onGround)
        {
            if(velocityToGroundTangentWeight > 0f)
            {
                // Rotation that carries world up onto the ground normal, blended by the tangent
                // weight so motion follows slopes.
                Quaternion rotBasedOnGroundRot = Quaternion.FromToRotation(transform.up, normal);
                v = Quaternion.Lerp(Quaternion.identity, rotBasedOnGroundRot, velocityToGroundTangentWeight) * v;
            }
        }else
        {
            // In the air, velocity only drifts toward the steering direction at airControl rate
            // instead of being set.
            Vector3 airVelocity = new Vector3(characterBrain.state.steer.direction.x * currentAirSpeed, 0.0f, characterBrain.state.steer.direction.z * currentAirSpeed);

            v = Vector3.Lerp(m_rigidbody.velocity, airVelocity, Time.deltaTime * airControl);
        }

        // Sticky force pulls the body down while grounded, but not during the short window after a
        // jump starts.
        if(onGround && Time.time > jumpEndTime)
        {
            m_rigidbody.velocity = m_rigidbody.velocity - transform.up * stickyForce * Time.deltaTime;
        }
        
        // speed limit
        v.y = Mathf.Clamp(m_rigidbody.velocity.y, m_rigidbody.velocity.y, onGround ? maxVerticalVelocityOnGround : m_rigidbody.velocity.y);

        // Guards against NaN from a zero delta time or bad input reaching the rigidbody.
        if(float.IsNaN(v.x))
            v.x = 0.0f;

        if(float.IsNaN(v.y))
            v.y = 0.0f;

        if(float.IsNaN(v.z))
            v.z = 0.0f;

        m_rigidbody.velocity = v;

        // The damper is 1 on flat ground and at rest, and falls to 0 between slopeStartAngle and
        // slopeEndAngle. forwardMlp eases toward it, and GetMoveDirection uses it to slow
        // Directional movement.
        float slopeDamper = onGround && deltaPosition != Vector3.zero ? GetSlopeDamper(-deltaPosition / Time.deltaTime, normal) : 1.0f;
        forwardMlp = Mathf.Lerp(forwardMlp, slopeDamper, Time.deltaTime * 5.0f);

    }

    private void RootMotionMove()
    {
        // Under root motion horizontal velocity comes from the animator, and the body is only
        // eased toward the ground point.
        transform.position = Vector3.Lerp(transform.position, groundPoint, Time.deltaTime * 5.0f);
        forwardMlp = 1.0f;
    }

    private Vector3 GetMoveDirection()
    {
        switch(moveMode)
        {
            case MoveMode.Directional:
                // Directional mode always moves straight ahead in local space at steer strength;
                // SmoothDamp eases it and MoveTowards then adds a linear step.
                moveDirection = Vector3.SmoothDamp(moveDirection, new Vector3(0, 0, characterBrain.state.steer.direction.magnitude), ref moveDirectionVelocity, smoothAccelerationTime);
                moveDirection = Vector3.MoveTowards(moveDirection, new Vector3(0, 0, characterBrain.state.steer.direction.magnitude), Time.deltaTime * linearAccelerationSpeed);

                // Scaled by the slope damper so climbing steep slopes slows forward animation.
                return moveDirection * forwardMlp;

            case MoveMode.Strafe:
                Vector3 locamlRotationDirection = Vector3.zero;
                // While crouching for a jump the strafe direction is reversed.
                if(preparingForJump)
                {
                    locamlRotationDirection = transform.InverseTransformDirection(-characterBrain.state.steer.direction);
                }else
                {
                    locamlRotationDirection = transform.InverseTransformDirection(characterBrain.state.steer.direction);
                }
                moveDirection = Vector3.SmoothDamp(moveDirection, locamlRotationDirection, ref moveDirectionVelocity, smoothAccelerationTime);
                moveDirection = Vector3.MoveTowards(moveDirection, locamlRotationDirection, Time.deltaTime * linearAccelerationSpeed);

                return moveDirection;
        }

        return Vector3.zero;
    }


    private void Rotate()
    {
        // No turning while a jump is in progress.
        if(jumped) { return; }

        if(platformAngularVelocity != Vector3.zero)
        {
            // Angular velocity of the platform underfoot is applied as Euler degrees so the
            // creature turns with it.
            transform.rotation = Quaternion.Euler(platformAngularVelocity) * transform.rotation;
        }


        float angle = GetAngleFromForward(GetForwardDirection());
        // Turn speed scales with steer distance, reaching full turnSpeed at
        // turnSpeedLimiterAmount.
        float slerpedTurnSpeed = turnSpeed * Mathf.Clamp01(characterBrain.state.steer.distance / turnSpeedLimiterAmount);

        if(blockRotation)
        {
            angle = 0.0f;
        }else
        {
            if(!isCurrentlyMoving)
            {
                // Standing still, large angles are damped harder: 90° becomes about 45.9°, 180°
                // becomes 1.8°, before stationaryTurnSpeedMlp.
                angle *= (1.01f - Mathf.Abs(angle)/ 180.0f) * stationaryTurnSpeedMlp;
            }
        }

        float rotationAmount = angle * Time.deltaTime * slerpedTurnSpeed;

        if(animator != null)
        {
            animator.SetBool("Turn", Mathf.Abs(rotationAmount) > 0.25f); // 0.25f best with standard rotationAmount
        }

        
        // Turning about the pivot lets a long body swing around a point ahead of its center.
        transform.RotateAround(GetPivotPoint(), transform.up, rotationAmount);
    }

    public void SetNewPitch(float newDesiredPitch, float transitionTime)
    {
        if(proceduralLegHub == null) { return; }

        proceduralLegHub.SetNewPitch(newDesiredPitch, transitionTime);
    }

    public void EnterScream()
    {
        blockRotation = true;
    }

    public void ExitScream()
    {
        blockRotation = false;
    }

    /// <summary>
    /// A hit releases any rotation block set by EnterScream.
    /// </summary>
    public void EnterHit()
    {
        blockRotation = false;
    }

    private Vector3 GetForwardDirection()
    {
        switch (moveMode)
        {
            case MoveMode.Directional:
                // Directional mode faces the steer direction only while moving; otherwise the
                // angle is zero and no turn is made.
                if (isCurrentlyMoving)
                    return characterBrain.state.steer.direction;
                else
                    return transform.forward;
            case MoveMode.Strafe:
                // Strafe mode faces the look position whether or not it moves.
                return characterBrain.state.lookPos - m_rigidbody.position;
        }

        return Vector3.zero;
    }

    private bool ActivateJump()
    {
        if(!characterBrain.state.jump) { return false; }

        if(characterBrain.state.crouch) { return false; }

        // Blocks a new jump until jumpRepeatDelayTime has passed since the last airborne step.
        if(Time.time < lastAirTime + jumpRepeatDelayTime) { return false; }

        // With an animator the jump waits for StartJump from the animation; without one the body
        // stops and StartJump runs after half a second.
        if(animator != null)
        {
            animator.SetBool("Jump", true);
        }else
        {
            m_rigidbody.velocity = Vector3.zero;
            preparingForJump = true;
            Invoke("StartJump", 0.5f);
        }
        // The input is consumed so one press starts one jump.
        characterBrain.state.jump = false;
        return true;

    }

    public void StartJump() // called by mechanim
    {
        // When connected, only the master client applies jump physics.
        if(PhotonNetwork.connected && !PhotonNetwork.isMasterClient) { return; }

        preparingForJump = false;
        jumped = true;
        onGround = false;
        // For the next 0.1 s GroundCheck cannot set onGround and no sticky force applies, so the
        // launch is not pulled back down.
        jumpEndTime = Time.time + 0.1f;
        m_currentJumpSpeed = jumpSpeed;
        // apply extra force to the jump height
        Vector3 v = (characterBrain.state.steer.direction) * currentAirSpeed;
        m_rigidbody.velocity = v;
        // Horizontal velocity comes from steering at boosted air speed, vertical from jumpPower.
        m_rigidbody.velocity += transform.up * jumpPower;
        if(animator != null)
        {
            // Root motion is turned off so the jump velocity is not overwritten by the animator;
            // GroundCheck turns it back on after landing.
            animator.applyRootMotion = false;
            animator.SetBool("Jump", false);
        }

        if(proceduralLegHub != null)
        {
            proceduralLegHub.inFreeFallMode = true;
        }
    }

    private void GroundCheck()
    {
        Vector3 platformVelocityTarget = Vector3.zero;
        platformAngularVelocity = Vector3.zero;
        float stickyForceTarget = 0.0f;

        bool gotHit = GetSpherecastHit(out hit);
        
        if(!gotHit)
        {
            groundPoint = Vector3.zero;
            normal = Vector3.up;
            groundDistance = Mathf.Infinity;
        }else
        {
            groundPoint = hit.point;
            normal = hit.normal;
            
            // Height is measured along world y, not along the body's up axis.
            groundDistance = m_rigidbody.position.y - groundPoint.y;
        }

        // Ground state is updated only after the jump window and while rising slower than half
        // jumpPower (6 with the default 12); otherwise onGround is left unchanged.
        bool canFloat = Time.time > jumpEndTime && m_rigidbody.velocity.y < jumpPower * 0.5f;
        
        if(canFloat)
        {
            bool previouslyTouchingTheGround = onGround;

            onGround = false;
            // Hysteresis: staying grounded allows the full threshold, but landing requires half of
            // it, so the state does not flicker near the edge.
            float threshold = !previouslyTouchingTheGround ? airborneThreshold * 0.5f : airborneThreshold;

            Vector3 velClone = m_rigidbody.velocity;
            velClone.y = 0.0f;
            float currentSpeed = velClone.magnitude;

            if(groundDistance < threshold)
            {
                // Grows with horizontal speed: effect 4, speed 5 and threshold 0.5 give 10.
                stickyForceTarget = groundStickyEffect * (currentSpeed) * threshold;

                if(hit.rigidbody != null)
                {
                    // transfer platform velocity
                    platformVelocityTarget = hit.rigidbody.GetPointVelocity(hit.point);
                    // Only spin about the creature's up axis is carried over.
                    platformAngularVelocity = Vector3.Project(hit.rigidbody.angularVelocity, transform.up);
                }

                onGround = true;

                
                if(jumped)
                {
                    JustLandedFromJump();
                }
            }

            // was grounded before, is no longer grounded
            if(previouslyTouchingTheGround && !(onGround))
            {
                JustLostGround();
            }else if(!previouslyTouchingTheGround && onGround)
            {
                JustLandedOnGround();
            }
        }

        // Platform velocity eases toward its target rather than jumping, so leaving a platform
        // fades it out.
        platformVelocity = Vector3.Lerp(platformVelocity, platformVelocityTarget, Time.deltaTime * platformFriction);

        stickyForce = stickyForceTarget;

        if(!onGround)
        {
            // Stamped on every airborne step, so later checks against lastAirTime measure time
            // since landing.
            lastAirTime = Time.time;
        }

        if(grounderIK != null)
        {
            grounderIK.enabled = onGround;
        }

        if(animator != null)
        {
            // Root motion resumes only half a second after landing.
            animator.applyRootMotion = onGround && Time.time > lastAirTime + 0.5f;
            animator.SetBool("OnGround", onGround);
        }
    }

    protected override void JustLostGround()
    {
        base.JustLostGround();

        if(proceduralLegHub != null)
        {
            proceduralLegHub.inFreeFallMode = true;
        }
    }

    protected override void JustLandedOnGround()
    {
        base.JustLandedOnGround();

        if(proceduralLegHub != null)
        {
            proceduralLegHub.inFreeFallMode = false;
        }
    }

    protected override void OnRunFromStop(Vector3 runDirection)
    {
        base.OnRunFromStop(runDirection);
    }

    protected override void OnStopFromRun(Vector3 runDirection)
    {
        base.OnStopFromRun(runDirection);

        if(proceduralLegHub != null)
         proceduralLegHub.ActivateQuickStudder(quickStudderTimeOnStop);
    }


    protected override void OnHardDirectionChange(Vector3 prevDirection, Vector3 newDirection)
    {
        base.OnHardDirectionChange(prevDirection, newDirection);
    }

    private bool GetSpherecastHit(out RaycastHit h)
    {
        Vector3 up = transform.up;
        // The cast starts airborneThreshold above the body and reaches airborneThreshold below it;
        // trigger colliders are ignored.
        Ray ray = new Ray(m_rigidbody.position + up * airborneThreshold, -up);

        return Physics.SphereCast(ray, spherecastRadius, out h, airborneThreshold * 2.0f, groundLayers, QueryTriggerInteraction.Ignore);
    }

    public bool IsAboveGround()
    {
        // The result is cached for a second; within that time the answer is true without a new
        // raycast.
        if(Time.time < checkForAboveGroundTime)
        {
            return true;
        }

        checkForAboveGroundTime = Time.time + 1.0f;
        RaycastHit hit;
        bool didHit = Physics.Raycast(transform.position + Vector3.up * 2.0f, Vector3.down, out hit, Mathf.Infinity, groundLayers);

        if(!didHit) { return false; }

        // Ground carrying infiniteTerrainTag counts as not above ground if a continent terrain
        // collider lies under the creature, found by a cast from 100 units up.
        if(hit.collider.CompareTag(infiniteTerrainTag))
        {
            didHit = Physics.Raycast(transform.position + Vector3.up * 100.0f, Vector3.down, out hit, Mathf.Infinity, terrainMask);

            if(didHit && hit.collider.CompareTag(continentTerrainTag))
            {
                return false;
            }
        }

        return true;
    }
    

    public float GetAngleFromForward(Vector3 worldDirection)
    {
        Vector3 local_dir = transform.InverseTransformDirection(worldDirection);
        // Signed yaw in degrees, positive to the right: local direction (1,0,1) gives 45.
        return Mathf.Atan2(local_dir.x, local_dir.z) * Mathf.Rad2Deg;
    }

    private float GetSlopeDamper(Vector3 velocity, Vector3 groundNormal)
    {
        // The caller negates the motion, so climbing gives a positive angle and descending a
        // negative one, which clamps to a damper of 1.
        float currentSlopeAngle = 90.0f - Vector3.Angle(velocity, groundNormal);
        currentSlopeAngle -= slopeStartAngle;

        float maximumSlopeAngle = slopeEndAngle - slopeStartAngle;

        // Example with start 30 and end 60: a 45° climb gives (45−30)/30 = 0.5, so the damper is
        // 0.5.
        return 1.0f - Mathf.Clamp(currentSlopeAngle / maximumSlopeAngle, 0.0f, 1.0f);
    }
}
