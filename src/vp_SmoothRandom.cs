using UnityEngine;

/// <summary>
/// a random vector generator that will give you numbers that always try to land close to the previous output values
/// </summary>
public class vp_SmoothRandom
{

	// shared fractal noise generator
	private static vp_FractalNoise s_Noise = null;

	public static Vector3 GetVector3(float speed)
	{

		// Time is scaled down by 100, so a speed of 1 moves the noise offset 0.01 per second.
		float offset = Time.time * 0.01f * speed;

		// Three different second arguments give three separately varying axes from one shared
		// noise generator.
		return new Vector3(
			Get().HybridMultifractal(offset, 15.73f, 0.58f),
			Get().HybridMultifractal(offset, 63.94f, 0.58f),
			Get().HybridMultifractal(offset, 0.2f, 0.58f));

	}

	public static Vector3 GetVector3Centered(float speed)
	{
		float offset = Time.time * 0.01f * speed;
		// Samples the same curves one second earlier. Subtracting them gives a
		// frame-rate-independent change centred on zero rather than a drifting absolute value.
		float offset2 = (Time.time - 1.0f) * 0.01f * speed;
		
		Vector3 v3 =  new Vector3(
			Get().HybridMultifractal(offset, 15.73f, 0.58f),
			Get().HybridMultifractal(offset, 63.94f, 0.58f),
			Get().HybridMultifractal(offset, 0.2f, 0.58f));
		
		Vector3 v3_2 =  new Vector3(
			Get().HybridMultifractal(offset2, 15.73f, 0.58f),
			Get().HybridMultifractal(offset2, 63.94f, 0.58f),
			Get().HybridMultifractal(offset2, 0.2f, 0.58f));
		
		return v3 - v3_2;

	}

	
	public static float Get(float speed)
	{

		float offset = Time.time * 0.01f * speed;
		// Scaled down by a further 100, so this value changes far slower than the vector versions
		// at the same speed.
		return Get().HybridMultifractal(offset * 0.01f, 15.7f, 0.65f);

	}

	private static vp_FractalNoise Get()
	{

		// The generator is created lazily on first use and shared by all callers.
		if (s_Noise == null)
			s_Noise = new vp_FractalNoise( 1.27f, 2.04f, 8.36f);

		return s_Noise;

	}


}
