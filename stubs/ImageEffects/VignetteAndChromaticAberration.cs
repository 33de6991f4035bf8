// Stand-in for the engine's standard image effects: the vignette and chromatic aberration effect.
// It draws nothing and holds its settings.
namespace UnityStandardAssets.ImageEffects
{
	public class VignetteAndChromaticAberration : PostEffectsBase
	{
		public float intensity = 0.036f;
		public float blur = 0f;
		public float chromaticAberration = 0.2f;
	}
}
