// Stand-in for the Unity engine: Animator, AnimatorStateInfo, AnimatorUpdateMode,
// RuntimeAnimatorController, Motion and AnimationClip. No pose is computed and there is no root
// motion (velocity and deltaPosition are zero, deltaRotation identity); parameters keep the
// values set on them, Play records each layer's current state, and a state's normalizedTime
// advances with the animator's time (speed times the update mode's clock), one unit a second.
// A controller's states are entered by their parameter and fire their clips' events.
// While the animator has a controller, the scripts beside it get OnAnimatorMove each update.
using System.Collections.Generic;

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

	// The controller asset. Its states (written in the asset's JSON) are what the stand-in knows of
	// the state machine: a state is entered when its int (or bool, as 0/1) parameter holds its
	// value, and its clip's events call their function on the animator's scripts when the state's
	// time passes theirs.
	public class RuntimeAnimatorController : Object
	{
		public AnimatorControllerState[] states = new AnimatorControllerState[0];
	}

	[System.Serializable]
	public class AnimatorControllerState
	{
		public string name;
		public string parameter;
		public int value;
		public AnimationEvent[] events = new AnimationEvent[0];
	}

	[System.Serializable]
	public class AnimationEvent
	{
		public float time;
		public string functionName;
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
		readonly Dictionary<int, float> m_layerWeights = new Dictionary<int, float>();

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

		public Vector3 velocity { get { return Vector3.zero; } }
		public Vector3 deltaPosition { get { return Vector3.zero; } }
		public Quaternion deltaRotation { get { return Quaternion.identity; } }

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

		// A trigger stays set until a transition uses it; there is no state machine here to use it.
		public void SetTrigger(string name) { m_bools[name] = true; }
		public void ResetTrigger(string name) { m_bools[name] = false; }

		public void SetLayerWeight(int layerIndex, float weight) { m_layerWeights[layerIndex] = weight; }

		// The base layer always counts fully; other layers start at zero.
		public float GetLayerWeight(int layerIndex)
		{
			float w;
			if (m_layerWeights.TryGetValue(layerIndex, out w)) return w;
			return layerIndex == 0 ? 1f : 0f;
		}

		LayerState Layer(int layer)
		{
			if (layer < 0) layer = 0;
			LayerState s;
			if (!m_layers.TryGetValue(layer, out s)) m_layers[layer] = s = new LayerState();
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
			foreach (LayerState s in m_layers.Values) s.time += dt;
			if (runtimeAnimatorController == null) return;
			RunStates(dt);
			foreach (Component c in m_gameObject.m_components.ToArray())
			{
				var mb = c as MonoBehaviour;
				if (mb != null && mb.m_live && mb.m_started && !mb.m_destroyed) Engine.CallMessage(mb, "OnAnimatorMove");
			}
		}

		// The base layer enters the first state whose condition holds, then fires the events that
		// the state's time has just passed.
		void RunStates(float dt)
		{
			LayerState layer = Layer(0);
			foreach (AnimatorControllerState state in runtimeAnimatorController.states)
			{
				int current = m_ints.ContainsKey(state.parameter) ? GetInteger(state.parameter) : (GetBool(state.parameter) ? 1 : 0);
				if (current != state.value) continue;
				if (layer.name != state.name) Play(state.name, 0, 0f);
				foreach (AnimationEvent e in state.events)
				{
					if (e.time > layer.time - dt && e.time <= layer.time)
						foreach (Component c in m_gameObject.m_components.ToArray())
						{
							var mb = c as MonoBehaviour;
							if (mb != null && mb.m_live && !mb.m_destroyed) Engine.CallMessage(mb, e.functionName);
						}
				}
				return;
			}
		}
	}
}
