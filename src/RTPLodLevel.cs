/// <summary>
/// Five LOD levels numbered 0 to 4, from POM_SoftShadows down to SIMPLE.
/// </summary>
public enum RTPLodLevel
{
	POM_SoftShadows,
	POM_HardShadows,
	POM_NoShadows,
	PM,
	SIMPLE
}
