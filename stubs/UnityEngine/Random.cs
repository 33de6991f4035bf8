// Stand-in for the Unity engine: Random, a seedable xorshift128 generator. StandIn.Reset reseeds
// it with a fixed seed so that runs repeat.
namespace UnityEngine
{
	public static class Random
	{
		internal const int ResetSeed = 12345;

		static uint s_x, s_y, s_z, s_w;
		static int s_seed;

		static Random()
		{
			// Starts from a fixed seed, so every run gives the same numbers; Unity seeds its
			// generator differently at each start of the player.
			InitState(ResetSeed);
			Engine.ResetHooks.Add(() => InitState(ResetSeed));
		}

		public static void InitState(int seed)
		{
			s_seed = seed;
			s_x = (uint)seed;
			s_y = s_x * 1812433253u + 1u;
			s_z = s_y * 1812433253u + 1u;
			s_w = s_z * 1812433253u + 1u;
			if ((s_x | s_y | s_z | s_w) == 0u) s_w = 1u;
		}

		public static int seed
		{
			get { return s_seed; }
			set { InitState(value); }
		}

		static uint Next()
		{
			uint t = s_x ^ (s_x << 11);
			s_x = s_y;
			s_y = s_z;
			s_z = s_w;
			s_w = s_w ^ (s_w >> 19) ^ t ^ (t >> 8);
			return s_w;
		}

		// 0..1, both ends included.
		public static float value { get { return (Next() & 0x7FFFFFu) / (float)0x7FFFFF; } }

		// min..max, both ends included.
		public static float Range(float min, float max) { return min + (max - min) * value; }

		// min..max-1; min when the range is empty.
		public static int Range(int min, int max)
		{
			if (min >= max) return min;
			uint span = (uint)((long)max - min);
			return (int)(min + (long)(Next() % span));
		}

		public static Vector3 insideUnitSphere
		{
			get
			{
				while (true)
				{
					var v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
					if (v.sqrMagnitude <= 1f) return v;
				}
			}
		}

		public static Vector3 onUnitSphere
		{
			get
			{
				while (true)
				{
					Vector3 v = insideUnitSphere;
					float m = v.sqrMagnitude;
					if (m > 1E-06f) return v / Mathf.Sqrt(m);
				}
			}
		}

		public static Vector2 insideUnitCircle
		{
			get
			{
				while (true)
				{
					var v = new Vector2(Range(-1f, 1f), Range(-1f, 1f));
					if (v.sqrMagnitude <= 1f) return v;
				}
			}
		}

		// A uniformly distributed rotation (Shoemake's method).
		public static Quaternion rotation
		{
			get
			{
				float u1 = value, u2 = value * 2f * Mathf.PI, u3 = value * 2f * Mathf.PI;
				float a = Mathf.Sqrt(1f - u1), b = Mathf.Sqrt(u1);
				return new Quaternion(a * Mathf.Sin(u2), a * Mathf.Cos(u2), b * Mathf.Sin(u3), b * Mathf.Cos(u3));
			}
		}
	}
}
