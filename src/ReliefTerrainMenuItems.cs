/// <summary>
/// Four menu sections, with Details as 0 and GeneralSettings as 3.
/// </summary>
public enum ReliefTerrainMenuItems
{
	Details,
	Control,
	CombinedTextures,
	GeneralSettings
}
