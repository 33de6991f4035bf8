using UnityEngine;

/// <summary>
/// The design palettes: for each faction and colour slot a row of six colours that swatch index
/// picks from. An index past the row wraps around it, and a negative index reads as 0, so every
/// swatch of a grid gets a colour.
/// </summary>
public static class AvatarColors
{
	// U.N.E.: clean whites, greys and blues with safety colours for details.
	static readonly Color[] m_unePrimary =
	{
		Rgb(235, 235, 230), Rgb(170, 175, 180), Rgb(65, 145, 210), Rgb(30, 50, 95), Rgb(95, 110, 125), Rgb(200, 185, 150)
	};
	static readonly Color[] m_uneSecondary =
	{
		Rgb(70, 72, 75), Rgb(40, 42, 45), Rgb(70, 100, 135), Rgb(150, 190, 225), Rgb(95, 100, 70), Rgb(20, 20, 22)
	};
	static readonly Color[] m_uneDetail =
	{
		Rgb(240, 120, 30), Rgb(245, 205, 40), Rgb(200, 40, 40), Rgb(40, 200, 220), Rgb(250, 250, 250), Rgb(140, 210, 60)
	};
	static readonly Color[] m_uneGlow =
	{
		Rgb(60, 220, 255), Rgb(50, 110, 255), Rgb(235, 245, 255), Rgb(70, 255, 140), Rgb(255, 190, 60), Rgb(170, 90, 255)
	};

	// Outlanders: rust, leather and gunmetal with brass and blood details.
	static readonly Color[] m_outlanderPrimary =
	{
		Rgb(150, 75, 40), Rgb(110, 75, 50), Rgb(175, 160, 115), Rgb(120, 30, 30), Rgb(75, 80, 85), Rgb(220, 210, 185)
	};
	static readonly Color[] m_outlanderSecondary =
	{
		Rgb(25, 22, 20), Rgb(65, 45, 30), Rgb(85, 90, 50), Rgb(50, 50, 52), Rgb(85, 25, 30), Rgb(170, 140, 100)
	};
	static readonly Color[] m_outlanderDetail =
	{
		Rgb(180, 150, 70), Rgb(185, 105, 60), Rgb(225, 215, 190), Rgb(150, 15, 20), Rgb(40, 140, 130), Rgb(230, 190, 40)
	};
	static readonly Color[] m_outlanderGlow =
	{
		Rgb(255, 50, 30), Rgb(255, 130, 20), Rgb(255, 200, 60), Rgb(255, 40, 180), Rgb(150, 255, 40), Rgb(140, 40, 255)
	};

	public static Color Get(ColorType colorType, AvatarFaction faction, int id)
	{
		Color[] palette = GetPalette(colorType, faction);
		if (id < 0)
		{
			id = 0;
		}
		return palette[id % palette.Length];
	}

	public static Color GetPrimary(AvatarFaction faction, int id)
	{
		return Get(ColorType.Primary, faction, id);
	}

	public static Color GetSecondary(AvatarFaction faction, int id)
	{
		return Get(ColorType.Secondary, faction, id);
	}

	public static Color GetDetail(AvatarFaction faction, int id)
	{
		return Get(ColorType.Detail, faction, id);
	}

	static Color[] GetPalette(ColorType colorType, AvatarFaction faction)
	{
		bool outlander = faction == AvatarFaction.OUTLANDER;
		switch (colorType)
		{
			case ColorType.Secondary:
				return outlander ? m_outlanderSecondary : m_uneSecondary;
			case ColorType.Detail:
				return outlander ? m_outlanderDetail : m_uneDetail;
			case ColorType.GLOW:
				return outlander ? m_outlanderGlow : m_uneGlow;
			default:
				return outlander ? m_outlanderPrimary : m_unePrimary;
		}
	}

	static Color Rgb(int r, int g, int b)
	{
		return new Color(r / 255f, g / 255f, b / 255f, 1f);
	}
}
