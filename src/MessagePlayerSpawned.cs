/// <summary>
/// Sent once the local player has spawned in the world.
/// </summary>
public class MessagePlayerSpawned
{
	public MessagePlayerSpawned()
	{
		Messenger.Post("gameplay", this);
	}
}
