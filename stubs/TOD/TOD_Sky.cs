// Stand-in for the sky and day-cycle plugin (TOD_*): TOD_Sky, the sky dome. It holds the day cycle,
// gives the sun's direction from the hour (rising in the east of the sky's transform at 6, overhead
// at 12, setting in the west at 18) and samples a plain sky colour in a direction from that sun.
using UnityEngine;

public class TOD_Sky : MonoBehaviour
{
	static TOD_Sky s_instance;

	public TOD_CycleParameters Cycle = new TOD_CycleParameters();

	public Color DayZenithColor = new Color(0.25f, 0.45f, 0.85f, 1f);
	public Color DayHorizonColor = new Color(0.7f, 0.8f, 0.95f, 1f);
	public Color NightColor = new Color(0.01f, 0.02f, 0.05f, 1f);
	public Color SunColor = new Color(1f, 0.9f, 0.7f, 1f);

	public static TOD_Sky Instance { get { return s_instance; } }

	public Vector3 SunDirection
	{
		get
		{
			float angle = (Cycle.Hour - 6f) / 24f * 360f * Mathf.Deg2Rad;
			return transform.TransformDirection(new Vector3(Mathf.Cos(angle), Mathf.Sin(angle), 0f));
		}
	}

	// The sky's colour seen in this direction: night or day by the sun's height (with a twilight
	// band while it is near the horizon), horizon to zenith by the direction's height, and with
	// direct light a glow around the sun.
	public Color SampleAtmosphere(Vector3 direction, bool directLight = true)
	{
		direction = direction.normalized;
		Vector3 sun = SunDirection;
		float sunHeight = Vector3.Dot(sun, transform.up);
		float day = Mathf.Clamp01(sunHeight * 5f + 0.5f);
		Color dayColor = Color.Lerp(DayHorizonColor, DayZenithColor, Mathf.Clamp01(Vector3.Dot(direction, transform.up)));
		Color color = Color.Lerp(NightColor, dayColor, day);
		if (directLight)
		{
			float glow = Mathf.Pow(Mathf.Max(0f, Vector3.Dot(direction, sun)), 8f) * day;
			color += SunColor * glow;
		}
		color.a = 1f;
		return color;
	}

	void OnEnable()
	{
		if (s_instance == null) s_instance = this;
	}

	void OnDisable()
	{
		if (s_instance == this) s_instance = null;
	}
}
