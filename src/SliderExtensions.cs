using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Slider helpers that change the colour of the slider's normal (not highlighted, pressed or
/// disabled) state in its ColorBlock.
/// </summary>
public static class SliderExtensions
{
	public static void SetNormalAlpha(this Slider slider, float alpha)
	{
		ColorBlock colors = slider.colors;
		Color normal = colors.normalColor;
		normal.a = alpha;
		colors.normalColor = normal;
		slider.colors = colors;
	}

	/// <summary>
	/// Sets the normal colour to the colour with the given alpha in place of its own.
	/// </summary>
	public static void SetNormalColor(this Slider slider, Color color, float alpha)
	{
		color.a = alpha;
		slider.SetNormalSliderColor(color);
	}

	public static void SetNormalSliderColor(this Slider slider, Color color)
	{
		ColorBlock colors = slider.colors;
		colors.normalColor = color;
		slider.colors = colors;
	}
}
