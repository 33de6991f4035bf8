// Stand-in for the sky and day-cycle plugin (TOD_*): TOD_CycleParameters, the sky's place in the
// day cycle.
[System.Serializable]
public class TOD_CycleParameters
{
	// The hour of the day, 0 to 24.
	public float Hour = 12f;
}
