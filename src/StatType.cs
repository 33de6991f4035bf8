/// <summary>
/// The four stats that unused stat points can be spent on.
/// </summary>
public enum StatType
{
	HEALTH,
	STAMINA,
	STRENGTH,
	SPEED
}
