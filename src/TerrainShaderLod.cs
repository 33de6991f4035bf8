/// <summary>
/// Three shader LOD options: POM is 0, PM is 1 and SIMPLE is 2.
/// </summary>
public enum TerrainShaderLod
{
	POM,
	PM,
	SIMPLE
}
