/// <summary>
/// Seven vital states; NULL and SAFE come after EXTREME, with the values 5 and 6.
/// </summary>
public enum VitalState
{
	NORMAL,
	WARNING,
	DANGER,
	DAMAGE,
	EXTREME,
	NULL,
	SAFE
}
