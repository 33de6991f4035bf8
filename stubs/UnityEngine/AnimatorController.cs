// Stand-in for the Unity engine: the animator controller asset that the editor builds
// (UnityEditor.Animations.AnimatorController), as a resource: the states of its base layer, each
// with the length of its clip and the root motion its clips carry, and the transitions between
// the states with their conditions on the animator's parameters. The first state is the default.
// A state's root motion follows the parameters its blend tree is driven by: forward speed
// (metres a second) by a forward parameter through points of (parameter value, speed) with
// straight lines between them, as a 1D blend tree of clips does; sideways speed and turn rate
// (degrees a second) in proportion to their parameters. A state's events are its clip's.
using System;

namespace UnityEditor.Animations
{
	public enum AnimatorConditionMode
	{
		If = 1,
		IfNot = 2,
		Greater = 3,
		Less = 4,
		Equals = 6,
		NotEqual = 7
	}

	[Serializable]
	public class AnimatorCondition
	{
		public AnimatorConditionMode mode;
		public string parameter;
		public float threshold;
	}

	[Serializable]
	public class AnimatorState
	{
		public string name;
		public float length = 1f;
		public string forwardParameter;
		public UnityEngine.Vector2[] forwardSpeeds = new UnityEngine.Vector2[0];
		public string strafeParameter;
		public float strafeSpeed;
		public string turnParameter;
		public float turnSpeed;
		public UnityEngine.AnimationEvent[] events = new UnityEngine.AnimationEvent[0];
	}

	// From a state (an empty "from" is any state but the destination) to another, once the
	// source has played exitTime of its length (0: at once) and every condition holds.
	[Serializable]
	public class AnimatorStateTransition
	{
		public string from = "";
		public string to;
		public float exitTime;
		public AnimatorCondition[] conditions = new AnimatorCondition[0];
	}

	public class AnimatorController : UnityEngine.RuntimeAnimatorController
	{
		public AnimatorState[] states = new AnimatorState[0];
		public AnimatorStateTransition[] transitions = new AnimatorStateTransition[0];

		internal AnimatorState State(string name)
		{
			foreach (AnimatorState s in states)
				if (s.name == name) return s;
			return null;
		}

		internal string DefaultState { get { return states.Length > 0 ? states[0].name : ""; } }

		// Metres a second forward at the forward parameter's value.
		internal static float ForwardSpeed(AnimatorState s, float value)
		{
			UnityEngine.Vector2[] p = s.forwardSpeeds;
			if (p.Length == 0) return 0f;
			if (value <= p[0].x) return p[0].y;
			for (int i = 1; i < p.Length; i++)
			{
				if (value <= p[i].x)
					return UnityEngine.Mathf.Lerp(p[i - 1].y, p[i].y, (value - p[i - 1].x) / (p[i].x - p[i - 1].x));
			}
			return p[p.Length - 1].y;
		}
	}
}
