// Stand-in for the Unity engine: Graphics. Blit copies a texture through a material on the
// graphics card; nothing is drawn here.
namespace UnityEngine
{
	public static class Graphics
	{
		public static void Blit(Texture source, RenderTexture dest) { }
		public static void Blit(Texture source, RenderTexture dest, Material mat) { }
		public static void Blit(Texture source, RenderTexture dest, Material mat, int pass) { }
	}
}
