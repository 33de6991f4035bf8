/// <summary>
/// Four colour channel selectors whose default values 0 to 3 follow RGBA order.
/// </summary>
public enum RTPColorChannels
{
	R,
	G,
	B,
	A
}
