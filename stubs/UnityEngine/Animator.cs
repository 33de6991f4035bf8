// Stand-in for the Unity engine: Animator, AnimatorStateInfo, AnimatorUpdateMode,
// RuntimeAnimatorController, Motion and AnimationClip. No pose is computed; parameters keep the
// values set on them, Play records each layer's current state, and a state's normalizedTime
// advances with the animator's time (speed times the update mode's clock), one unit a second.
// While the animator has a controller, the scripts beside it get OnAnimatorMove each update.
// With an AnimatorController asset (AnimatorController.cs) the base layer starts in its default
// state, takes the controller's transitions as their conditions hold, counts normalizedTime in
// its states' lengths, and gives the root motion of its current state for the update
// (deltaPosition, deltaRotation, velocity), and fires the events of its states' clips as their
// times pass; otherwise there is no root motion.
using System.Collections.Generic;
using UnityEditor.Animations;

namespace UnityEngine
{
	public enum AnimatorUpdateMode
	{
		Normal,
		AnimatePhysics,
		UnscaledTime
	}

	public class Motion : Object
	{
	}

	public class AnimationClip : Motion
	{
		// Seconds; the host sets it as the imported asset would have it.
		public float length { get; set; }
	}

	public class RuntimeAnimatorController : Object
	{
	}

	public struct AnimatorStateInfo
	{
		readonly string m_name;
		readonly float m_normalizedTime;

		internal AnimatorStateInfo(string name, float normalizedTime)
		{
			m_name = name;
			m_normalizedTime = normalizedTime;
		}

		// True for the state's name, alone or after its layer's name ("Base Layer.Idle").
		public bool IsName(string name)
		{
			if (string.IsNullOrEmpty(m_name) || name == null) return false;
			return name == m_name || name.EndsWith("." + m_name);
		}

		// Whole loops done plus the fraction of the current one.
		public float normalizedTime { get { return m_normalizedTime; } }
	}

	public class Animator : Behaviour
	{
		static readonly List<Animator> s_animators = new List<Animator>();

		class LayerState
		{
			public string name = "";
			public float time;
		}

		readonly Dictionary<string, float> m_floats = new Dictionary<string, float>();
		readonly Dictionary<string, float> m_floatVelocities = new Dictionary<string, float>();
		readonly Dictionary<string, int> m_ints = new Dictionary<string, int>();
		readonly Dictionary<string, bool> m_bools = new Dictionary<string, bool>();
		readonly Dictionary<int, LayerState> m_layers = new Dictionary<int, LayerState>();

		static Animator()
		{
			Engine.ResetHooks.Add(() => s_animators.Clear());
			Engine.FrameHooks.Add(() => UpdateAll(false, 0f));
			Engine.FixedStepHooks.Add(dt => UpdateAll(true, dt));
		}

		public Animator()
		{
			s_animators.Add(this);
		}

		public float speed { get; set; } = 1f;
		public bool applyRootMotion { get; set; }
		public AnimatorUpdateMode updateMode { get; set; }
		public RuntimeAnimatorController runtimeAnimatorController { get; set; }

		Vector3 m_deltaPosition;
		Quaternion m_deltaRotation = Quaternion.identity;
		Vector3 m_velocity;

		public Vector3 velocity { get { return m_velocity; } }
		public Vector3 deltaPosition { get { return m_deltaPosition; } }
		public Quaternion deltaRotation { get { return m_deltaRotation; } }

		AnimatorController Controller { get { return runtimeAnimatorController as AnimatorController; } }

		public void SetFloat(string name, float value)
		{
			m_floats[name] = value;
			m_floatVelocities.Remove(name);
		}

		// Moves the parameter toward value, reaching it in about dampTime seconds.
		public void SetFloat(string name, float value, float dampTime, float deltaTime)
		{
			float velocity;
			m_floatVelocities.TryGetValue(name, out velocity);
			m_floats[name] = Mathf.SmoothDamp(GetFloat(name), value, ref velocity, dampTime, Mathf.Infinity, deltaTime);
			m_floatVelocities[name] = velocity;
		}

		public float GetFloat(string name)
		{
			float f;
			return m_floats.TryGetValue(name, out f) ? f : 0f;
		}

		public void SetInteger(string name, int value) { m_ints[name] = value; }

		public int GetInteger(string name)
		{
			int i;
			return m_ints.TryGetValue(name, out i) ? i : 0;
		}

		public void SetBool(string name, bool value) { m_bools[name] = value; }

		public bool GetBool(string name)
		{
			bool b;
			return m_bools.TryGetValue(name, out b) && b;
		}

		public void SetLayerWeight(int layerIndex, float weight) { }

		LayerState Layer(int layer)
		{
			if (layer < 0) layer = 0;
			LayerState s;
			if (!m_layers.TryGetValue(layer, out s)) m_layers[layer] = s = new LayerState();
			if (layer == 0 && s.name == "" && Controller != null) s.name = Controller.DefaultState;
			return s;
		}

		public void Play(string stateName) { Play(stateName, -1, float.NegativeInfinity); }
		public void Play(string stateName, int layer) { Play(stateName, layer, float.NegativeInfinity); }

		// Enters the state at normalizedTime; without one, a state that is already current goes on.
		public void Play(string stateName, int layer, float normalizedTime)
		{
			LayerState s = Layer(layer);
			if (float.IsNegativeInfinity(normalizedTime))
			{
				if (s.name == stateName) return;
				normalizedTime = 0f;
			}
			s.name = stateName ?? "";
			s.time = normalizedTime;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			LayerState s = Layer(layerIndex);
			return new AnimatorStateInfo(s.name, s.time);
		}

		static void UpdateAll(bool fixedStep, float fixedDt)
		{
			s_animators.RemoveAll(a => a.m_destroyed);
			foreach (Animator a in s_animators.ToArray())
			{
				if (a.m_destroyed || a.m_gameObject == null || a.m_gameObject.m_isAsset || !a.m_live) continue;
				bool physics = a.updateMode == AnimatorUpdateMode.AnimatePhysics;
				if (physics != fixedStep) continue;
				float dt = fixedStep ? fixedDt : a.updateMode == AnimatorUpdateMode.UnscaledTime ? Engine.unscaledDeltaTime : Engine.deltaTime;
				a.Advance(dt * a.speed);
			}
		}

		void Advance(float dt)
		{
			AnimatorController controller = Controller;
			LayerState layer0 = Layer(0);
			float before = layer0.time;
			foreach (LayerState s in m_layers.Values)
			{
				AnimatorState data = s == layer0 && controller != null ? controller.State(s.name) : null;
				s.time += data != null && data.length > 0f ? dt / data.length : dt;
			}
			if (runtimeAnimatorController == null) return;
			if (controller != null) FireEvents(controller.State(layer0.name), before, layer0.time);
			if (controller != null) Transit(controller, layer0);
			RootMotion(controller != null ? controller.State(layer0.name) : null, dt);
			foreach (Component c in m_gameObject.m_components.ToArray())
			{
				var mb = c as MonoBehaviour;
				if (mb != null && mb.m_live && mb.m_started && !mb.m_destroyed) Engine.CallMessage(mb, "OnAnimatorMove");
			}
		}
		// The events of the state's clip whose time the state has just passed call their function
		// on the scripts beside the animator.
		void FireEvents(AnimatorState state, float before, float after)
		{
			if (state == null) return;
			foreach (AnimationEvent e in state.events)
			{
				float at = state.length > 0f ? e.time / state.length : e.time;
				if (at <= before || at > after) continue;
				foreach (Component c in m_gameObject.m_components.ToArray())
				{
					var mb = c as MonoBehaviour;
					if (mb != null && mb.m_live && !mb.m_destroyed) Engine.CallMessage(mb, e.functionName);
				}
			}
		}

		void Transit(AnimatorController controller, LayerState layer)
		{
			foreach (AnimatorStateTransition t in controller.transitions)
			{
				if (t.from == "" ? layer.name == t.to : layer.name != t.from) continue;
				if (t.exitTime > 0f && layer.time < t.exitTime) continue;
				bool holds = true;
				foreach (AnimatorCondition c in t.conditions) holds &= Holds(c);
				if (!holds) continue;
				layer.name = t.to;
				layer.time = 0f;
				return;
			}
		}

		bool Holds(AnimatorCondition c)
		{
			float value = m_floats.ContainsKey(c.parameter) ? GetFloat(c.parameter) : GetInteger(c.parameter);
			switch (c.mode)
			{
				case AnimatorConditionMode.If: return GetBool(c.parameter);
				case AnimatorConditionMode.IfNot: return !GetBool(c.parameter);
				case AnimatorConditionMode.Greater: return value > c.threshold;
				case AnimatorConditionMode.Less: return value < c.threshold;
				case AnimatorConditionMode.Equals: return value == c.threshold;
				case AnimatorConditionMode.NotEqual: return value != c.threshold;
			}
			return false;
		}

		// The motion of the state over dt seconds of its playing, in the animator's own frame.
		void RootMotion(AnimatorState state, float dt)
		{
			if (state == null)
			{
				m_deltaPosition = m_velocity = Vector3.zero;
				m_deltaRotation = Quaternion.identity;
				return;
			}
			float forward = string.IsNullOrEmpty(state.forwardParameter) ? 0f : AnimatorController.ForwardSpeed(state, GetFloat(state.forwardParameter));
			float side = string.IsNullOrEmpty(state.strafeParameter) ? 0f : GetFloat(state.strafeParameter) * state.strafeSpeed;
			float turn = string.IsNullOrEmpty(state.turnParameter) ? 0f : GetFloat(state.turnParameter) * state.turnSpeed;
			float clock = speed != 0f ? dt / speed : 0f;
			m_deltaPosition = transform.rotation * new Vector3(side, 0f, forward) * dt;
			m_deltaRotation = Quaternion.Euler(0f, turn * dt, 0f);
			m_velocity = clock > 0f ? m_deltaPosition / clock : Vector3.zero;
		}
	}
}
