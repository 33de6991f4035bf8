/*
 * Animates a creature's tail procedurally. Start detaches the bones and measures their spacing.
 * Then, in whichever update loop is chosen, every bone is pulled toward a point behind the one in
 * front and turned to face along a trail of recorded lead-bone positions. While an AIBrain is
 * assigned, FixedUpdate also bends its steering direction with a sine weave, so the body slithers
 * toward distant targets. RevertBones and DestroyBones set a shared dead flag that stops all of
 * this, and Reset restarts the trail from the lead bone's current spot.
 */
using UnityEngine;
using System.Collections.Generic;

public class CreatureSlither : MonoBehaviour
{
    #region Properties

    /// <summary>
    /// The newest point is last. Bone i faces along the direction from point Count-2-i to point
    /// Count-1-i, so the list needs at least one entry before UpdateTail runs.
    /// </summary>
    private List<Waypoint> m_waypoints = new List<Waypoint>();

    /// <summary>
    /// Selects which of FixedUpdate, Update or LateUpdate calls UpdateTail; the other two skip it.
    /// </summary>
    public UpdateMode updateMode = UpdateMode.LateUpdate;

    public Transform leadBone;
    public Transform[] bones;
    /// <summary>
    /// Local axis treated as each bone's front; a bone is placed its offset behind its leader along
    /// the leader's version of this axis.
    /// </summary>
    public Vector3 boneForwardDirection = Vector3.forward;

    public float frequency = 1.0f;
    /// <summary>
    /// Peak weave angle in degrees, converted to radians for RotateTowards.
    /// </summary>
    public float amplitude = 45.0f;
    /// <summary>
    /// Rest distance from each bone to the one in front (or to the lead bone for bone 0), measured
    /// once in InitializeBones.
    /// </summary>
    float[] m_offset;
    private Quaternion[] m_originalRotation;

    public AIBrain brain;

    public float minTargetDistanceToSlither = 10;

    /// <summary>
    /// Scaled by transform.localScale.x: 0.2 at scale 3 records a new point each time the lead bone
    /// moves 0.6 units.
    /// </summary>
    public float waypointRegisterDistance = 0.2f;
    /// <summary>
    /// The oldest point is dropped past this cap; with fewer points than bones, the rear bones
    /// share the oldest point.
    /// </summary>
    public int maxPointsRegistered = 20;

    public float moveLerpSpeed = 10.0f;
    public float rotationSpeed = 10.0f;
    #endregion

    #region Debug Variables

    public bool drawGizmos;
    public float gizmoRadius = 0.25f;

    #endregion


    #region Unity Functions

    // Use this for initialization
    void Start()
    {
        InitializeBones();

        RegisterWaypoint();
    }

    /// <summary>
    /// Revert the bones of the creature into the tail of the creature so the creature can move naturally
    /// </summary>
    public void RevertBones ()
    {
        // Setting this stops both the wobble and the tail update on every update path.
        m_dead = true;

        // Because m_dead halts UpdateTail, the parent chain built here is what moves the tail from
        // now on.
        for (int i = 0; i < bones.Length; i ++)
        {
            if (i <= 0) //first bone, so revert forward to lead bone itself (so it still moves with the head)
            {
                bones[i].parent = leadBone;
            }
            else //set parent forward so the chain stays intact but automated drag is stopped
            {
                bones[i].parent = bones[i - 1];
            }
        }
    }

    public void DestroyBones ()
    {
        // Set first so no update touches the bones being destroyed.
        m_dead = true;

        for (int i = 0; i < bones.Length; i ++)
        {
            Destroy(bones[i].gameObject);
        }
    }

    public void Reset ()
    {
        m_waypoints.Clear();
        // One point is registered straight after clearing, so UpdateTail's read of the last entry
        // stays valid.
        RegisterWaypoint();
    }

    private bool m_dead;

    void FixedUpdate()
    {
        if (m_dead)
        {
            return;
        }

        // The weave needs an AIBrain; the tail runs either way.
        if (brain != null)
        {
            UpdateAddSlitherMove();
        }

        if (updateMode == UpdateMode.FixedUpdate)
        {
            UpdateTail();
        }
    }

    void Update()
    {
        if (updateMode == UpdateMode.Update && !m_dead)
        {
            UpdateTail();
        }
    }

    void LateUpdate()
    {
        if (updateMode == UpdateMode.LateUpdate && !m_dead)
        {
            UpdateTail();
        }
    }

    #endregion

    #region Member Variable Functions

    void InitializeBones()
    {
        m_originalRotation = new Quaternion[bones.Length];
        m_offset = new float[bones.Length];

        // Bones become siblings of this object under transform.parent, so they stop following it
        // rigidly and are driven only by UpdateTail. Offsets are taken from their positions before
        // any movement.
        for (int i = 0; i < bones.Length; i++)
        {
            //reset bone parent forward but maintain original local transform
            bones[i].parent = transform.parent;

            //bone original rotation
            m_originalRotation[i] = transform.rotation.Diff(bones[i].rotation);

            if (i <= 0)
            {
                m_offset[i] = Vector3.Distance(leadBone.position, bones[i].position);
            }
            else
            {
                m_offset[i] = Vector3.Distance(bones[i - 1].position, bones[i].position);
            }
        }
    }

    void UpdateAddSlitherMove()
    {
        // Weaves only while the steering target is farther than minTargetDistanceToSlither.
        if (brain.state.steer.distance > minTargetDistanceToSlither)
        {
            // Turns the direction toward its sideways vector (cross with up) by a sine-varying
            // angle, then adds the result to the original. At a 45 degree peak, the two
            // equal-length vectors sum to one 22.5 degrees off that is also longer.
            brain.state.steer.direction
                += Vector3.RotateTowards(brain.state.steer.direction, Vector3.Cross(brain.state.steer.direction, transform.up), Mathf.Sin(Time.time * frequency) * amplitude * Mathf.Deg2Rad, 0.0f);
        }
    }

    /// <summary>
    /// The lerp factor is Time.deltaTime * moveLerpSpeed, so at 60 fps and speed 10 each bone
    /// closes about a sixth of its gap per frame; rotation eases the same way with rotationSpeed.
    /// </summary>
    void UpdateTail()
    {
        //register back points
        if (Vector3.Distance(leadBone.position, m_waypoints[m_waypoints.Count - 1].position) > waypointRegisterDistance * transform.localScale.x)
        {
            RegisterWaypoint();
        }

        for (int i = 0; i < bones.Length; i++)
        {
            //MOVE BONES
            if (i <= 0) //first bone follows parent (head)
            {
                //move the transform
                bones[i].position = Vector3.Lerp(bones[i].position, leadBone.position - leadBone.TransformDirection(boneForwardDirection) * m_offset[i], Time.deltaTime * moveLerpSpeed);
            }
            else //match parent
            {
                // Uses the previous bone's position already updated this frame, so the chain is
                // solved front to back.
                bones[i].position = Vector3.Lerp(bones[i].position, bones[i - 1].position - bones[i - 1].TransformDirection(boneForwardDirection) * m_offset[i], Time.deltaTime * moveLerpSpeed);
            }

            //USE WAYPOINTS
            m_waypointA = m_waypoints[Mathf.Max(m_waypoints.Count - 1 - i, 0)];
            // Indices clamp to 0: with 20 points, bone 0 uses 19 and 18, and once Count-2-i goes
            // negative both reads can hit the same point.
            m_waypointB = m_waypoints[Mathf.Max(m_waypoints.Count - 2 - i, 0)];
            m_lookDirection = (m_waypointA.position - m_waypointB.position).normalized;

            // Equal points give a zero direction, which LookRotation cannot use, so the bone falls
            // back to its stored rotation alone.
            if (m_lookDirection == Vector3.zero)
            {
                m_targetRotation = m_originalRotation[i];
            }
            else
            {
                m_targetRotation = Quaternion.LookRotation(m_lookDirection, transform.up) * m_originalRotation[i];
            }

            //set bone rotation
            bones[i].rotation = Quaternion.Slerp(bones[i].rotation, m_targetRotation, Time.deltaTime * rotationSpeed);
        }
    }
    /// <summary>
    /// Scratch values reused for each bone in UpdateTail.
    /// </summary>
    Waypoint m_waypointA;
    Waypoint m_waypointB;
    Vector3 m_lookDirection;
    Quaternion m_targetRotation;

    /// <summary>
    /// Register Waypoint
    /// </summary>
    void RegisterWaypoint()
    {
        // Records the lead bone's current position and rotation; only the position is read by the
        // tail.
        m_waypoints.Add(new Waypoint(leadBone));

        if (m_waypoints.Count > maxPointsRegistered)
        {
            m_waypoints.RemoveAt(0);
        }
    }

    #endregion

    #region Debug

    void OnDrawGizmos()
    {
        if (!drawGizmos)
        {
            return;
        }

        if (m_waypoints == null || m_waypoints.Count <= 0)
        {
            return;
        }

        Gizmos.color = Color.blue;

        foreach (var w in m_waypoints)
        {
            Gizmos.DrawWireSphere(w.position, gizmoRadius);
        }
    }

    #endregion

    public class Waypoint
    {
        /// <summary>
        /// Copied values, so later movement of the lead bone does not change a recorded point.
        /// </summary>
        public Vector3 position;
        public Quaternion rotation;

        public Waypoint(Transform trans)
        {
            this.position = trans.position;
            this.rotation = trans.rotation;
        }
    }
}
