/// <summary>
/// Which part of the game holds the local player's input. InPlayerControl is zero, so input
/// starts with normal play; PlayerControl.RequestInputControl moves between the states.
/// </summary>
public enum InputState
{
	InPlayerControl,
	BUILD_OBJECT,
	InDynamicMenuControl,
	InDroidControl,
	UNAVAILABLE
}
