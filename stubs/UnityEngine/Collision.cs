// Stand-in for the Unity engine: Collision and ContactPoint, what OnCollisionEnter/Stay/Exit get.
namespace UnityEngine
{
	public struct ContactPoint
	{
		internal Vector3 m_Point;
		internal Vector3 m_Normal;
		internal Collider m_ThisCollider;
		internal Collider m_OtherCollider;

		public Vector3 point { get { return m_Point; } }

		// Points from the other collider towards this one.
		public Vector3 normal { get { return m_Normal; } }

		public Collider thisCollider { get { return m_ThisCollider; } }
		public Collider otherCollider { get { return m_OtherCollider; } }
	}

	public class Collision
	{
		internal Collider m_Collider;
		internal Rigidbody m_Rigidbody;
		internal ContactPoint[] m_Contacts;
		internal Vector3 m_RelativeVelocity;

		// The other object: its collider, its rigidbody (null when it has none), its object.
		public Collider collider { get { return m_Collider; } }
		public Rigidbody rigidbody { get { return m_Rigidbody; } }
		public GameObject gameObject { get { return m_Collider != null ? m_Collider.gameObject : null; } }

		public Transform transform
		{
			get
			{
				if (m_Rigidbody != null) return m_Rigidbody.transform;
				return m_Collider != null ? m_Collider.transform : null;
			}
		}

		public ContactPoint[] contacts { get { return m_Contacts; } }

		// The other body's velocity relative to this one's.
		public Vector3 relativeVelocity { get { return m_RelativeVelocity; } }
	}
}
