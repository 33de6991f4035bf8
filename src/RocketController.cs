using UnityEngine;

public class RocketController : MonoBehaviour
{
    public ParticleSystem[] exhaustParticle;

    public Light[] light;

    public bool isIgnited = false;

    public float startThrust = 1000;
    public float endThrust = 1000;
    public float maxTorque = 40;

    public float liftOffTime = 30;

    public float windMagnitude = 100;

    private Rigidbody rigidbody;
    private float m_Torque;
    private float m_StartTime;
    private Vector3 m_RandomDirection;
    private bool m_IgnitePressed;

    private void Awake()
    {
        rigidbody = GetComponent<Rigidbody>();
        // Kept kinematic and without gravity until ignition so the rocket rests on the pad.
        rigidbody.isKinematic = true;
        rigidbody.useGravity = false;
    }

    void Start()
    {
        // Spin strength and direction are rolled once per rocket and reached gradually as
        // LerpParameter rises.
        m_Torque = Random.Range(-maxTorque, maxTorque);
        m_RandomDirection = Random.insideUnitSphere;
        m_RandomDirection.y = 0; // So it doesn't alter current velocity.y

        for(int i = 0; i < exhaustParticle.Length; i++)
        {
            exhaustParticle[i].Stop();
        }

        for(int i = 0; i < light.Length; i++)
        {
            light[i].enabled = false;
        }
    }

    private void Update()
    {
        if(Input.GetKeyDown(KeyCode.L))
            m_IgnitePressed = true;
    }

    private void FixedUpdate()
    {
        // Uses the key press latched in Update, so a press is kept until the next physics step.
        bool ignitePressed = m_IgnitePressed;
        m_IgnitePressed = false;
        if(ignitePressed && !isIgnited)
        {
            isIgnited = true;

            for (int i = 0; i < exhaustParticle.Length; i++)
            {
                exhaustParticle[i].Play();
            }

            for (int i = 0; i < light.Length; i++)
            {
                light[i].enabled = true;
            }

            rigidbody.isKinematic = false;
            rigidbody.useGravity = true;
            m_StartTime = Time.time;
        }

        if (!isIgnited)
            return;
        else
        {
            // Start at 0 and move up to 1 over liftOffTime
            float LerpParameter = (Time.time - m_StartTime) / liftOffTime;
            LerpParameter = Mathf.Clamp01(LerpParameter);

            // Increase thrust
            float thrust = Mathf.SmoothStep(startThrust, endThrust, LerpParameter);

            // Increase torque, this is not realistic but adds a fun effect
            // to liftoff
            float torque = Mathf.SmoothStep(0, m_Torque, LerpParameter);

            // Apply thrust
            rigidbody.AddRelativeForce(Vector3.forward * thrust);

            // Apply torque
            rigidbody.AddRelativeTorque(Vector3.forward * torque);

            // Apply wind
            rigidbody.AddForce(m_RandomDirection * windMagnitude * LerpParameter);

            // Do not go backwards (that would be silly) !?
            Vector3 velocity = rigidbody.velocity;
            if (velocity.y < 0)
                velocity.y = 0;
            rigidbody.velocity = velocity;
        }
    }
}
