// Stand-in for the Unity engine: TextMesh, text drawn in the world. Nothing is drawn; the text is
// kept and given back.
namespace UnityEngine
{
	public sealed class TextMesh : Component
	{
		public string text { get; set; } = "";
	}
}
