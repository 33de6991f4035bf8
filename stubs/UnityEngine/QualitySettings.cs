// Stand-in for the Unity engine: QualitySettings. Six levels as in a new project; the values are
// kept and given back (nothing is drawn, so they change nothing else).
namespace UnityEngine
{
	public static class QualitySettings
	{
		const int LevelCount = 6;
		const int DefaultLevel = LevelCount - 1;

		static int s_level = DefaultLevel;
		static float s_shadowDistance = 150f;
		static int s_masterTextureLimit;

		static QualitySettings()
		{
			Engine.ResetHooks.Add(() =>
			{
				s_level = DefaultLevel;
				s_shadowDistance = 150f;
				s_masterTextureLimit = 0;
			});
		}

		public static int GetQualityLevel() { return s_level; }

		public static void SetQualityLevel(int index) { SetQualityLevel(index, true); }

		public static void SetQualityLevel(int index, bool applyExpensiveChanges)
		{
			s_level = Mathf.Clamp(index, 0, LevelCount - 1);
		}

		public static float shadowDistance
		{
			get { return s_shadowDistance; }
			set { s_shadowDistance = Mathf.Max(0f, value); }
		}

		// Mipmap levels dropped from every texture: 0 full size, 1 half, 2 quarter...
		public static int masterTextureLimit
		{
			get { return s_masterTextureLimit; }
			set { s_masterTextureLimit = Mathf.Max(0, value); }
		}
	}
}
