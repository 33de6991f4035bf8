/*
 * Drives a creature's feet procedurally. Each frame Update finds the leg whose target lies
 * farthest beyond its safe radius from an ideal spot near the body, shifted along the velocity. It
 * then starts a Step coroutine that finds the ground below that spot and arcs the target there. A
 * counter keeps at most one step running. StrikeTarget and PerformTell stop all coroutines, reset
 * the counter and raise flags that pause stepping while they move legs 0 and 2 themselves. Every
 * frame the foot positions also tilt an up vector handed to the movement controller.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LegManager : MonoBehaviour
{
    /// <summary>
    /// Step advances its progress by this many units per second. The actual speed lerps from
    /// stepSpeed to stepSpeedMax by body speed over velocityMagnitudeMax.
    /// </summary>
    public float stepSpeed = 6.0f;
    public float stepSpeedMax = 6.0f;
    public float velocityMagnitudeMax = 40.0f;
    public float stepHeight = 5.0f;
    /// <summary>
    /// Step places the foot this far below the ground hit point.
    /// </summary>
    public float offsetIntoGround = 5.0f;
    public float groundOffsetForDestroyedLimb = 5.0f;

    /// <summary>
    /// When moving, the ideal placement shifts this far along the normalized velocity, so feet land
    /// ahead of the body.
    /// </summary>
    public float velocityMod = 5.0f;

    public Transform body;
    public LegController[] legControllers;
    public Transform[] target;
    public float[] minSafeDistance;
    public float[] maxSafeDistance;
    public Vector3[] offset;
    /// <summary>
    /// idealPosition and safeDistance have a fixed length of 4, so target may hold at most four
    /// legs.
    /// </summary>
    private Vector3[] idealPosition = new Vector3[4];
    public AnimationCurve yOffset;
    private float[] safeDistance = new float[4];
    private float legDistance;
    private float velocityLerpValue;
    public LayerMask layermask;
    public LayerMask hiveLayerMask;
    public float legInfluenceLerp = 1.0f;
    public float legInfluenceMod = 5.0f;

    /// <summary>
    /// Counts running Step coroutines. StrikeTarget and PerformTell reset it to 0 because
    /// StopAllCoroutines ends steps before their decrement runs.
    /// </summary>
    private int numStepCoroutinesActive;

    // Hive State Variables
    public AnimationCurve yOffsetTell;
    [Header("Tell")]
    public float tellSpeed = 2.0f;
    public float tellHeight = 4.0f;
    public float tellSecondLegDelay = 0.15f;
    public bool isPerformingTell;
    public AnimationCurve yOffsetAttack;
    [Header("Attack")]
    public float attackSpeed = 140.0f;
    public float attackStepHeight = 10.0f;
    public float attackReachSpeed = 2.0f;
    public float AttackShake = 20.0f;
    /// <summary>
    /// Cleared by StrikeTarget and restored by ResetStrike 0.55 s after the attack swing ends.
    /// </summary>
    private bool m_canStrike = true;
    public bool canStrike
    {
        get { return m_canStrike; }
    }
    public bool isStriking;


    LandCreature creatureController;
    AIMovementController movementController;

    void Start()
    {
        creatureController = transform.parent.gameObject.GetComponent<LandCreature>();
        movementController = transform.parent.gameObject.GetComponent<AIMovementController>();
        for (int i = 0; i < target.Length; i++)
        {
            GameObject t =  target[i].gameObject;
            string name = t.name;
            // The parent name and index are appended so targets stay distinguishable once they
            // leave the creature's hierarchy.
            t.name = name + " " + target[i].parent.name + " " + i;

            if (World.CurrentWorld != null)
            {
                // Reparenting detaches the foot targets from the body, so they stay planted in
                // world space while the body moves.
                target[i].parent = World.CurrentWorld.transform.Find("Creatures");
            }
            else
            {
                target[i].parent = creatureController.transform.parent;
            }
        }
    }

    void Update()
    {
        // Stepping pauses during a strike or tell, but the orientation influence below still
        // updates each frame.
        if (!isStriking && !isPerformingTell)
        {
            // Above velocityMagnitudeMax this exceeds 1, but the Mathf.Lerp calls that use it
            // clamp.
            velocityLerpValue = creatureController.creatureRB.velocity.magnitude / velocityMagnitudeMax;
            int worstLeg = -1;
            float worstDist = 0.0f;
            


            for (int i = 0; i < target.Length; i++)
            {
                float dist = GetLegDistanceFromTarget(i);
                // Legs within range or disabled return -1, and worstDist starts at 0, so only a
                // leg beyond its safe radius can be chosen.
                if (dist > worstDist)
                {
                    worstLeg = i;
                    worstDist = dist;
                }
            }

            // StartCoroutine runs Step up to its first yield at once, which raises the counter. So
            // the second pass starts nothing, and at most one leg steps at a time.
            for (int i = 0; i < 2; i++)
            {
                if (numStepCoroutinesActive < 1)
                {
                    if (worstLeg != -1)
                    {
                        StartCoroutine(Step(worstLeg, target[worstLeg], idealPosition[worstLeg],false));
                    }
                }
            }
        }

        UpdateLegOrientationInfluence();
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.yellow;
        for (int i = 0; i < idealPosition.Length; i++)
        {
            Gizmos.DrawWireSphere(idealPosition[i], 0.1f);
        }

        Gizmos.color = Color.green;
        for (int i = 0; i < idealPosition.Length; i++)
        {
            Gizmos.DrawSphere(target[i].transform.position,0.02f);
            DebugExtension.DrawCircle(target[i].transform.position, Vector3.up, Color.blue, safeDistance[i]);
        }
    }


    /// <summary>
    /// Recomputes the leg's ideal placement and safe radius, stored for Step and the gizmos, and
    /// returns how far the target lies beyond that radius, or -1. Example: bounds 2 and 6 at half
    /// of velocityMagnitudeMax give radius 4. A target 5 away then returns 1.
    /// </summary>
    float GetLegDistanceFromTarget(int ID)
    {
        Vector3 v = creatureController.creatureRB.velocity;
        if (v.magnitude < 0.1f)
        {
            v = Vector3.zero; 
        }

        if (legControllers.Length > 0 && !legControllers[ID].enabled)
        {
            return -1.0f;
        }

        // Set leg orientation
        if (creatureController.state == State.STATUETTE_DEATH_JITTER)
        {
            // In this state each call adds a random offset within 7 units, so the legs keep
            // picking new spots.
            idealPosition[ID] = body.position + body.TransformDirection((offset[ID]+Random.insideUnitSphere*7.0f ));
        }
        else
        {
            idealPosition[ID] = body.position + body.TransformDirection(offset[ID]) + v.normalized * velocityMod;
        }

        // Placement lenience

        legDistance = Vector3.Distance(target[ID].position, idealPosition[ID]);
        safeDistance[ID] = Mathf.Lerp(minSafeDistance[ID], maxSafeDistance[ID], velocityLerpValue);

        if (legDistance > safeDistance[ID])
        {
            return legDistance - safeDistance[ID];
        } else
        {
            return -1.0f;
        }
    }


    /// <summary>
    /// Raycasts from the ideal spot at body height, down or against the ground normal, and sets the
    /// foot's height to the hit minus offsetIntoGround. It then moves the target from where it is
    /// to that spot, lifted by the yOffset curve times stepHeight. The idealPosition parameter is a
    /// Vector3 copy, so this adjustment does not change the array entry.
    /// </summary>
    IEnumerator Step(int idx, Transform target, Vector3 idealPosition, bool microDelay)
    {
        numStepCoroutinesActive++;

        RaycastHit hit = new RaycastHit();
        
        Vector3 rayPoint = idealPosition;
        rayPoint.y = body.position.y;

        Vector3 rayDirection;
        if (movementController.useTransformDown)
        {
            rayDirection = -movementController.groundNormal;
        }
        else
        {
            rayDirection = -Vector3.up;
        }

        if (Physics.Raycast(rayPoint, rayDirection , out hit,Mathf.Infinity, layermask))
        {
            // On a miss the ideal spot keeps its y.
            idealPosition.y = hit.point.y - offsetIntoGround;
        }

        if (microDelay)
        {
            yield return new WaitForSeconds(0.1f);
        }

        float stepProgress = 0.0f;
        Vector3 startPos = target.position;
        Vector3 stepDir = idealPosition - startPos;
        stepDir.Normalize();

        float speed = Mathf.Lerp(stepSpeed, stepSpeedMax, creatureController.creatureRB.velocity.magnitude / velocityMagnitudeMax);

        while (stepProgress < 1.0f)
        {
            // Example: speed 6 at 60 frames per second adds 0.1 per frame, about ten frames per
            // step. Vector3.Lerp clamps progress past 1, so the last frame lands on idealPosition,
            // plus the curve's value there.
            stepProgress += (Time.deltaTime * speed);
            Vector3 stepmovement = Vector3.Lerp(startPos, idealPosition, stepProgress);
            stepmovement += body.up * yOffset.Evaluate(stepProgress) * stepHeight;
            target.position = stepmovement;

            // On the final frame the loop breaks without yielding, so the counter drops in the
            // same frame the foot lands.
            if (stepProgress < 1.0f)
            {
                yield return null;
            }
            else
                break;
        }

        numStepCoroutinesActive--;

        yield break;
    }

    void UpdateLegOrientationInfluence()
    {
        Vector3 groundPosition = movementController.groundPosition;
        Vector3 characterUp = transform.up;

        Vector3 orientation_ = characterUp;

        for(int i = 0; i < target.Length; ++i)
        {
            Vector3 distanceFromGround = target[i].position - groundPosition;
            // The component along the body's up is scaled by 1 + legInfluenceMod, so raised or
            // lowered feet tilt the result more.
            distanceFromGround += Vector3.Project(distanceFromGround, characterUp) * legInfluenceMod;

            Vector3 tempUp = characterUp;
            Vector3 tempForward = distanceFromGround;

            // After OrthoNormalize, tempForward is the unit part of the offset perpendicular to
            // up. The rotation from it to the real offset is that foot's tilt.
            Vector3.OrthoNormalize(ref tempUp, ref tempForward);

            Quaternion rotationToTarget = Quaternion.FromToRotation(tempForward, distanceFromGround);
            // Each leg's tilt is scaled by 1 / Lerp(leg count, 1, legInfluenceLerp). At 1 each
            // applies fully; at 0 with four legs each applies a quarter.
            rotationToTarget = Quaternion.Lerp(Quaternion.identity, rotationToTarget, 1.0f / Mathf.Lerp(target.Length, 1.0f, legInfluenceLerp));

            orientation_ = rotationToTarget * orientation_;
        }

        movementController.SetLegOrientationInfluence(orientation_);
    }

    public void SetToHiveAI()
    {
        layermask = hiveLayerMask;
    }


    public void StrikeTarget(bool useSpecificLeg = false, bool attackWithRight = false)
    {
        StopAllCoroutines();
        numStepCoroutinesActive = 0;
        isPerformingTell = false;
        isStriking = true;
        m_canStrike = false;

        // Without a specific leg, the side is a coin flip.
        attackWithRight = useSpecificLeg ? attackWithRight : Random.value < 0.5f;
        
        // A coroutine started by name is also ended by StopAllCoroutines in PerformTell or another
        // strike.
        StartCoroutine("AttackRoutine", attackWithRight);
    }

    void ResetStrike()
    {
        m_canStrike = true;
    }

    public void PerformTell()
    {
        StopAllCoroutines();
        numStepCoroutinesActive = 0;
        isPerformingTell = true;

        StartCoroutine("TellRoutine");

    }

    public void DeactivateLimb(int id)
    {
        // id is one-based, so 1 deactivates legControllers[0].
        legControllers[id - 1].Deactivate();
    }

    IEnumerator AttackRoutine( bool attackWithRight)
    {
        float stepProgress = 0.0f;
        float normalizedStep = 0.0f;
        float prevNormalizedStep = 0.0f;
        float speedTime = 0.15f;
        float currentSpeed = 0.0f;
        float startTime = Time.time;
        // The right side uses index 2 and the left index 0, matching TellRoutine's legs.
        Transform targetTrans = attackWithRight ? target[2] : target[0];
        LegController legController = attackWithRight ? legControllers[2] : legControllers[0];
        Vector3 rotationAxis = attackWithRight ? -body.up : body.up;
        legController.StartStriking();

        // stepProgress counts degrees swung around the body; the swing ends at 90.
        while (stepProgress < 90.0f)
        {
            // Speed ramps linearly from 0 to attackSpeed over 0.15 s, then holds.
            currentSpeed = Mathf.Lerp(0.0f, attackSpeed, (Time.time-startTime) / speedTime);
            targetTrans.RotateAround(body.position, rotationAxis, Time.deltaTime * currentSpeed);
            stepProgress += (Time.deltaTime * currentSpeed);

            prevNormalizedStep = normalizedStep;
            normalizedStep = stepProgress / 90.0f;
            // Lifting by the change in the curve each frame makes the total lift attackStepHeight
            // times the curve's change over the swing. The foot also moves outward from the body
            // at attackReachSpeed per second.
            targetTrans.position += body.up * (attackStepHeight * (yOffsetAttack.Evaluate(normalizedStep) - yOffsetAttack.Evaluate(prevNormalizedStep)))
                                  + Vector3.Normalize(targetTrans.position - body.position) * attackReachSpeed * Time.deltaTime; 

            yield return null;
        }

        legController.FinishStriking();
        isStriking = false;
        Invoke("ResetStrike", 0.55f);
    }

    IEnumerator TellRoutine()
    {
        Transform leg1;
        Transform leg2;

        if (Random.value < 0.5f)
        {
            leg1 = target[0];
            leg2 = target[2];
        } else
        {
            leg1 = target[2];
            leg2 = target[0];
        }

        float stepProgress1 = 0.0f;
        Vector3 restPosition1 = leg1.position;

        float stepProgress2 = 0.0f;
        Vector3 restPosition2 = leg2.position;
        float startTime = Time.time;

        while (stepProgress1 < 1.0f || stepProgress2 < 1.0f)
        {
            stepProgress1 += (Time.deltaTime * tellSpeed);

            // The second leg starts tellSecondLegDelay later, and the loop runs until both
            // progresses reach 1.
            if (Time.time > startTime + tellSecondLegDelay)
            {
                stepProgress2 += (Time.deltaTime * tellSpeed);
            }

            Vector3 stepmovement = restPosition1 + body.up * yOffset.Evaluate(stepProgress1) * tellHeight;
            leg1.position = stepmovement;


            stepmovement = restPosition2 + body.up * yOffset.Evaluate(stepProgress2) * tellHeight;
            leg2.position = stepmovement;

            yield return null;
        }

        // The loop's last frame can overshoot the curve, so both feet are reset exactly to where
        // they started.
        leg1.position = restPosition1;
        leg2.position = restPosition2;
        isPerformingTell = false;
    }
}
