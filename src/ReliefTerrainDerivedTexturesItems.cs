/// <summary>
/// Four derived-texture item selectors, numbered 0 to 3 in declared order.
/// </summary>
public enum ReliefTerrainDerivedTexturesItems
{
	Atlasing,
	Heightmaps,
	Bumpmaps,
	Globalnormal
}
