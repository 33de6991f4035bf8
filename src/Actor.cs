/*
 * Moves a rigidbody actor that wanders at random and runs away from the player, steering toward
 * the points held in path. FixedUpdate runs two timers. One picks a new random wander target about
 * every TurnRate seconds. The other checks the player's distance once a second and, when the
 * player is close, sets a target away from the player instead. Targets are kept inside the NavMesh
 * renderer's bounds and dropped onto the ground by a raycast. Gravity is pushed along the ground
 * normal found at Start, and rotation is limited to yaw.
 */
using System.Collections.Generic;
using UnityEngine;
public class Actor : MonoBehaviour
{
    public bool DebugMode = false;

    private Transform Player;
    public LayerMask layerMask = 0;
    private Rigidbody ActorRB;
    /// <summary>
    /// Points against the ground normal found at Start; stays zero if that raycast misses, so no
    /// pull is applied.
    /// </summary>
    private Vector3 Gravity;

    public float m_speed_multi = 5f;
    public float idleSpeed = 6f;
    public float alertSpeed = 20f;
    public float MovementSmooth = 3f;
    public float RotationSpeed = 100f;
    public float PathCheckInterval = 0.5f;
    public Vector3 m_target = new Vector3(0,0,0);

    public float TurnRate = 0.75f;
    public float WanderDistance = 30f;
    public float WanderRadius = 20f;

    public Vector3 currNode = new Vector3();
    public int nodeIndex = 0;
    private float nextTurn;
    private float nextPlayerCheck;

    private List<Vector3> path = new List<Vector3>();
    public AINodeControl control;

    public State state;
    private float checkTime;
    public Vector3 dir;

    public Renderer NavMesh;

    public void Start()
    {
        Player = GameObject.Find("Player").transform;
        ActorRB = GetComponent<Rigidbody>();

        RaycastHit hit = new RaycastHit();

        // The ray starts 5 units above the actor along its up axis, travels 30 units down and only
        // hits layers in layerMask.
        if (Physics.Raycast(transform.position + transform.up * 5, -transform.up, out hit, 30, layerMask))
        {
            Gravity = -hit.normal;
        }
    }

    public void FixedUpdate()
    {
        if (Time.time > nextTurn)
        {
           GetRandomTurn();
        }

        if (Time.time > nextPlayerCheck)
        {
            PlayerCheck();
        }

        switch (state)
        {
            case State.Idle:
                break;
            case State.Move:
                if (Time.time > checkTime)
                {
                    // Limits SetTarget, which only resets nodeIndex to 0, to once per
                    // PathCheckInterval while moving.
                    checkTime = Time.time + PathCheckInterval;
                    SetTarget();
                }
                if (path != null)
                {
                    MoveToward();
                }
                break;
        }

        ActorRB.AddForce(Gravity * 50);

        // Zeroing pitch and roll after physics keeps the actor upright, leaving only the yaw that
        // MoveToward applies.
        Vector3 rotate = this.transform.localEulerAngles;
        rotate.x = 0; rotate.z = 0;
        transform.localEulerAngles = rotate;
    }

    public void PlayerCheck()
    {
        nextPlayerCheck = Time.time + 1f;
        float distance = Vector3.Distance(transform.position, Player.position);
        if (distance < 50)
        {
            // Pushes back the next random turn by 10 seconds so the flee target is not replaced at
            // once.
            nextTurn = Time.time + 10f;
            m_speed_multi = alertSpeed;
            RotationSpeed = 10;

            Vector3 pushback = Player.position - transform.position;
            // Aims ten times the player offset in the opposite direction, e.g. player offset
            // (3,0,4) gives position minus (30,0,40).
            Vector3 pushback_target = transform.position - pushback *10;
            pushback_target.x = Mathf.Clamp(pushback_target.x, NavMesh.bounds.min.x, NavMesh.bounds.max.x);
            pushback_target.y = Mathf.Clamp(pushback_target.y, NavMesh.bounds.min.y, NavMesh.bounds.max.y);
            pushback_target.z = Mathf.Clamp(pushback_target.z, NavMesh.bounds.min.z, NavMesh.bounds.max.z);
            pushback_target = GetGroundY(pushback_target);
            m_target = pushback_target;
            SetTarget();
            ChangeState(State.Move);
        }
    }

    public Vector3 GetGroundY(Vector3 targetPos)
    {
        RaycastHit hit = new RaycastHit();

        // Casts straight down without a length limit; if nothing is hit, the position comes back
        // unchanged.
        if (Physics.Raycast(targetPos, -transform.up, out hit, Mathf.Infinity, layerMask))
        {
            Debug.DrawLine(targetPos, hit.point, Color.red);
            targetPos = hit.point;
        }

        return targetPos;
    }

    public void GetRandomTurn()
    {
        // With TurnRate 0.75 the next turn comes after 0.375 to 1.125 seconds.
        nextTurn = Time.time + Random.Range(TurnRate / 2, TurnRate + TurnRate / 2);
        m_speed_multi = idleSpeed;
        RotationSpeed = 2;

        Vector2 rand = Random.insideUnitCircle;
        // Picks a point WanderDistance ahead, shifted by up to WanderRadius forward or sideways,
        // e.g. rand (0.5,-0.5) gives 20 ahead and 10 right.
        Vector3 target = transform.position + transform.forward * (WanderDistance + rand.y * WanderRadius) + transform.right * (rand.x * WanderRadius);
        if (!NavMesh.bounds.Contains(target))
        {
            // A point outside the bounds is replaced by a random point anywhere in the bounds box.
            target.x = Random.Range(NavMesh.bounds.min.x, NavMesh.bounds.max.x);
            target.y = Random.Range(NavMesh.bounds.min.y, NavMesh.bounds.max.y);
            target.z = Random.Range(NavMesh.bounds.min.z, NavMesh.bounds.max.z);
        }

        target = GetGroundY(target);

        m_target = target;
        SetTarget();
        ChangeState(State.Move);
    }

    public void MoveToward()
    {
        if (DebugMode)
        {
            for (int path_index = 0; path_index < path.Count - 1; path_index++)
            {
                Debug.DrawLine(path[path_index], path[path_index + 1], Color.white, 0.01f);
            }
        }

        currNode = path[nodeIndex];
        // Within 0.75 units the actor moves on to the next point, and it goes idle at the target
        // or after the last point.
        if (Vector3.Distance(transform.position, currNode) < 0.75f)
        {
            nodeIndex += 1;
            if (m_target == currNode || nodeIndex >= path.Count)
            {
                ChangeState(State.Idle);
            }
        }

        Vector3 facingTarget = currNode - transform.position;
        // The dot product is positive when the point lies to the right and grows with distance, so
        // points far off to the side turn the actor faster.
        float dot = Vector3.Dot(transform.right, facingTarget);
        transform.Rotate(Vector3.up * dot * RotationSpeed * Time.deltaTime, Space.World);

        Vector3 MoveDir = currNode - transform.position;
        MoveDir.Normalize();
        // Easing dir toward the unit direction makes speed and heading change gradually rather
        // than snapping.
        dir = Vector3.Lerp(dir, MoveDir, Time.deltaTime * MovementSmooth);

        ActorRB.MovePosition(ActorRB.position + dir * m_speed_multi * Time.deltaTime);

        if (DebugMode)
        {
            Debug.DrawRay(transform.position, dir * 5, Color.red);
            Debug.DrawRay(transform.position, transform.forward * 5, Color.blue);
        }
    }

    public void OnDrawGizmos()
    {
        if (DebugMode)
        {
            Gizmos.color = Color.green;
            Gizmos.DrawSphere(currNode, .5f);
        }
    }

    public void SetTarget()
    {
        nodeIndex = 0;
    }

    public void MoveOrder(Vector3 pos)
    {
        m_target = pos;
        SetTarget();
        ChangeState(State.Move);
        // A move order also delays random turns by 10 seconds, though a nearby player can still
        // override it.
        nextTurn = Time.time + 10f;
    }

    public void ChangeState(State newState)
    {
        state = newState;
    }

}
