// Stand-in for the Unity engine: Canvas, the root of a UI; it keeps the camera it is shown through
// and its scale factor.
namespace UnityEngine
{
	public sealed class Canvas : Behaviour
	{
		public Camera worldCamera { get; set; }
		public float scaleFactor { get; set; } = 1f;
	}
}
