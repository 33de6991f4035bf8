/// <summary>
/// Extra content a world object's floating HUD shows below its text.
/// </summary>
public enum HUDAdditionalData
{
	NONE,
	MINIMAP
}
