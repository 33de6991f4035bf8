/*
 * Poses a hovering character procedurally through FinalIK full-body effectors and drives its glow
 * and dust particles and a looping sound. StartHover releases the body effector, binds the foot
 * targets (and the hand targets when no weapon is equipped) to their effectors, and starts the
 * foot glows, planet dust and audio. UpdateHover runs per frame, easing foot and hand targets
 * toward positions derived from move input and ground height using the planet or space-walk
 * settings, and toggles the hand glows by sideways input. UpdateLanding places the feet with the
 * landing offsets, while EndHover, EnterGround and UpdateGround stop the effects. Awake must run
 * first, since it caches the rest foot positions and particle renderers the other methods read.
 */
using System;
using UnityEngine;
using RootMotion.FinalIK;

public class PlayerHover : MonoBehaviour
{
    /// <summary>
    /// One set per location type; each Vector2 is a (min, max) pair that a ratio from 0 to 1
    /// interpolates between, and the hand vectors are local positions the hand targets ease toward.
    /// </summary>
    [Serializable]
    public class PlayerHoverSettings
    {
        public Vector3 handPositionRight;
        public Vector3 handPositionLeft;
        /// <summary>
        /// x is used at ground level (height ratio 0), y at or beyond the maximum hover height
        /// (ratio 1); in UpdateHover the result replaces the foot's rest height rather than adding
        /// to it.
        /// </summary>
        public Vector2 legHeightOffset;
        /// <summary>
        /// x is used at full left input (-1), y at full right input (+1), and the midpoint when
        /// there is no sideways input.
        /// </summary>
        public Vector2 lateralOffsetLeft;
        /// <summary>
        /// x is used at full backward input (-1), y at full forward input (+1).
        /// </summary>
        public Vector2 forwardOffsetLeft;
        public Vector2 lateralOffsetRight;
        public Vector2 forwardOffsetRight;
    }



    public FullBodyBipedIK fullBodyIKController;

    public Transform rightFootBone;
    public Transform leftFootBone;

    [Header("IK Targets")]
    public Transform rightFoot;
    public Transform leftFoot;

    public Transform rightHand;
    public Transform leftHand;
    public Transform rightElbow;
    public Transform leftElbow;

    [Header("Movement")]
    public LayerMask groundMask;

    //Planetary Hover Settings
    public PlayerHoverSettings planetHover;

    //Space Walk Hover Settings
    public PlayerHoverSettings spaceWalkHover;

    //Landing Settings
    public Vector2 legHeightOffset;
    /// <summary>
    /// Landing offsets are added to the rest foot positions, and UpdateLanding inverts the input,
    /// so x applies at full positive input and y at full negative input.
    /// </summary>
    public Vector2 lateralOffsetLeft;
    public Vector2 forwardOffsetLeft;
    public Vector2 lateralOffsetRight;
    public Vector2 forwardOffsetRight;

    //Common
    private Vector3 m_StartRightFoot;
    /// <summary>
    /// Foot bone positions in this transform's local space, captured once in Awake, so the bones
    /// must be in their rest pose at that moment.
    /// </summary>
    private Vector3 m_StartLeftFoot;

    [Header("Particles")]
    public ParticleSystem rightFootGlow;
    public ParticleSystem leftFootGlow;
    public ParticleSystem rightHandGlow;
    public ParticleSystem leftHandGlow;
    public ParticleSystem dustParticle;
    /// <summary>
    /// Scaled by (1.5 - height ratio): 1.5 times this rate at ground level, 0.5 times at the
    /// maximum hover height.
    /// </summary>
    public float dustRate;
    public AudioSource audio;

    private ParticleSystemRenderer rightFootRenderer;
    private ParticleSystemRenderer leftFootRenderer;
    private ParticleSystemRenderer rightHandRenderer;
    private ParticleSystemRenderer leftHandRenderer;

    void Awake()
    {
        // InverseTransformPoint stores the positions relative to this object, so they stay valid
        // as the character moves and rotates.
        m_StartRightFoot = transform.InverseTransformPoint(rightFootBone.position);
        m_StartLeftFoot = transform.InverseTransformPoint(leftFootBone.position);

        // Everything starts stopped, so the isStopped checks in StartHover and UpdateHover are
        // what start these systems.
        rightFootGlow.Stop();
        leftFootGlow.Stop();
        rightHandGlow.Stop();
        leftHandGlow.Stop();
        dustParticle.Stop();

        // Renderers are cached so first-person view can hide the glows without stopping their
        // simulation.
        rightFootRenderer = rightFootGlow.GetComponent<ParticleSystemRenderer>();
        leftFootRenderer = leftFootGlow.GetComponent<ParticleSystemRenderer>();
        rightHandRenderer = rightHandGlow.GetComponent<ParticleSystemRenderer>();
        leftHandRenderer = leftHandGlow.GetComponent<ParticleSystemRenderer>();
    }

    public void StartHover()
    {
        #region Body (Disables body controls)
        // With no target and zero position weight the body effector no longer pulls the body
        // anywhere.
        fullBodyIKController.solver.bodyEffector.target = null;
        fullBodyIKController.solver.bodyEffector.positionWeight = 0f;
        #endregion

        #region Arms IK
        //Arms only when no weapon is equipped
        if (!PlayerWeaponController.Me.hasEquippedWeapon)
        {
            //Right Arm
            fullBodyIKController.solver.rightHandEffector.target = rightHand;
            // Full position weight with zero rotation weight pulls the hand to the target's
            // position without constraining its rotation; with a weapon equipped the hand
            // effectors are left exactly as they were.
            fullBodyIKController.solver.rightHandEffector.positionWeight = 1f;
            fullBodyIKController.solver.rightHandEffector.rotationWeight = 0f;
            fullBodyIKController.solver.rightHandEffector.maintainRelativePositionWeight = 1f;
            fullBodyIKController.solver.rightArmMapping.maintainRotationWeight = 0f;
            //Left Arm
            fullBodyIKController.solver.leftHandEffector.target = leftHand;
            fullBodyIKController.solver.leftHandEffector.positionWeight = 1f;
            fullBodyIKController.solver.leftHandEffector.rotationWeight = 0f;
            fullBodyIKController.solver.leftHandEffector.maintainRelativePositionWeight = 1f;
            fullBodyIKController.solver.leftArmMapping.maintainRotationWeight = 0f;
        }
        #endregion

        #region Legs IK
        //Right Leg
        fullBodyIKController.solver.rightFootEffector.target = rightFoot;
        // The feet are bound whether or not a weapon is equipped, using the same weights as the
        // hands.
        fullBodyIKController.solver.rightFootEffector.positionWeight = 1f;
        fullBodyIKController.solver.rightFootEffector.rotationWeight = 0f;
        fullBodyIKController.solver.rightFootEffector.maintainRelativePositionWeight = 1f;
        fullBodyIKController.solver.rightLegMapping.maintainRotationWeight = 0f;
        //Left Leg
        fullBodyIKController.solver.leftFootEffector.target = leftFoot;
        fullBodyIKController.solver.leftFootEffector.positionWeight = 1f;
        fullBodyIKController.solver.leftFootEffector.rotationWeight = 0f;
        fullBodyIKController.solver.leftFootEffector.maintainRelativePositionWeight = 1f;
        fullBodyIKController.solver.leftLegMapping.maintainRotationWeight = 0f;
        #endregion

        #region Particles
        if (rightFootGlow.isStopped)
            rightFootGlow.Play();
        if (leftFootGlow.isStopped)
            leftFootGlow.Play();
        // Dust plays only on a planet; in space nothing starts it.
        if (Player.LocationType == LocationType.Planet)
        {
            if (dustParticle.isStopped)
                dustParticle.Play();
        }
        #endregion

        // Play restarts the clip from the beginning on every StartHover call.
        audio.Play();
    }

    public void UpdateHover()
    {
        #region Particle Enable/Disable
        // Only visibility changes here; the particle systems keep emitting, so switching out of
        // first person shows them at once.
        if (Player.ControlType == ControlType.FirstPerson)
        {
            rightFootRenderer.enabled = false;
            leftFootRenderer.enabled = false;
            rightHandRenderer.enabled = false;
            leftHandRenderer.enabled = false;
        }
        else
        {
            rightFootRenderer.enabled = true;
            leftFootRenderer.enabled = true;
            rightHandRenderer.enabled = true;
            leftHandRenderer.enabled = true;
        }
        #endregion

        // Each axis is mapped from [-1, 1] to [0, 1] by (v + 1) / 2 below; for example x = -0.5
        // gives 0.25, a quarter of the way from the min to the max lateral offset.
        Vector2 inputVec = PlayerInput.InputMove();

        // Stays 0.5 when the ray misses or in space, putting the feet halfway between the two
        // height offsets.
        float heightRatio = 0.5f;
        // In a location that is neither planet nor space these rest positions are kept, so the
        // feet ease back to their rest pose and the hands stay where they are.
        Vector3 legRaycastPosLeft = m_StartLeftFoot;
        Vector3 legRaycastPosRight = m_StartRightFoot;

        if (Player.LocationType == LocationType.Planet)
        {
            RaycastHit footRaycast = new RaycastHit();
            if (Physics.Raycast(transform.position, -Vector3.up, out footRaycast, Mathf.Infinity, groundMask))
            {
                // For example a hit 2 units below with a maximum hover height of 4 gives 0.5; a
                // hit 10 units below clamps to 1. On a miss the dust keeps last frame's position
                // and rate.
                heightRatio = Mathf.Clamp01(footRaycast.distance / PlayerMovement.Me.m_MaxHoverHeight);
                dustParticle.transform.position = footRaycast.point;
                if (footRaycast.collider.gameObject.CompareTag("Terrain"))
                {
                    // Dust is emitted only over objects tagged Terrain; over anything else the
                    // system keeps playing at zero rate.
                    dustParticle.SetEmissionRate((1.5f - heightRatio) * dustRate);
                }
                else
                {
                    dustParticle.SetEmissionRate(0f);
                }
            }
            //Move leg raycasts to accomodate walk tilt
            legRaycastPosLeft.x = Mathf.Lerp(planetHover.lateralOffsetLeft.x, planetHover.lateralOffsetLeft.y, (inputVec.x + 1f) / 2f);
            // Both feet take the same height, so only the lateral and forward offsets separate
            // them.
            legRaycastPosLeft.y = Mathf.Lerp(planetHover.legHeightOffset.x, planetHover.legHeightOffset.y, heightRatio);
            legRaycastPosLeft.z = Mathf.Lerp(planetHover.forwardOffsetLeft.x, planetHover.forwardOffsetLeft.y, (inputVec.y + 1f) / 2f);

            legRaycastPosRight.x = Mathf.Lerp(planetHover.lateralOffsetRight.x, planetHover.lateralOffsetRight.y, (inputVec.x + 1f) / 2f);
            legRaycastPosRight.y = Mathf.Lerp(planetHover.legHeightOffset.x, planetHover.legHeightOffset.y, heightRatio);
            legRaycastPosRight.z = Mathf.Lerp(planetHover.forwardOffsetRight.x, planetHover.forwardOffsetRight.y, (inputVec.y + 1f) / 2f);

            //Move arm targets to accomodate walk tilt
            rightHand.localPosition = Vector3.Lerp(rightHand.localPosition, planetHover.handPositionRight, Time.deltaTime * 3f);
            leftHand.localPosition = Vector3.Lerp(leftHand.localPosition, planetHover.handPositionLeft, Time.deltaTime * 3f);
        }
        else if (Player.LocationType == LocationType.Space)
        {
            // Volume follows input strength only in space; on a planet the last value set here is
            // kept.
            audio.volume = inputVec.magnitude;
            //Move leg raycasts to accomodate walk tilt
            legRaycastPosLeft.x = Mathf.Lerp(spaceWalkHover.lateralOffsetLeft.x, spaceWalkHover.lateralOffsetLeft.y, (inputVec.x + 1f) / 2f);
            legRaycastPosLeft.y = Mathf.Lerp(spaceWalkHover.legHeightOffset.x, spaceWalkHover.legHeightOffset.y, heightRatio);
            legRaycastPosLeft.z = Mathf.Lerp(spaceWalkHover.forwardOffsetLeft.x, spaceWalkHover.forwardOffsetLeft.y, (inputVec.y + 1f) / 2f);

            legRaycastPosRight.x = Mathf.Lerp(spaceWalkHover.lateralOffsetRight.x, spaceWalkHover.lateralOffsetRight.y, (inputVec.x + 1f) / 2f);
            legRaycastPosRight.y = Mathf.Lerp(spaceWalkHover.legHeightOffset.x, spaceWalkHover.legHeightOffset.y, heightRatio);
            legRaycastPosRight.z = Mathf.Lerp(spaceWalkHover.forwardOffsetRight.x, spaceWalkHover.forwardOffsetRight.y, (inputVec.y + 1f) / 2f);

            //Move arm targets to accomodate walk tilt
            rightHand.localPosition = Vector3.Lerp(rightHand.localPosition, spaceWalkHover.handPositionRight, Time.deltaTime * 3f);
            leftHand.localPosition = Vector3.Lerp(leftHand.localPosition, spaceWalkHover.handPositionLeft, Time.deltaTime * 3f);
        }

        //Move leg ray raycasts to accomodate walk tilt
        leftFoot.localPosition = Vector3.Lerp(leftFoot.localPosition, legRaycastPosLeft, Time.deltaTime * 3f);
        // Lerping by deltaTime * 3 eases the target a share of the remaining distance each frame,
        // about 5% at 60 fps; below roughly 3 fps the factor reaches 1 and the target snaps.
        rightFoot.localPosition = Vector3.Lerp(rightFoot.localPosition, legRaycastPosRight, Time.deltaTime * 3f);

        #region Hand Light Toggle
        // Sideways input beyond ±0.2 lights the opposite hand, left input lighting the right hand;
        // inside the dead zone both go dark. The state checks avoid restarting a system that is
        // already playing.
        if (inputVec.x < -0.2f)
        {
            if (rightHandGlow.isStopped)
                rightHandGlow.Play();
            if (leftHandGlow.isPlaying)
                leftHandGlow.Stop();
        }
        else if (inputVec.x > 0.2f)
        {
            if (rightHandGlow.isPlaying)
                rightHandGlow.Stop();
            if (leftHandGlow.isStopped)
                leftHandGlow.Play();
        }
        else
        {
            if (rightHandGlow.isPlaying)
                rightHandGlow.Stop();
            if (leftHandGlow.isPlaying)
                leftHandGlow.Stop();
        }
        #endregion
    }

    /// <summary>
    /// Moves only the foot targets; hands, particles and audio are untouched, and the ray is cast
    /// whatever the location type.
    /// </summary>
    public void UpdateLanding()
    {
        Vector2 inputVec = PlayerInput.InputMove();

        RaycastHit footRaycast = new RaycastHit();
        float heightRatio = 0.5f;
        if (Physics.Raycast(transform.position, -Vector3.up, out footRaycast, Mathf.Infinity, groundMask))
        {
            heightRatio = Mathf.Clamp01(footRaycast.distance / PlayerMovement.Me.m_MaxHoverHeight);
        }

        Vector3 legRaycastPosLeft = m_StartLeftFoot;
        // The ratio is inverted: input x = +1 gives 1 - 1 = 0, selecting lateralOffsetLeft.x, and
        // x = -1 selects .y.
        legRaycastPosLeft.x += Mathf.Lerp(lateralOffsetLeft.x, lateralOffsetLeft.y, 1f - (inputVec.x + 1f) / 2f);
        legRaycastPosLeft.y += Mathf.Lerp(legHeightOffset.x, legHeightOffset.y, heightRatio);
        legRaycastPosLeft.z += Mathf.Lerp(forwardOffsetLeft.x, forwardOffsetLeft.y, 1f - (inputVec.y + 1f) / 2f);

        leftFoot.localPosition = Vector3.Lerp(leftFoot.localPosition, legRaycastPosLeft, Time.deltaTime * 3f);

        Vector3 legRaycastPosRight = m_StartRightFoot;
        legRaycastPosRight.x += Mathf.Lerp(lateralOffsetRight.x, lateralOffsetRight.y, 1f - (inputVec.x + 1f) / 2f);
        legRaycastPosRight.y += Mathf.Lerp(legHeightOffset.x, legHeightOffset.y, heightRatio);
        legRaycastPosRight.z += Mathf.Lerp(forwardOffsetRight.x, forwardOffsetRight.y, 1f - (inputVec.y + 1f) / 2f);

        rightFoot.localPosition = Vector3.Lerp(rightFoot.localPosition, legRaycastPosRight, Time.deltaTime * 3f);
    }

    /// <summary>
    /// Stops effects only; the IK effectors stay bound to their targets and weights.
    /// </summary>
    public void EndHover()
    {
        rightFootGlow.Stop();
        leftFootGlow.Stop();
        rightHandGlow.Stop();
        leftHandGlow.Stop();
        dustParticle.Stop();

        audio.Stop();
    }

    public void EnterGround()
    {
        EndHover();
        // Returns the dust emitter to its parent's origin, undoing its placement at the last
        // raycast hit.
        dustParticle.transform.localPosition = Vector3.zero;
    }

    public void UpdateGround()
    {
        //Turn off foot glows when grounded
        if (rightFootGlow.isPlaying)
            rightFootGlow.Stop();
        // Only the foot glows are stopped here each frame; the hand glows and dust are left to
        // EndHover.
        if (leftFootGlow.isPlaying)
            leftFootGlow.Stop();
    }
}
