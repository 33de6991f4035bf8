using UnityEngine;

/// <summary>
/// Particle emission helpers.
/// </summary>
public static class ParticleSystemExtensions
{
	/// <summary>
	/// Particles emitted per second.
	/// </summary>
	public static void SetEmissionRate(this ParticleSystem particleSystem, float rate)
	{
		particleSystem.emissionRate = rate;
	}

	public static float GetEmissionRate(this ParticleSystem particleSystem)
	{
		return particleSystem.emissionRate;
	}

	/// <summary>
	/// Turns emission on or off; particles already emitted live on.
	/// </summary>
	public static void EnableEmission(this ParticleSystem particleSystem, bool enable)
	{
		particleSystem.enableEmission = enable;
	}
}
