/// <summary>
/// Five emote identifiers numbered 0 to 4, with HURT as 0 and DIE as 4.
/// </summary>
public enum PlayerEmote
{
	HURT,
	GRUNT,
	RELIEF,
	COUGH,
	DIE
}
