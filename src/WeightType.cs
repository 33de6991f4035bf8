/// <summary>
/// Three weighting modes; None is 0, the default value of the enum.
/// </summary>
public enum WeightType
{
	None,
	FromCenter,
	NeighborAverage
}
