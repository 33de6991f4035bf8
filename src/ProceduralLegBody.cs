/*
 * Pushes a Rigidbody from the Horizontal and Vertical input axes each physics step. Movement is
 * either relative to the camera's heading flattened against the body's up axis, with the body
 * turning toward that heading, or relative to the body's own rotation.
 */
using UnityEngine;
[RequireComponent(typeof(Rigidbody))]
public class ProceduralLegBody : MonoBehaviour {
    public Transform cameraTransform;

    public Vector3 inputVector
    {
        get { return new Vector3(Input.GetAxis("Horizontal"), 0, Input.GetAxis("Vertical")); }
    }
    public bool followCameraLook = true;
    public float speed = 6;
    public float turnSpeed = 30;

    private void FixedUpdate()
    {
        if(followCameraLook)
        {
            Vector3 v1 = cameraTransform.forward;
            Vector3 v2 = transform.up;

            // After this call, v1 is the camera forward with its part along the body's up removed,
            // so looking up or down does not tilt the push.
            Vector3.OrthoNormalize(ref v2, ref v1);

            Quaternion q = Quaternion.LookRotation(v1, transform.up);

            // Normalizing the input keeps diagonal pushes as strong as straight ones.
            GetComponent<Rigidbody>().AddForce(q * inputVector.normalized * Time.deltaTime * speed);

            // turnSpeed is in degrees per second.
            transform.rotation = Quaternion.RotateTowards(transform.rotation, q, Time.deltaTime * turnSpeed);
        }
        else
        {
            GetComponent<Rigidbody>().AddForce(transform.rotation * inputVector.normalized * Time.deltaTime * speed);
        }
    }
}
