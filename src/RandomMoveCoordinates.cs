/// <summary>
/// Axis-combination choices; None is 0 and XYZ, covering all three axes, is 4.
/// </summary>
public enum RandomMoveCoordinates
{
	None,
	XY,
	XZ,
	YZ,
	XYZ
}
