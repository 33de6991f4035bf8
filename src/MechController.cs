/*
 * Drives a boarded walking mech each frame: it reads stick input, steps the procedural legs one at
 * a time, turns the hull and torso, keeps the body over its feet and fires projectiles from the
 * bullet targets. Update runs UpdateInput first, so torsoAngle and lookVector are current for
 * movement, turning and UpdateLookAt. m_nextStepTime gates leg steps and restarts only when a
 * chosen leg actually steps. Aim targets are outside the torso hierarchy, so their torso-local
 * positions are converted back to world space every frame. A shot blends them toward recoil
 * positions through currentAimWeight, which the ShootAnim coroutine animates while isShooting
 * blocks new shots and shootTarget updates.
 */
using System.Collections;
using UnityEngine;

public class MechController : MonoBehaviour
{
    private VehicleManager vehicleManager;

    public VehicleSystemCondition systemCondition;

    public Transform[] aimTargets;
    /// <summary>
    /// Lower (x) and upper (y) limits for currentAimOffset, the vertical shift added to every aim
    /// target.
    /// </summary>
    public Vector2 aimOffset = new Vector2(-0.5f, 0.2f);
    public float aimOffsetSpeed = 7;
    private float currentAimOffset = 0;
    /// <summary>
    /// Torso-local aim target positions captured in Awake; normalAimPositions adds the vertical
    /// offset to them and Shoot fills recoilAimPositions.
    /// </summary>
    private Vector3[] defaultAimPositions;
    private Vector3[] normalAimPositions;
    private Vector3[] recoilAimPositions;
    /// <summary>
    /// Blend from normal (0) to recoil (1) aim positions, animated only by ShootAnim.
    /// </summary>
    private float currentAimWeight = 0;

    public ProceduralLegManager[] legs;
    /// <summary>
    /// Seconds between leg steps; while sprinting, Move lets a step start 0.4 × stepRate before
    /// m_nextStepTime.
    /// </summary>
    public float stepRate = 1;
    public float forwardStepDistance = 3;
    public float backwardStepDistance = 4;
    public float rotateStepDistance = 2;
    public float turnSpeed = 25;
    /// <summary>
    /// A leg must be farther than this from its target while turning in place before it is chosen
    /// to step.
    /// </summary>
    public float maxDistanceThresholdOnRotate = 2;
    public float inputMoveThreshold = 0.5f;
    public float inputTurnThreshold = 0.4f;

    private bool isMovingForward
    {
        get
        {
            return PlayerInput.InputMove().y > inputMoveThreshold;
        }
    }

    private bool isMovingBackward
    {
        get
        {
            return PlayerInput.InputMove().y < -inputMoveThreshold;
        }
    }

    private bool isSprinting
    {
        get
        {
            return isMovingForward && PlayerInput.RewiredPlayer.GetButton("Sprint");
        }
    }

    private float m_nextStepTime = 0;
    
    public Transform torso;
    public float torsoRotateSpeed = 7;
    /// <summary>
    /// x is the blend speed used when the stick is near rest, y when it is pushed; see UpdateInput.
    /// </summary>
    public Vector2 lookLerpSpeed = new Vector2(10, 2);
    /// <summary>
    /// Torso yaw in degrees around world up, changed by look input and hull turning and applied in
    /// UpdateLookAt.
    /// </summary>
    private float torsoAngle;
    private Vector2 lookVector = Vector2.zero;

    public LayerMask groundMask;
    public float lerpSpeed = 6;

    public Transform[] bulletTargets;
    public LayerMask shootMask;
    public Transform shootTarget;
    public EffectSettings projectilePrefab;
    public float fireRate = 0.5f;
    public float recoilDistance = 0.5f;
    public float recoilTime = 0.05f;
    public float returnTime = 0.2f;
    public float recoilForce = 10;

    private Rigidbody rigidbody;

    private float m_nextShootTime = 0;
    private bool isShooting = false;

    private MechManager mechManager;

    public void SetIsBoarded(bool boarded)
    {
        if(boarded)
        {
            ActivateVehicle();
        }
        else
        {
            DeactivateVehicle();
        }
    }

    public void ActivateVehicle()
    {
        // Non-kinematic lets physics, including the recoil force from Shoot, move the body again.
        rigidbody.isKinematic = false;
        enabled = true;
    }

    public void DeactivateVehicle()
    {
        rigidbody.isKinematic = true;
        enabled = false;
    }

    private bool didShoot
    {
        get
        {
            // If fire button is pressed and the fireRate time has passed, shoot projectile
            if (!isShooting && Time.time > m_nextShootTime && PlayerInput.RewiredPlayer.GetButton("Fire"))
            {
                m_nextShootTime = Time.time + fireRate;
                return true;
            }
            return false;
        }
    }

    private Vector3 GetCurrentAimPosition(int index)
    {
        // Weight 0 gives the normal position, 1 the recoil position.
        return Vector3.Lerp(normalAimPositions[index], recoilAimPositions[index], currentAimWeight);
    }

    void Awake()
    {
        vehicleManager = GetComponent<VehicleManager>();
        rigidbody = GetComponent<Rigidbody>();

        // Starting from the torso's current world yaw keeps the first UpdateLookAt from snapping
        // it.
        torsoAngle = torso.eulerAngles.y;

        defaultAimPositions = new Vector3[aimTargets.Length];
        normalAimPositions = new Vector3[aimTargets.Length];
        recoilAimPositions = new Vector3[aimTargets.Length];
        currentAimWeight = 0;

        for (int i = 0; i < aimTargets.Length; i++)
        {
            // Compute aimTargets' default position in torso local space
            // This is done this until torso is used as the root of aimTargets
            // Due to them not being in the same hierarchy
            defaultAimPositions[i] = torso.InverseTransformPoint(aimTargets[i].position);
            normalAimPositions[i] = defaultAimPositions[i];
            // Unused until the first Shoot, because currentAimWeight stays 0 before then.
            recoilAimPositions[i] = Vector3.zero;
        }
    }

    void Update()
    {
        if (!vehicleManager.isBoarded)
        {
            return;
        }

        UpdateInput();

        // Move forward or backward
        if (isMovingForward)
        {
            // Forward, backward and turning steps exclude each other, so at most one leg-step
            // attempt is made per frame.
            Move(Vector3.forward * forwardStepDistance);
        }
        else if (isMovingBackward)
        {
            Move(-Vector3.forward * backwardStepDistance);
        }
        else if (Mathf.Abs(PlayerInput.InputMove().x) >= inputTurnThreshold)
        {
            // With no forward or backward input, a strong sideways input steps a leg for turning
            // in place.
            Move(rotateStepDistance, maxDistanceThresholdOnRotate);
        }

        if (isSprinting)
        {
            UpdateRotateToFacingDirection();
        }
        else
        {
            // The turn is negated while reversing, so the stick steers the hull like a reversing
            // vehicle.
            UpdateRotate(PlayerInput.InputMove().x * (isMovingBackward ? -1 : 1));
        }

        UpdateLookAt();
        UpdateBodyPosition();

        if (didShoot)
        {
            Shoot();
        }
    }

    private void UpdateInput()
    {
        Vector2 currentInput = PlayerInput.InputMove();

        // If aiming forward, the lookLerpSpeed will use the x value
        // If making a sharp turn, the lookLerpSpeed will use the y value
        if (currentInput.sqrMagnitude <= 0.1f)
        {
            // Example: with lookLerpSpeed.y 2 and a 0.02 s frame, lookVector moves 4% of the way
            // toward the input.
            lookVector = Vector2.Lerp(lookVector, currentInput, Time.deltaTime * lookLerpSpeed.x);
        }
        else
        {
            lookVector = Vector2.Lerp(lookVector, currentInput, Time.deltaTime * lookLerpSpeed.y);
        }

        torsoAngle += lookVector.x * torsoRotateSpeed * Time.deltaTime;
        // Example: with lookVector.y 1, aimOffsetSpeed 7 and a 1/60 s frame, the offset rises
        // about 0.12 per frame until it reaches aimOffset.y.
        currentAimOffset = Mathf.Clamp(currentAimOffset + lookVector.y * aimOffsetSpeed * Time.deltaTime, aimOffset.x, aimOffset.y);
    }

    private void Move(Vector3 direction)
    {
        // While sprinting, the step interval is scaled by 0.6 before comparing, so a step is allowed
        // earlier than the stored next step time.
        if (Time.time > (isSprinting ? m_nextStepTime - stepRate * 0.4f : m_nextStepTime))
        {
            // Only the leg farthest from its target is asked to step. If StepInDirection refuses,
            // the timer is not restarted, so the step is retried next frame.
            ProceduralLegManager furthestLeg = GetFurthestLeg(direction);
            if (furthestLeg.StepInDirection(direction))
            {
                m_nextStepTime = Time.time + stepRate;
            }
        }
    }

    // Overload method for rotation
    private void Move(float distance, float threshold)
    {
        // Turning steps get no sprint allowance.
        if (Time.time > m_nextStepTime)
        {
            ProceduralLegManager furthestLeg = GetFurthestLeg(distance, threshold);
            // Null means no leg is past the threshold yet, so no step is taken.
            if (furthestLeg != null && furthestLeg.StepInDirection(distance))
            {
                m_nextStepTime = Time.time + stepRate;
            }
        }
    }

    private void UpdateRotate(float turnAmount)
    {
        // Small inputs are ignored, with the same threshold that Update uses to start turning
        // steps.
        if (Mathf.Abs(turnAmount) < inputTurnThreshold)
            return;

        transform.Rotate(Vector3.up * turnSpeed * turnAmount * Time.deltaTime);
        // Only update torso if the look direction won't overtake the transform's forward direction
        if (Mathf.Abs(lookVector.x) < 0.1f)
        {
            // Adding the same yaw keeps the torso turning with the hull when the look direction is
            // not being steered.
            torsoAngle += turnSpeed * turnAmount * Time.deltaTime;
        }
    }

    private void UpdateRotateToFacingDirection()
    {
        Vector3 fwd = torso.forward;
        Vector3 up = transform.up;
        // OrthoNormalize makes fwd perpendicular to the hull's up, so the target heading is the
        // torso's facing flattened onto the hull plane; RotateTowards then turns at most turnSpeed
        // degrees per second.
        Vector3.OrthoNormalize(ref up, ref fwd);
        Quaternion toRotate = Quaternion.LookRotation(fwd, transform.up);

        transform.rotation = Quaternion.RotateTowards(transform.rotation, toRotate, Time.deltaTime * turnSpeed);
    }

    private void UpdateLookAt()
    {
        // Rotate torso to lock onto target's direction
        torso.rotation = Quaternion.AngleAxis(torsoAngle, Vector3.up);

        // Update all aimPositions in torso's local space
        // Since they're not layered onto torso's hierarchy
        RaycastHit hit;
        Vector3 averageHitPoint = Vector3.zero;
        int realHitPointCount = 0;
        for (int i = 0; i < aimTargets.Length; i++)
        {
            // bulletTargets is indexed with the aim target index, so it needs at least as many
            // entries as aimTargets.
            normalAimPositions[i] = defaultAimPositions[i] + Vector3.up * currentAimOffset;
            aimTargets[i].position = torso.TransformPoint(GetCurrentAimPosition(i));

            // Since target.translate will affect all aim positions, translate by average coordinate of bullet target rays
            if (!isShooting && Physics.Raycast(bulletTargets[i].position, bulletTargets[i].forward, out hit, 1000, shootMask))
            {
                averageHitPoint += hit.point;
                realHitPointCount++;
            }
            else
            {
                // A miss still counts as a point 1000 units along the ray, so the average always
                // divides by every gun.
                averageHitPoint += (bulletTargets[i].position + bulletTargets[i].forward * 1000);
            }
        }

        if (!isShooting)
        {
            // Translate shootTarget to average x,y,z coords of the bullet target rays
            shootTarget.position = (averageHitPoint / aimTargets.Length);

            if (realHitPointCount <= 0)
            {
                // Hide shootTarget if no actual hits
                shootTarget.gameObject.SetActive(false);
            }
            else
            {
                // Show shootTarget
                shootTarget.gameObject.SetActive(true);
            }
        }
    }

    private void UpdateBodyPosition()
    {
        Vector3 averagedLegPos = AverageLegPosition();

        // Fire ray above leg pos and find ground to adjust height position to ground position
        RaycastHit hit;
        // The ray starts 5 units above the leg average and reaches 5 units below it; without a
        // ground hit the raw average is used.
        if(Physics.Raycast(averagedLegPos + transform.up * 5, -transform.up, out hit, 10, groundMask))
        {
            averagedLegPos = hit.point;
        }

        // Lerping spreads the height change over several frames, so the body does not jump when a
        // leg lands.
        transform.position = Vector3.Lerp(transform.position, averagedLegPos, Time.deltaTime * lerpSpeed);
    }

    private void Shoot()
    {
        // Calculate the recoil direction
        Vector3 recoilDirection = Vector3.zero;

        // Spawn projectile prefab at each bullet target
        for (int i = 0; i < bulletTargets.Length; i++)
        {
            // Each gun pushes opposite to its own forward direction.
            recoilDirection -= bulletTargets[i].forward;

            // The recoil pose pulls each aim target recoilDistance behind its muzzle, stored in
            // torso space like the other aim positions.
            recoilAimPositions[i] = torso.InverseTransformPoint(bulletTargets[i].position - (bulletTargets[i].forward * recoilDistance));

            // Shoot projectile
            EffectSettings clone = Instantiate(projectilePrefab, bulletTargets[i].position, bulletTargets[i].rotation) as EffectSettings;
            clone.MoveVector = bulletTargets[i].forward;
        }

        // Averaged over the guns, so two parallel guns push as hard as one; with VelocityChange
        // mass is ignored, and recoilForce 10 adds 10 units per second backward.
        recoilDirection /= bulletTargets.Length;

        // Add recoil force
        if (rigidbody != null)
        {
            rigidbody.AddForce(recoilDirection * recoilForce, ForceMode.VelocityChange);
        }

        isShooting = true;
        // isShooting stays true until ShootAnim finishes, which freezes shootTarget and blocks
        // didShoot.
        StartCoroutine("ShootAnim");
    }

    IEnumerator ShootAnim()
    {
        // Recoil
        float lerpValue = 0;
        float startTime = Time.time;
        while (lerpValue < 1)
        {
            // SmoothStep eases the pull back; with the defaults the recoil takes 0.05 s and the
            // return 0.2 s, so one shot lasts at least 0.25 s.
            currentAimWeight = Mathf.SmoothStep(0, 1, lerpValue);
            yield return null;
            lerpValue = (Time.time - startTime) / recoilTime;
        }

        // Return
        lerpValue = 0;
        startTime = Time.time;
        while (lerpValue < 1)
        {
            currentAimWeight = Mathf.SmoothStep(1, 0, lerpValue);
            yield return null;
            lerpValue = (Time.time - startTime) / returnTime;
        }
        // The last frame can leave lerpValue past 1 before SmoothStep is applied, so the weight is
        // set exactly to 0 here.
        currentAimWeight = 0;

        // Done shooting, may shoot again
        isShooting = false;
    }

    private ProceduralLegManager GetFurthestLeg(Vector3 direction)
    {
        // Starting at 0 means only a leg with a positive distance can be chosen; on ties the first
        // such leg wins.
        float maxDistanceSoFar = 0;
        float checkDistance = 0;
        int maxDistanceIndex = -1;

        for(int i = 0; i < legs.Length; i++)
        {
            checkDistance = legs[i].DistanceToControlledTarget(direction);
            if(checkDistance > maxDistanceSoFar)
            {
                maxDistanceSoFar = checkDistance;
                maxDistanceIndex = i;
            }
        }

        return legs[maxDistanceIndex];
    }

    private ProceduralLegManager GetFurthestLeg(float stepDistance, float threshold)
    {
        // Starting at the threshold means a leg is picked only if it is farther than the
        // threshold.
        float maxDistanceSoFar = threshold;
        float checkDistance = 0;
        int maxDistanceIndex = -1;

        for (int i = 0; i < legs.Length; i++)
        {
            checkDistance = legs[i].DistanceToControlledTarget(stepDistance);
            if (checkDistance > maxDistanceSoFar)
            {
                maxDistanceSoFar = checkDistance;
                maxDistanceIndex = i;
            }
        }

        // Return null if no leg positions are past the threshold yet
        if (maxDistanceIndex == -1)
            return null;

        return legs[maxDistanceIndex];
    }

    private Vector3 AverageLegPosition()
    {
        Vector3 sum = Vector3.zero;
        foreach(ProceduralLegManager leg in legs)
        {
            sum += leg.position;
        }

        // Gives the point UpdateBodyPosition moves the body toward.
        return sum / legs.Length;
    }

    // Aims an angle to a target angle, snapping to around 360 if needed
    private float IncrementToAngle(float current, float target, float increment)
    {
        // Compares the direct gap with the gap across 0/360, steps the shorter way, clamps to
        // target on overshoot and wraps past 360 or 0. Example: current 358, target 10, increment
        // 5 goes the wrapped way; 363 is not past 370 but is past 360, giving 3.
        if (current > target)
        {
            if (Mathf.Abs(current - target) < Mathf.Abs(current - (target + 360)))
            {
                return (current - increment < target) ? target : (current - increment);
            }
            else
            {
                return (current + increment > target + 360) ? target :
                        (current + increment > 360) ? (current + increment - 360) : (current + increment);
            }
        }
        else
        {
            if (Mathf.Abs(target - current) < Mathf.Abs(target - (current + 360)))
            {
                return (current + increment > target) ? target : (current + increment);
            }
            else
            {
                return (current - increment < target - 360) ? target :
                        ((current - increment < 0) ? (360 + (current - increment)) : (current - increment));
            }
        }
    }
}
