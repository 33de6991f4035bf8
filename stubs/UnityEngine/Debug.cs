// Stand-in for the Unity engine: Debug. Each log call writes one line to standard output;
// the drawing calls draw nothing.
using System;

namespace UnityEngine
{
	public sealed class Debug
	{
		/// <summary>
		/// Fixed at true in this stub; Unity gives false in a player built without the development
		/// option.
		/// </summary>
		public static bool isDebugBuild { get { return true; } }

		static void Write(string prefix, object message)
		{
			Console.Out.WriteLine(prefix + (message == null ? "Null" : message.ToString()));
		}

		public static void Log(object message) { Write("", message); }
		public static void Log(object message, Object context) { Write("", message); }
		public static void LogWarning(object message) { Write("Warning: ", message); }
		public static void LogWarning(object message, Object context) { Write("Warning: ", message); }
		public static void LogError(object message) { Write("Error: ", message); }
		public static void LogError(object message, Object context) { Write("Error: ", message); }

		public static void LogException(Exception exception)
		{
			// Only the first stack-trace line is kept; Unity logs the whole trace.
			string where = exception.StackTrace == null ? "" : exception.StackTrace.Split('\n')[0].Trim();
			Write("Exception: ", exception.GetType().Name + ": " + exception.Message + (where.Length > 0 ? " " + where : ""));
		}

		public static void LogException(Exception exception, Object context) { LogException(exception); }

		// UnityEngine.Debug has no print; God.cs calls it as if it had, so it logs like Log.
		public static void print(object message) { Write("", message); }

		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest) { }
		public static void DrawRay(Vector3 start, Vector3 dir) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration, bool depthTest) { }
		/// <summary>
		/// Does nothing here; Unity pauses the editor.
		/// </summary>
		public static void Break() { }
	}
}
