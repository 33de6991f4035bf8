/// <summary>
/// Preset parameter sections: All is 0, followed by four individual sections numbered 1 to 4.
/// </summary>
public enum UBER_PresetParamSection
{
	All,
	Wetness,
	Glitter,
	Translucency,
	Snow
}
