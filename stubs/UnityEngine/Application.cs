// Stand-in for the Unity engine: Application. The data paths come from the environment variable
// GAME_DATA_PATH (default: data/ under the working directory); Quit ends the host's loop;
// CaptureScreenshot writes a blank one-pixel PNG, as nothing is drawn.
using System;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		WindowsEditor = 7,
		LinuxPlayer = 13,
		LinuxEditor = 16
	}

	public sealed class Application
	{
		public static bool isPlaying { get { return true; } }
		public static bool isEditor { get { return false; } }
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		public static int targetFrameRate { get; set; } = -1;

		public static string dataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
				if (string.IsNullOrEmpty(path)) path = Path.Combine(Directory.GetCurrentDirectory(), "data");
				return Path.GetFullPath(path);
			}
		}

		public static string persistentDataPath
		{
			get
			{
				string path = dataPath;
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static void Quit() { Engine.Quit(); }

		// A relative file name is taken from the game's folder, the data path (where a player
		// build keeps its files).
		public static void CaptureScreenshot(string filename) { CaptureScreenshot(filename, 0); }
		public static void CaptureScreenshot(string filename, int superSize) { BlankPng.Write(Path.Combine(persistentDataPath, filename), 1, 1, new Color32(0, 0, 0, 255)); }
	}
}
