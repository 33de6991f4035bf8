/*
 * Keeps a jittering offset vector. While the window set by NoiseTimed is open, offset chases a new
 * random point on the unit sphere each frame; afterwards it eases back to zero at the same Smooth
 * rate.
 */
using System;
using UnityEngine;

public class NoiseMovement : MonoBehaviour
{
    public bool Noise2D;

    private Vector3 NewPosition;

    private float EndTime;

    public float Smooth = 5f;

    public float NoiseAmount = 10f;

    public Vector3 offset = Vector3.zero;

    public float XNoise = 5f;

    public float YNoise = 5f;

    public void Update()
    {
        if (Time.time < EndTime)
        {
            if (Noise2D)
            {
                // The 2D mode flattens the point onto the XY plane and scales each axis
                // separately, so NoiseAmount only affects the 3D branch.
                NewPosition = UnityEngine.Random.onUnitSphere;
                NewPosition.x *= XNoise;
                NewPosition.y *= YNoise;
                NewPosition.z = 0f;
                offset = Vector3.Lerp(offset, NewPosition, Time.deltaTime * Smooth);
            }
            else
            {
                NewPosition = UnityEngine.Random.onUnitSphere * NoiseAmount;
                offset = Vector3.Lerp(offset, NewPosition, Time.deltaTime * Smooth);
            }
        }
        else
        {
            offset = Vector3.Lerp(offset, Vector3.zero, Time.deltaTime * Smooth);
        }
    }

    public void NoiseOn()
    {
    }

    public void NoiseOff()
    {
    }

    public void NoiseTimed(float duration)
    {
        EndTime = Time.time + duration;
    }

    public void NewNoiseAmount(float amount)
    {
        NoiseAmount = amount;
    }
}
