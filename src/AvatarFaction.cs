/// <summary>
/// The side an avatar belongs to. Stored and sent as its int value (backend lines, RPCs, streams),
/// so the order must not change.
/// </summary>
public enum AvatarFaction
{
	UNE,
	OUTLANDER
}
