using System.Collections.Generic;
using OsirisNewDawn.Core;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Pop-up grid of colour swatches; each immediate child Image is one swatch.
/// </summary>
public class UIColorSwatchGrid : MonoBehaviour
{
	public ColorType colorType;
	public AvatarFaction faction;

	public bool requiresCaller = false;
	private UIColorSwatchButton activeCaller;

	private List<Image> m_swatches;

	void Start()
	{
		m_swatches = transform.GetImmediateChildrenComponents<Image>();

		// Grids that need a caller start hidden and wait for Activate.
		if(requiresCaller)
			Deactivate();
		else
			SetupDesignColors();
	}

	/// <summary>
	/// Activate a swatch panel, it's location, and color setup
	/// </summary>
	/// <param name="caller">The caller UIColorSwatchButton</param>
	public void Activate(UIColorSwatchButton caller)
	{
		// Clicking the same button again toggles the grid closed.
		if (activeCaller != null && activeCaller == caller) Deactivate();
		else
		{
			activeCaller = caller;

			gameObject.SetActive(true);
			GetComponent<RectTransform>().anchorMin = activeCaller.GetComponent<RectTransform>().anchorMin;
			GetComponent<RectTransform>().anchorMax = activeCaller.GetComponent<RectTransform>().anchorMax;
			// Snaps the grid to the caller's anchors and lower-left offset.
			GetComponent<RectTransform>().anchoredPosition = activeCaller.GetComponent<RectTransform>().offsetMin;

			if (activeCaller.useProceduralSwatch)
			{
				SetupProceduralColors();
			}
			else
			{
				// Design colours are taken from the caller, so later refreshes use its slot and
				// faction.
				colorType = activeCaller.colorType;
				faction = activeCaller.faction;
				SetupDesignColors();
			}
		}
	}

	/// <summary>
	/// Set swatch colors for a design swatch panel
	/// </summary>
	private void SetupDesignColors()
	{
        for (int i = 0; i < m_swatches.Count; i++ )
            m_swatches[i].color = AvatarColors.Get(colorType, faction, i);
	}

	private void SetupProceduralColors()
	{
		float h, s, v;
		Color.RGBToHSV(activeCaller.baseColor, out h, out s, out v);

        for (int i = 0; i < m_swatches.Count; i++)
        {
			float vMod;

			// Rows of six: row 0 at full value, row 1 at 0.7, row 2 at 0.4; later rows fall back
			// to full value.
			if (i/6 == 2)
				vMod = 0.4f;
			else if (i/6 == 1)
				vMod = 0.7f;
			else
				vMod = 1.0f;

			// Hue shifts by 1/36 per column, e.g. column 3 adds about 0.083.
			m_swatches[i].color = Color.HSVToRGB(h + 0.027777778f * (i % 6), s, v * vMod);
        }
    }

	/// <summary>
	/// Deactivate the swatch grid, remove the caller
	/// </summary>
	public void Deactivate()
	{
		activeCaller = null;
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Set the color values on the calling swatch and the customizable object the caller references
	/// </summary>
    /// <param name="i">The color getting set</param>
	public void SetColor(int i)
	{
		// Needs an active caller; grids shown without Activate throw here.
		activeCaller.SetColor(i, m_swatches[i].color);
		Deactivate();
	}
}
