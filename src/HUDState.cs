/// <summary>
/// Look of a world object's floating HUD, sent to it with SendMessage("SetHUDState").
/// </summary>
public enum HUDState
{
	NORMAL,
	NEUTRAL,
	OFFENSE,
	MAP,
	INVISIBLE
}
