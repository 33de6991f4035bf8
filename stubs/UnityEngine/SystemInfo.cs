// Stand-in for the Unity engine: SystemInfo. The stand-in's graphics device takes image effects
// (they draw nothing here).
namespace UnityEngine
{
	public static class SystemInfo
	{
		public static bool supportsImageEffects { get { return true; } }
	}
}
