// Stand-in for the Unity engine: UnityEngine.Audio's AudioMixer and AudioMixerSnapshot. Nothing is
// mixed; a mixer keeps the exposed parameters set on it and the snapshot last transitioned to.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
	public class AudioMixer : Object
	{
		readonly Dictionary<string, float> m_parameters = new Dictionary<string, float>();

		// The snapshot of the last TransitionTo.
		internal AudioMixerSnapshot m_currentSnapshot;

		public bool SetFloat(string name, float value)
		{
			if (string.IsNullOrEmpty(name)) return false;
			m_parameters[name] = value;
			return true;
		}

		public bool GetFloat(string name, out float value)
		{
			value = 0f;
			return name != null && m_parameters.TryGetValue(name, out value);
		}
	}

	public class AudioMixerSnapshot : Object
	{
		// The mixer the snapshot belongs to; the host sets it as the asset would have it.
		public AudioMixer audioMixer { get; set; }

		public void TransitionTo(float timeToReach)
		{
			if (audioMixer != null) audioMixer.m_currentSnapshot = this;
		}
	}
}
