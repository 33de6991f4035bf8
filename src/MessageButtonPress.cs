/// <summary>
/// Sent when a button is pressed in the menus.
/// </summary>
public class MessageButtonPress
{
	public MessageButtonPress()
	{
		Messenger.Post("gameplay", this);
	}
}
