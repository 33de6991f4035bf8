// Stand-in for the legacy Unity animation component: Animation and AnimationState. No pose is
// computed; a state plays for its clip's length in game time (scaled by its speed) and then stops.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class AnimationState
	{
		readonly AnimationClip m_clip;
		bool m_playing;
		float m_time;
		float m_since;

		internal AnimationState(AnimationClip clip, string name)
		{
			m_clip = clip;
			this.name = name;
		}

		public string name { get; private set; }
		public AnimationClip clip { get { return m_clip; } }
		public float length { get { return m_clip != null ? m_clip.length : 0f; } }
		public float speed { get; set; } = 1f;

		// Seconds into the clip.
		public float time
		{
			get { return m_playing ? m_time + (Engine.time - m_since) * speed : m_time; }
			set
			{
				m_time = value;
				m_since = Engine.time;
			}
		}

		public float normalizedTime
		{
			get { return length > 0f ? time / length : 0f; }
			set { time = value * length; }
		}

		internal bool playing
		{
			get
			{
				if (m_playing && (speed >= 0f ? time >= length : time <= 0f)) Stop();
				return m_playing;
			}
		}

		internal void Play()
		{
			time = speed >= 0f ? 0f : length;
			m_playing = true;
		}

		internal void Stop()
		{
			m_playing = false;
			m_time = 0f;
		}
	}

	public sealed class Animation : Behaviour
	{
		// The clips, as the component is saved; each plays as the state of the clip's name.
		[SerializeField] AnimationClip[] m_Animations = new AnimationClip[0];
		AnimationClip m_clip;
		readonly Dictionary<string, AnimationState> m_states = new Dictionary<string, AnimationState>();

		// The default clip, played by Play() and, with playAutomatically, when enabled.
		public AnimationClip clip
		{
			get { return m_clip; }
			set { m_clip = value; }
		}

		public bool playAutomatically { get; set; } = true;

		public AnimationState this[string name]
		{
			get
			{
				AnimationState state;
				if (m_states.TryGetValue(name, out state)) return state;
				AnimationClip found = m_clip != null && m_clip.name == name ? m_clip : null;
				foreach (AnimationClip c in m_Animations)
					if (found == null && c != null && c.name == name) found = c;
				if (found == null) return null;
				return m_states[name] = new AnimationState(found, name);
			}
		}

		public bool isPlaying
		{
			get
			{
				foreach (AnimationState s in m_states.Values)
					if (s.playing) return true;
				return false;
			}
		}

		public bool Play()
		{
			if (m_clip == null) return false;
			return Play(m_clip.name);
		}

		// Plays the named state alone, from its start.
		public bool Play(string animation)
		{
			AnimationState state = this[animation];
			if (state == null)
			{
				Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
				return false;
			}
			Stop();
			state.Play();
			return true;
		}

		public void Stop()
		{
			foreach (AnimationState s in m_states.Values) s.Stop();
		}

		internal override void OnEngineEnable()
		{
			if (playAutomatically && m_clip != null) Play();
		}
	}
}
