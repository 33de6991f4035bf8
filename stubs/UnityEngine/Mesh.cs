// Stand-in for the Unity engine: Mesh and MeshFilter. A mesh keeps its arrays; its bounds are
// those of its vertices. MeshFilter.mesh gives the filter its own copy on first read, as Unity does.
using System;

namespace UnityEngine
{
	public sealed class Mesh : Object
	{
		Vector3[] m_vertices = new Vector3[0];
		int[] m_triangles = new int[0];
		Vector2[] m_uv = new Vector2[0];
		Color[] m_colors = new Color[0];
		Bounds m_bounds;

		// The filter (or null) whose own copy this is.
		internal MeshFilter m_owner;

		public Mesh() { }

		internal Mesh(Mesh source)
		{
			name = source.name;
			m_vertices = (Vector3[])source.m_vertices.Clone();
			m_triangles = (int[])source.m_triangles.Clone();
			m_uv = (Vector2[])source.m_uv.Clone();
			m_colors = (Color[])source.m_colors.Clone();
			m_bounds = source.m_bounds;
		}

		public Vector3[] vertices
		{
			get { return (Vector3[])m_vertices.Clone(); }
			set
			{
				m_vertices = value != null ? (Vector3[])value.Clone() : new Vector3[0];
				RecalculateBounds();
			}
		}

		public int[] triangles
		{
			get { return (int[])m_triangles.Clone(); }
			set
			{
				int[] t = value ?? new int[0];
				if (t.Length % 3 != 0) { Debug.LogError("Failed setting triangles. The number of supplied triangle indices must be a multiple of 3."); return; }
				foreach (int i in t)
					if (i < 0 || i >= m_vertices.Length) { Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices."); return; }
				m_triangles = (int[])t.Clone();
			}
		}

		public Vector2[] uv
		{
			get { return (Vector2[])m_uv.Clone(); }
			set { m_uv = value != null ? (Vector2[])value.Clone() : new Vector2[0]; }
		}

		public Color[] colors
		{
			get { return (Color[])m_colors.Clone(); }
			set { m_colors = value != null ? (Color[])value.Clone() : new Color[0]; }
		}

		public Bounds bounds
		{
			get { return m_bounds; }
			set { m_bounds = value; }
		}

		public void Clear()
		{
			m_vertices = new Vector3[0];
			m_triangles = new int[0];
			m_uv = new Vector2[0];
			m_colors = new Color[0];
			m_bounds = new Bounds();
		}

		public void RecalculateBounds()
		{
			if (m_vertices.Length == 0) { m_bounds = new Bounds(); return; }
			var b = new Bounds(m_vertices[0], Vector3.zero);
			foreach (Vector3 v in m_vertices) b.Encapsulate(v);
			m_bounds = b;
		}
	}

	public sealed class MeshFilter : Component
	{
		Mesh m_mesh;

		public Mesh sharedMesh
		{
			get { return m_mesh; }
			set { m_mesh = value; }
		}

		// This filter's own mesh: an empty one if there is none, a copy of a shared one on first read.
		public Mesh mesh
		{
			get
			{
				if (m_mesh == null) m_mesh = new Mesh { m_owner = this };
				else if (!ReferenceEquals(m_mesh.m_owner, this)) m_mesh = new Mesh(m_mesh) { name = m_mesh.name + " Instance", m_owner = this };
				return m_mesh;
			}
			set { m_mesh = value; }
		}
	}
}
