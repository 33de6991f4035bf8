/// <summary>
/// Sent when the player leaves the game.
/// </summary>
public class MessageExitGame
{
	public MessageExitGame()
	{
		Messenger.Post("gameplay", this);
	}
}
