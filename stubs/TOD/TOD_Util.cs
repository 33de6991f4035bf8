// Stand-in for the sky and day-cycle plugin (TOD_*): TOD_Util, its colour helpers.
using UnityEngine;

public static class TOD_Util
{
	// Moves the colour away from (saturation > 1) or towards (< 1) its grey of equal luminance;
	// alpha is kept.
	public static Color ChangeSaturation(Color color, float saturation)
	{
		float grey = color.r * 0.2126f + color.g * 0.7152f + color.b * 0.0722f;
		return new Color(
			grey + (color.r - grey) * saturation,
			grey + (color.g - grey) * saturation,
			grey + (color.b - grey) * saturation,
			color.a);
	}
}
