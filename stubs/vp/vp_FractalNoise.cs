// Stand-in for the first-person kit's utilities (vp_*): vp_FractalNoise, a hybrid multifractal over
// Perlin noise: octaves of noise at rising frequencies (by the lacunarity), each weighted by
// frequency^-H and by the octaves before it.
using UnityEngine;

public class vp_FractalNoise
{
	readonly float m_lacunarity;
	readonly float m_octaves;
	readonly float[] m_exponents;

	public vp_FractalNoise(float inH, float inLacunarity, float inOctaves)
	{
		m_lacunarity = inLacunarity;
		m_octaves = inOctaves;
		m_exponents = new float[(int)inOctaves + 1];
		float frequency = 1f;
		for (int i = 0; i < m_exponents.Length; i++)
		{
			m_exponents[i] = Mathf.Pow(frequency, -inH);
			frequency *= inLacunarity;
		}
	}

	public float HybridMultifractal(float x, float y, float offset)
	{
		float result = (Noise(x, y) + offset) * m_exponents[0];
		float weight = result;
		x *= m_lacunarity;
		y *= m_lacunarity;
		int i;
		for (i = 1; i < (int)m_octaves; i++)
		{
			if (weight > 1f) weight = 1f;
			float signal = (Noise(x, y) + offset) * m_exponents[i];
			result += weight * signal;
			weight *= signal;
			x *= m_lacunarity;
			y *= m_lacunarity;
		}
		float remainder = m_octaves - (int)m_octaves;
		result += remainder * Noise(x, y) * m_exponents[i];
		return result;
	}

	// Perlin noise moved to the range -1..1.
	static float Noise(float x, float y) { return Mathf.PerlinNoise(x, y) * 2f - 1f; }
}
