// Stand-in for the sky and day-cycle plugin (TOD_*): TOD_Time, the clock. Each Update advances the
// sky's hour by the day length it holds, and raises OnHour when the hour changes, OnSunrise and
// OnSunset when it passes the sunrise and sunset hours, and OnDay at midnight.
using System;
using UnityEngine;

public class TOD_Time : MonoBehaviour
{
	public static TOD_Time Me;

	public static event Action OnHour;
	public static event Action OnDay;
	public static event Action OnSunrise;
	public static event Action OnSunset;

	// Real minutes that one game day lasts.
	public float DayLengthInMinutes = 30f;
	public bool ProgressTime = true;
	public float SunriseHour = 6f;
	public float SunsetHour = 18f;

	static TOD_Time()
	{
		Engine.ResetHooks.Add(() =>
		{
			Me = null;
			OnHour = null;
			OnDay = null;
			OnSunrise = null;
			OnSunset = null;
		});
	}

	void Awake()
	{
		Me = this;
	}

	void OnDestroy()
	{
		if (Me == this) Me = null;
	}

	void Update()
	{
		TOD_Sky sky = TOD_Sky.Instance;
		if (!ProgressTime || sky == null || DayLengthInMinutes <= 0f) return;
		float before = sky.Cycle.Hour;
		float after = before + Time.deltaTime * 24f / (DayLengthInMinutes * 60f);
		sky.Cycle.Hour = after % 24f;

		bool newDay = after >= 24f;
		bool sunrise = Passed(before, after, SunriseHour);
		bool sunset = Passed(before, after, SunsetHour);
		if (Mathf.FloorToInt(after) != Mathf.FloorToInt(before) && OnHour != null) OnHour();
		if (newDay && OnDay != null) OnDay();
		if (sunrise && OnSunrise != null) OnSunrise();
		if (sunset && OnSunset != null) OnSunset();
	}

	// Whether the hour mark lies after the start and no later than the end (which may run past 24).
	static bool Passed(float start, float end, float mark)
	{
		return (start < mark && mark <= end) || (start < mark + 24f && mark + 24f <= end);
	}

	// The clock's debug keys (cheat mode). It has none of its own.
	public void DebugInput()
	{
	}
}
