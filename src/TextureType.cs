/// <summary>
/// Member names are written as shader property identifiers, so ToString gives strings such as
/// _MainTex.
/// </summary>
public enum TextureType
{
	_MainTex,
	_BumpMap,
	_LightMap,
	_Cube,
	_ParticleTexture
}
