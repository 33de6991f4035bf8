using UnityEngine;

/// <summary>
/// Tells the HUD which of its layouts fits the screen: screenSizeIndex is the index of the entry
/// in screenSizes whose aspect ratio is nearest to the screen's (0, the first, for widescreen by
/// default). It is worked out again whenever the resolution changes.
/// </summary>
public class CanvasScalerFitter : MonoBehaviour
{
	/// <summary>
	/// The layouts' reference sizes; only their aspect ratios matter.
	/// </summary>
	public Vector2[] screenSizes = new Vector2[] { new Vector2(1920, 1080), new Vector2(1920, 1200) };

	public int screenSizeIndex { get; private set; }

	private int m_lastWidth = -1;
	private int m_lastHeight = -1;

	private void Awake()
	{
		Fit();
	}

	private void Update()
	{
		if (Screen.width != m_lastWidth || Screen.height != m_lastHeight)
		{
			Fit();
		}
	}

	private void Fit()
	{
		m_lastWidth = Screen.width;
		m_lastHeight = Screen.height;

		screenSizeIndex = 0;
		if (m_lastHeight <= 0)
			return;

		float aspect = (float)m_lastWidth / m_lastHeight;
		float nearest = float.MaxValue;
		for (int i = 0; i < screenSizes.Length; i++)
		{
			if (screenSizes[i].y <= 0)
				continue;

			float difference = Mathf.Abs(screenSizes[i].x / screenSizes[i].y - aspect);
			if (difference < nearest)
			{
				nearest = difference;
				screenSizeIndex = i;
			}
		}
	}
}
