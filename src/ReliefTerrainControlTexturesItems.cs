/// <summary>
/// Three control-texture item selectors: Compose is 0, Acquire is 1 and Controlmaps is 2.
/// </summary>
public enum ReliefTerrainControlTexturesItems
{
	Compose,
	Acquire,
	Controlmaps
}
