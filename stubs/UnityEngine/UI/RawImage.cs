// Stand-in for the Unity engine: UI RawImage, a graphic that shows a texture; it keeps its colour.
namespace UnityEngine.UI
{
	public class RawImage : MaskableGraphic
	{
	}
}
