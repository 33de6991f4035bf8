// The engine stand-in's own API, for host/ and tests only: what Unity's player does outside the
// scripts (the scene table, the frame loop, the player's input).
using System;

namespace UnityEngine
{
	public static class StandIn
	{
		public const float FrameTime = 1f / 60f;

		// Forgets every object, scene, timer and input, and sets time back to zero.
		public static void Reset()
		{
			Engine.Reset();
			StandInInput.Reset();
		}

		public static void RegisterScene(string name, Action build) { SceneManagement.SceneData.Table[name] = build; }

		// Runs one frame of dt seconds.
		public static void Step(float dt) { Engine.Step(dt); }

		// Runs frames at 60 per second for the given game time.
		public static void Run(float seconds)
		{
			int frames = Mathf.Max(1, Mathf.RoundToInt(seconds / FrameTime));
			for (int i = 0; i < frames && !Engine.QuitRequested; i++) Engine.Step(FrameTime);
		}

		public static bool QuitRequested { get { return Engine.QuitRequested; } }

		public static void SetKey(KeyCode key, bool down) { StandInInput.Set(StandInInput.Key(key), down); }
		public static void SetMouseButton(int button, bool down) { StandInInput.Set(StandInInput.Mouse(button), down); }

		// A named button: an Input button or a Rewired action.
		public static void SetButton(string name, bool down) { StandInInput.Set(name, down); }

		// A named axis: an Input axis or a Rewired action.
		public static void SetAxis(string name, float value) { StandInInput.Axes[name] = value; }
	}
}
