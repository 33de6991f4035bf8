/// <summary>
/// Four fog modes; None is last, with the value 3.
/// </summary>
public enum RTPFogType
{
	Exponential,
	Exp2,
	Linear,
	None
}
