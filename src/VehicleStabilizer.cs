/*
 * Pushes the parent rigidbody upward using the distance to the ground found by a raycast. Each
 * update also draws power through the vehicle module and drives a dust particle effect at the
 * ground point. Callers pass a wanted height and an id to UpdateHover. The dust starts and stops
 * with ActivateVehicle, DeactivateVehicle and the functional callbacks.
 */
using UnityEngine;

/// <summary>
/// Under ride.
/// </summary>
public class VehicleStabilizer : VehicleSystem
{
	[Space(10)]
	public bool debug = false;

	[Space(10)]
	[Range(1, 1000)]
	public float thrust = 500;

	/// <summary>
	/// Hides the inherited rigidbody member. Awake fills it from this object or its nearest parent,
	/// so force lands on the vehicle body.
	/// </summary>
	private new Rigidbody rigidbody;

	[Header("Hover")]
	public bool useWorldUp = true;
	public LayerMask hoverMask;
	[Range(0.1f, 2f)]
	public float bounceDamp = 0.2f;
	[Range(0.1f, 3f)]
	public float undulationOffset = 0.5f;
	[Range(0.5f, 5f)]
	public float undulationSpeed = 2f;

	[Header("FX")]
	public LayerMask dustMask;
	public ParticleSystem dustParticle;
	[Range(10f, 300f)]
	public float dustRate = 20f;

	private void Awake()
	{
		rigidbody = GetComponentInParent<Rigidbody>();
	}
	
	public override void ActivateVehicle()
	{
		base.ActivateVehicle();

		if (dustParticle)
		{
			// Emission starts at zero, and UpdateHover then raises it according to the distance to
			// the ground.
			dustParticle.SetEmissionRate( 0 );
			dustParticle.Play();
		}
	}

	public override void DeactivateVehicle()
	{
		base.DeactivateVehicle();

		if (dustParticle)
		{
			dustParticle.Stop();
		}
	}

	protected override void OnSystemBecomeNonFunctional()
	{
		if (dustParticle)
		{
			dustParticle.Stop();
		}
	}

	protected override void OnSystemBecomeFunctional()
	{
		if (dustParticle)
		{
			dustParticle.SetEmissionRate( 0 );
			dustParticle.Play();
		}
	}
	
	#region Public Accessor
	public float HoverHeight { get { return m_HoverHeight; } }
	public Vector3 GroundPoint { get { return m_GroundPoint; } }
	#endregion
	
	#region Private Variable
	private float m_HoverHeight = 0f;
	private Vector3 m_GroundPoint = Vector3.zero;
	#endregion
	
	/// <summary>
	/// Returns the force applied, or zero when the system is disabled, power is out or nothing in
	/// hoverMask lies below. Power is drawn before the raycast, so a call with nothing below still
	/// costs powerConsumption. HoverHeight stays 0 in every failure case.
	/// </summary>
	public Vector3 UpdateHover(float wantedHeight, int id, float modifier = 1f, float upForce = 1f)
	{
		// Default our hover height to failed
		m_HoverHeight = 0f;

		// Is the stabilizer out of juice?
		if (systemCondition.state == SystemState.Disabled || !ConsumePower())
		{
			// Send off the hover let down...
			return Vector3.zero;
		}

		RaycastHit hit = new RaycastHit();
		// With useWorldUp the ray always points straight down, so a tilted body still measures
		// true height; otherwise it follows the body's own down axis.
		Vector3 hoverVectorDirection = useWorldUp ? Vector3.up : transform.up;
		if (Physics.Raycast(transform.position, -hoverVectorDirection, out hit, Mathf.Infinity, hoverMask))
		{
			m_HoverHeight = hit.distance;
			m_GroundPoint = hit.point;
			
			// A sine wobble offset by id puts each stabilizer out of phase; with the defaults the
			// measured height moves by up to 0.5 either way.
			m_HoverHeight -= Mathf.Sin(Time.time * undulationSpeed + id) * undulationOffset;

			// Thrust grows as the body sinks below the wanted height: wanted 2 and measured 1.5
			// give 0.25. At or above the wanted height it is 0, and it reaches 1 at zero height.
			// When falling faster than 1 unit per second, the upForce factor is at least 0.25.
			float power = Mathf.Clamp01((wantedHeight - m_HoverHeight)/wantedHeight);

			// Add in any upforce to counteract falling fast enough to outrun the player
			power *= ((rigidbody.velocity.y < -1f) ? Mathf.Max(0.25f, upForce) : upForce);

			// Convert that into force (remembering to work against gravity)
			Vector3 castVector = -Physics.gravity * thrust * power * bounceDamp * modifier;

			// And apply the hover force directly
			rigidbody.AddForceAtPosition(castVector, transform.position);
			
			if (dustParticle)
			{
				dustParticle.transform.position = m_GroundPoint;
				
				// Dust fades with the raw ray distance out to twice the wanted height: distance 1
				// with wanted 2 gives 0.75, or 15 particles per second at the default rate.
				float intensity = (1f - Mathf.Clamp01(hit.distance / (wantedHeight * 2f ) ));
				dustParticle.SetEmissionRate( intensity * dustRate );
				
			}
			
			if (debug)
			{
				Debug.DrawLine(transform.position, m_GroundPoint, Color.green);
			}

			// With gravity -9.81, thrust 500, power 0.25, bounceDamp 0.2 and modifier 1, the
			// returned force is about 245 upward.
			return castVector;
		}
		else
		{
			if (dustParticle)
			{
				dustParticle.SetEmissionRate( 0 );
			}
			
			if (debug)
			{
				Debug.DrawRay(transform.position, Vector3.up * 3f, Color.red);
			}
		}

		return Vector3.zero;
	}
}
