// Stand-in for the Unity engine: RectTransform, the transform of UI objects; its layout values are
// kept as set.
namespace UnityEngine
{
	public sealed class RectTransform : Transform
	{
		public Vector2 anchoredPosition { get; set; }
		public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);
		public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 offsetMin { get; set; }

		public Vector3 anchoredPosition3D
		{
			get { return new Vector3(anchoredPosition.x, anchoredPosition.y, localPosition.z); }
			set { anchoredPosition = new Vector2(value.x, value.y); localPosition = new Vector3(localPosition.x, localPosition.y, value.z); }
		}
	}
}
