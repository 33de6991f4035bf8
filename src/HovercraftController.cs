/*
 * Flies a hovering vehicle with Rigidbody forces. Every physics step the stabilizers are driven
 * toward hoverHeight, or landingHeight while landing, and their reported heights are averaged for
 * the animator; only while hovering and boarded are yaw, roll, pitch, thrust and strafe applied.
 * Yaw follows the camera's facing, roll banks by yaw and counters tilt, pitch is taken from a
 * plane through three stabilizer ground points, and thrust and strafe sum every engine scaled by
 * VehicleInput. Leaving drops to landing height for 2 seconds before deactivating, which is
 * skipped if the vehicle is boarded again.
 */
using UnityEngine;

public class HovercraftController : MonoBehaviour
{
    public VehicleSystemCondition systemCondition;

    [Header("Dynamics")]
    [Range(10f, 5000f)]
    public float yawTorque          = 50f;
    [Range(10f, 5000f)]
    public float rollTorque         = 1000f;
    [Range(10f, 5000f)]
    public float pitchTorque        = 1000f;
    [Range(0.5f, 40f)]
    public float hoverHeight        = 3;
    [Range(0.1f, 5f)]
    public float landingHeight      = 1f;
    [Range(10f, 1000f)]
    public float maxVelocity        = 500f;

    [Header("References")]
    public Animator animController;
    public Transform centerOfMass;
    public VehicleStabilizer[] vehicleStabilizer;
    public VehicleEngine[] vehicleEngine;

    private Rigidbody rigidbody;
    private VehicleManager vehicleManager;
    private VehicleInput vehicleInput;

    private float m_Yaw;
    private float m_AccumulatedHeight;
    private bool m_IsHovering;
    private bool m_IsLanding;

    void Awake()
    {
        vehicleManager = GetComponent<VehicleManager>();
        vehicleInput = GetComponent<VehicleInput>();
        rigidbody = GetComponent<Rigidbody>();
    }

    void Start()
    {
        // Rigidbody.centerOfMass is in this object's local space, so the marker's localPosition
        // matches it only when the marker is a direct child.
        rigidbody.centerOfMass = centerOfMass.localPosition;
    }

    public void SetIsBoarded(bool boarded)
    {
        if (boarded)
            ActivateVehicle();
        else
            StartDeactivateVehicle();
    }

    public void BeginFlipVehicle()
    {
        transform.position += Vector3.up * 2;
        transform.rotation = Quaternion.LookRotation(transform.forward, Vector3.up);
        ActivateVehicle();
        // Unlike StartDeactivateVehicle this leaves m_IsLanding false, so the vehicle hovers at
        // full height until the delayed deactivation.
        Invoke("DeactivateVehicle", 2);
    }

    public void StartDeactivateVehicle()
    {
        transform.position += Vector3.up * 0.5f;
        transform.rotation = Quaternion.LookRotation(transform.forward, Vector3.up);
        // Stays true until ActivateVehicle clears it, so ApplyHover keeps using landingHeight.
        m_IsLanding = true;
        Invoke("DeactivateVehicle", 2);
    }

    public void ActivateVehicle()
    {
        for (int i = 0; i < vehicleStabilizer.Length; i++)
        {
            vehicleStabilizer[i].ActivateVehicle();
        }

        for (int i = 0; i < vehicleEngine.Length; i++)
        {
            vehicleEngine[i].ActivateVehicle();
        }

        rigidbody.isKinematic = false;
        m_IsLanding = false;

        // Reactivating while still enabled, e.g. during the landing delay, resumes hovering at
        // once; a fresh activation enables the component with hovering off until LiftOffComplete
        // runs.
        if (enabled)
            m_IsHovering = true;
        else
        {
            enabled = true;
            m_IsHovering = false;
        }
        animController.SetInteger("State", 1);
    }

    public void DeactivateVehicle()
    {
        if (vehicleManager.isBoarded) return;

        for (int i = 0; i < vehicleStabilizer.Length; i++)
        {
            vehicleStabilizer[i].DeactivateVehicle();
        }

        for (int i = 0; i < vehicleEngine.Length; i++)
        {
            vehicleEngine[i].DeactivateVehicle();
        }

        rigidbody.isKinematic = true;
        enabled = false;
        animController.SetInteger("State", 0);
        m_IsHovering = false;

        vehicleManager.OnFinishDeactivateVehicle();
    }

    public void HandleImpact(float impactVelocity)
    {
    }

    public void LiftOffComplete()
    {
        print("LiftOffComplete");
        // Besides an activation while already enabled, this is the only place hovering turns on;
        // until then FixedUpdate applies hover but no steering or thrust.
        m_IsHovering = true;
    }

    void Update()
    {
        UpdateAnimation();
    }

    void FixedUpdate()
    {
        // Hover runs even when nobody is boarded, as long as the component is enabled.
        ApplyHover();

        if (m_IsHovering && vehicleManager.isBoarded)
        {
            ApplyYaw();
            ApplyRoll();
            ApplyPitch();
            ApplyThrust();
            ApplyStrafe();
        }
    }

    void UpdateAnimation()
    {
        animController.SetFloat("Steer", m_Yaw, 0.1f, Time.deltaTime);
        animController.SetFloat("Speed", vehicleInput.ThrottleInput, 0.2f, Time.deltaTime);
        // Average height over hoverHeight, e.g. 1.5 / 3 gives 0.5.
        animController.SetFloat("Height", Mathf.Clamp01(m_AccumulatedHeight / hoverHeight), 0.2f, Time.deltaTime);
    }

    void ApplyYaw()
    {
        // Positive when the camera looks to the right of the vehicle; a dot of 0.5 with yawTorque
        // 50 gives torque 25 about world up.
        m_Yaw = Vector3.Dot(transform.right, Player.Camera.transform.forward);
        rigidbody.AddTorque(Vector3.up * m_Yaw * yawTorque);
    }

    void ApplyThrust()
    {
        // Crossing right with world up gives a level forward direction, so thrust ignores pitch;
        // each engine adds its thrust plus turbo when TurboInput is set.
        Vector3 forward = Vector3.Cross(transform.right, Vector3.up).normalized;

        for (int i = 0; i < vehicleEngine.Length; i++)
        {
            float thrust = vehicleEngine[i].thrust + (vehicleInput.TurboInput ? vehicleEngine[i].turbo : 0);
            rigidbody.AddForce(forward * vehicleInput.ThrottleInput * thrust);
        }
    }

    void ApplyStrafe()
    {
        // Crossing forward with world up gives the level left direction, so the negation makes
        // positive StrafeInput push right.
        Vector3 forward = Vector3.Cross(transform.forward, Vector3.up).normalized;

        for (int i = 0; i < vehicleEngine.Length; i++)
            rigidbody.AddForce(-forward * vehicleInput.StrafeInput * vehicleEngine[i].strafeThrust);
    }

    void ApplyRoll()
    {
        float rollAngle = -m_Yaw;
        // Subtracting the right vector's upward tilt counters existing roll while the negated yaw
        // banks into the turn.
        rollAngle -= Vector3.Dot(transform.right, Vector3.up);

        // Squared speed over maxVelocity, clamped: with maxVelocity 500, a sqrMagnitude of 250
        // gives 0.5, and about 22.4 units per second gives full roll torque.
        float throttle = Mathf.Clamp01(rigidbody.velocity.sqrMagnitude / maxVelocity);
        rigidbody.AddRelativeTorque(Vector3.forward * rollAngle * rollTorque * throttle);
    }

    void ApplyPitch()
    {
        // Indexes 0, 1 and 3 require at least four stabilizers.
        Vector3 a = vehicleStabilizer[0].GroundPoint;
        Vector3 b = vehicleStabilizer[1].GroundPoint;
        Vector3 c = vehicleStabilizer[3].GroundPoint;

        Vector3 b_a = b - a;
        Vector3 c_a = c - a;
        Vector3 normal = Vector3.Cross(b_a, c_a);
        Debug.DrawRay(transform.position, normal * 20, Color.blue);

        float dot = -Vector3.Dot(transform.forward, normal);
        // Only the positive part of the dot is kept, so the torque acts in one direction only.
        dot = Mathf.Clamp01(dot);

        Vector3 forward = Vector3.Cross(transform.forward, Vector3.up).normalized;
        Debug.DrawRay(transform.position, forward * 20, Color.red);
        rigidbody.AddTorque(forward * dot * pitchTorque);
    }

    void ApplyHover()
    {
        m_AccumulatedHeight = 0;

        for (int i = 0; i < vehicleStabilizer.Length; i++)
        {
            vehicleStabilizer[i].UpdateHover(m_IsLanding ? landingHeight : hoverHeight, i, 1f, 1f);
            m_AccumulatedHeight += vehicleStabilizer[i].HoverHeight;
        }

        m_AccumulatedHeight /= vehicleStabilizer.Length;
    }
}
