/// <summary>
/// Sent by the options menu when the stored graphics settings are to be applied again (after a
/// save, reset or cancel).
/// </summary>
public class MessageApplyGraphicsSettings
{
	public MessageApplyGraphicsSettings()
	{
		Messenger.Post("graphics", this);
	}
}
