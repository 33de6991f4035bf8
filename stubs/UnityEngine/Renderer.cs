// Stand-in for the Unity engine: Renderer and its kinds (MeshRenderer, SkinnedMeshRenderer,
// ParticleSystemRenderer, LineRenderer). Nothing is drawn. Materials are kept; the first read of
// material/materials gives this renderer its own copies, as Unity does. bounds is the world box
// around the renderer's local box (a SkinnedMeshRenderer's localBounds, a MeshRenderer's mesh, or
// else the unit cube) placed by the transform. As each frame is drawn, an enabled renderer on an
// active object is visible while its bounds reach into the view of any live camera; when that
// changes it sends OnBecameVisible or OnBecameInvisible to the scripts on its object (disabled
// ones too).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		static readonly List<Renderer> s_renderers = new List<Renderer>();
		// Whether scripts of a type have OnBecameVisible or OnBecameInvisible.
		static readonly Dictionary<Type, bool> s_listens = new Dictionary<Type, bool>();

		Material[] m_materials = new Material[0];
		bool m_visible;

		static Renderer()
		{
			Engine.ResetHooks.Add(() => s_renderers.Clear());
			Engine.RenderHooks.Add(UpdateVisibility);
		}

		public Renderer()
		{
			s_renderers.Add(this);
		}

		public bool enabled { get; set; } = true;

		public Material[] sharedMaterials
		{
			get { return (Material[])m_materials.Clone(); }
			set { m_materials = value != null ? (Material[])value.Clone() : new Material[0]; }
		}

		public Material sharedMaterial
		{
			get { return m_materials.Length > 0 ? m_materials[0] : null; }
			set { SetFirst(value); }
		}

		// This renderer's own copies of its materials, made on first read.
		public Material[] materials
		{
			get
			{
				for (int i = 0; i < m_materials.Length; i++) m_materials[i] = Own(m_materials[i]);
				return (Material[])m_materials.Clone();
			}
			set { sharedMaterials = value; }
		}

		public Material material
		{
			get
			{
				if (m_materials.Length == 0) return null;
				m_materials[0] = Own(m_materials[0]);
				return m_materials[0];
			}
			set { SetFirst(value); }
		}

		void SetFirst(Material value)
		{
			if (m_materials.Length == 0) m_materials = new Material[1];
			m_materials[0] = value;
		}

		Material Own(Material m)
		{
			if (m == null || ReferenceEquals(m.m_owner, this)) return m;
			var copy = new Material(m);
			copy.name = m.name + " (Instance)";
			copy.m_owner = this;
			return copy;
		}

		// Only the renderers of objects with a script that has either message are looked at.
		static void UpdateVisibility()
		{
			s_renderers.RemoveAll(r => r.m_destroyed);
			List<Camera> cameras = Camera.Live();
			foreach (Renderer r in s_renderers.ToArray())
			{
				GameObject go = r.m_gameObject;
				if (r.m_destroyed || go == null || go.m_isAsset || !Listens(go)) continue;
				bool visible = false;
				if (r.enabled && go.activeInHierarchy)
				{
					Bounds box = r.bounds;
					visible = cameras.Exists(c => c.Sees(box));
				}
				if (visible == r.m_visible) continue;
				r.m_visible = visible;
				Engine.SendMessage(go, visible ? "OnBecameVisible" : "OnBecameInvisible", Engine.NoArgument, SendMessageOptions.DontRequireReceiver);
			}
		}

		static bool Listens(GameObject go)
		{
			foreach (Component c in go.m_components)
			{
				if (!(c is MonoBehaviour)) continue;
				Type type = c.GetType();
				bool listens;
				if (!s_listens.TryGetValue(type, out listens))
					s_listens[type] = listens = Engine.FindMethod(type, "OnBecameVisible", 0) != null || Engine.FindMethod(type, "OnBecameInvisible", 0) != null;
				if (listens) return true;
			}
			return false;
		}

		internal virtual Bounds LocalBounds
		{
			get
			{
				var filter = GetComponent<MeshFilter>();
				if (filter != null && filter.sharedMesh != null) return filter.sharedMesh.bounds;
				return new Bounds(Vector3.zero, Vector3.one);
			}
		}

		// The world-space box that holds the local box's eight corners.
		public Bounds bounds
		{
			get
			{
				Bounds local = LocalBounds;
				Transform t = transform;
				Vector3 min = local.min, max = local.max;
				var world = new Bounds(t.TransformPoint(min), Vector3.zero);
				for (int i = 1; i < 8; i++)
					world.Encapsulate(t.TransformPoint(new Vector3((i & 1) != 0 ? max.x : min.x, (i & 2) != 0 ? max.y : min.y, (i & 4) != 0 ? max.z : min.z)));
				return world;
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
		public Bounds localBounds { get; set; } = new Bounds(Vector3.zero, Vector3.one);

		// The bones that deform the mesh and the bone it is placed by; kept as set.
		public Transform[] bones { get; set; } = new Transform[0];

		public Transform rootBone { get; set; }

		internal override Bounds LocalBounds { get { return localBounds; } }
	}

	public class ParticleSystemRenderer : Renderer
	{
	}

	public class LineRenderer : Renderer
	{
		Vector3[] m_positions = { Vector3.zero, new Vector3(0f, 0f, 1f) };

		public void SetPosition(int index, Vector3 position)
		{
			if (index < 0 || index >= m_positions.Length) throw new IndexOutOfRangeException("LineRenderer.SetPosition index out of bounds!");
			m_positions[index] = position;
		}

		public Vector3 GetPosition(int index) { return m_positions[index]; }
	}
}
