/// <summary>
/// The input map categories that the player's controls can be switched to; PlayerInput enables the
/// maps of the category with this name.
/// </summary>
public enum InputControllerMap
{
	Default
}
