using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Image helpers.
/// </summary>
public static class ImageExtensions
{
	/// <summary>
	/// Shows the sprite on the image; with no sprite the image is switched off, since an image
	/// without a sprite draws a plain rectangle.
	/// </summary>
	public static void SetSprite(this Image image, Sprite sprite)
	{
		image.sprite = sprite;
		image.enabled = sprite != null;
	}
}
