/// <summary>
/// The three build categories of the build menu.
/// </summary>
public enum BuildType
{
	Structure,
	Utility,
	Furniture
}
