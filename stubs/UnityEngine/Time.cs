// Stand-in for the Unity engine: Time. It advances only when the loop steps (StandIn.Step).
namespace UnityEngine
{
	public sealed class Time
	{
		public static float time { get { return Engine.inFixedStep ? Engine.fixedTime : Engine.time; } }
		public static float deltaTime { get { return Engine.inFixedStep ? Engine.fixedDeltaTime : Engine.deltaTime; } }
		/// <summary>
		/// In this stub it gives plain deltaTime, unlike Unity, which smooths it over recent
		/// frames.
		/// </summary>
		public static float smoothDeltaTime { get { return deltaTime; } }
		public static float unscaledTime { get { return Engine.unscaledTime; } }
		public static float unscaledDeltaTime { get { return Engine.unscaledDeltaTime; } }
		public static float fixedTime { get { return Engine.fixedTime; } }
		public static int frameCount { get { return Engine.frameCount; } }

		public static float fixedDeltaTime
		{
			get { return Engine.fixedDeltaTime; }
			set { Engine.fixedDeltaTime = value > 0.0001f ? value : 0.0001f; }
		}

		public static float timeScale
		{
			get { return Engine.timeScale; }
			set { Engine.timeScale = value < 0f ? 0f : value; }
		}
	}
}
