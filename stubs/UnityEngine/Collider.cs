// Stand-in for the Unity engine: Collider and its shapes (BoxCollider, SphereCollider,
// CapsuleCollider, MeshCollider, TerrainCollider). A collider is its world bounds: box, capsule
// and mesh colliders are tested as their axis-aligned world box, spheres as spheres, terrain
// colliders as the height field of their terrain data.
namespace UnityEngine
{
	public class Collider : Component
	{
		internal bool m_enabled = true;
		internal bool m_isTrigger;
		internal PhysicMaterial m_material;
		internal bool m_materialInstanced;

		public Collider() { PhysicsWorld.Add(this); }

		public bool enabled
		{
			get { return m_enabled; }
			set { m_enabled = value; }
		}

		public bool isTrigger
		{
			get { return m_isTrigger; }
			set { m_isTrigger = value; }
		}

		// The world box around the shape; empty while the collider is disabled or its object inactive.
		public Bounds bounds
		{
			get { return PhysicsWorld.IsLive(this) ? WorldBounds() : new Bounds(Vector3.zero, Vector3.zero); }
		}

		// The Rigidbody on this object or the nearest parent that has one.
		public Rigidbody attachedRigidbody { get { return PhysicsWorld.BodyOf(this); } }

		public PhysicMaterial sharedMaterial
		{
			get { return m_material; }
			set
			{
				m_material = value;
				m_materialInstanced = false;
			}
		}

		// The collider's own copy of its material, made on first use.
		public PhysicMaterial material
		{
			get
			{
				if (!m_materialInstanced || m_material == null)
				{
					m_material = m_material != null ? m_material.Copy() : new PhysicMaterial();
					m_materialInstanced = true;
				}
				return m_material;
			}
			set
			{
				m_material = value;
				m_materialInstanced = value != null;
			}
		}

		internal virtual Bounds WorldBounds() { return BoxBounds(transform, Vector3.zero, Vector3.one); }

		// Where a ray (radius 0) or a swept sphere from origin along the unit direction first touches
		// the shape within maxDistance. A cast that starts inside the shape does not hit it.
		internal virtual bool Cast(Vector3 origin, Vector3 direction, float radius, float maxDistance, out float distance, out Vector3 point, out Vector3 normal)
		{
			Bounds b = WorldBounds();
			Bounds grown = b;
			grown.Expand(2f * radius);
			point = normal = Vector3.zero;
			int axis;
			if (!EnterBox(grown, origin, direction, out distance, out axis) || distance > maxDistance) return false;
			normal = Vector3.zero;
			normal[axis] = direction[axis] > 0f ? -1f : 1f;
			Vector3 at = origin + direction * distance;
			point = radius > 0f ? b.ClosestPoint(at) : at;
			return true;
		}

		internal virtual bool OverlapsSphere(Vector3 center, float radius)
		{
			return WorldBounds().SqrDistance(center) <= radius * radius;
		}

		// The point of this shape nearest to the given point, and the outward normal there.
		internal virtual void Surface(Vector3 from, out Vector3 point, out Vector3 normal)
		{
			Bounds b = WorldBounds();
			point = b.ClosestPoint(from);
			Vector3 away = from - point;
			if (away.sqrMagnitude > 1E-10f)
			{
				normal = away.normalized;
				return;
			}
			// Inside: the face nearest to the point.
			Vector3 lo = b.min, hi = b.max;
			int axis = 0;
			float best = float.PositiveInfinity, sign = 1f;
			for (int i = 0; i < 3; i++)
			{
				float toLo = from[i] - lo[i], toHi = hi[i] - from[i];
				if (toLo < best) { best = toLo; axis = i; sign = -1f; }
				if (toHi < best) { best = toHi; axis = i; sign = 1f; }
			}
			normal = Vector3.zero;
			normal[axis] = sign;
			point[axis] = sign > 0f ? hi[axis] : lo[axis];
		}

		// The world box of a local box (center, size) under the transform's rotation and scale.
		internal static Bounds BoxBounds(Transform t, Vector3 center, Vector3 size)
		{
			Vector3 scale = t.lossyScale;
			Quaternion rotation = t.rotation;
			Vector3 worldCenter = t.position + rotation * Vector3.Scale(scale, center);
			Vector3 half = Vector3.Scale(scale, size * 0.5f);
			Vector3 ax = rotation * new Vector3(half.x, 0f, 0f);
			Vector3 ay = rotation * new Vector3(0f, half.y, 0f);
			Vector3 az = rotation * new Vector3(0f, 0f, half.z);
			var extents = new Vector3(
				Mathf.Abs(ax.x) + Mathf.Abs(ay.x) + Mathf.Abs(az.x),
				Mathf.Abs(ax.y) + Mathf.Abs(ay.y) + Mathf.Abs(az.y),
				Mathf.Abs(ax.z) + Mathf.Abs(ay.z) + Mathf.Abs(az.z));
			return new Bounds(worldCenter, extents * 2f);
		}

		// Slab test: the distance at which the ray enters the box and the axis of the face it
		// enters through; false when it misses or starts inside.
		internal static bool EnterBox(Bounds box, Vector3 origin, Vector3 direction, out float distance, out int axis)
		{
			float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
			Vector3 lo = box.min, hi = box.max;
			axis = -1;
			distance = 0f;
			for (int i = 0; i < 3; i++)
			{
				float o = origin[i], d = direction[i];
				if (Mathf.Abs(d) < 1E-12f)
				{
					if (o < lo[i] || o > hi[i]) return false;
					continue;
				}
				float t1 = (lo[i] - o) / d, t2 = (hi[i] - o) / d;
				if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
				if (t1 > tMin) { tMin = t1; axis = i; }
				if (t2 < tMax) tMax = t2;
			}
			if (axis < 0 || tMin > tMax || tMin < 0f) return false;
			distance = tMin;
			return true;
		}

		// The part [enter, exit] of the ray inside the box, starting inside allowed.
		internal static bool ClipToBox(Bounds box, Vector3 origin, Vector3 direction, out float enter, out float exit)
		{
			enter = 0f;
			exit = float.PositiveInfinity;
			Vector3 lo = box.min, hi = box.max;
			for (int i = 0; i < 3; i++)
			{
				float o = origin[i], d = direction[i];
				if (Mathf.Abs(d) < 1E-12f)
				{
					if (o < lo[i] || o > hi[i]) return false;
					continue;
				}
				float t1 = (lo[i] - o) / d, t2 = (hi[i] - o) / d;
				if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
				enter = Mathf.Max(enter, t1);
				exit = Mathf.Min(exit, t2);
			}
			return enter <= exit;
		}
	}

	public class BoxCollider : Collider
	{
		Vector3 m_center = Vector3.zero;
		Vector3 m_size = Vector3.one;

		public Vector3 center { get { return m_center; } set { m_center = value; } }
		public Vector3 size { get { return m_size; } set { m_size = value; } }

		internal override Bounds WorldBounds() { return BoxBounds(transform, m_center, m_size); }
	}

	public class SphereCollider : Collider
	{
		Vector3 m_center = Vector3.zero;
		float m_radius = 0.5f;

		public Vector3 center { get { return m_center; } set { m_center = value; } }
		public float radius { get { return m_radius; } set { m_radius = value; } }

		internal void WorldSphere(out Vector3 center, out float radius)
		{
			Transform t = transform;
			Vector3 s = t.lossyScale;
			center = t.TransformPoint(m_center);
			radius = Mathf.Abs(m_radius) * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
		}

		internal override Bounds WorldBounds()
		{
			Vector3 c;
			float r;
			WorldSphere(out c, out r);
			return new Bounds(c, Vector3.one * (2f * r));
		}

		internal override bool Cast(Vector3 origin, Vector3 direction, float radius, float maxDistance, out float distance, out Vector3 point, out Vector3 normal)
		{
			Vector3 c;
			float r;
			WorldSphere(out c, out r);
			point = normal = Vector3.zero;
			distance = 0f;
			float reach = r + radius;
			if (reach <= 0f) return false;
			Vector3 oc = origin - c;
			float b = Vector3.Dot(oc, direction);
			float inside = oc.sqrMagnitude - reach * reach;
			if (inside < 0f) return false;
			float disc = b * b - inside;
			if (disc < 0f) return false;
			float t = -b - Mathf.Sqrt(disc);
			if (t < 0f || t > maxDistance) return false;
			distance = t;
			normal = (origin + direction * t - c) / reach;
			point = c + normal * r;
			return true;
		}

		internal override bool OverlapsSphere(Vector3 center, float radius)
		{
			Vector3 c;
			float r;
			WorldSphere(out c, out r);
			float reach = r + radius;
			return (center - c).sqrMagnitude <= reach * reach;
		}

		internal override void Surface(Vector3 from, out Vector3 point, out Vector3 normal)
		{
			Vector3 c;
			float r;
			WorldSphere(out c, out r);
			Vector3 away = from - c;
			normal = away.sqrMagnitude > 1E-10f ? away.normalized : Vector3.up;
			point = c + normal * r;
		}
	}

	public class CapsuleCollider : Collider
	{
		Vector3 m_center = Vector3.zero;
		float m_radius = 0.5f;
		float m_height = 2f;
		int m_direction = 1;

		public Vector3 center { get { return m_center; } set { m_center = value; } }
		public float radius { get { return m_radius; } set { m_radius = value; } }
		public float height { get { return m_height; } set { m_height = value; } }

		// The axis the capsule's height runs along: 0 = X, 1 = Y, 2 = Z.
		public int direction { get { return m_direction; } set { m_direction = value; } }

		internal override Bounds WorldBounds()
		{
			Transform t = transform;
			Vector3 s = t.lossyScale;
			int axis = Mathf.Clamp(m_direction, 0, 2);
			float radiusScale = 0f;
			for (int i = 0; i < 3; i++)
				if (i != axis) radiusScale = Mathf.Max(radiusScale, Mathf.Abs(s[i]));
			float r = Mathf.Abs(m_radius) * radiusScale;
			float halfSegment = Mathf.Max(0f, Mathf.Abs(m_height * s[axis]) * 0.5f - r);
			Vector3 localAxis = Vector3.zero;
			localAxis[axis] = 1f;
			Vector3 worldAxis = t.rotation * localAxis;
			Vector3 c = t.TransformPoint(m_center);
			var b = new Bounds(c + worldAxis * halfSegment, Vector3.one * (2f * r));
			b.Encapsulate(new Bounds(c - worldAxis * halfSegment, Vector3.one * (2f * r)));
			return b;
		}
	}

	public class MeshCollider : Collider
	{
		Mesh m_sharedMesh;

		public Mesh sharedMesh { get { return m_sharedMesh; } set { m_sharedMesh = value; } }

		// The box of the mesh's bounds; without a mesh the unit box of its transform.
		internal override Bounds WorldBounds()
		{
			if (m_sharedMesh == null) return BoxBounds(transform, Vector3.zero, Vector3.one);
			Bounds local = m_sharedMesh.bounds;
			return BoxBounds(transform, local.center, local.size);
		}
	}

	public class TerrainCollider : Collider
	{
		TerrainData m_terrainData;

		public TerrainData terrainData { get { return m_terrainData; } set { m_terrainData = value; } }

		internal override Bounds WorldBounds()
		{
			if (m_terrainData == null) return new Bounds(transform.position, Vector3.zero);
			Bounds local = m_terrainData.HeightBounds();
			local.center += transform.position;
			return local;
		}

		// The height of the surface at the world point's x and z (clamped to the terrain's area).
		internal float SurfaceHeight(Vector3 world)
		{
			Vector3 p = transform.position;
			return p.y + m_terrainData.HeightAt(world.x - p.x, world.z - p.z);
		}

		internal Vector3 SurfaceNormal(Vector3 world)
		{
			Vector3 p = transform.position;
			return m_terrainData.NormalAt(world.x - p.x, world.z - p.z);
		}

		// Marches along the ray in half-cell steps until it passes from above the surface (raised
		// by the cast's radius) to below it, then bisects to the crossing.
		internal override bool Cast(Vector3 origin, Vector3 direction, float radius, float maxDistance, out float distance, out Vector3 point, out Vector3 normal)
		{
			distance = 0f;
			point = normal = Vector3.zero;
			if (m_terrainData == null) return false;
			// The box is widened by a centimetre so that a flat terrain (a box of no height) still
			// leaves a stretch of ray to march across.
			Bounds b = WorldBounds();
			b.Expand(2f * radius + 0.02f);
			float enter, exit;
			if (!ClipToBox(b, origin, direction, out enter, out exit)) return false;
			exit = Mathf.Min(exit, maxDistance);
			if (enter > exit) return false;
			Vector3 size = m_terrainData.size;
			int res = Mathf.Max(2, m_terrainData.heightmapResolution);
			float cell = Mathf.Max(1E-03f, Mathf.Min(size.x, size.z) / (res - 1));
			float horizontal = Mathf.Sqrt(direction.x * direction.x + direction.z * direction.z);
			float step = horizontal > 1E-06f ? 0.5f * cell / horizontal : exit - enter;
			step = Mathf.Max(step, (exit - enter) / 100000f);
			float prev = enter, fPrev = Above(origin, direction, prev, radius);
			while (prev < exit)
			{
				float t = Mathf.Min(exit, prev + Mathf.Max(step, 1E-06f));
				float f = Above(origin, direction, t, radius);
				if (fPrev > 0f && f <= 0f)
				{
					float lo = prev, hi = t;
					for (int i = 0; i < 32; i++)
					{
						float mid = 0.5f * (lo + hi);
						if (Above(origin, direction, mid, radius) > 0f) lo = mid;
						else hi = mid;
					}
					distance = hi;
					Vector3 at = origin + direction * hi;
					normal = SurfaceNormal(at);
					point = radius > 0f ? new Vector3(at.x, SurfaceHeight(at), at.z) : at;
					return true;
				}
				prev = t;
				fPrev = f;
			}
			return false;
		}

		float Above(Vector3 origin, Vector3 direction, float t, float radius)
		{
			Vector3 at = origin + direction * t;
			return at.y - (SurfaceHeight(at) + radius);
		}

		internal override bool OverlapsSphere(Vector3 center, float radius)
		{
			if (m_terrainData == null || !base.OverlapsSphere(center, radius)) return false;
			return center.y - radius <= SurfaceHeight(center);
		}

		internal override void Surface(Vector3 from, out Vector3 point, out Vector3 normal)
		{
			if (m_terrainData == null)
			{
				base.Surface(from, out point, out normal);
				return;
			}
			point = new Vector3(from.x, SurfaceHeight(from), from.z);
			normal = SurfaceNormal(from);
		}
	}
}
