// Stand-in for the Unity engine: VRSettings and InputTracking. No headset is ever loaded here, so
// VR is off and there is no tracking to recenter.
namespace UnityEngine.VR
{
	public static class VRSettings
	{
		public static bool enabled { get { return false; } }
	}

	public static class InputTracking
	{
		public static void Recenter() { }
	}
}
