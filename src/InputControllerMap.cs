/// <summary>
/// The Rewired map categories the player's input can be switched to; PlayerInput enables the maps
/// of the category with this name.
/// </summary>
public enum InputControllerMap
{
	Default
}
