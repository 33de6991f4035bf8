/// <summary>
/// How a character turns while moving: toward its movement (Directional) or toward where it looks
/// (Strafe).
/// </summary>
public enum MoveMode
{
	Directional,
	Strafe
}
