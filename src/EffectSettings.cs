using UnityEngine;

/// <summary>
/// A projectile effect (bullet, bolt, meteor). It flies along MoveVector at moveSpeed, testing the
/// path ahead each frame, and stops at the first collider it meets, where it tells its own object
/// ("OnCollision") and, when it was fired with a damage payload, hands the hit to FXManager and to
/// the target's IDamageable. Shots replayed for other players carry no payload: they only fly.
/// It is removed at the hit (after destroyDelay, so trails can finish) or after lifeTime.
/// </summary>
public class EffectSettings : MonoBehaviour
{
	/// <summary>
	/// Called when the projectile's damage has been accepted by its target.
	/// </summary>
	public delegate void ImpartDamageCallback();

	[Header("Movement")]
	/// <summary>
	/// World direction of flight; the projectile's forward when nothing sets it.
	/// </summary>
	public Vector3 MoveVector = Vector3.zero;
	public float moveSpeed = 200.0f;
	public float lifeTime = 5.0f;

	[Header("Collision")]
	public LayerMask collisionMask = -1;
	/// <summary>
	/// Impulse given along the flight to a body that takes no damage.
	/// </summary>
	public float forceOnImpact = 20.0f;
	/// <summary>
	/// Seconds the effect stays at the hit before it is removed.
	/// </summary>
	public float destroyDelay = 0.0f;

	private GameObject m_owner;
	private int m_damage;
	private ulong m_avatarID;
	private uint m_colonyID;
	private ImpartDamageCallback m_onImpartDamage;
	private bool m_hasPayload = false;
	private bool m_hasCollided = false;
	private float m_endTime;

	private void Start()
	{
		if (MoveVector == Vector3.zero)
		{
			MoveVector = transform.forward;
		}
		m_endTime = Time.time + lifeTime;
	}

	/// <summary>
	/// A shot fired by this client: it flies along direction and, at the hit, does damage on
	/// behalf of owner (whose own colliders it passes through), avatarID and colonyID, and calls
	/// onImpartDamage (may be null) when the target accepts it.
	/// </summary>
	public void InitializeProjectile(GameObject owner, int damage, Vector3 direction, ulong avatarID, uint colonyID, ImpartDamageCallback onImpartDamage)
	{
		m_owner = owner;
		m_damage = damage;
		m_avatarID = avatarID;
		m_colonyID = colonyID;
		m_onImpartDamage = onImpartDamage;
		m_hasPayload = true;

		InitializeProjectile(direction);
	}

	/// <summary>
	/// A shot replayed from another player: it flies along direction and only shows.
	/// </summary>
	public void InitializeProjectile(Vector3 direction)
	{
		MoveVector = direction.normalized;
		if (MoveVector != Vector3.zero)
		{
			transform.rotation = Quaternion.LookRotation(MoveVector);
		}
	}

	private void Update()
	{
		if (m_hasCollided)
			return;

		if (Time.time >= m_endTime)
		{
			Destroy(gameObject);
			return;
		}

		Vector3 direction = MoveVector.normalized;
		float distance = moveSpeed * Time.deltaTime;

		RaycastHit hit;
		if (distance > 0.0f && FindHit(transform.position, direction, distance, out hit))
		{
			transform.position = hit.point;
			Collide(hit, direction);
			return;
		}

		transform.position += direction * distance;
	}

	/// <summary>
	/// The nearest non-trigger collider on the path that is not part of the owner.
	/// </summary>
	private bool FindHit(Vector3 origin, Vector3 direction, float distance, out RaycastHit nearest)
	{
		nearest = new RaycastHit();
		bool found = false;

		RaycastHit[] hits = Physics.RaycastAll(origin, direction, distance, collisionMask, QueryTriggerInteraction.Ignore);
		for (int i = 0; i < hits.Length; i++)
		{
			if (m_owner != null && hits[i].collider.transform.IsChildOf(m_owner.transform))
				continue;

			if (!found || hits[i].distance < nearest.distance)
			{
				nearest = hits[i];
				found = true;
			}
		}
		return found;
	}

	private void Collide(RaycastHit hit, Vector3 direction)
	{
		m_hasCollided = true;

		if (m_hasPayload)
		{
			GameObject hitObject = hit.collider.gameObject;
			DamagePacket dp = new DamagePacket(true, hitObject, m_owner, m_damage, hit.point, hit.normal, direction, m_avatarID, m_colonyID);

			if (FXManager.Me != null)
			{
				FXManager.Me.SendMessage("ProjectileCollision", dp, SendMessageOptions.DontRequireReceiver);
			}

			IDamageable victim = hitObject.GetComponent<IDamageable>();
			if (victim != null)
			{
				// The shooter's callback and the damage number follow only accepted damage.
				if (victim.TakeDamage(dp))
				{
					PlayerGUI.SpawnDamageUI(dp);
					if (m_onImpartDamage != null)
					{
						m_onImpartDamage();
					}
				}
			}
			else if (hit.rigidbody != null && !hit.rigidbody.isKinematic)
			{
				hit.rigidbody.AddForceAtPosition(direction * forceOnImpact, hit.point, ForceMode.Impulse);
			}
		}

		SendMessage("OnCollision", SendMessageOptions.DontRequireReceiver);

		Destroy(gameObject, destroyDelay);
	}
}
