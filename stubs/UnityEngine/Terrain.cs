// Stand-in for the Unity engine: Terrain and TerrainData. The terrain draws nothing but keeps its
// settings; its data holds a real height map (heights 0..1 of size.y, indexed [y, x]) and a real
// alpha map (indexed [y, x, layer]), and SampleHeight interpolates the height map bilinearly.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Terrain : Behaviour
	{
		TerrainData m_terrainData;
		float m_detailObjectDensity = 1f;
		float m_heightmapPixelError = 5f;
		bool m_drawHeightmap = true;
		bool m_drawTreesAndFoliage = true;
		bool m_castShadows = true;

		public TerrainData terrainData { get { return m_terrainData; } set { m_terrainData = value; } }
		public float detailObjectDensity { get { return m_detailObjectDensity; } set { m_detailObjectDensity = Mathf.Clamp01(value); } }
		public float heightmapPixelError { get { return m_heightmapPixelError; } set { m_heightmapPixelError = Mathf.Clamp(value, 1f, 200f); } }
		public bool drawHeightmap { get { return m_drawHeightmap; } set { m_drawHeightmap = value; } }
		public bool drawTreesAndFoliage { get { return m_drawTreesAndFoliage; } set { m_drawTreesAndFoliage = value; } }
		public bool castShadows { get { return m_castShadows; } set { m_castShadows = value; } }

		// The enabled terrains on active objects; activeTerrain is the first of them.
		public static Terrain[] activeTerrains
		{
			get
			{
				var list = new List<Terrain>();
				foreach (Object o in Engine.FindObjects(typeof(Terrain)))
				{
					var t = (Terrain)o;
					if (t.enabled) list.Add(t);
				}
				return list.ToArray();
			}
		}

		public static Terrain activeTerrain
		{
			get
			{
				Terrain[] all = activeTerrains;
				return all.Length > 0 ? all[0] : null;
			}
		}

		public Vector3 GetPosition() { return transform.position; }

		// The height of the surface under a world position, above the terrain's own y.
		public float SampleHeight(Vector3 worldPosition)
		{
			if (m_terrainData == null) return 0f;
			Vector3 p = transform.position;
			return m_terrainData.HeightAt(worldPosition.x - p.x, worldPosition.z - p.z);
		}
	}

	public class TerrainData : Object
	{
		int m_resolution = 33;
		float[,] m_heights = new float[33, 33];
		Vector3 m_size = new Vector3(1000f, 600f, 1000f);
		int m_alphamapResolution = 512;
		float[,,] m_alphamaps = new float[512, 512, 0];
		bool m_rangeKnown;
		float m_minHeight, m_maxHeight;

		public Vector3 size
		{
			get { return m_size; }
			set { m_size = value; }
		}

		// Setting it starts a new, flat height map of resolution x resolution samples.
		public int heightmapResolution
		{
			get { return m_resolution; }
			set
			{
				m_resolution = Mathf.Clamp(value, 2, 4097);
				m_heights = new float[m_resolution, m_resolution];
				m_rangeKnown = false;
			}
		}

		public int heightmapWidth { get { return m_resolution; } }
		public int heightmapHeight { get { return m_resolution; } }

		public float[,] GetHeights(int xBase, int yBase, int width, int height)
		{
			CheckRegion(xBase, yBase, width, height, m_resolution, m_resolution);
			var result = new float[height, width];
			for (int y = 0; y < height; y++)
				for (int x = 0; x < width; x++)
					result[y, x] = m_heights[yBase + y, xBase + x];
			return result;
		}

		public void SetHeights(int xBase, int yBase, float[,] heights)
		{
			if (heights == null) throw new ArgumentNullException("heights");
			int height = heights.GetLength(0), width = heights.GetLength(1);
			CheckRegion(xBase, yBase, width, height, m_resolution, m_resolution);
			for (int y = 0; y < height; y++)
				for (int x = 0; x < width; x++)
					m_heights[yBase + y, xBase + x] = Mathf.Clamp01(heights[y, x]);
			m_rangeKnown = false;
		}

		// The height of one sample, in world units above the terrain.
		public float GetHeight(int x, int y)
		{
			x = Mathf.Clamp(x, 0, m_resolution - 1);
			y = Mathf.Clamp(y, 0, m_resolution - 1);
			return m_heights[y, x] * m_size.y;
		}

		public int alphamapResolution
		{
			get { return m_alphamapResolution; }
			set
			{
				m_alphamapResolution = Mathf.Clamp(value, 16, 2048);
				m_alphamaps = new float[m_alphamapResolution, m_alphamapResolution, alphamapLayers];
			}
		}

		public int alphamapWidth { get { return m_alphamapResolution; } }
		public int alphamapHeight { get { return m_alphamapResolution; } }
		public int alphamapLayers { get { return m_alphamaps.GetLength(2); } }

		public float[,,] GetAlphamaps(int x, int y, int width, int height)
		{
			CheckRegion(x, y, width, height, m_alphamapResolution, m_alphamapResolution);
			int layers = alphamapLayers;
			var result = new float[height, width, layers];
			for (int j = 0; j < height; j++)
				for (int i = 0; i < width; i++)
					for (int l = 0; l < layers; l++)
						result[j, i, l] = m_alphamaps[y + j, x + i, l];
			return result;
		}

		// A map that covers the whole alpha map sets the number of layers to its depth; any other
		// must have one value per existing layer.
		public void SetAlphamaps(int x, int y, float[,,] map)
		{
			if (map == null) throw new ArgumentNullException("map");
			int height = map.GetLength(0), width = map.GetLength(1), layers = map.GetLength(2);
			CheckRegion(x, y, width, height, m_alphamapResolution, m_alphamapResolution);
			if (layers != alphamapLayers)
			{
				if (x != 0 || y != 0 || width != m_alphamapResolution || height != m_alphamapResolution)
					throw new ArgumentException("X or Y size of the alpha map does not match the number of layers of the terrain (" + alphamapLayers + ").");
				m_alphamaps = new float[m_alphamapResolution, m_alphamapResolution, layers];
			}
			for (int j = 0; j < height; j++)
				for (int i = 0; i < width; i++)
					for (int l = 0; l < layers; l++)
						m_alphamaps[y + j, x + i, l] = map[j, i, l];
		}

		static void CheckRegion(int x, int y, int width, int height, int mapWidth, int mapHeight)
		{
			if (x < 0 || y < 0 || width < 0 || height < 0 || x + width > mapWidth || y + height > mapHeight)
				throw new ArgumentException("Trying to access out-of-bounds terrain data (" + x + ", " + y + ", " + width + " x " + height + " in a " + mapWidth + " x " + mapHeight + " map).");
		}

		// ---- for the colliders and Terrain ----

		// The bilinear height (world units) at a point given in metres from the terrain's corner,
		// clamped to the terrain's area.
		internal float HeightAt(float localX, float localZ)
		{
			int last = m_resolution - 1;
			float u = m_size.x > 0f ? Mathf.Clamp(localX / m_size.x, 0f, 1f) * last : 0f;
			float v = m_size.z > 0f ? Mathf.Clamp(localZ / m_size.z, 0f, 1f) * last : 0f;
			int x0 = Mathf.Min((int)u, last - 1), y0 = Mathf.Min((int)v, last - 1);
			float fx = u - x0, fy = v - y0;
			float h00 = m_heights[y0, x0], h10 = m_heights[y0, x0 + 1];
			float h01 = m_heights[y0 + 1, x0], h11 = m_heights[y0 + 1, x0 + 1];
			float h = (h00 * (1f - fx) + h10 * fx) * (1f - fy) + (h01 * (1f - fx) + h11 * fx) * fy;
			return h * m_size.y;
		}

		// The surface normal from the slope of the height map around the point.
		internal Vector3 NormalAt(float localX, float localZ)
		{
			int last = Mathf.Max(1, m_resolution - 1);
			float ex = Mathf.Max(1E-03f, 0.25f * m_size.x / last), ez = Mathf.Max(1E-03f, 0.25f * m_size.z / last);
			float dx = (HeightAt(localX + ex, localZ) - HeightAt(localX - ex, localZ)) / (2f * ex);
			float dz = (HeightAt(localX, localZ + ez) - HeightAt(localX, localZ - ez)) / (2f * ez);
			return new Vector3(-dx, 1f, -dz).normalized;
		}

		// The box from the terrain's corner over its area, between its lowest and highest sample.
		internal Bounds HeightBounds()
		{
			if (!m_rangeKnown)
			{
				m_minHeight = float.PositiveInfinity;
				m_maxHeight = float.NegativeInfinity;
				foreach (float h in m_heights)
				{
					if (h < m_minHeight) m_minHeight = h;
					if (h > m_maxHeight) m_maxHeight = h;
				}
				m_rangeKnown = true;
			}
			var b = new Bounds();
			b.SetMinMax(new Vector3(0f, m_minHeight * m_size.y, 0f), new Vector3(m_size.x, m_maxHeight * m_size.y, m_size.z));
			return b;
		}
	}
}
