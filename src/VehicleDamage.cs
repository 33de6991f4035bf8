using UnityEngine;

/// <summary>
/// Dents a vehicle's meshes where it strikes things and straightens them again on repair. It sits
/// beside VehicleCollision, which it has gather contacts: each averaged impact pushes the vertices
/// near the impact point along the impact, up to maxDeformation from where they started. Every
/// damage mesh belongs to the collider part (VehicleCollision.colliders) nearest to it, and
/// repairing a part (ProcessMeshRepair with the part's id) moves that part's vertices back toward
/// the original shape.
/// </summary>
[RequireComponent(typeof(VehicleCollision))]
public class VehicleDamage : MonoBehaviour
{
	[Header("Meshes")]
	public MeshFilter[] damageMeshes;

	[Header("Deformation")]
	/// <summary>
	/// Impacts slower than this (units per second) leave no dent.
	/// </summary>
	public float minImpactSpeed = 3.0f;
	/// <summary>
	/// Vertices within this distance of the impact point move, the nearest the most.
	/// </summary>
	public float impactRadius = 0.6f;
	/// <summary>
	/// How far a vertex moves per unit of impact speed.
	/// </summary>
	public float deformationPerSpeed = 0.02f;
	/// <summary>
	/// No vertex ends up farther than this from its original place.
	/// </summary>
	public float maxDeformation = 0.5f;

	[Header("Repair")]
	/// <summary>
	/// Share of the remaining dent that one repair straightens; 1 restores the shape at once.
	/// </summary>
	[Range(0, 1)]
	public float repairRate = 0.5f;

	private VehicleCollision m_vehicleCollision;
	private Vector3[][] m_originalVertices;
	private int[] m_meshPart;

	private void Awake()
	{
		m_vehicleCollision = GetComponent<VehicleCollision>();
		m_vehicleCollision.processContacts = true;
		m_vehicleCollision.onImpact += ProcessImpact;
	}

	private void Start()
	{
		// mesh gives each vehicle its own copy, so the dents stay on this vehicle
		m_originalVertices = new Vector3[damageMeshes.Length][];
		m_meshPart = new int[damageMeshes.Length];
		for (int i = 0; i < damageMeshes.Length; i++)
		{
			m_originalVertices[i] = damageMeshes[i].mesh.vertices;
			m_meshPart[i] = FindPart(damageMeshes[i].transform.position);
		}
	}

	private void OnDestroy()
	{
		if (m_vehicleCollision != null)
		{
			m_vehicleCollision.onImpact -= ProcessImpact;
		}
	}

	/// <summary>
	/// The id of the collider part whose centre is nearest to the point; -1 when there are none.
	/// </summary>
	private int FindPart(Vector3 point)
	{
		int part = -1;
		float nearest = float.MaxValue;
		Collider[] colliders = m_vehicleCollision.colliders;
		for (int i = 0; i < colliders.Length; i++)
		{
			float distance = (colliders[i].bounds.center - point).sqrMagnitude;
			if (distance < nearest)
			{
				nearest = distance;
				part = i;
			}
		}
		return part;
	}

	/// <summary>
	/// Dents the meshes around the averaged impact that VehicleCollision reports.
	/// </summary>
	private void ProcessImpact()
	{
		Vector3 impactVelocity = transform.TransformDirection(m_vehicleCollision.localImpactVelocity);
		float speed = impactVelocity.magnitude;
		if (speed < minImpactSpeed || m_originalVertices == null)
			return;

		Vector3 impactPoint = transform.TransformPoint(m_vehicleCollision.localImpactPosition);
		// The body gives way in the direction it was struck from.
		Vector3 push = impactVelocity.normalized * Mathf.Min(speed * deformationPerSpeed, maxDeformation);

		for (int i = 0; i < damageMeshes.Length; i++)
		{
			Transform meshTransform = damageMeshes[i].transform;
			Vector3 localPoint = meshTransform.InverseTransformPoint(impactPoint);
			Vector3 localPush = meshTransform.InverseTransformDirection(push);
			Mesh mesh = damageMeshes[i].mesh;
			Vector3[] vertices = mesh.vertices;
			Vector3[] original = m_originalVertices[i];
			bool changed = false;

			for (int v = 0; v < vertices.Length; v++)
			{
				float distance = Vector3.Distance(vertices[v], localPoint);
				if (distance >= impactRadius)
					continue;

				// Full push at the impact point, none at the edge of the radius.
				Vector3 moved = vertices[v] + localPush * (1.0f - distance / impactRadius);
				vertices[v] = original[v] + Vector3.ClampMagnitude(moved - original[v], maxDeformation);
				changed = true;
			}

			if (changed)
			{
				mesh.vertices = vertices;
				mesh.RecalculateBounds();
			}
		}
	}

	/// <summary>
	/// Straightens the meshes of collider part id by repairRate of their remaining dent; vertices
	/// that come within a millimetre of their original place snap back to it.
	/// </summary>
	public void ProcessMeshRepair(int id)
	{
		if (m_originalVertices == null)
			return;

		for (int i = 0; i < damageMeshes.Length; i++)
		{
			if (m_meshPart[i] != id)
				continue;

			Mesh mesh = damageMeshes[i].mesh;
			Vector3[] vertices = mesh.vertices;
			Vector3[] original = m_originalVertices[i];

			for (int v = 0; v < vertices.Length; v++)
			{
				vertices[v] = Vector3.Lerp(vertices[v], original[v], repairRate);
				if ((vertices[v] - original[v]).sqrMagnitude < 0.000001f)
				{
					vertices[v] = original[v];
				}
			}

			mesh.vertices = vertices;
			mesh.RecalculateBounds();
		}
	}
}
