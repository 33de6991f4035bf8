// Stand-in for the sign-in service's API: SteamUtils, the size and pixels of a loaded avatar image.
// Avatars are blank (every byte zero).
namespace Steamworks
{
	public static class SteamUtils
	{
		public static bool GetImageSize(int iImage, out uint pnWidth, out uint pnHeight)
		{
			bool loaded = SteamStandIn.IsLoaded(iImage);
			pnWidth = loaded ? (uint)SteamStandIn.AvatarSize : 0u;
			pnHeight = pnWidth;
			return loaded;
		}

		// Fills the buffer with the image's RGBA bytes; the size must be width x height x 4.
		public static bool GetImageRGBA(int iImage, byte[] pubDest, int nDestBufferSize)
		{
			int size = SteamStandIn.AvatarSize * SteamStandIn.AvatarSize * 4;
			if (!SteamStandIn.IsLoaded(iImage) || pubDest == null || nDestBufferSize < size || pubDest.Length < size) return false;
			System.Array.Clear(pubDest, 0, size);
			return true;
		}
	}
}
