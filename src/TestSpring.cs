using UnityEngine;

public class TestSpring : MonoBehaviour
{
    float velocity;
    float position;
    float force;

    public float tightness;
    public float displacement;
    public float damping;

    public float mass = 1;
    public float amplitude = 5;

    void Update()
    {
        if (Input.GetKeyDown("l"))
        {
            // L kicks the object with an instant velocity of amplitude.
            velocity = amplitude;
        }

        // Hooke's law around a rest height of displacement, plus damping opposing velocity.
        force = -tightness * (transform.position.y - displacement) - damping * velocity;

        velocity = velocity + (force / mass) * Time.deltaTime;

        // Velocity is scaled by deltaTime, so the motion rate does not depend on frame rate.
        transform.position = new Vector3(transform.position.x, transform.position.y + velocity * Time.deltaTime, transform.position.z);
    }
}
