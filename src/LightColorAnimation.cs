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
        // offset shifts the wave, so intensity swings between offset - amplitude and offset +
        // amplitude for the ±1 waves.
        light.intensity = offset + EvalWave();
    }

    private float EvalWave()
    {
        float num = (Time.time + phase) * frequency;
        // Keeps only the fraction, the position within one cycle from 0 to 1. For example, time
        // 3.5 at frequency 0.5 gives 1.75, which becomes 0.75.
        num -= Mathf.Floor(num);
        // Triangle rises from -1 to 1 over the first half and falls back over the second. Square
        // is ±1, saw and inverted saw run 0 to 1, noise samples Perlin noise, and any other value
        // gives 1.
        float num2 = ((waveFunction != enWaveFunctions.sinus) ? ((waveFunction != enWaveFunctions.triangle) ? ((waveFunction != enWaveFunctions.square) ? ((waveFunction == enWaveFunctions.sawtooth) ? num : ((waveFunction != enWaveFunctions.inverted_saw) ? ((waveFunction == enWaveFunctions.noise) ? Mathf.PerlinNoise(num, phase) : 1f) : (1f - num))) : ((num < 0.5f) ? 1f : (-1f))) : ((!(num < 0.5f)) ? (-4f * num + 3f) : (4f * num - 1f))) : Mathf.Sin(num * 2f * (float)Math.PI));
        return num2 * amplitude;
    }
}
