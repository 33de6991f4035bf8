/// <summary>
/// Six ordered progress stages; UNIVERSE is 0 and FINAL is 5 by default.
/// </summary>
public enum ProgressState
{
	UNIVERSE,
	MULTIPLAYER,
	PLANET,
	STRUCTURES,
	MACHINES,
	FINAL
}
