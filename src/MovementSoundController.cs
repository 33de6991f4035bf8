/*
 * Loops an engine sound whose volume and pitch follow a speed value: 0 to 1 blends idle to walk, 1
 * to 2 blends walk to run, and Lerp clamps beyond that.
 */
using UnityEngine;

public class MovementSoundController : MonoBehaviour
{
    public AudioSource engineSource;

    public float idleVolume = 0.5f;

    public float walkVolume = 0.8f;

    public float runVolume = 1f;

    public float idlePitch = 1f;

    public float walkPitch = 1.1f;

    public float runPitch = 1.2f;

    private void Start()
    {
        engineSource.Play();
        engineSource.loop = true;
    }

    public void UpdateSpeed(float speed)
    {
        if (speed > 1f)
        {
            // With the defaults, speed 1.5 gives volume 0.9 and pitch 1.15.
            engineSource.volume = Mathf.Lerp(walkVolume, runVolume, speed - 1f);
            engineSource.pitch = Mathf.Lerp(walkPitch, runPitch, speed - 1f);
        }
        else
        {
            engineSource.volume = Mathf.Lerp(idleVolume, walkVolume, speed);
            engineSource.pitch = Mathf.Lerp(idlePitch, walkPitch, speed);
        }
    }
}
