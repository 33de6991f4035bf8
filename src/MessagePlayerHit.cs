/// <summary>
/// Sent when the local player takes damage and survives.
/// </summary>
public class MessagePlayerHit
{
	public MessagePlayerHit()
	{
		Messenger.Post("gameplay", this);
	}
}
