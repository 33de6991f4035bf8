/// <summary>
/// The side of its target a flanking droid keeps to.
/// </summary>
public enum FlankPosition
{
	LEFT,
	RIGHT
}
