using UnityEngine;

/// <summary>
/// Colour helpers. The class is global because most callers import no namespace.
/// </summary>
public static class ColorExtensions
{
	/// <summary>
	/// The colour as six hex digits, red, green and blue (no '#' and no alpha), as rich text's
	/// color tag takes it after the '#'.
	/// </summary>
	public static string GetHex(this Color color)
	{
		return ToByte(color.r).ToString("X2") + ToByte(color.g).ToString("X2") + ToByte(color.b).ToString("X2");
	}

	/// <summary>
	/// A copy of the colour with its alpha replaced.
	/// </summary>
	public static Color SetAlpha(this Color color, float alpha)
	{
		color.a = alpha;
		return color;
	}

	/// <summary>
	/// Hue, saturation and value, each 0..1, as x, y and z.
	/// </summary>
	public static Vector3 GetHSV(this Color color)
	{
		float h;
		float s;
		float v;
		Color.RGBToHSV(color, out h, out s, out v);
		return new Vector3(h, s, v);
	}

	/// <summary>
	/// A copy of the colour with its saturation multiplied by the factor (clamped to 0..1); hue,
	/// value and alpha are kept. ModSaturation(0.5f) gives a paler colour.
	/// </summary>
	public static Color ModSaturation(this Color color, float factor)
	{
		Vector3 hsv = color.GetHSV();
		return FromHSV(hsv.x, Mathf.Clamp01(hsv.y * factor), hsv.z, color.a);
	}

	/// <summary>
	/// A copy of the colour with its value (brightness) multiplied by the factor (clamped to
	/// 0..1); hue, saturation and alpha are kept. ModValue(0.5f) gives a darker colour.
	/// </summary>
	public static Color ModValue(this Color color, float factor)
	{
		Vector3 hsv = color.GetHSV();
		return FromHSV(hsv.x, hsv.y, Mathf.Clamp01(hsv.z * factor), color.a);
	}

	private static Color FromHSV(float h, float s, float v, float alpha)
	{
		Color result = Color.HSVToRGB(h, s, v);
		result.a = alpha;
		return result;
	}

	private static int ToByte(float channel)
	{
		return Mathf.RoundToInt(Mathf.Clamp01(channel) * 255f);
	}
}
