/*
 * Coordinates the legs of a procedural body. Each LateUpdate advances the quick-studder timer,
 * eases every pelvis segment toward a rotation built from the root's rotation, a pitch and the
 * plane of its legs, then lets queued legs step. RegisterLegForStep queues legs sorted by distance
 * from their ideal spot, and the queue is emptied each frame. Poses are applied to legs by index,
 * so legPoses offsets, CustomLegPose arrays and poseLegs share one order. SetNewPitch can ease
 * pitch changes over time with a coroutine.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ProceduralLegHub : MonoBehaviour {

    public GameObject root;
    public ELegMoveState currentMoveState = ELegMoveState.WALK;
    public float raycastHeight = 1;
    public float raycastDistance = 3;
    public float noiseRadius = 1;
    public float studderRadius = 3;
    public LayerMask raycastLayers;

    /// <summary>
    /// Degrees of pitch about the root's right axis, used by segments as set in
    /// UpdatePelvisRotations.
    /// </summary>
    public float pitchModifier;

    public PelvisSegment[] pelvisSegments;
    public ProceduralLegManager[] poseLegs;
    public LegPose[] legPoses;

    public bool isPaused;
    public bool isLocked;

    public bool inFreeFallMode;
    public bool isQuickStudderMode;
    private float m_quickStudderStartTime;
    private float m_quickStudderTotalTime;

    /// <summary>
    /// Progress of the current studder, from 0 up to about 1; it is updated only while studder mode
    /// is on.
    /// </summary>
    public float quickStudderNormalizedTime { get; private set; }
    public float scale { get; private set; }
    /// <summary>
    /// True only if every pose leg reports ready; also true when poseLegs is empty.
    /// </summary>
    public bool isPoseReady
    {
        get
        {
            foreach (ProceduralLegManager leg in poseLegs)
            {
                if (!leg.isPoseReady)
                    return false;
            }

            return true;
        }
    }
    /// <summary>
    /// Animator velocity when root motion drives the root, else Rigidbody velocity, else zero.
    /// </summary>
    public Vector3 velocity
    {
        get
        {
            if (root.GetComponent<Animator>() != null &&
                root.GetComponent<Animator>().applyRootMotion)
            {
                return root.GetComponent<Animator>().velocity;
            }
            else if (root.GetComponent<Rigidbody>() != null)
            {
                return root.GetComponent<Rigidbody>().velocity;
            }

            return Vector3.zero;
        }
    }
    public float velocityScale
    {
        get
        {
            return root.GetComponent<AIMovementBase>().speedMagnitude / 2;
        }
    }
    /// <summary>
    /// Direction of motion in this object's local space, with length half of speedMagnitude. For
    /// example, speedMagnitude 4 moving along world forward with no rotation gives (0,0,2); a
    /// stationary root gives zero.
    /// </summary>
    public Vector3 offsetVelocity
    {
        get
        {
            float scale = root.GetComponent<AIMovementBase>().speedMagnitude/2;
            return this.transform.InverseTransformDirection(velocity.normalized * scale);
        }
    }

    public void SetNewPitch(float newDesiredPitch, float transitionTime)
    {
        if (Mathf.Approximately(this.pitchModifier, newDesiredPitch))
            return;

        // Stopping the running transition keeps two coroutines from writing pitchModifier at once.
        if (m_pitchTransition != null)
            StopCoroutine(m_pitchTransition);

        // A transition no longer than one frame snaps straight to the target.
        if (transitionTime <= Time.deltaTime)
            this.pitchModifier = newDesiredPitch;
        else
            m_pitchTransition = StartCoroutine(TransitionToNewPitch(newDesiredPitch, transitionTime));
    }

    private Coroutine m_pitchTransition;

    // uses a lerp to smoothly transition between pitches
    private System.Collections.IEnumerator TransitionToNewPitch(float newDesiredPitch, float transitionTime)
    {
        float originalDesiredPitch = this.pitchModifier;
        float startTime = Time.time;

        float lerpValue = 0.0f;

        // The first frame writes the original pitch, and each later frame lerps by elapsed time.
        // With transitionTime 0.5, pitch is halfway after 0.25 s. The loop exits before applying
        // lerpValue 1, so the final assignment sets the exact target.
        while (lerpValue < 1)
        {
            this.pitchModifier = Mathf.Lerp(originalDesiredPitch, newDesiredPitch, lerpValue);

            yield return null;

            lerpValue = (Time.time - startTime) / transitionTime;
        }

        this.pitchModifier = newDesiredPitch;
    }

    /// <summary>
    /// An unknown pose name does nothing. localOffsets must have an entry for every pose leg.
    /// </summary>
    public void SetPose(string pose)
    {
        LegPose desiredPose = GetPose(pose);

        if (desiredPose != null)
        {
            for (int i = 0; i < poseLegs.Length; ++i)
            {
                poseLegs[i].SetPose(desiredPose.localOffsets[i], false, false);
            }
        }
    }

    public void DismissPose()
    {
        for (int i = 0; i < poseLegs.Length; ++i)
		{            
            poseLegs[i].DismissPose();
		}
    }

    /// <summary>
    /// Linear search that returns the first name match, or null.
    /// </summary>
    public LegPose GetPose(string pose)
    {
        foreach(LegPose legPose in legPoses)
        {
            if(legPose.name == pose)
            {
                return legPose;
            }
        }

        return null;
    }

    // set the legs based on the flags sent by a custom wrapper class
    public void CreateCustomPose(CustomLegPose[] customPose, bool lockOnPose)
    {
        // Stops at the shorter array; legs whose poseLeg is false are left as they are.
        for (int i = 0; i < poseLegs.Length && i < customPose.Length; ++i)
        {
            if(customPose[i].poseLeg)
                poseLegs[i].SetPose(customPose[i].worldPosition, true, lockOnPose);
        }
    }

    // tells legs to stop reposition thir root
    public void UnlockAllLegs()
    {
        // Clears the hub flag and every leg's lock together.
        isLocked = false;

        for (int i = 0; i < poseLegs.Length; ++i)
        {
            poseLegs[i].isLocked = false;
        }
    }

    // start and end are array indexIDs and inclusive
    public void LockLegs(bool value, int startIdx, int endIdx)
    {
        // Indices are inclusive: LockLegs(true, 0, 1) locks legs 0 and 1. An invalid or reversed
        // range does nothing.
        if (startIdx < 0 || startIdx >= poseLegs.Length)
            return;

        if (endIdx < 0 || endIdx >= poseLegs.Length || endIdx < startIdx)
            return;

        for(int i = startIdx; i <= endIdx; i++)
        {
            poseLegs[i].isLocked = value;
        }
    }

    // start the studder quick after firing
    public void ActivateQuickStudder(float time)
    {
        // Durations under one frame are ignored; a valid call restarts any running studder.
        if (time < Time.deltaTime)
            return;

        isQuickStudderMode = true;
        m_quickStudderStartTime = Time.time;
        m_quickStudderTotalTime = time;
    }

    /// <summary>
    /// Filled by RegisterLegForStep and emptied at the end of each UpdateLegSteps.
    /// </summary>
    private List<ProceduralLegManager> legsReadyToMove = new List<ProceduralLegManager>();

    [Serializable]
    public class PelvisSegment
    {
        public Transform pelvis;                        // needed for transforming
        public ProceduralLegManager[] legs;             // legs attached to the pelvis

        /// <summary>
        /// Used only when followPitchMod is false.
        /// </summary>
        public bool restrictPitch = false;
        public float pitchValue = 0;

        /// <summary>
        /// Used only when followPitchMod and restrictPitch are both false.
        /// </summary>
        public bool usePitchModWithOffset = false;
        public float pitchOffset = 0;

        /// <summary>
        /// Slerp rate per second toward the target pelvis rotation.
        /// </summary>
        public float rotationSpeed = 3;                 // influence of the pelvis segments on the legs of the victim AI
        /// <summary>
        /// 0 or less ignores the legs and keeps the root's up; 1 applies each leg's tilt in full
        /// (see GetLegsPlaneNormal).
        /// </summary>
        public float weight = 1;                        // scaled value, influences the weight of influence on the pelvis object

        public bool calculateOriginalPelvisRotation = true;
        public Vector3 originalPelvisRotation = Vector3.zero;

        public bool followPitchMod = true;

                                                        // Easement of rotation; rotations should slowly rotate into position instead of snapping
        private Quaternion m_rotation = Quaternion.identity;
        /// <summary>
        /// Pelvis rotation relative to the root, set in Awake and multiplied onto the root rotation
        /// each frame.
        /// </summary>
        public Quaternion origPelvisRotation { get; set; }
        public Quaternion rotation
        {
            get
            {
                return m_rotation;
            }
            set
            {
                // The setter writes through to the pelvis transform, so the eased value and the
                // transform stay the same.
                m_rotation = value;
                pelvis.rotation = m_rotation;
            }
        }
    }

    private void Awake()
    {
        scale = root.transform.localScale.x;

        foreach (PelvisSegment segment in pelvisSegments)
        {
            // Seeding the eased rotation with the current pose makes the first Slerp start from
            // the real pelvis rotation, not from identity.
            segment.rotation = segment.pelvis.rotation;
            //calculate the difference between the root gameobject rotation and the pelvis rotation
            if(segment.calculateOriginalPelvisRotation)
                segment.origPelvisRotation = QuaternionExtensions.Diff(root.transform.rotation, segment.pelvis.rotation);
            else
                segment.origPelvisRotation = Quaternion.Euler(segment.originalPelvisRotation);
        }
    }

    private void LateUpdate ()
    {
        // Order matters: the timer updates first, then pelvis rotations, then leg steps drain the
        // queue filled since the last frame.
        UpdateQuickStudder();
        UpdatePelvisRotations();
        UpdateLegSteps();
    }

    // corresponds with the timer for taking a step while moving so it can overlap with normal steps
	private void UpdateQuickStudder ()
    {
        if (!isQuickStudderMode)
            return;

        // For example, a 0.4 s studder started at t = 10 reads 0.5 at t = 10.2. The last value may
        // pass 1 and stays there after the mode ends.
        quickStudderNormalizedTime = (Time.time - m_quickStudderStartTime) / m_quickStudderTotalTime;

        if (quickStudderNormalizedTime >= 1.0f)
            isQuickStudderMode = false;
    }

    // modifys the pelvis object for both IK and decal placement
    private void UpdatePelvisRotations ()
    {       
        foreach (PelvisSegment segmentObj in pelvisSegments)
        {
            // totally ignores any pelvis rotations, stops all sliding caused by pelvis rotation
            if (isPaused)
            {
                // Paused segments snap without easing and write the transform directly, so the
                // eased rotation keeps its old value and easing resumes from it when unpaused.
                segmentObj.pelvis.rotation = this.root.transform.rotation * segmentObj.origPelvisRotation; 
                continue;
            }

            Vector3 legsPlaneNormal = GetLegsPlaneNormal(segmentObj);
            Quaternion look = root.transform.rotation * segmentObj.origPelvisRotation;
            // Pitch priority: follow pitchModifier, else a fixed pitchValue, else pitchModifier
            // plus pitchOffset; with none set, no pitch is added.
            if (segmentObj.followPitchMod)
                look = Quaternion.AngleAxis(pitchModifier, root.transform.right) * look;
            else if (segmentObj.restrictPitch)
				look = Quaternion.AngleAxis(segmentObj.pitchValue, root.transform.right) * look;
            else if (segmentObj.usePitchModWithOffset)
                look = Quaternion.AngleAxis(pitchModifier + segmentObj.pitchOffset, root.transform.right) * look;

            // Tilts the pose so the root's up lines up with the legs' plane normal.
            look = Quaternion.FromToRotation(root.transform.up, legsPlaneNormal) * look;
            // With rotationSpeed 3 at 60 fps, each frame covers about 5% of the remaining angle.
            segmentObj.rotation = Quaternion.Slerp(segmentObj.rotation, look, Time.deltaTime * segmentObj.rotationSpeed);
        }
    }
	
    private void UpdateLegSteps ()
    {
        foreach (ProceduralLegManager leg in legsReadyToMove)
        {
            // Legs are visited in sorted order; blocked legs are dropped by the Clear below and
            // must register again.
            if (!leg.isBlockedByUnsycLeg)
            {
                leg.TakeStep(true);
            }
        }
        
        legsReadyToMove.Clear();   
    }

    /// <summary>
    /// Keeps the queue in descending distanceFromIdeal order; a leg with an equal distance goes
    /// after the existing ones.
    /// </summary>
    public void RegisterLegForStep(ProceduralLegManager leg)
    {
        for (int i = 0; i < legsReadyToMove.Count; ++i)
        {
            if (leg.distanceFromIdeal > legsReadyToMove[i].distanceFromIdeal)
            {
                legsReadyToMove.Insert(i, leg);
                return;
            }
        }
        legsReadyToMove.Add(leg);
    }

    private Vector3 GetLegsPlaneNormal(PelvisSegment segment)
    {
        Vector3 rootUp = root.transform.up;
        if (segment.weight <= 0)
            return rootUp;

        // Mathf.Lerp clamps, so weight 1 or more gives 1 and small weights approach 1/n. For
        // example, 4 legs with weight 0.5 give 1/2.5 = 0.4.
        float weight = 1.0f / Mathf.Lerp(segment.legs.Length, 1, segment.weight);

        for (int i = 0; i < segment.legs.Length; ++i)
        {
            Vector3 proj = segment.legs[i].position - segment.pelvis.position;
            Vector3 orthoProj = root.transform.up;
            Vector3 projOnPlane = proj;
            // Normalizes both vectors and makes projOnPlane the leg offset flattened against root
            // up. The rotation below is then the leg's tilt above or below that plane, and these
            // tilts are applied to up one after another.
            Vector3.OrthoNormalize(ref orthoProj, ref projOnPlane);
            Quaternion rot = Quaternion.FromToRotation(projOnPlane, proj);
            rot = Quaternion.Lerp(Quaternion.identity, rot, weight);
            rootUp = rot * rootUp;
        }

        return rootUp;
    }

    [Serializable]
    public class LegPose
    {
        public string name;
        /// <summary>
        /// Indexed in the same order as poseLegs.
        /// </summary>
        public Vector3[] localOffsets;
    }

    public class CustomLegPose
    {
        public bool poseLeg;
        public Vector3 worldPosition;

        /// <summary>
        /// worldPosition defaults to the zero vector.
        /// </summary>
        public CustomLegPose(bool poseLeg, Vector3 worldPosition = new Vector3())
        {
            this.poseLeg = poseLeg;
            this.worldPosition = worldPosition;
        }
    }
}
