// Stand-in for the Unity engine: Input. Keys, mouse buttons, named buttons and axes read a state
// that the host's commands or a test set through StandIn; a press or release is seen by
// GetKeyDown/GetKeyUp in the one frame after it was set.
using System.Collections.Generic;

namespace UnityEngine
{
	internal static class StandInInput
	{
		internal class Control
		{
			public bool held;
			public int downFrame = -1;
			public int upFrame = -1;
		}

		internal static readonly Dictionary<string, Control> Controls = new Dictionary<string, Control>();
		internal static readonly Dictionary<string, float> Axes = new Dictionary<string, float>();
		internal static Vector3 MousePosition;

		internal static void Reset()
		{
			Controls.Clear();
			Axes.Clear();
			MousePosition = Vector3.zero;
		}

		internal static void Set(string name, bool down)
		{
			Control c;
			if (!Controls.TryGetValue(name, out c)) Controls[name] = c = new Control();
			if (c.held == down) return;
			c.held = down;
			if (down) c.downFrame = Engine.frameCount + 1;
			else c.upFrame = Engine.frameCount + 1;
		}

		static Control Get(string name)
		{
			Control c;
			return Controls.TryGetValue(name, out c) ? c : null;
		}

		internal static bool Held(string name) { var c = Get(name); return c != null && c.held; }
		internal static bool Down(string name) { var c = Get(name); return c != null && c.downFrame == Engine.frameCount; }
		internal static bool Up(string name) { var c = Get(name); return c != null && c.upFrame == Engine.frameCount; }

		internal static float Axis(string name)
		{
			float v;
			return Axes.TryGetValue(name, out v) ? v : 0f;
		}

		internal static string Key(KeyCode key) { return "key:" + key; }
		internal static string Mouse(int button) { return "mouse:" + button; }
	}

	public sealed class Input
	{
		public static Vector3 mousePosition { get { return StandInInput.MousePosition; } }

		public static bool GetKey(KeyCode key) { return StandInInput.Held(StandInInput.Key(key)); }
		public static bool GetKeyDown(KeyCode key) { return StandInInput.Down(StandInInput.Key(key)); }
		public static bool GetKeyUp(KeyCode key) { return StandInInput.Up(StandInInput.Key(key)); }
		public static bool GetKey(string name) { return GetKey(KeyFromName(name)); }
		public static bool GetKeyDown(string name) { return GetKeyDown(KeyFromName(name)); }
		public static bool GetKeyUp(string name) { return GetKeyUp(KeyFromName(name)); }
		public static bool GetMouseButton(int button) { return StandInInput.Held(StandInInput.Mouse(button)); }
		public static bool GetMouseButtonDown(int button) { return StandInInput.Down(StandInInput.Mouse(button)); }
		public static bool GetMouseButtonUp(int button) { return StandInInput.Up(StandInInput.Mouse(button)); }
		/// <summary>
		/// An unknown button or axis name reads as released or 0 here, while Unity throws an
		/// ArgumentException.
		/// </summary>
		public static bool GetButton(string buttonName) { return StandInInput.Held(buttonName); }
		public static bool GetButtonDown(string buttonName) { return StandInInput.Down(buttonName); }
		public static bool GetButtonUp(string buttonName) { return StandInInput.Up(buttonName); }
		/// <summary>
		/// The stored value is returned as set, without the sensitivity and gravity smoothing Unity
		/// applies to axes.
		/// </summary>
		public static float GetAxis(string axisName) { return StandInInput.Axis(axisName); }
		public static float GetAxisRaw(string axisName) { float v = StandInInput.Axis(axisName); return v > 0f ? 1f : v < 0f ? -1f : 0f; }

		static KeyCode KeyFromName(string name)
		{
			KeyCode key;
			if (name.Length == 1 && char.IsLetter(name[0])) name = name.ToUpperInvariant();
			// An unknown key name gives KeyCode.None, so it reads as not pressed, while Unity
			// throws an ArgumentException.
			return System.Enum.TryParse(name.Replace(" ", ""), true, out key) ? key : KeyCode.None;
		}
	}
}
