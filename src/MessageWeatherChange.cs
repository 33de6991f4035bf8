namespace SRNetworking
{
	/// <summary>
	/// Sent when the weather changes; type is the index of the new weather.
	/// </summary>
	public class MessageWeatherChange
	{
		public int type;

		public MessageWeatherChange(int type)
		{
			this.type = type;
			Messenger.Post("gameplay", this);
		}
	}
}
