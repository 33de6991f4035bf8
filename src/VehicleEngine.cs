/*
 * A vehicle subsystem that holds thrust, strafe thrust and turbo values and drives the engine's
 * visual effects. Activating and deactivating the vehicle starts and stops the exhaust light and
 * particles and turns the component on or off, so Update runs only while the vehicle is active.
 * Losing function zeroes the power values, and regaining it restores the values captured in Awake.
 * Each frame, Update maps the throttle from the parent VehicleInput onto the light and the
 * particles. It also casts a ray along the engine's backward axis to place and scale ground dust.
 */
using System;
using UnityEngine;

public class VehicleEngine : VehicleSystem
{
    [Serializable]
    public class ExhaustParticle
    {
        public string name;

        public ParticleSystem particleSystem;

        public Vector2 minMaxLife = new Vector2(0.15f, 0.3f);

        public float startSpeed = 0.1f;
    }

    [Header("Power")]
    [Range(100f, 5000f)]
    public float thrust;

    [Range(100f, 1000f)]
    public float strafeThrust;

    [Range(0f, 2000f)]
    public float turbo;

    /// <summary>
    /// Copies of the inspector values, so they can be restored after a loss of function has zeroed
    /// them.
    /// </summary>
    private float m_OriginalThrust;

    private float m_OriginalStrafeThrust;

    private float m_OriginalTurbo;

    [Header("Light")]
    public LightColorAnimation exhaustLight;

    public Vector2 minMaxLight = new Vector2(2f, 6f);

    [Header("Exhaust")]
    public ExhaustParticle[] exhaustParticle;

    [Header("Ground Dust")]
    public LayerMask groundMask;

    public ParticleSystem dustParticle;

    [Range(10f, 500f)]
    public float dustRate;

    private VehicleInput vehicleInput;

    public override void ActivateVehicle()
    {
        base.ActivateVehicle();
        if (exhaustLight != null)
        {
            exhaustLight.enabled = true;
            exhaustLight.light.enabled = true;
        }
        if (exhaustParticle.Length > 0)
        {
            for (int i = 0; i < exhaustParticle.Length; i++)
            {
                exhaustParticle[i].particleSystem.Play();
            }
        }
        if (dustParticle != null)
        {
            dustParticle.Play();
        }
        base.enabled = true;
    }

    public override void DeactivateVehicle()
    {
        base.DeactivateVehicle();
        if (exhaustLight != null)
        {
            exhaustLight.enabled = false;
            exhaustLight.light.enabled = false;
        }
        if (exhaustParticle.Length > 0)
        {
            for (int i = 0; i < exhaustParticle.Length; i++)
            {
                exhaustParticle[i].particleSystem.Stop();
            }
        }
        if (dustParticle != null)
        {
            dustParticle.Stop();
        }
        base.enabled = false;
    }

    /// <summary>
    /// The component is disabled only if the vehicle is active, because an inactive vehicle is
    /// already disabled.
    /// </summary>
    protected override void OnSystemBecomeNonFunctional()
    {
        thrust = 0f;
        strafeThrust = 0f;
        turbo = 0f;
        if (isVehicleActive)
        {
            base.enabled = false;
        }
    }

    protected override void OnSystemBecomeFunctional()
    {
        thrust = m_OriginalThrust;
        strafeThrust = m_OriginalStrafeThrust;
        turbo = m_OriginalTurbo;
        // Re-enabling only when active keeps Update from running on a vehicle that is not boarded.
        if (isVehicleActive)
        {
            base.enabled = true;
        }
    }

    private void Awake()
    {
        vehicleInput = GetComponentInParent<VehicleInput>();
        // These must be captured before anything zeroes the values; otherwise zeroes would be
        // stored as the originals.
        m_OriginalThrust = thrust;
        m_OriginalStrafeThrust = strafeThrust;
        m_OriginalTurbo = turbo;
    }

    protected override void Start()
    {
        base.Start();
        for (int i = 0; i < exhaustParticle.Length; i++)
        {
            // Lifetime starts at its minimum, and the recorded start speed is the base that Update
            // multiplies by the throttle's sign.
            exhaustParticle[i].particleSystem.startLifetime = exhaustParticle[i].minMaxLife.x;
            exhaustParticle[i].startSpeed = exhaustParticle[i].particleSystem.startSpeed;
        }
    }

    private void Update()
    {
        if (exhaustLight != null)
        {
            // With the range (2, 6), a throttle of 0.5 gives an offset of 4. A negative throttle
            // clamps to 0 and gives 2.
            exhaustLight.offset = Mathf.Lerp(minMaxLight.x, minMaxLight.y, Mathf.Clamp01(vehicleInput.ThrottlePercentage));
        }
        if (exhaustParticle.Length > 0)
        {
            for (int i = 0; i < exhaustParticle.Length; i++)
            {
                exhaustParticle[i].particleSystem.startLifetime = Mathf.Lerp(exhaustParticle[i].minMaxLife.x, exhaustParticle[i].minMaxLife.y, Mathf.Clamp01(vehicleInput.ThrottlePercentage));
                // Mathf.Sign returns 1 for zero and for positive values, so only a reverse
                // throttle flips the particle direction.
                exhaustParticle[i].particleSystem.startSpeed = exhaustParticle[i].startSpeed * Mathf.Sign(vehicleInput.ThrottlePercentage);
            }
        }
        if (dustParticle != null)
        {
            if (Player.LocationType == LocationType.Planet)
            {
                RaycastHit[] groundHits;
                // Both names refer to the same one-element array, so the hit written through the
                // out argument is read back through groundHits.
                RaycastHit[] groundHitsOut = (groundHits = new RaycastHit[1]);
                if (Physics.Raycast(base.transform.position, -base.transform.forward, out groundHitsOut[0], 100f, groundMask))
                {
                    dustParticle.transform.position = groundHits[0].point;
                    // With dustRate 100, a hit at 5 units or closer gives 100, at 55 gives 50, and
                    // at the 100-unit ray limit gives 5.
                    dustParticle.SetEmissionRate((1f - Mathf.Clamp01((groundHits[0].distance - 5f) / 100f)) * dustRate);
                }
                else
                {
                    dustParticle.SetEmissionRate(0f);
                }
            }
            else
            {
                // Off planets there is no ground to raise dust from, so emission stops.
                dustParticle.SetEmissionRate(0f);
            }
        }
    }
}
