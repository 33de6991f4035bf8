// Stand-in for the sign-in service's API: Callback<T>, a registration for one kind of service
// event, and AvatarImageLoaded_t, the event that reports a finished avatar load.
using System;

namespace Steamworks
{
	public sealed class Callback<T>
	{
		Callback()
		{
		}

		// Registers the handler; the manager's Update calls it for each event of this kind. A new
		// registration of the same method on the same object replaces the one before it.
		public static Callback<T> Create(Action<T> handler)
		{
			var callback = new Callback<T>();
			var avatarHandler = handler as Action<AvatarImageLoaded_t>;
			if (avatarHandler != null)
			{
				SteamStandIn.AvatarHandlers.RemoveAll(h => h.Target == avatarHandler.Target && h.Method == avatarHandler.Method);
				SteamStandIn.AvatarHandlers.Add(avatarHandler);
			}
			return callback;
		}
	}

	public struct AvatarImageLoaded_t
	{
		public CSteamID m_steamID;
		public int m_iImage;
		public int m_iWide;
		public int m_iTall;
	}
}
