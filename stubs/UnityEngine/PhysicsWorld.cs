// Stand-in for the Unity engine: the physics scene that Unity runs natively. It keeps the live
// colliders and rigidbodies, answers the queries of Physics, moves the bodies each fixed step and
// sends the trigger and collision messages from the overlaps of the colliders' shapes. There is
// no collision response.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	internal static class PhysicsWorld
	{
		internal static readonly Vector3 DefaultGravity = new Vector3(0f, -9.81f, 0f);

		internal static Vector3 gravity = DefaultGravity;
		internal static bool queriesHitTriggers = true;

		static readonly List<Collider> s_colliders = new List<Collider>();
		static readonly List<Rigidbody> s_bodies = new List<Rigidbody>();
		static readonly HashSet<long> s_ignored = new HashSet<long>();
		static Dictionary<long, Contact> s_contacts = new Dictionary<long, Contact>();

		class Contact
		{
			public Collider a, b;
			public bool trigger;
		}

		struct Entry
		{
			public Collider collider;
			public Bounds bounds;
			public Rigidbody body;
		}

		static PhysicsWorld()
		{
			Engine.FixedStepHooks.Add(Step);
			Engine.ResetHooks.Add(Reset);
		}

		static void Reset()
		{
			s_colliders.Clear();
			s_bodies.Clear();
			s_ignored.Clear();
			s_contacts.Clear();
			gravity = DefaultGravity;
			queriesHitTriggers = true;
		}

		internal static void Add(Collider c) { s_colliders.Add(c); }
		internal static void Add(Rigidbody b) { s_bodies.Add(b); }

		// ---- what takes part ----

		internal static bool IsLive(Collider c)
		{
			GameObject go = c.m_gameObject;
			return !c.m_destroyed && c.m_enabled && go != null && !go.m_isAsset && go.activeInHierarchy;
		}

		internal static List<Collider> LiveColliders()
		{
			s_colliders.RemoveAll(c => c.m_destroyed || (c.m_gameObject != null && c.m_gameObject.m_isAsset));
			var live = new List<Collider>(s_colliders.Count);
			foreach (Collider c in s_colliders)
				if (IsLive(c)) live.Add(c);
			return live;
		}

		internal static Rigidbody BodyOf(Collider c)
		{
			if (c.m_gameObject == null) return null;
			for (Transform t = c.m_gameObject.transform; t != null; t = t.m_parent)
			{
				var body = (Rigidbody)t.gameObject.GetComponent(typeof(Rigidbody));
				if (body != null) return body;
			}
			return null;
		}

		// The layer mask and the trigger setting of a query.
		internal static bool Passes(Collider c, int layerMask, QueryTriggerInteraction triggers)
		{
			int layer = c.m_gameObject.layer;
			if (layer < 0 || layer > 31 || ((1 << layer) & layerMask) == 0) return false;
			if (!c.m_isTrigger) return true;
			if (triggers == QueryTriggerInteraction.UseGlobal) return queriesHitTriggers;
			return triggers == QueryTriggerInteraction.Collide;
		}

		// ---- IgnoreCollision ----

		static long PairKey(Collider a, Collider b)
		{
			long x = a.GetInstanceID(), y = b.GetInstanceID();
			if (x > y) { long t = x; x = y; y = t; }
			return (x << 32) ^ (y & 0xFFFFFFFFL);
		}

		internal static void SetIgnored(Collider a, Collider b, bool ignore)
		{
			if (ignore) s_ignored.Add(PairKey(a, b));
			else s_ignored.Remove(PairKey(a, b));
		}

		internal static bool IsIgnored(Collider a, Collider b) { return s_ignored.Count > 0 && s_ignored.Contains(PairKey(a, b)); }

		// ---- queries ----

		static bool Prepare(ref Vector3 direction, float maxDistance)
		{
			float length = direction.magnitude;
			if (length < 1E-12f || maxDistance < 0f || float.IsNaN(maxDistance)) return false;
			direction /= length;
			return true;
		}

		static RaycastHit MakeHit(Collider c, float distance, Vector3 point, Vector3 normal)
		{
			return new RaycastHit { m_Collider = c, m_Distance = distance, m_Point = point, m_Normal = normal };
		}

		// The nearest hit of a ray (radius 0) or a swept sphere.
		internal static bool Cast(Vector3 origin, Vector3 direction, float radius, float maxDistance, int layerMask, QueryTriggerInteraction triggers, out RaycastHit hit)
		{
			hit = new RaycastHit();
			if (!Prepare(ref direction, maxDistance)) return false;
			bool found = false;
			float best = float.PositiveInfinity;
			foreach (Collider c in LiveColliders())
			{
				if (!Passes(c, layerMask, triggers)) continue;
				float distance;
				Vector3 point, normal;
				if (!c.Cast(origin, direction, radius, maxDistance, out distance, out point, out normal) || distance >= best) continue;
				best = distance;
				hit = MakeHit(c, distance, point, normal);
				found = true;
			}
			return found;
		}

		internal static List<RaycastHit> CastAll(Vector3 origin, Vector3 direction, float radius, float maxDistance, int layerMask, QueryTriggerInteraction triggers)
		{
			var hits = new List<RaycastHit>();
			if (!Prepare(ref direction, maxDistance)) return hits;
			foreach (Collider c in LiveColliders())
			{
				if (!Passes(c, layerMask, triggers)) continue;
				float distance;
				Vector3 point, normal;
				if (c.Cast(origin, direction, radius, maxDistance, out distance, out point, out normal))
					hits.Add(MakeHit(c, distance, point, normal));
			}
			hits.Sort((x, y) => x.distance.CompareTo(y.distance));
			return hits;
		}

		// ---- the fixed step ----

		static void Step(float dt)
		{
			s_bodies.RemoveAll(b => b.m_destroyed || (b.m_gameObject != null && b.m_gameObject.m_isAsset));
			foreach (Rigidbody body in s_bodies.ToArray())
			{
				if (body.m_destroyed || body.m_gameObject == null || !body.m_gameObject.activeInHierarchy) continue;
				Vector3 before = body.transform.position;
				body.Simulate(dt);
				RestOnStatic(body, body.transform.position.y - before.y);
			}
			UpdateContacts();
		}

		// The one collision response: a dynamic body whose collider sinks into the top of a static
		// collider (one with no rigidbody: the ground, a deck) while the collider's centre was above
		// that top before the step is lifted back onto it and stops falling, so that it rests there.
		static void RestOnStatic(Rigidbody body, float rise)
		{
			if (body.isKinematic) return;
			List<Collider> live = LiveColliders();
			foreach (Collider own in live)
			{
				if (own.m_isTrigger || !ReferenceEquals(BodyOf(own), body)) continue;
				Bounds b = own.WorldBounds();
				float lift = 0f;
				foreach (Collider ground in live)
				{
					if (ground.m_isTrigger || BodyOf(ground) != null || IsIgnored(own, ground)) continue;
					Bounds g = ground.WorldBounds();
					if (b.center.x < g.min.x || b.center.x > g.max.x || b.center.z < g.min.z || b.center.z > g.max.z) continue;
					var terrain = ground as TerrainCollider;
					if (terrain != null && terrain.terrainData == null) continue;
					float top = terrain != null ? terrain.SurfaceHeight(b.center) : g.max.y;
					if (b.min.y < top && b.center.y - rise >= top) lift = Mathf.Max(lift, top - b.min.y);
				}
				if (lift > 0f)
				{
					body.transform.position += Vector3.up * lift;
					Vector3 v = body.velocity;
					if (v.y < 0f) body.velocity = new Vector3(v.x, 0f, v.z);
					return;
				}
			}
		}

		static void UpdateContacts()
		{
			List<Collider> live = LiveColliders();
			var entries = new Entry[live.Count];
			for (int i = 0; i < entries.Length; i++)
				entries[i] = new Entry { collider = live[i], bounds = live[i].WorldBounds(), body = BodyOf(live[i]) };
			Array.Sort(entries, (x, y) => x.bounds.min.x.CompareTo(y.bounds.min.x));

			var current = new Dictionary<long, Contact>();
			for (int i = 0; i < entries.Length; i++)
			{
				Entry a = entries[i];
				float maxX = a.bounds.max.x;
				for (int j = i + 1; j < entries.Length && entries[j].bounds.min.x <= maxX; j++)
				{
					Entry b = entries[j];
					if (a.body == null && b.body == null) continue;
					if (a.body != null && ReferenceEquals(a.body, b.body)) continue;
					bool trigger = a.collider.m_isTrigger || b.collider.m_isTrigger;
					if (!trigger && !IsDynamic(a.body) && !IsDynamic(b.body)) continue;
					if (!a.bounds.Intersects(b.bounds)) continue;
					if (IsIgnored(a.collider, b.collider)) continue;
					if (!Overlap(a, b)) continue;
					current[PairKey(a.collider, b.collider)] = new Contact { a = a.collider, b = b.collider, trigger = trigger };
				}
			}

			var exits = new List<Contact>();
			var enters = new List<Contact>();
			var stays = new List<Contact>();
			foreach (var pair in s_contacts)
			{
				Contact now;
				if (current.TryGetValue(pair.Key, out now) && now.trigger == pair.Value.trigger) continue;
				// A trigger contact whose collider was disabled, deactivated or destroyed ends
				// without an exit message, as in Unity.
				if (pair.Value.trigger && (!IsLive(pair.Value.a) || !IsLive(pair.Value.b))) continue;
				exits.Add(pair.Value);
			}
			foreach (var pair in current)
			{
				Contact before;
				if (s_contacts.TryGetValue(pair.Key, out before) && before.trigger == pair.Value.trigger) stays.Add(pair.Value);
				else enters.Add(pair.Value);
			}
			s_contacts = current;

			foreach (Contact c in exits) Deliver(c, "Exit");
			foreach (Contact c in enters) Deliver(c, "Enter");
			foreach (Contact c in stays) Deliver(c, "Stay");
		}

		static bool IsDynamic(Rigidbody body) { return body != null && !body.isKinematic; }

		// Whether two shapes whose boxes meet really touch.
		static bool Overlap(Entry a, Entry b)
		{
			var terrain = a.collider as TerrainCollider ?? b.collider as TerrainCollider;
			if (terrain != null)
			{
				if (terrain.terrainData == null) return false;
				Bounds other = ReferenceEquals(terrain, a.collider) ? b.bounds : a.bounds;
				// The terrain test compares only the bottom of the other shape's bounds with the
				// terrain height under that bounds centre, whereas Unity tests the shape against
				// the terrain surface itself.
				return other.min.y <= terrain.SurfaceHeight(other.center);
			}
			var sa = a.collider as SphereCollider;
			var sb = b.collider as SphereCollider;
			if (sa != null || sb != null)
			{
				Vector3 c;
				float r;
				if (sa != null)
				{
					sa.WorldSphere(out c, out r);
					return b.collider.OverlapsSphere(c, r);
				}
				sb.WorldSphere(out c, out r);
				return a.collider.OverlapsSphere(c, r);
			}
			// Any other pair, for example two rotated boxes or a box and a capsule, counts as
			// touching once their world bounds intersect (tested before this call), whereas Unity
			// tests the shapes themselves.
			return true;
		}

		// ---- messages ----

		static void Deliver(Contact contact, string phase)
		{
			Collider a = contact.a, b = contact.b;
			if (contact.trigger)
			{
				string name = "OnTrigger" + phase;
				Send(a, name, b);
				Send(b, name, a);
				return;
			}
			string message = "OnCollision" + phase;
			bool exit = phase == "Exit";
			Send(a, message, MakeCollision(a, b, exit));
			Send(b, message, MakeCollision(b, a, exit));
		}

		static Collision MakeCollision(Collider self, Collider other, bool exit)
		{
			Rigidbody selfBody = BodyOf(self), otherBody = BodyOf(other);
			var collision = new Collision
			{
				m_Collider = other,
				m_Rigidbody = otherBody,
				m_RelativeVelocity = (otherBody != null ? otherBody.velocity : Vector3.zero) - (selfBody != null ? selfBody.velocity : Vector3.zero),
				m_Contacts = new ContactPoint[0]
			};
			if (exit || self.m_destroyed || other.m_destroyed || self.m_gameObject == null || other.m_gameObject == null) return collision;
			Vector3 point, normal;
			other.Surface(self.WorldBounds().center, out point, out normal);
			// A collision carries at most one contact point here: none on exit, otherwise the
			// point on the other collider's Surface nearest this collider's bounds centre. Unity
			// reports the points where the shapes really touch, and there can be several.
			collision.m_Contacts = new[] { new ContactPoint { m_Point = point, m_Normal = normal, m_ThisCollider = self, m_OtherCollider = other } };
			return collision;
		}

		// To the scripts on the collider's object and on its rigidbody's object.
		static void Send(Collider self, string name, object argument)
		{
			GameObject go = self.m_gameObject;
			if (self.m_destroyed || go == null || go.m_destroyed) return;
			SendTo(go, name, argument);
			Rigidbody body = BodyOf(self);
			if (body != null && !ReferenceEquals(body.m_gameObject, go)) SendTo(body.m_gameObject, name, argument);
		}

		static void SendTo(GameObject go, string name, object argument)
		{
			if (go == null || go.m_destroyed || !go.activeInHierarchy) return;
			foreach (Component c in go.m_components.ToArray())
			{
				var b = c as MonoBehaviour;
				if (b == null || b.m_destroyed) continue;
				Engine.CallMessage(b, name, argument);
			}
		}
	}
}
