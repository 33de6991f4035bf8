/*
 * Drives the locally owned player's procedural pose through Final IK: head look-at, full-body
 * biped, aim and grounder. Start turns the IK components off so LateUpdate can solve them by hand
 * in a fixed order: aim weight, weapon hands with recoil, legs, and then the full-body solver.
 * After that solve, the solver's post-update callback applies the hand rotations that the recoil
 * step computed. State changes such as air, ground, weapon, vehicle or cockpit come in through the
 * public Enter/Set methods, which reassign effector targets and weights. Recoil is started by
 * Apply3rdPersonWeaponRecoil, then sampled from a curve each frame and pushed into effector
 * position offsets by RecoilOffset.
 */
using UnityEngine;
using RootMotion.FinalIK;

public class PlayerIKManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake only on the copy owned by the local Photon view; other copies are destroyed.
    /// </summary>
    public static PlayerIKManager Me;
    public LookAtIK lookAt;
    public FullBodyBipedIK fullBodyIK;
    public AimIK aimIK;
    [Header("References")]
    public GrounderFBBIK grounder;
    public Recoil recoil;
    public PlayerHover playerHover;

    [Header("Head Look At")]
    public float lookAtBodyWeight = 0.15f;
    public float lookAtHeadWeight = 0.85f;

    public float lookAtBodyWeightVR = 0f;
    public float lookAtHeadWeightVR = 0.35f;

    [Header("Recoil")]
    [Tooltip("Weight curve for the recoil offsets. Recoil procedure is as long as this curve.")]
    public AnimationCurve recoilWeight; // Weight curve for the recoil offsets. Recoil procedure is as long as this curve.
    [Tooltip("How much is the magnitude randomized each time Recoil is called?")]
    public float magnitudeRandom = 0.1f;
    [Tooltip("How much is the rotation randomized each time Recoil is called?")]
    public Vector3 rotationRandom;
    [Tooltip("Time of blending in another recoil when doing automatic fire.")]
    public float blendTime;
    [Tooltip("FBBIK effector position offsets for the recoil (in aiming direction space).")]
    [Space(10)]
    public RecoilOffset[] offsets;

    private bool initiated;
    private float blendWeight;
    private float w = 0f;
    private float magnitudeMlp = 1f;

    private Quaternion handRotation = new Quaternion();
    private Quaternion randomRotation = new Quaternion();
    private Quaternion lookRotation = new Quaternion();
    private Quaternion leftHandRotationRelative;
    private Vector3 toLeftHandRelative;

    /// <summary>
    /// The start value of -1 is always in the past, so the first recoil starts with blendWeight 1
    /// rather than blending from an older shot.
    /// </summary>
    private float endTime = -1;
    /// <summary>
    /// The time of the last key of recoilWeight, set on each recoil; elapsed recoil time is length
    /// minus the time left to endTime.
    /// </summary>
    private float length = 1;

    /// <summary>
    /// Write-only shortcut that sets the full-body solver's master IK position weight.
    /// </summary>
    public float fullBodyIKWeight { set {
            fullBodyIK.solver.SetIKPositionWeight(value);
        } }

    public bool fullBodyFixTransforms { set {
            fullBodyIK.fixTransforms = value;
        } }

    private IKEffector leftHand { get { return fullBodyIK.solver.leftHandEffector; } }
    private IKEffector rightHand { get { return fullBodyIK.solver.rightHandEffector; } }

    void Awake()
    {
        // Remote copies of the player get their IK switched off and their object destroyed, so
        // only the local player runs this manager.
        if (GetComponentInParent<PhotonView>().isMine)
        {
            Me = this;
        }
        else
        {
            lookAt.enabled = false;
            fullBodyIK.enabled = false;
            aimIK.enabled = false;
            Destroy(gameObject);
        }
    }

    void Start()
    {
        // These components are turned off so they do not update themselves; LateUpdate and
        // UpdateWeaponHands call their solvers directly and control the order.
        lookAt.enabled = false;
        fullBodyIK.enabled = false;
        aimIK.enabled = false;
        recoil.enabled = false;
        grounder.enabled = false;

        // OnPostFBBIK runs after every full-body solve and overrides the hand rotations.
        fullBodyIK.solver.OnPostUpdate += OnPostFBBIK;

        InitializeIK();
    }

    public void LateUpdate()
    {
        // Ignore if we are in a vehicle
        if (Player.VehicleState != VehicleState.ON_FOOT) return;

        // The order matters: hand targets and recoil offsets must be set before the full-body
        // solve below reads them.
        UpdateAimWeight();
        UpdateWeaponHands();
        UpdateLegs();

        fullBodyIK.solver.Update();
    }

    public void InitializeIK()
    {
        // Head Look At
        if (Player.ControlType == ControlType.VR)
        {
            lookAt.solver.bodyWeight = lookAtBodyWeightVR;
            lookAt.solver.headWeight = lookAtHeadWeightVR;
        }
        else
        {
            lookAt.solver.bodyWeight = lookAtBodyWeight;
            lookAt.solver.headWeight = lookAtHeadWeight;
        }
        aimIK.solver.target = ThirdPersonCamera.Me.aimTarget;
        aimIK.solver.IKPositionWeight = 0;
        fullBodyIKWeight = 1f;

        if (Player.LocationType == LocationType.Planet)
        {
            grounder.enabled = true;
        }
        else
        {
            grounder.enabled = false;
        }
    }

    void UpdateAimWeight()
    {
        float aimWeight = 0f;
        if (PlayerControl.Me.HasWeaponEquiped() && !PlayerControl.Me.IsSprinting())
        {
            aimWeight = 1f;
        }

        // The weight eases toward its target at a rate of 5 per second; from 0 with deltaTime 0.02
        // it reaches 0.1 after one frame. For guns, UpdateWeaponHands then eases the same weight
        // again with its own rule.
        aimIK.solver.IKPositionWeight = Mathf.Lerp(aimIK.solver.IKPositionWeight, aimWeight, Time.deltaTime * 5f);
    }

    /// <summary>
    /// Recoils the specified magnitude.
    /// </summary>
    /// <param name="magnitude">The recoil force</param>
    public void Apply3rdPersonWeaponRecoil(float magnitude)
    {
        // The final multiplier is magnitude times (1 + random·magnitudeRandom); for magnitude 1,
        // magnitudeRandom 0.1 and random 0.5 it is 1.05.
        float additiveMagnitude = magnitude * Random.value * magnitudeRandom;
        magnitudeMlp = magnitude + additiveMagnitude;

        // Randomising rotation
        randomRotation = Quaternion.Euler(rotationRandom * Random.value);

        // Each offset saves part of its current offset so a new shot can stack on the one before.
        foreach (RecoilOffset offset in offsets)
        {
            offset.Start();
        }

        // A shot that lands while the previous recoil is still running starts blendWeight at 0, so
        // w fades from its old value; otherwise it starts at 1 and w jumps straight to the curve.
        if (blendTime <= 0f)
        {
            if (endTime > Time.time)
            {
                blendWeight = 0f;
            }
            else
            {
                blendWeight = 1f;
            }
        } else
        {
            if (Time.time < endTime)
            {
                blendWeight = 0f;
            }
            else
            {
                blendWeight = 1f;
            }
        }

        Keyframe[] kfs = recoilWeight.keys;
        // The curve must have at least one key. Its last key time sets how long this recoil lasts.
        length = kfs[kfs.Length - 1].time;
        endTime = Time.time + length;
    }

    void UpdateWeaponHands()
    {
        // Ignore if not a gun
        if (!PlayerWeaponController.Me.isGun) return;

        lookRotation = Quaternion.identity;
        // Taken from the animated pose before any solve. OnPostFBBIK later uses it to keep the
        // left hand's rotation relative to the right hand.
        leftHandRotationRelative = Quaternion.Inverse(rightHand.bone.rotation) * leftHand.bone.rotation;

        // Ariming Overshooting
        float desiredWeight = (PlayerMovement.Me.hitReaction || PlayerControl.Me.IsSprinting()) ? (0f) : (1f);
        aimIK.solver.IKPositionWeight = Mathf.Lerp(aimIK.solver.IKPositionWeight, desiredWeight, Time.deltaTime * 10f);
        // Solved by hand so the aim pose exists before recoil directions and hand targets are
        // computed from it.
        aimIK.solver.Update();

        UpdateRecoil();

        // Overriding the calculations of the fixed weapon holding points
        PlayerWeaponController.Me.currentWeapon.leftHandIkTarget.position = rightHand.bone.position + rightHand.bone.TransformDirection(PlayerWeaponController.Me.currentWeapon.leftHandIkOffset);
        PlayerWeaponController.Me.currentWeapon.leftHandIkTarget.position += offsets[0].lastOffset;

        // Reload Left Hand Disable
        desiredWeight = (PlayerWeaponController.Me.currentGun.reloadActive || PlayerMovement.Me.hitReaction || PlayerControl.Me.IsSprinting()) ? (0f) : (1f);
        // The left hand lets go during reloads, hit reactions and sprinting, easing at 10 per
        // second.
        leftHand.positionWeight = Mathf.Lerp(fullBodyIK.solver.leftHandEffector.positionWeight, desiredWeight, Time.deltaTime * 10f);

        // Looking At The Impact
        lookAt.solver.IKPosition = aimIK.solver.IKPosition;
        lookAt.solver.Update();
    }

    // Updating recoil
    void UpdateRecoil()
    {
        // Updating blend weight that can be used to fade the recoil when a gun is fired on automatic
        blendTime = Mathf.Max(blendTime, 0f);
        if (blendTime > 0f)
        {
            // Ramps at 1/blendTime per second; with blendTime 0.25 it goes from 0 to 1 in a
            // quarter second.
            blendWeight = Mathf.Min(blendWeight + Time.deltaTime * (1 / blendTime), 1f);
        } else
            blendWeight = 1f;

        // Evaluating the recoilWeight curve to get the weight multiplier
        float tSinceEnd = endTime - Time.time;
        // endTime minus now is the time left, so length minus it is the time elapsed since the
        // shot. The curve is sampled there and scaled by the random magnitude.
        float recoilWeightValue = recoilWeight.Evaluate(length - tSinceEnd) * magnitudeMlp;

        // With blendWeight 0.5, w 0.8 and a curve value of 0.2, w becomes 0.5; at blendWeight 1 it
        // equals the curve value.
        w = Mathf.Lerp(w, recoilWeightValue, blendWeight);

        // Determine which direction to turn the offsets towards
        lookRotation = Quaternion.LookRotation(aimIK.solver.IKPosition - aimIK.solver.transform.position, fullBodyIK.references.root.up);

        // Apply random rotation
        lookRotation = randomRotation * lookRotation;

        foreach (RecoilOffset offset in offsets)
        {
            // Apply the position offsets
            offset.Apply(fullBodyIK.solver, lookRotation, w, length, endTime - Time.time);
        }

        // Rotating the right hand
        Quaternion handRecoilRotation = Quaternion.Lerp(Quaternion.identity, Quaternion.Euler(randomRotation * rightHand.bone.rotation * PlayerWeaponController.Me.currentGun.thirdPersonRecoilHandRotation), w);
        handRotation = handRecoilRotation * rightHand.bone.rotation;
    }

    // Called after the weapon rotation so that we can rotate the hands after the weapon has been rotated
    void OnPostFBBIK()
    {
        // Ignore if not a gun
        if (!PlayerWeaponController.Me.isGun) return;

        rightHand.bone.rotation = handRotation;
        // The left hand keeps the rotation relative to the right hand that it had in the animated
        // pose.
        leftHand.bone.rotation = rightHand.bone.rotation * leftHandRotationRelative;
    }

    void UpdateLegs()
    {
        // Air handling applies whenever the player is not grounded or is in the Space location,
        // even while touching the ground.
        if (!Player.IsGrounded || Player.LocationType == LocationType.Space)
        {
            UpdateAir();
        } else
        {
            UpdateGround();
            // The hover component also gets its ground update each grounded frame.
            playerHover.UpdateGround();
        }
    }
        
    // Called when player enters air
    public void EnterAir()
    {
        // Full-body weight drops to 0 on leaving the ground; UpdateAir raises it back toward 1
        // only while hovering or in space.
        fullBodyIKWeight = 0f;

        if (Player.LocationType == LocationType.Planet)
        {
            grounder.enabled = true;
        }
        else
        {
            grounder.enabled = false;
        }

        ClearFullBodyIK();
    }

    public void EnterHitReaction()
    {

    }

    public void ExitHitReaction()
    {
    }

    public void StartHover()
    {
        playerHover.StartHover();
    }
    public void EndHover()
    {
        playerHover.EndHover();
    }

    public void UpdateAir()
    {
        // The grounder fades out at a rate of 3 per second while airborne.
        grounder.weight = Mathf.Lerp(grounder.weight, 0f, Time.deltaTime * 3f);

        if (PlayerMovement.Me.IsHovering() || Player.LocationType == LocationType.Space)
        {
            playerHover.UpdateHover();
            fullBodyIK.solver.IKPositionWeight = Mathf.Lerp(fullBodyIK.solver.IKPositionWeight, 1f, Time.deltaTime * 5f);
        } else
        {
            // In air but not hovering
            if (PlayerMovement.Me.rigidbody.velocity.y < 0)
            {
                // Landing handling only runs while falling, that is, with negative vertical
                // velocity.
                playerHover.UpdateLanding();
            }
        }
    }

    public void EnterGround()
    {
        // Unlike UpdateGround's gradual fade-in, landing snaps the grounder to full weight.
        grounder.weight = 1f;

        ClearFullBodyIK();
        fullBodyIKWeight = 1f;

        playerHover.EnterGround();
    }

    public void UpdateGround()
    {
        grounder.weight = Mathf.Lerp(grounder.weight, 1f, Time.deltaTime * 3f);
    }

    public void SetWeaponIK()
    {
        if (Player.LocationType == LocationType.Planet)
        {
            // On planets the effectors are reset first. ClearFullBodyIK keeps the hand effectors
            // while a weapon is equipped.
            ClearFullBodyIK();
        }

        if (!PlayerWeaponController.Me.hasEquippedWeapon)
        {
            if(Player.LocationType == LocationType.Space)
            {
                playerHover.StartHover();
            }

            // Returns before setting the full-body weight, so with no weapon it stays as it was.
            return;
        }
        if(PlayerWeaponController.Me.currentWeapon.isGun)
        {
            SetGunIK();
        } else if (PlayerWeaponController.Me.currentWeapon.isMelee || PlayerWeaponController.Me.currentWeapon.isRepairTool)
        {
            SetMeleeIK();
        } else
        {
            SetItemIK();
        }

        fullBodyIKWeight = 1f;
    }

    public void SetGunIK()
    {
        // This target's position is rewritten every frame in UpdateWeaponHands.
        leftHand.target = PlayerWeaponController.Me.currentWeapon.leftHandIkTarget;
        // The aim solver rotates the body so that the gun's bullet target points at the camera aim
        // target that InitializeIK assigned.
        aimIK.solver.transform = PlayerWeaponController.Me.currentGun.bulletTarget;
    }
    public void SetMeleeIK()
    {
        leftHand.target = null;
        leftHand.positionWeight = 0f;
        aimIK.solver.transform = null;
        aimIK.enabled = false;
    }
    public void SetItemIK()
    {
        leftHand.target = null;
        leftHand.positionWeight = 0f;
        aimIK.solver.transform = null;
        aimIK.enabled = false;
    }
    public void RemoveWeaponIK()
    {
        // Zeroes both hand effectors entirely, without checking for an equipped weapon as
        // ClearFullBodyIK does.
        rightHand.target = null;
        rightHand.positionWeight = 0;
        rightHand.rotationWeight = 0;
        rightHand.maintainRelativePositionWeight = 0;

        leftHand.target = null;
        leftHand.positionWeight = 0;
        leftHand.rotationWeight = 0;
        leftHand.maintainRelativePositionWeight = 0;

        aimIK.solver.transform = null;
        aimIK.enabled = false;
    }

    public void SetControlType()
    {
        if(Player.ControlType == ControlType.ThirdPerson)
        {
            lookAt.enabled = false;
        } else
        {
            lookAt.enabled = true;
        }
    }

    public void SetVehicleState()
    {
        if (Player.VehicleState == VehicleState.ON_FOOT)
        {
            // On foot the components are switched off because LateUpdate solves them by hand.
            lookAt.enabled = false;
            fullBodyIK.enabled = false;
            SetWeaponIK();
        }
        else
        {
            // In a vehicle, LateUpdate returns early, so the components are switched on to update
            // themselves.
            ClearFullBodyIK();
            lookAt.enabled = true;
            fullBodyIK.enabled = true;
        }
    }

    public void ClearFullBodyIK()
    {
        // Resetting body effector
        fullBodyIK.solver.bodyEffector.target = null;
        // Body and leg effectors are always reset; only the hands depend on whether a weapon is
        // equipped.
        fullBodyIK.solver.bodyEffector.positionWeight = 0;

        // Only need to clear it if there is no weapon equipped, other wise weapon will set the weights
        if (!PlayerWeaponController.Me.hasEquippedWeapon)
        {
            // Resetting hand effectors
            fullBodyIK.solver.rightHandEffector.target = null;
            fullBodyIK.solver.rightHandEffector.positionWeight = 0;
            fullBodyIK.solver.rightHandEffector.rotationWeight = 0;
            fullBodyIK.solver.rightHandEffector.maintainRelativePositionWeight = 0;

            fullBodyIK.solver.rightArmChain.bendConstraint.bendGoal = null;
            fullBodyIK.solver.rightArmChain.bendConstraint.weight = 0;

            fullBodyIK.solver.rightArmMapping.maintainRotationWeight = 0;

            fullBodyIK.solver.leftHandEffector.target = null;
            fullBodyIK.solver.leftHandEffector.positionWeight = 0;
            fullBodyIK.solver.leftHandEffector.rotationWeight = 0;
            fullBodyIK.solver.leftHandEffector.maintainRelativePositionWeight = 0;

            fullBodyIK.solver.leftArmChain.bendConstraint.bendGoal = null;
            fullBodyIK.solver.leftArmChain.bendConstraint.weight = 0;

            fullBodyIK.solver.leftArmMapping.maintainRotationWeight = 0;
        }

        // Resetting leg effectors
        fullBodyIK.solver.rightFootEffector.target = null;
        fullBodyIK.solver.rightFootEffector.positionWeight = 0;
        fullBodyIK.solver.rightFootEffector.rotationWeight = 0;
        fullBodyIK.solver.rightFootEffector.maintainRelativePositionWeight = 0;

        fullBodyIK.solver.rightLegMapping.maintainRotationWeight = 0;

        fullBodyIK.solver.leftFootEffector.target = null;
        fullBodyIK.solver.leftFootEffector.positionWeight = 0;
        fullBodyIK.solver.leftFootEffector.rotationWeight = 0;
        fullBodyIK.solver.leftFootEffector.maintainRelativePositionWeight = 0;

        fullBodyIK.solver.leftLegMapping.maintainRotationWeight = 0;
    }

    public void SetCockpitIK(Transform playerTarget, Transform playerHandRTarget, Transform playerHandLTarget, Transform playerFootRTarget, Transform playerFootLTarget)
    {
        print("SetCockpitIK");
        // Pins the body, hands and feet to the given targets at full weight. It does not enable
        // the component; SetVehicleState does that for vehicles.
        fullBodyIK.solver.bodyEffector.target = playerTarget;
        fullBodyIK.solver.bodyEffector.positionWeight = 1;

        fullBodyIK.solver.rightHandEffector.target = playerHandRTarget;
        fullBodyIK.solver.rightHandEffector.positionWeight = 1;
        fullBodyIK.solver.rightHandEffector.rotationWeight = 1;
        fullBodyIK.solver.rightHandEffector.maintainRelativePositionWeight = 1;

        fullBodyIK.solver.leftHandEffector.target = playerHandLTarget;
        fullBodyIK.solver.leftHandEffector.positionWeight = 1;
        fullBodyIK.solver.leftHandEffector.rotationWeight = 1;
        fullBodyIK.solver.leftHandEffector.maintainRelativePositionWeight = 1;

        fullBodyIK.solver.rightFootEffector.target = playerFootRTarget;
        fullBodyIK.solver.rightFootEffector.positionWeight = 1;
        fullBodyIK.solver.rightFootEffector.rotationWeight = 1;
        fullBodyIK.solver.rightFootEffector.maintainRelativePositionWeight = 1;

        fullBodyIK.solver.leftFootEffector.target = playerFootLTarget;
        fullBodyIK.solver.leftFootEffector.positionWeight = 1;
        fullBodyIK.solver.leftFootEffector.rotationWeight = 1;
        fullBodyIK.solver.leftFootEffector.maintainRelativePositionWeight = 1;
    }

    public void SetFullBodyLimbIKTargets(FullBodyIKTargets ikTargets, float weight)
    {
        // Left Hand & Shoulder
        fullBodyIK.solver.leftHandEffector.target = ikTargets.leftHandTarget;
        fullBodyIK.solver.leftHandEffector.positionWeight = 1;
        fullBodyIK.solver.leftHandEffector.rotationWeight = 1;
        fullBodyIK.solver.leftHandEffector.maintainRelativePositionWeight = 1;

        // The shoulder effectors take the elbow targets, and below the thighs take the knee
        // targets.
        fullBodyIK.solver.leftShoulderEffector.target = ikTargets.leftElbowTarget;
        fullBodyIK.solver.leftShoulderEffector.positionWeight = 1;

        // Right Hand & Shoulder
        fullBodyIK.solver.rightHandEffector.target = ikTargets.rightHandTarget;
        fullBodyIK.solver.rightHandEffector.positionWeight = 1;
        fullBodyIK.solver.rightHandEffector.rotationWeight = 1;
        fullBodyIK.solver.rightHandEffector.maintainRelativePositionWeight = 1;

        fullBodyIK.solver.rightShoulderEffector.target = ikTargets.rightElbowTarget;
        fullBodyIK.solver.rightShoulderEffector.positionWeight = 1;

        // Left Foot & Knee
        fullBodyIK.solver.leftFootEffector.target = ikTargets.leftFootTarget;
        fullBodyIK.solver.leftFootEffector.positionWeight = 1;
        fullBodyIK.solver.leftFootEffector.rotationWeight = 1;
        fullBodyIK.solver.leftFootEffector.maintainRelativePositionWeight = 1;

        fullBodyIK.solver.leftThighEffector.target = ikTargets.leftKneeTarget;
        fullBodyIK.solver.leftThighEffector.positionWeight = 1;

        // Right Foot & Knee
        fullBodyIK.solver.rightFootEffector.target = ikTargets.rightFootTarget;
        fullBodyIK.solver.rightFootEffector.positionWeight = 1;
        fullBodyIK.solver.rightFootEffector.rotationWeight = 1;
        fullBodyIK.solver.rightFootEffector.maintainRelativePositionWeight = 1;

        fullBodyIK.solver.rightThighEffector.target = ikTargets.rightKneeTarget;
        fullBodyIK.solver.rightThighEffector.positionWeight = 1;

        // Every effector gets weight 1; the weight argument scales the whole solve as the master
        // weight.
        fullBodyIK.solver.SetIKPositionWeight(weight);
        fullBodyIK.enabled = true;
    }
    #region sub-classes
    [System.Serializable]
    public class RecoilOffset
    {
        /// <summary>
        /// One recoil offset, spread over the linked effectors by their weights.
        /// </summary>
        [Tooltip("Linking this recoil offset to FBBIK effectors.")]
        public EffectorLink[] effectorLinks;

        [Tooltip("When firing before the last recoil has faded, how much of the current recoil offset will be maintained?")]
        [Range(0f, 1f)]
        public float additivity = 1f;

        [Tooltip("Max additive recoil for automatic fire.")]
        public float maxAdditiveOffsetMag = 0.2f;

        private Vector3 additiveOffset;
        /// <summary>
        /// The offset from the last Apply, in world space. PlayerIKManager reads it from the first
        /// entry to move the left-hand target.
        /// </summary>
        public Vector3 lastOffset;

        public void Start()
        {
            // With additivity 0 or less the previous additiveOffset stays as it was.
            if (additivity <= 0f)
            {
                return;
            }

            // For example, a lastOffset of length 0.3 with additivity 1 and a maximum of 0.2 is
            // clamped to length 0.2.
            additiveOffset = Vector3.ClampMagnitude(lastOffset * additivity, maxAdditiveOffsetMag);
        }

        public void Apply(IKSolverFullBodyBiped solver, Quaternion rotation, float masterWeight, float length, float timeLeft)
        {
            // Applied to the already-shrunk value each frame, so it fades faster than linearly;
            // once timeLeft is negative, Lerp clamps to zero.
            additiveOffset = Vector3.Lerp(Vector3.zero, additiveOffset, timeLeft / length);

            lastOffset = rotation * (PlayerWeaponController.Me.currentGun.thirdPersonRecoilOffset * masterWeight) + rotation * additiveOffset;

            foreach (EffectorLink effectorLink in effectorLinks)
            {
                // Added with +=, so links to the same effector stack.
                solver.GetEffector(effectorLink.effector).positionOffset += lastOffset * effectorLink.weight;
            }
        }

        [System.Serializable]
        public class EffectorLink
        {
            [Tooltip("Type of the FBBIK effector to use")]
            public FullBodyBipedEffector effector;
            [Tooltip("Weight of using this effector")]
            public float weight;
        }
    }
    #endregion
}
