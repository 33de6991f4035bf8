using UnityEngine;
using UnityEngine.UI;

// The graphic extensions of the game's own helper library. The namespace below is the one that
// SplashScreen imports; the other callers of SetAlpha import nothing, so the class itself is global.
namespace Sylania.Extensions.Graphic
{
}

public static class GraphicExtensions
{
	// Sets the alpha of the graphic's colour, leaving its red, green and blue.
	public static void SetAlpha(this Graphic graphic, float alpha)
	{
		Color c = graphic.color;
		c.a = alpha;
		graphic.color = c;
	}
}
