/*
 * Sets the light's intensity each frame to offset plus a periodic wave chosen by waveFunction and
 * scaled by amplitude.
 */
using System;
using UnityEngine;

public class LightColorAnimation : MonoBehaviour
{
    public Light light;

    public enWaveFunctions waveFunction;

    public float offset;

    public float phase;

    public float amplitude = 1f;

    public float frequency = 0.5f;

    private void Update()
    {
        light.intensity = offset + EvalWave();
    }

    private float EvalWave()
    {
        float cyclePosition = (Time.time + phase) * frequency;
        cyclePosition -= Mathf.Floor(cyclePosition);
        // With cyclePosition p in [0,1): sinus gives sin(2πp); triangle rises as 4p−1 to 1 at p
        // 0.5, then falls as −4p+3; square gives 1 then −1; sawtooth gives p; inverted_saw gives
        // 1−p; noise gives Perlin at (p, phase); any other value gives 1. Time 3 at frequency 0.5
        // gives p 0.5.
        float wave = ((waveFunction != enWaveFunctions.sinus) ? ((waveFunction != enWaveFunctions.triangle) ? ((waveFunction != enWaveFunctions.square) ? ((waveFunction == enWaveFunctions.sawtooth) ? cyclePosition : ((waveFunction != enWaveFunctions.inverted_saw) ? ((waveFunction == enWaveFunctions.noise) ? Mathf.PerlinNoise(cyclePosition, phase) : 1f) : (1f - cyclePosition))) : ((cyclePosition < 0.5f) ? 1f : (-1f))) : ((!(cyclePosition < 0.5f)) ? (-4f * cyclePosition + 3f) : (4f * cyclePosition - 1f))) : Mathf.Sin(cyclePosition * 2f * (float)Math.PI));
        return wave * amplitude;
    }
}
