/*
 * Plays a random clip from clip with pitch and volume drawn from the given ranges, by default each
 * time the object is enabled, and then destroys the object half a second after the clip length.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class OneShotAudio : MonoBehaviour
{
	public AudioClip[] clip;

	public bool playOnAwake = true;

	public bool destroyOnComplete = true;

	public Vector2 pitchMinMax = new Vector2(0.9f, 1.1f);

	public Vector2 volumeMinMax = new Vector2(0.8f, 1f);

	private AudioSource audioSource;

	private void Awake()
	{
		audioSource = base.gameObject.GetComponent<AudioSource>();
	}

	public void OnEnable()
	{
		if (playOnAwake)
		{
			PlayRandomSound();
			if (destroyOnComplete)
			{
				// Uses the clip PlayRandomSound just assigned, or the AudioSource's own clip if
				// the array is empty.
				UnityEngine.Object.Destroy(base.gameObject, audioSource.clip.length + 0.5f);
			}
		}
	}

	public void PlayRandomSound()
	{
		if (clip.Length > 0)
		{
			audioSource.clip = clip[UnityEngine.Random.Range(0, clip.Length)];
			audioSource.pitch = UnityEngine.Random.Range(pitchMinMax.x, pitchMinMax.y);
			audioSource.volume = UnityEngine.Random.Range(volumeMinMax.x, volumeMinMax.y);
			audioSource.Play();
		}
	}

	public void PlayRandom()
	{
		PlayRandomSound();
	}
}
