// Stand-in for the Unity engine: Screen and Resolution. The stand-in's display is a 1920x1080
// monitor at 60 Hz; SetResolution changes the size that Screen and the cameras report.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }
		public int refreshRate { get; set; }

		public override string ToString() { return width + " x " + height + " @ " + refreshRate + "Hz"; }
	}

	public static class Screen
	{
		const int DisplayWidth = 1920, DisplayHeight = 1080, DisplayRate = 60;

		// The usual modes, the ones the display is large enough for.
		static readonly int[,] Modes = { { 800, 600 }, { 1024, 768 }, { 1280, 720 }, { 1280, 1024 }, { 1366, 768 }, { 1600, 900 }, { 1680, 1050 }, { 1920, 1080 }, { 2560, 1440 }, { 3840, 2160 } };

		static int s_width = DisplayWidth, s_height = DisplayHeight;
		static bool s_fullScreen = true;

		static Screen()
		{
			Engine.ResetHooks.Add(() =>
			{
				s_width = DisplayWidth;
				s_height = DisplayHeight;
				s_fullScreen = true;
			});
		}

		public static int width { get { return s_width; } }
		public static int height { get { return s_height; } }

		public static bool fullScreen
		{
			get { return s_fullScreen; }
			set { s_fullScreen = value; }
		}

		// The supported modes, smallest first.
		public static Resolution[] resolutions
		{
			get
			{
				var list = new List<Resolution>();
				for (int i = 0; i < Modes.GetLength(0); i++)
					if (Modes[i, 0] <= DisplayWidth && Modes[i, 1] <= DisplayHeight)
						list.Add(new Resolution { width = Modes[i, 0], height = Modes[i, 1], refreshRate = DisplayRate });
				return list.ToArray();
			}
		}

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			if (width <= 0 || height <= 0) return;
			s_width = width;
			s_height = height;
			s_fullScreen = fullscreen;
		}
	}
}
