/// <summary>
/// Gait of a procedural-leg creature. Sent over the network as an int; NONE marks a leg setting
/// that matches no gait.
/// </summary>
public enum ELegMoveState
{
	NONE,
	IN_PLACE,
	WALK,
	RUN
}
