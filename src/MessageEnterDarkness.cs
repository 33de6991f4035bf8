namespace OsirisNewDawn.Core
{
	/// <summary>
	/// Sent when the local player walks into darkness, so the flashlight hint shows.
	/// </summary>
	public class MessageEnterDarkness
	{
		public MessageEnterDarkness()
		{
			Messenger.Post("gameplay", this);
		}
	}
}
