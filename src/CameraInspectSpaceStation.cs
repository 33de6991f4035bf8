/*
 * Moves the attached transform as a free-flying inspection camera. W, A, S and D slide it along
 * its own forward and right axes at moveSpeed units per second, and dragging with the right mouse
 * button turns it.
 */
using UnityEngine;

public class CameraInspectSpaceStation : MonoBehaviour
{
    [Header("Movement")]
    public float moveSpeed = 50;

    public float rotateSpeed = 10;

    Vector3 m_mouseDelta = Vector2.zero;
    Vector3 m_prevMousePosition = Vector2.zero;

    // Update is called once per frame
    void Update()
    {
        if(Input.GetKey(KeyCode.A))
        {
            transform.position -= transform.right * moveSpeed * Time.deltaTime;
        }

        if (Input.GetKey(KeyCode.D))
        {
            transform.position += transform.right * moveSpeed * Time.deltaTime;
        }

        if (Input.GetKey(KeyCode.W))
        {
            transform.position += transform.forward * moveSpeed * Time.deltaTime;
        }

        if (Input.GetKey(KeyCode.S))
        {
            transform.position -= transform.forward * moveSpeed * Time.deltaTime;
        }

        if(Input.GetMouseButtonDown(1))
        {
            // On the press frame only the cursor is recorded, so the first drag delta starts here
            // rather than from where the previous drag ended.
            m_prevMousePosition = Input.mousePosition;
        }
        else if(Input.GetMouseButton(1))
        {
            m_mouseDelta = Input.mousePosition - m_prevMousePosition;
            // Yaw turns around world up and pitch around the camera's own right axis, so the view
            // does not roll; negating y makes an upward drag pitch the view up.
            transform.Rotate(Vector3.up, m_mouseDelta.x * rotateSpeed * Time.deltaTime, Space.World);
            transform.Rotate(Vector3.right, -m_mouseDelta.y * rotateSpeed * Time.deltaTime, Space.Self);
            m_prevMousePosition = Input.mousePosition;
        }
    }
}
