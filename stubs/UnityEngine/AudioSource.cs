// Stand-in for the Unity engine: AudioSource, AudioClip and AudioListener. No sound is made, but
// playing is timed: a source plays its clip for the clip's length over the pitch (real time, as
// audio is not slowed by Time.timeScale), or until stopped when it loops; one-shots count too.
using System;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		// Seconds; the host sets it as the imported asset would have it.
		public float length { get; set; }
	}

	public class AudioListener : Behaviour
	{
	}

	public class AudioSource : Behaviour
	{
		float m_volume = 1f;
		float m_spatialBlend;
		bool m_playing, m_paused;
		float m_startTime, m_oneShotsEnd;

		public AudioClip clip { get; set; }
		public bool loop { get; set; }
		public float pitch { get; set; } = 1f;
		public bool playOnAwake { get; set; } = true;

		public float volume
		{
			get { return m_volume; }
			set { m_volume = Mathf.Clamp01(value); }
		}

		public float spatialBlend
		{
			get { return m_spatialBlend; }
			set { m_spatialBlend = Mathf.Clamp01(value); }
		}

		static float Now { get { return Engine.unscaledTime; } }

		// Seconds of real time the clip takes at this pitch.
		static float Duration(AudioClip clip, float pitch)
		{
			if (clip == null) return 0f;
			float p = Math.Abs(pitch);
			return p > 0f ? clip.length / p : float.PositiveInfinity;
		}

		public bool isPlaying
		{
			get
			{
				if (m_playing && !m_paused && !loop && Now >= m_startTime + Duration(clip, pitch)) m_playing = false;
				return (m_playing && !m_paused) || Now < m_oneShotsEnd;
			}
		}

		public void Play() { PlayDelayed(0f); }

		public void PlayDelayed(float delay)
		{
			if (clip == null) return;
			m_playing = true;
			m_paused = false;
			m_startTime = Now + Math.Max(0f, delay);
		}

		public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }

		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			if (clip == null) return;
			m_oneShotsEnd = Math.Max(m_oneShotsEnd, Now + Duration(clip, pitch));
		}

		public void Stop()
		{
			m_playing = false;
			m_paused = false;
			m_oneShotsEnd = 0f;
		}

		public void Pause()
		{
			if (!isPlaying || m_paused) return;
			m_paused = true;
		}

		internal override void OnEngineEnable()
		{
			if (playOnAwake && clip != null) Play();
		}

		internal override void OnEngineDisable() { Stop(); }

		// Plays the clip from a new object at the position, which is destroyed when the clip ends.
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { PlayClipAtPoint(clip, position, 1f); }

		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
		{
			if (clip == null) return;
			var go = new GameObject("One shot audio");
			go.transform.position = position;
			var source = go.AddComponent<AudioSource>();
			source.clip = clip;
			source.spatialBlend = 1f;
			source.volume = volume;
			source.Play();
			Object.Destroy(go, clip.length * Mathf.Max(Time.timeScale, 0.01f));
		}
	}
}
