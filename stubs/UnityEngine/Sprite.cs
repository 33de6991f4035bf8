// Stand-in for the Unity engine: Sprite, a rectangle of a texture; no pixels are drawn.
namespace UnityEngine
{
	public sealed class Sprite : Object
	{
		public Texture2D texture { get; private set; }

		// The part of the texture, in pixels.
		public Rect rect { get; private set; }

		// The pivot in pixels from the rect's bottom left corner.
		public Vector2 pivot { get; private set; }

		// pivot is given relative to the rect: (0.5, 0.5) is its centre.
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			if (texture == null) return null;
			var sprite = new Sprite();
			sprite.texture = texture;
			sprite.rect = rect;
			sprite.pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
			return sprite;
		}
	}
}
