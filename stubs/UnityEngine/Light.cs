// Stand-in for the Unity engine: Light and ReflectionProbe. Nothing is lit; the values are kept
// and given back.
namespace UnityEngine
{
	public sealed class Light : Behaviour
	{
		public float intensity { get; set; } = 1f;
		public Color color { get; set; } = Color.white;
	}

	public sealed class ReflectionProbe : Behaviour
	{
		static int s_lastRenderId;

		public float intensity { get; set; } = 1f;
		public float blendDistance { get; set; } = 1f;
		public Texture customBakedTexture { get; set; }

		// Starts a render of the probe's surroundings; gives the render's id.
		public int RenderProbe() { return ++s_lastRenderId; }

		// Blends two cubemaps into target on the graphics card: true when the inputs can be blended.
		public static bool BlendCubemap(Texture src, Texture dst, float blend, RenderTexture target)
		{
			return src != null && dst != null && target != null && src.width == dst.width && src.height == dst.height;
		}
	}
}
