/*
 * Pushes its Rigidbody toward each waypoint in turn, advancing once within distanceThreshold and
 * looping back to the first.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class DebugTarget : MonoBehaviour
{
    public Transform[] waypoints;
    public int idx;
    Rigidbody m_rigidbody;
    public float moveForce = 5;
    public float distanceThreshold = 0.5f;
    // Use this for initialization
    void Start()
    {
        m_rigidbody = GetComponent<Rigidbody>();

    }

    // Update is called once per frame
    void Update ()
    {
        if (waypoints.Length <= 0)
        {
            return;
        }

        // Resets an out-of-range index, such as one set in the Inspector.
        if (idx < 0 || idx >= waypoints.Length)
        {
            idx = 0;
        }

        SteeringResult steer = new SteeringResult(waypoints[idx].position - transform.position);

        m_rigidbody.AddForce(steer.direction * moveForce * Time.deltaTime);

        if (steer.distance <= distanceThreshold) //close enough
        {
            // Wraps around: with 3 waypoints, idx 2 becomes 0.
            idx = (idx + 1) % waypoints.Length;
        }
    }
}
