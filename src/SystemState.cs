/// <summary>
/// Whether a vehicle system works. Sent over the network as an int.
/// </summary>
public enum SystemState
{
	Disabled,
	Enabled
}
