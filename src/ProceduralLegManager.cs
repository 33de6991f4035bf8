/*
 * Animates one procedural leg by moving the target of a FinalIK solver on the same object. Each
 * Update checks whether the leg may step, raycasts for ground near its rest point shifted by hub
 * movement, pose or random noise, and hands the leg to legHub.RegisterLegForStep when the foot is
 * far enough from that target. A step, started by TakeStep or StepInDirection, runs the Step
 * coroutine along a lifted arc and then fires particles, sound, camera shake and impulse. Hub
 * free-fall lifts the foot toward an offset rest point, and leaving it replants with a flat, fast
 * step. Foot rotation is applied after each solver update through the OnPostUpdate subscription
 * made in Awake.
 */
using UnityEngine;
using RootMotion.FinalIK;
using System.Collections;
using System.Xml.Serialization;

public class ProceduralLegManager : MonoBehaviour
{
    /// <summary>
    /// Tuning for one movement state; currentStateSettings picks the entry whose eLegMoveState
    /// equals legHub.currentMoveState.
    /// </summary>
    [System.Serializable]
    public class StateSettings
    {
        public ELegMoveState eLegMoveState;
        /// <summary>
        /// While any leg listed here is stepping, isBlockedByUnsycLeg is true for this leg outside
        /// studder mode.
        /// </summary>
        public ProceduralLegManager[] unsyncLegs;
        /// <summary>
        /// Hub-local offsets scaled by legHub.scale and blended by offsetVelocity in GetStepOffset;
        /// all four are ignored when useGlobalOffset is set.
        /// </summary>
        public Vector3 northOffset;
        public Vector3 southOffset;
        public Vector3 westOffset;
        public Vector3 eastOffset;
        public bool useGlobalOffset;
        /// <summary>
        /// Returned as is by GetStepOffset, without the hub scale the directional offsets get.
        /// </summary>
        public Vector3 globalOffset;
        public float distanceThreshold;
        public float minDelay;
        public float stepSpeed;
        public float stepHeight;
        /// <summary>
        /// Each listed leg is told to take an extra step influenceStepDelay seconds after this leg
        /// starts a normal step.
        /// </summary>
        public ProceduralLegManager[] influenceLegs;
        public float influenceStepDelay;

        /// <summary>
        /// These defaults are also what currentStateSettings returns when no entry matches the hub
        /// state.
        /// </summary>
        public StateSettings()
        {
            eLegMoveState = ELegMoveState.NONE;
            unsyncLegs = null;
            northOffset = Vector3.zero;
            southOffset = Vector3.zero;
            westOffset = Vector3.zero;
            eastOffset = Vector3.zero;
            useGlobalOffset = false;
            globalOffset = Vector3.zero;
            distanceThreshold = 5f;
            minDelay = 0.2f;
            stepSpeed = 3f;
            stepHeight = 0.5f;
            influenceLegs = null;
            influenceStepDelay = 0.2f;
        }
    }

    private class StepTarget
    {
        public Vector3 position;
        public Vector3 normal;

        public StepTarget(Vector3 pos, Vector3 nrml)
        {
            position = pos;
            normal = nrml;
        }
    }

    public bool isLocked = false;
    public ProceduralLegHub legHub;
    /// <summary>
    /// Sampled at stepProgress and multiplied by step height and hub scale to lift the foot
    /// mid-step.
    /// </summary>
    public AnimationCurve yOffset;
    public StateSettings[] settings;
    /// <summary>
    /// Used in place of the state's unsyncLegs while in studder mode.
    /// </summary>
    public ProceduralLegManager[] quickStudderUnsyncLegs;

    public Utilities.Smooth.SmoothType stepSpeedSmooth;
    public Utilities.Smooth.SmoothType stepHeightSmooth;

    public bool hasPoseRequest = false;
    public bool isPosed = false;
    private bool isPoseWorldPosition = false;
    private bool lockOnFirstPose = false;

    private float m_freeFallModeStartTime = 0f;

    public bool isActive = true;
    public bool isSelfControlled = true;

    public bool clearFootRotation = false;
    public bool solveFootToGroundNormal = false;
    public bool pointFootInAir = false;

    /// <summary>
    /// X and y are passed as the start and end values to Utilities.Smooth.Ease with the hub's
    /// quickStudderNormalizedTime.
    /// </summary>
    public Vector2 quickStudderStepSpeed = new Vector2(1f, 6f);
    public Vector2 quickStudderStepHeight = new Vector2(1f, 0.4f);
    public float quickStudderMinDelay = 0.05f;
    public float quickStudderLerpToIdeal = 0.25f;

    /// <summary>
    /// Step targets sit this far (times scale) above the ray hit; Step subtracts it again to get
    /// the ground contact point.
    /// </summary>
    public float footHeight = 0.15f;
    /// <summary>
    /// Tilt of the ground ray in degrees, as used by Quaternion.AngleAxis in GetNewTarget.
    /// </summary>
    public float raycastFocus = 0.1f;
    public float posePositionThreshold = 0.25f;
    public Vector3 poseOffset = Vector3.zero;
    /// <summary>
    /// Seconds over which the foot slerps from where it was to freeFallTarget.
    /// </summary>
    public float freeFallTransitionTime = 0.2f;
    public float freeFallPlantStepSpeed = 7f;
    public Vector3 freeFallOffset = new Vector3(0f, 0.5f, 0f);
    /// <summary>
    /// Hub-local foot position recorded on the first free-fall frame.
    /// </summary>
    private Vector3 freeFallStartOffset = Vector3.zero;
    private Vector3 m_currentFreeFallOffset = Vector3.zero;

    public float footRotationSpeed = 3f;

    public ParticleSystem sand;
    public float particleHeightModifier = 0.2f;
    [Range(0f,1f)]
    public float particleAngleModifier = 0.2f;

    public float shakeIntensity = 0.1f;
    public AudioSource audioSource;
    public AudioClip[] footStepClip;

    public Rigidbody rigidbodyForceOnStep;
    public float forceOnStep = 100f;
    public bool addForceInLegDirection = false;

    [Header("Debug")]
    public bool drawGizmos = false;
    public float gizmoSize = 0.2f;
    public Color gizmoColor = Color.red;

    /// <summary>
    /// Runs from 0 to 1 during a step; 1 means idle, which isStepping reads.
    /// </summary>
    private float stepProgress = 1f;

    private RaycastHit hit = new RaycastHit();
    private IK ik;
    private Transform lastLeg;
    private Transform foot;
    private Quaternion origFootRotation;
    private Quaternion origLocalFootRotation;
    private Quaternion desiredFootRotation = Quaternion.identity;
    private Quaternion footRotation = Quaternion.identity;
    /// <summary>
    /// Set only when a step completes, so a cancelled step does not start the minimum delay.
    /// </summary>
    private float lastStepTime;
    /// <summary>
    /// Foot start position in hub-local space, captured in Awake; rest and free-fall points derive
    /// from it.
    /// </summary>
    private Vector3 defaultPosition;
    private StepTarget idealTarget;
    private Vector3 directionOnStep;
    /// <summary>
    /// Twice the magnitude of the latest horizontal noise, added to the step and pose thresholds.
    /// </summary>
    private float m_noiseDistance = 0f;

    public bool inFreeFallMode = false;

    public bool isPoseReady { get { return !hasPoseRequest || isPosed; } }
    /// <summary>
    /// Clears isPosed and unlocks the leg; poseOffset is a world point when isWorldPosition is
    /// true, otherwise a hub-local offset added to the rest position.
    /// </summary>
    public void SetPose(Vector3 newPoseOffset, bool isWorldPosition, bool lockOnPose)
    {
        hasPoseRequest = true;
        isPosed = false;
        poseOffset = newPoseOffset;
        isPoseWorldPosition = isWorldPosition;
        lockOnFirstPose = lockOnPose;
        isLocked = false;
    }
    /// <summary>
    /// Leaves isPosed and isLocked as they are.
    /// </summary>
    public void DismissPose()
    {
        hasPoseRequest = false;
        poseOffset = Vector3.zero;
    }

    public bool isStepping { get { return stepProgress < 1f; } }
    public float distanceFromIdeal { get; private set; }
    public bool isStudderStepMode { get { return legHub.isQuickStudderMode && !hasPoseRequest; } }
    public bool isLegLocked { get { return legHub.isLocked || isLocked; } }
    
    /// <summary>
    /// Linear search on every access with the first match winning; a fresh default object is
    /// returned when nothing matches, and a null settings array throws.
    /// </summary>
    private StateSettings currentStateSettings
    {
        get
        {
            foreach (StateSettings setting in settings)
            {
                if (setting.eLegMoveState == legHub.currentMoveState)
                {
                    return setting;
                }
            }

            return new StateSettings();
        }
    }
    /// <summary>
    /// Reads and writes the IK solver's target position, so moving the foot means moving this
    /// target.
    /// </summary>
    public Vector3 position
    {
        get
        {
            return ik.GetIKSolver().GetIKPosition();
        }
        set
        {
            ik.GetIKSolver().SetIKPosition(value);
        }
    }
    public float ikWeight
    {
        get
        {
            return ik.GetIKSolver().GetIKPositionWeight();
        }
        set
        {
            ik.GetIKSolver().SetIKPositionWeight(value);
        }
    }

    private Vector3 restPosition
    {
        get
        {
            return legHub.transform.TransformPoint(defaultPosition);
        }
    }
    /// <summary>
    /// Hub-local, to match freeFallStartOffset in the free-fall slerp.
    /// </summary>
    private Vector3 freeFallTarget
    {
        get
        {
            return defaultPosition + freeFallOffset;
        }
    }
    /// <summary>
    /// Getter returns a world point while the setter stores a hub-local one.
    /// </summary>
    private Vector3 currentFreeFallOffset
    {
        get
        {
            return legHub.transform.TransformPoint(m_currentFreeFallOffset);
        }
        set
        {
            m_currentFreeFallOffset = value;
        }
    }
    /// <summary>
    /// Hub-local unit vector from the current foot target toward the default position;
    /// Vector3.Normalize yields zero when they coincide.
    /// </summary>
    private Vector3 directionToRestPosition
    {
        get
        {
            return Vector3.Normalize(defaultPosition - legHub.transform.InverseTransformPoint(position));
        }
    }
    /// <summary>
    /// Uses the foot's up axis as the start normal of a step.
    /// </summary>
    private StepTarget currentStepTarget { get { return new StepTarget(position, foot.up); } }

    private float currentStepSpeed
    {
        get
        {
            if (isStudderStepMode)
            {
                return Utilities.Smooth.Ease(stepSpeedSmooth, quickStudderStepSpeed.x, quickStudderStepSpeed.y, legHub.quickStudderNormalizedTime);
            }

            return currentStateSettings.stepSpeed;
        }
    }
    private float studderStepHeight { get { return Utilities.Smooth.Ease(stepHeightSmooth, quickStudderStepHeight.x, quickStudderStepHeight.y, legHub.quickStudderNormalizedTime); } }

    /// <summary>
    /// A new random factor is drawn on each read. Example: threshold 5, factor 1.0, noise distance
    /// 0.4, scale 2 gives (5 + 0.4) * 2 = 10.8.
    /// </summary>
    private float currentDistanceThreshold
    {
        get
        {
            return (currentStateSettings.distanceThreshold * Random.Range(0.9f, 1.2f) + m_noiseDistance) * legHub.scale;
        }
    }

    /// <summary>
    /// Sign chooses east or west, magnitude blends from zero; Lerp clamps, so -0.5 gives half of
    /// westOffset times scale and -3 gives all of it.
    /// </summary>
    private Vector3 GetWestEastOffset(float value)
    {
        if (value >= 0)
        {
            return Vector3.Lerp(Vector3.zero, currentStateSettings.eastOffset * legHub.scale, value);
        }

        return Vector3.Lerp(Vector3.zero, currentStateSettings.westOffset * legHub.scale, -value);
    }

    private Vector3 GetNorthSouthOffset(float value)
    {
        if (value >= 0)
        {
            return Vector3.Lerp(Vector3.zero, currentStateSettings.northOffset * legHub.scale, value);
        }

        return Vector3.Lerp(Vector3.zero, currentStateSettings.southOffset * legHub.scale, -value);
    }

    /// <summary>
    /// The x component of offsetVelocity drives west/east, z drives north/south.
    /// </summary>
    private Vector3 GetStepOffset(Vector3 offsetVelocity)
    {
        if (currentStateSettings.useGlobalOffset)
        {
            return currentStateSettings.globalOffset;
        }

        return GetWestEastOffset(offsetVelocity.x) + GetNorthSouthOffset(offsetVelocity.z);
    }

    private bool m_influenceStepActive = false;
    private float m_influenceStepDelay = 0f;
    /// <summary>
    /// True once an influence request is pending and its activation time has passed.
    /// </summary>
    private bool readyForInfluenceStep { get { if (!m_influenceStepActive) return false; return Time.time > m_influenceStepDelay; } }

    /// <summary>
    /// Resets stepProgress so a step coroutine that stopped without finishing does not leave
    /// isStepping stuck true.
    /// </summary>
    private void OnEnable()
    {
        CancelStep();
    }

    /// <summary>
    /// The last solver point is taken as the foot and the one before it as lastLeg, so the solver
    /// needs at least two points; legHub must already be set because defaultPosition is stored in
    /// its space.
    /// </summary>
    private void Awake()
    {
        ik = GetComponent<IK>();
        ik.GetIKSolver().OnPostUpdate += OnPostSolverUpdate;

        IKSolver.Point[] iKSolverPoints = ik.GetIKSolver().GetPoints();

        foot = iKSolverPoints[iKSolverPoints.Length - 1].transform;
        lastLeg = iKSolverPoints[iKSolverPoints.Length - 2].transform;

        origFootRotation = foot.rotation;
        origLocalFootRotation = foot.localRotation;

        stepProgress = 1f;

        hit = new RaycastHit();
        // Starting the IK target at the foot keeps the first frame from snapping the leg.
        position = foot.position;
        hit.point = position;

        defaultPosition = legHub.transform.InverseTransformPoint(position);
        idealTarget = new StepTarget(defaultPosition, Vector3.up);

        footRotation = legHub.transform.rotation;

        // A disabled component skips Update, but OnPostSolverUpdate still runs from the solver
        // event.
        if (!isSelfControlled)
        {
            enabled = false;
        }
    }

    private void OnDestroy()
    {
        if (ik != null)
        {
            ik.GetIKSolver().OnPostUpdate -= OnPostSolverUpdate;
        }
    }

    /// <summary>
    /// Toggles this component and the IK together so an unseen leg neither plans steps nor solves.
    /// </summary>
    public void BecameVisible()
    {
        enabled = true;
        ik.enabled = true;
    }

    public void BecameInvisible()
    {
        enabled = false;
        ik.enabled = false;
    }

    /// <summary>
    /// Returns a squared distance, for comparison without a square root.
    /// </summary>
    public float DistanceToControlledTarget(float distance)
    {
        return DistanceToControlledTarget(directionToRestPosition * distance);
    }

    /// <summary>
    /// Direction is hub-local and rotated into world space before being added to the rest point.
    /// </summary>
    public float DistanceToControlledTarget(Vector3 direction)
    {
        Vector3 restPos = restPosition + legHub.transform.TransformDirection(direction);
        return (position - restPos).sqrMagnitude;
    }

    public bool StepInDirection(float distance)
    {
        return StepInDirection(directionToRestPosition * distance);
    }

    /// <summary>
    /// Only this overload multiplies by legHub.scale.
    /// </summary>
    public bool StepInDirection(Vector3 direction, float distance)
    {
        return StepInDirection(direction * distance * legHub.scale);
    }
    
    /// <summary>
    /// Skips the step threshold and unsync checks; only canStep and a ground hit are required.
    /// </summary>
    public bool StepInDirection(Vector3 direction)
    {
        if (!canStep)
        {
            return false;
        }

        Vector3 restPos = restPosition + legHub.transform.TransformDirection(direction);
        bool stepFound = false;
        idealTarget = GetNewTarget(restPos, out stepFound, raycastFocus, legHub.raycastDistance * legHub.scale);

        if (!stepFound)
        {
            return false;
        }

        TakeStep();

        return true;
    }

    /// <summary>
    /// Builds an axis perpendicular to hub up and the vector to the hub root, tilts hub up by focus
    /// degrees about it, and casts back down from raycastHeight above the point. If that misses, it
    /// tilts the other way and reaches three times as far. Example: raycastHeight 2, scale 1,
    /// distance 3 gives a first ray of 5 and a retry of 2 + 9 = 11.
    /// </summary>
    private StepTarget GetNewTarget(Vector3 point, out bool stepFound, float focus, float distance)
    {
        stepFound = false;

        Vector3 hubUp = legHub.transform.up;
        Vector3 legAxisUp = legHub.root.transform.position - position;
        Vector3 idealNormal = Vector3.Cross(hubUp, legAxisUp);
        Vector3 direction = Quaternion.AngleAxis(focus, idealNormal) * hubUp;

        if (Physics.Raycast(point + direction * legHub.raycastHeight * legHub.scale, -direction, out hit, legHub.raycastHeight * legHub.scale + distance, legHub.raycastLayers, QueryTriggerInteraction.Ignore))
        {
            stepFound = true;
        }
        else
        {
            //Could not find ground look in the other direction
            direction = Quaternion.AngleAxis(-focus, idealNormal) * hubUp;
            if (Physics.Raycast(point + direction * legHub.raycastHeight * legHub.scale, -direction, out hit, legHub.raycastHeight * legHub.scale + (distance * 3f), legHub.raycastLayers, QueryTriggerInteraction.Ignore))
            {
                stepFound = true;
            }
        }

        return new StepTarget(hit.point + legHub.transform.up * footHeight * legHub.scale, hit.normal);
    }

    /// <summary>
    /// Base point is the world pose point, or the rest point plus the pose offset or movement
    /// offset rotated into world space. Studder mode adds horizontal jitter then slerps from the
    /// current target only quickStudderLerpToIdeal of the way; otherwise horizontal noise is added
    /// and m_noiseDistance refreshed.
    /// </summary>
    private StepTarget GetStepTarget(out bool stepFound, float focus, float distance)
    {
        Vector3 point = Vector3.zero;

        if(hasPoseRequest && isPoseWorldPosition)
        {
            point = poseOffset;
        }
        else
        {
            point = restPosition;
            Vector3 offset = Vector3.zero;

            if (hasPoseRequest)
            {
                offset = poseOffset;
            }
            else
            {
                offset = GetStepOffset(legHub.offsetVelocity);
            }

            point += legHub.transform.TransformDirection(offset);
        }

        if (isStudderStepMode)
        {
            point += Vector3Extensions.NoHeight(Random.onUnitSphere) * legHub.studderRadius * legHub.scale;
            point = Vector3.Slerp(position, point, quickStudderLerpToIdeal);
        }
        else
        {
            Vector3 noise = Vector3Extensions.NoHeight(Random.onUnitSphere) * legHub.noiseRadius * legHub.scale;
            m_noiseDistance = noise.magnitude * 2f;
            point += noise;
        }

        return GetNewTarget(point, out stepFound, focus, distance);
    }

    /// <summary>
    /// Paused hub or any lock, a step in progress, or too little time since the last landing each
    /// forbid a step.
    /// </summary>
    private bool canStep
    {
        get
        {
            if (legHub.isPaused || isLegLocked)
            {
                return false;
            }

            if (isStepping)
            {
                return false;
            }

            if (Time.time < lastStepTime + (isStudderStepMode ? quickStudderMinDelay : currentStateSettings.minDelay))
            {
                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// A pose request is never blocked; null entries in either list are skipped.
    /// </summary>
    public bool isBlockedByUnsycLeg
    {
        get
        {
            if (hasPoseRequest) return false;

            if(isStudderStepMode)
            {
                if (quickStudderUnsyncLegs == null)
                    return false;

                for (int i = 0; i < quickStudderUnsyncLegs.Length; i++)
                {
                    if (quickStudderUnsyncLegs[i] != null && quickStudderUnsyncLegs[i].isStepping)
                    {
                        return true;
                    }
                }
            }
            else
            {
                StateSettings setting = currentStateSettings;

                if (setting.unsyncLegs == null)
                    return false;

                for (int i = 0; i < setting.unsyncLegs.Length; i++)
                {
                    if (setting.unsyncLegs[i] != null && setting.unsyncLegs[i].isStepping)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }

    /// <summary>
    /// Order matters: inactive legs go limp at rest, free-fall is handled before the self-control
    /// check, and only then does normal step planning run.
    /// </summary>
    private void Update()
    {
        if (!isActive)
        {
            CancelStep();
            ikWeight = 0f;
            position = restPosition;
            return;
        }

        // Zero weight while paused lets the solver ignore the target.
        ikWeight = legHub.isPaused ? 0f : 1f;

        if (legHub.inFreeFallMode)
        {
            UpdateFreeFallMode();
            return;
        }
        else if (inFreeFallMode)
        {
            PlantFeetFromFreeFall();
            return;
        }
        
        if (!isSelfControlled)
        {
            //Do nothing I am being overrode by procedural hub
            return;
        }

        if (!canStep)
        {
            return;
        }

        bool stepFound = false;
        idealTarget = GetStepTarget(out stepFound, raycastFocus, legHub.raycastDistance * legHub.scale);

        if (!stepFound)
        {
            return;
        }

        distanceFromIdeal = Vector3.Distance(position, idealTarget.position);

        if (hasPoseRequest)
        {
            // Example: threshold 0.25, noise distance 0.1, scale 2 counts the pose as reached
            // within 0.7.
            if(distanceFromIdeal < (posePositionThreshold + m_noiseDistance) * legHub.scale)
            {
                isPosed = true;

                if (lockOnFirstPose)
                {
                    isLocked = true;
                }

                return;
            }

            isPosed = false;
        }
        else
        {
            // Influence steps skip hub registration and the threshold, and pass false so they do
            // not notify further legs.
            if(readyForInfluenceStep)
            {
                TakeStep(false);
                return;
            }

            // Studder mode has no threshold, so each frame a step is allowed and ground is found,
            // the leg registers.
            if (!isStudderStepMode && distanceFromIdeal < currentDistanceThreshold)
            {
                return;
            }
        }

        legHub.RegisterLegForStep(this);
    }

    /// <summary>
    /// Schedules each non-null influence leg at now plus the state's delay.
    /// </summary>
    private void NotifyStepInfluenceLegs()
    {
        StateSettings state = currentStateSettings;

        if (state.influenceLegs == null) return;

        for (int i = 0; i < state.influenceLegs.Length; i++)
        {
            if(state.influenceLegs[i] != null)
            {
                state.influenceLegs[i].ActivateInfluenceStep(Time.time + state.influenceStepDelay);
            }   
        }
    }

    /// <summary>
    /// Ignored while this leg is stepping; a later call replaces the pending time.
    /// </summary>
    private void ActivateInfluenceStep(float activateTime)
    {
        if (isStepping) return;
        
        m_influenceStepActive = true;
        m_influenceStepDelay = activateTime;
    }

    /// <summary>
    /// Clears any pending influence request and stops a running step before starting one toward
    /// idealTarget from the last search; studder steps never notify influence legs.
    /// </summary>
    public void TakeStep(bool notifyInfluenceLegs = true)
    {
        m_influenceStepActive = false;
        StopAllCoroutines();

        if (isStudderStepMode)
        {
            StartCoroutine(Step(currentStepTarget, idealTarget, studderStepHeight));
        }
        else
        {
            if(notifyInfluenceLegs) NotifyStepInfluenceLegs();
            StartCoroutine(Step(currentStepTarget, idealTarget, currentStateSettings.stepHeight));
        }
    }

    /// <summary>
    /// Leaves the target wherever the arc stopped.
    /// </summary>
    public void CancelStep()
    {
        if (isStepping)
        {
            StopAllCoroutines();
            stepProgress = 1f;
        }
    }

    /// <summary>
    /// The first frame records start time and hub-local start. Example: 0.1 s into a 0.2 s
    /// transition gives t = 0.5; Vector3.Slerp clamps t, so the foot then holds at the target.
    /// </summary>
    private void UpdateFreeFallMode()
    {
        if (!inFreeFallMode)
        {
            m_freeFallModeStartTime = Time.time;
            freeFallStartOffset = legHub.transform.InverseTransformPoint(position);
        }

        inFreeFallMode = true;

        CancelStep();

        currentFreeFallOffset = Vector3.Slerp(freeFallStartOffset, freeFallTarget, (Time.time - m_freeFallModeStartTime) / freeFallTransitionTime);
        position = currentFreeFallOffset;
        desiredFootRotation = Quaternion.identity;
    }

    /// <summary>
    /// The flag is cleared before the search, so a miss falls back to normal planning next frame
    /// instead of retrying; a hit gives a flat step at freeFallPlantStepSpeed.
    /// </summary>
    private void PlantFeetFromFreeFall()
    {
        inFreeFallMode = false;

        bool stepFound = false;
        idealTarget = GetStepTarget(out stepFound, raycastFocus, legHub.raycastDistance * legHub.scale);

        if (!stepFound)
        {
            return;
        }

        StopAllCoroutines();
        StartCoroutine(Step(currentStepTarget, idealTarget, 0f, freeFallPlantStepSpeed));
    }

    /// <summary>
    /// Progress grows by speed per second, so speed 3 takes about a third of a second; without an
    /// override the speed is re-read every frame.
    /// </summary>
    private IEnumerator Step(StepTarget startTarget, StepTarget endTarget, float maxStepHeight, float useStepSpeed = -1f)
    {
        stepProgress = 0f;

        while (stepProgress < 1f)
        {
            stepProgress += Time.deltaTime * (useStepSpeed > 0 ? useStepSpeed : currentStepSpeed);
            position = Vector3.Lerp(startTarget.position, endTarget.position, stepProgress);
            position += legHub.transform.up * yOffset.Evaluate(stepProgress) * maxStepHeight * legHub.scale;

            // With pointFootInAir the normals are the directions from each endpoint to the current
            // foot point.
            Vector3 startNormal = pointFootInAir ? Vector3.Normalize(position - startTarget.position) : startTarget.normal;
            Vector3 endNormal = pointFootInAir ? Vector3.Normalize(position - endTarget.position) : endTarget.normal;
            desiredFootRotation = Quaternion.FromToRotation(Vector3.up, Vector3.Lerp(startNormal, endNormal, stepProgress));

            yield return null;
        }
        
        // Snaps to the exact end, since the last frame can push stepProgress past 1.
        position = endTarget.position;
        desiredFootRotation = Quaternion.FromToRotation(Vector3.up, endTarget.normal);
        Vector3 stepPosition = position - legHub.transform.up * footHeight * legHub.scale;

        if (sand != null)
        {
            // Particles face the direction from a point particleAngleModifier along the arc to the
            // landing point, reflected about the surface normal.
            Vector3 angleFromPosition = Vector3.Lerp(startTarget.position, endTarget.position, particleAngleModifier);
            angleFromPosition += legHub.transform.up * yOffset.Evaluate(particleAngleModifier) * maxStepHeight * legHub.scale;

            sand.transform.position = stepPosition + legHub.transform.up * particleHeightModifier;
            sand.transform.forward = Vector3.Reflect((endTarget.position - angleFromPosition).normalized, -endTarget.normal);
            sand.Emit(80);
        }

        if (audioSource != null && audioSource.enabled)
        {
            // Random.Range with integers excludes the upper bound; footStepClip must hold at least
            // one clip.
            audioSource.clip = footStepClip[Random.Range(0, footStepClip.Length)];
            audioSource.Play();
        }

        if (shakeIntensity > 0)
        {
            // Only the constructor is called; the instance is not stored.
            new MessageCameraGroundStomp(stepPosition, shakeIntensity);
        }

        lastStepTime = Time.time;

        if(rigidbodyForceOnStep != null)
        {
            // Pushes toward the contact point, or else into the ground along the negated end
            // normal.
            if (addForceInLegDirection)
            {
                rigidbodyForceOnStep.AddForce(Vector3.Normalize(stepPosition - rigidbodyForceOnStep.transform.position) * forceOnStep, ForceMode.Impulse);
            }
            else
            {
                rigidbodyForceOnStep.AddForce(-endTarget.normal * forceOnStep, ForceMode.Impulse);
            }
        }
    }

    /// <summary>
    /// Runs after the IK solve so it overrides the solver's foot rotation. In free fall or with
    /// clearFootRotation it eases toward the original local rotation under lastLeg; with
    /// solveFootToGroundNormal toward hub rotation times original world rotation times
    /// desiredFootRotation; otherwise the foot is untouched.
    /// </summary>
    private void OnPostSolverUpdate()
    {
        if (!isActive || legHub.isPaused) return;

        if (inFreeFallMode || clearFootRotation)
        {
            footRotation = Quaternion.Slerp(footRotation, lastLeg.rotation * origLocalFootRotation, Time.deltaTime * footRotationSpeed);
        }
        else if (solveFootToGroundNormal)
        {
            footRotation = Quaternion.Slerp(footRotation, legHub.transform.rotation * origFootRotation * desiredFootRotation, Time.deltaTime * footRotationSpeed);
        }
        else
        {
            return;
        }

        foot.rotation = footRotation;
    }
}
