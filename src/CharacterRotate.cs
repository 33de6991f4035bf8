/*
 * Turns the character model around its local Y axis in one of three modes: mouse drag, a single
 * timed twirl, or easing back to zero. OnActivateMouse locks and hides the cursor until the left
 * button is released. ActivateTwirl starts a full turn at twirlCharacterRotateSpeed degrees per
 * second.
 */
using UnityEngine;

public class CharacterRotate : MonoBehaviour {
    private enum ERotateState {
        NONE,
        MOUSE,
        TWIRL
    }
    private ERotateState m_rotateState;

    public float mouseRotationMod = 0.25f;
    public float mouseCharacterRotateSpeed = 5.0f;
    public float twirlCharacterRotateSpeed = 360.0f;
    public float twirlDeactivateTimeOffset = 0.15f;
    public float resetRotateSpeed = 5.0f;

    /// <summary>
    /// Target yaw in degrees; in mouse mode it is wrapped to stay between 0 and 360.
    /// </summary>
    private float m_desiredRotation;
    private float m_startTwirlTime;

    private void OnEnable() {
        transform.localEulerAngles = Vector3.zero;
        m_desiredRotation = 0.0f;
    }

    public void OnActivateMouse() {
        m_rotateState = ERotateState.MOUSE;
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
    }

    private void Update() {
        switch(m_rotateState) {
            case ERotateState.NONE:
                // Eases the target toward 0 and the actual yaw toward the target, so the return is
                // smoothed twice.
                m_desiredRotation = Mathf.LerpAngle(m_desiredRotation, 0.0f, Time.deltaTime * resetRotateSpeed);
                transform.localEulerAngles = new Vector3(0.0f, Mathf.LerpAngle(transform.localEulerAngles.y, m_desiredRotation, Time.deltaTime * mouseCharacterRotateSpeed), 0.0f);
            break;
            case ERotateState.MOUSE:
                // The mouse axis sign is inverted before being scaled into degrees.
                m_desiredRotation -= Input.GetAxis("Mouse X") * mouseRotationMod;
                if(m_desiredRotation < 0.0f) {
                    m_desiredRotation += 360.0f;
                } else if(m_desiredRotation > 360.0f) {
                    m_desiredRotation -= 360.0f;
                }
                transform.localEulerAngles = new Vector3(0.0f, Mathf.LerpAngle(transform.localEulerAngles.y, m_desiredRotation, Time.deltaTime * mouseCharacterRotateSpeed), 0.0f);

                if(Input.GetMouseButtonUp(0)) {
                    m_rotateState = ERotateState.NONE;
                    Cursor.lockState = CursorLockMode.None;
                    Cursor.visible = true;
                }
            break;
            case ERotateState.TWIRL:
                transform.Rotate(Vector3.up * Time.deltaTime * twirlCharacterRotateSpeed);
                // Ends the twirl slightly early. Example: at speed 360 with offset 0.15 it stops
                // after 0.85 s, about 306 degrees in. LerpAngle in the NONE state then finishes
                // the remaining 54 degrees by the short way to 0.
                if(Time.time - m_startTwirlTime >= (360.0f / twirlCharacterRotateSpeed) - twirlDeactivateTimeOffset) {
                    m_rotateState = ERotateState.NONE;
                }
            break;
        }
    }

    public void ActivateTwirl() {
        m_rotateState = ERotateState.TWIRL;
        m_startTwirlTime = Time.time;
        // Starts the twirl from the rest pose.
        transform.localEulerAngles = Vector3.zero;
    }
}
