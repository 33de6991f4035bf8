/// <summary>
/// How VehicleInput reads the throttle: straight from the stick (Fly) or stepped up and down with
/// Fire and Zoom (Spaceship).
/// </summary>
public enum VehicleControlStyle
{
	Fly,
	Spaceship
}
