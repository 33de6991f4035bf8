/// <summary>
/// Ten settings sections, numbered 0 for MainSettings through 9 for Glitter.
/// </summary>
public enum ReliefTerrainSettingsItems
{
	MainSettings,
	UVblend,
	GlobalColor,
	GlobalNormal,
	Superdetail,
	POMSettings,
	VerticalTex,
	Snow,
	Water,
	Glitter
}
