// Stand-in for the Unity engine: Sprite; no pixels are drawn.
namespace UnityEngine
{
	public sealed class Sprite : Object
	{
	}
}
