// Stand-in for the Unity engine: ParticleSystem and the legacy ParticleEmitter. Nothing is drawn,
// but the particle count is real: particles come from Emit and, while playing, from the emission
// rate; each lives startLifetime seconds of game time. A system with playOnAwake (the default)
// plays when its object becomes active.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class ParticleSystem : Component
	{
		const int MaxParticles = 1000;

		static readonly List<ParticleSystem> s_systems = new List<ParticleSystem>();

		// Time left to live of each particle.
		readonly List<float> m_particles = new List<float>();
		bool m_playing, m_paused;
		float m_playTime, m_emitDebt;

		static ParticleSystem()
		{
			Engine.ResetHooks.Add(() => s_systems.Clear());
			Engine.FrameHooks.Add(SimulateAll);
		}

		public ParticleSystem()
		{
			s_systems.Add(this);
		}

		public bool playOnAwake { get; set; } = true;
		public bool loop { get; set; } = true;
		public float duration { get; set; } = 5f;
		public float startLifetime { get; set; } = 5f;
		public float startSpeed { get; set; } = 5f;
		public Color startColor { get; set; } = Color.white;
		public float emissionRate { get; set; } = 10f;
		public bool enableEmission { get; set; } = true;

		public bool isPlaying { get { return m_playing && !m_paused; } }
		public bool isPaused { get { return m_paused; } }
		public bool isStopped { get { return !m_playing && !m_paused; } }
		public int particleCount { get { return m_particles.Count; } }

		IEnumerable<ParticleSystem> Systems(bool withChildren)
		{
			if (!withChildren || m_gameObject == null) return new[] { this };
			return GetComponentsInChildren<ParticleSystem>(true);
		}

		public void Play() { Play(true); }

		public void Play(bool withChildren)
		{
			foreach (ParticleSystem ps in Systems(withChildren))
			{
				if (!ps.m_playing)
				{
					ps.m_playing = true;
					ps.m_playTime = 0f;
					ps.m_emitDebt = 0f;
				}
				ps.m_paused = false;
			}
		}

		public void Stop() { Stop(true); }

		public void Stop(bool withChildren)
		{
			foreach (ParticleSystem ps in Systems(withChildren))
			{
				ps.m_playing = false;
				ps.m_paused = false;
			}
		}

		public void Pause() { Pause(true); }

		public void Pause(bool withChildren)
		{
			foreach (ParticleSystem ps in Systems(withChildren))
				if (ps.m_playing) ps.m_paused = true;
		}

		public void Clear() { Clear(true); }

		public void Clear(bool withChildren)
		{
			foreach (ParticleSystem ps in Systems(withChildren)) ps.m_particles.Clear();
		}

		public void Emit(int count)
		{
			for (int i = 0; i < count && m_particles.Count < MaxParticles; i++) m_particles.Add(startLifetime);
		}

		internal override void OnEngineEnable()
		{
			if (playOnAwake) Play(false);
		}

		internal override void OnEngineDisable()
		{
			m_playing = false;
			m_paused = false;
			m_particles.Clear();
		}

		static void SimulateAll()
		{
			s_systems.RemoveAll(ps => ps.m_destroyed);
			float dt = Engine.deltaTime;
			foreach (ParticleSystem ps in s_systems.ToArray())
			{
				if (ps.m_gameObject == null || ps.m_gameObject.m_isAsset || !ps.m_gameObject.activeInHierarchy || ps.m_paused) continue;
				ps.Simulate(dt);
			}
		}

		void Simulate(float dt)
		{
			for (int i = m_particles.Count - 1; i >= 0; i--)
			{
				m_particles[i] -= dt;
				if (m_particles[i] <= 0f) m_particles.RemoveAt(i);
			}
			if (!m_playing) return;
			bool emitting = loop || m_playTime < duration;
			if (emitting && enableEmission && emissionRate > 0f)
			{
				float span = loop ? dt : Mathf.Min(dt, duration - m_playTime);
				m_emitDebt += emissionRate * span;
				int n = (int)m_emitDebt;
				m_emitDebt -= n;
				Emit(n);
			}
			m_playTime += dt;
			// A system that does not loop stops once its duration is over and its particles are gone.
			if (!loop && m_playTime >= duration && m_particles.Count == 0) m_playing = false;
		}
	}

	public sealed class ParticleEmitter : Component
	{
		public bool emit { get; set; } = true;
	}
}
