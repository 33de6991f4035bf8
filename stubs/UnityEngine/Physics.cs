// Stand-in for the Unity engine: Physics (the scene queries against the live colliders' shapes,
// IgnoreCollision, gravity), RaycastHit and QueryTriggerInteraction.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum QueryTriggerInteraction
	{
		UseGlobal = 0,
		Ignore = 1,
		Collide = 2
	}

	public struct RaycastHit
	{
		internal Vector3 m_Point;
		internal Vector3 m_Normal;
		internal float m_Distance;
		internal Collider m_Collider;

		public Vector3 point { get { return m_Point; } set { m_Point = value; } }
		public Vector3 normal { get { return m_Normal; } set { m_Normal = value; } }
		public float distance { get { return m_Distance; } set { m_Distance = value; } }
		public Collider collider { get { return m_Collider; } }
		public Rigidbody rigidbody { get { return m_Collider != null ? m_Collider.attachedRigidbody : null; } }

		// The rigidbody's transform when the collider has one, else the collider's.
		public Transform transform
		{
			get
			{
				Rigidbody body = rigidbody;
				if (body != null) return body.transform;
				return m_Collider != null ? m_Collider.transform : null;
			}
		}
	}

	public static class Physics
	{
		public const int IgnoreRaycastLayer = 1 << 2;
		public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
		public const int AllLayers = ~0;

		public static Vector3 gravity
		{
			get { return PhysicsWorld.gravity; }
			set { PhysicsWorld.gravity = value; }
		}

		public static bool queriesHitTriggers
		{
			get { return PhysicsWorld.queriesHitTriggers; }
			set { PhysicsWorld.queriesHitTriggers = value; }
		}

		// ---- Raycast ----

		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			RaycastHit hit;
			return PhysicsWorld.Cast(origin, direction, 0f, maxDistance, layerMask, queryTriggerInteraction, out hit);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return PhysicsWorld.Cast(origin, direction, 0f, maxDistance, layerMask, queryTriggerInteraction, out hitInfo);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return PhysicsWorld.Cast(ray.origin, ray.direction, 0f, maxDistance, layerMask, queryTriggerInteraction, out hitInfo);
		}

		// Every collider the ray passes into, nearest first.
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			// The sort by distance gives a fixed order here, whereas Unity promises no order for
			// the results of RaycastAll.
			return PhysicsWorld.CastAll(origin, direction, 0f, maxDistance, layerMask, queryTriggerInteraction).ToArray();
		}

		// ---- SphereCast ----

		public static bool SphereCast(Ray ray, float radius, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			RaycastHit hit;
			return PhysicsWorld.Cast(ray.origin, ray.direction, radius, maxDistance, layerMask, queryTriggerInteraction, out hit);
		}

		public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return PhysicsWorld.Cast(ray.origin, ray.direction, radius, maxDistance, layerMask, queryTriggerInteraction, out hitInfo);
		}

		// ---- OverlapSphere ----

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			var found = new List<Collider>();
			foreach (Collider c in PhysicsWorld.LiveColliders())
			{
				if (!PhysicsWorld.Passes(c, layerMask, queryTriggerInteraction)) continue;
				if (c.OverlapsSphere(position, radius)) found.Add(c);
			}
			return found.ToArray();
		}

		// ---- IgnoreCollision ----

		public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
		{
			if (collider1 == null || collider2 == null)
			{
				Debug.LogError("Ignore collision failed. Both colliders need to be valid.");
				return;
			}
			PhysicsWorld.SetIgnored(collider1, collider2, ignore);
		}
	}
}
