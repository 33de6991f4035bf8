/*
 * Spins its transform each frame around Direction at a speed chosen in Start, either fixed or
 * random within minMaxSpeed. The spin pauses while the renderer is off screen.
 */
using UnityEngine;

/// <summary>
/// Rotate.
/// Handles rotational speed.
/// </summary>
public class Rotate : MonoBehaviour {

    //variables
    private float m_Speed;
    public bool randomSpeed;
    public Vector2 minMaxSpeed;

    public bool useLerp;
    private float m_desiredSpeed;

    [Header("Direction")]
    public Vector3 Direction;
    public bool randomDirection;

    [Header("Speed")]
    public int Speed = 30;


    void Start() {
        if (randomSpeed) {
            m_Speed = Random.Range(minMaxSpeed.x, minMaxSpeed.y);
        } else {
            m_Speed = Speed;
        }
        if (useLerp) {
            m_desiredSpeed = 0;
        }

        if (randomDirection) {
            Direction = Random.onUnitSphere;
        }
    }

    // Update is called once per frame
    public void Update () {
        // The target speed starts at zero, so with useLerp the spin winds down unless
        // StartTimedRotate sets a new target.
        if (useLerp) {
            m_Speed = UnityEngine.Mathf.Lerp(m_Speed, m_desiredSpeed, Time.deltaTime * 3f);
        }
        transform.Rotate(Direction * Time.deltaTime * m_Speed);
    }

    public void OnBecameVisible() {
        enabled = true;
    }

    public void OnBecameInvisible() {
        enabled = false;
    }

    public void StartTimedRotate(float newSpeed, float duration) {
        m_desiredSpeed = newSpeed;
        // Setting both fields applies the new speed at once. StopTimedRotate later drops the
        // target to zero.
        m_Speed = newSpeed;
        Invoke("StopTimedRotate", duration);
    }

    void StopTimedRotate() {
        m_desiredSpeed = 0f;
    }
}
