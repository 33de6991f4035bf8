/// <summary>
/// Nine vital types, numbered 0 for HEALTH through 8 for BATTERY.
/// </summary>
public enum VitalType
{
	HEALTH,
	OXYGEN,
	THIRST,
	HUNGER,
	JETPACK,
	PRESSURE,
	TEMP,
	SUIT,
	BATTERY
}
