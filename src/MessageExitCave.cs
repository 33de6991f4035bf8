/// <summary>
/// Sent when the local player leaves a cave.
/// </summary>
public class MessageExitCave
{
	public MessageExitCave()
	{
		Messenger.Post("gameplay", this);
	}
}
