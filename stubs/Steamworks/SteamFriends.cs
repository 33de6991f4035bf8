// Stand-in for the sign-in service's API: SteamFriends, the signed-in user's persona name (from
// STEAM_USER_NAME), the friends (from STEAM_FRIENDS, or added by a test through SteamStandIn), and
// avatar requests.
namespace Steamworks
{
	public static class SteamFriends
	{
		public static string GetPersonaName() { return SteamStandIn.UserName; }

		public static int GetFriendCount(EFriendFlags iFriendFlags)
		{
			return (iFriendFlags & EFriendFlags.k_EFriendFlagImmediate) != 0 ? SteamStandIn.Friends.Count : 0;
		}

		// The friend at this index, or an invalid id when there is none.
		public static CSteamID GetFriendByIndex(int iFriend, EFriendFlags iFriendFlags)
		{
			if (iFriend < 0 || iFriend >= GetFriendCount(iFriendFlags)) return new CSteamID(0UL);
			return new CSteamID(SteamStandIn.Friends[iFriend].id);
		}

		// A friend's name, the user's own for the user's id, or "[unknown]" for anyone else.
		public static string GetFriendPersonaName(CSteamID steamIDFriend)
		{
			foreach (SteamStandIn.Friend friend in SteamStandIn.Friends)
				if (friend.id == steamIDFriend.m_SteamID) return friend.name;
			if (steamIDFriend.m_SteamID == SteamStandIn.UserId.m_SteamID) return SteamStandIn.UserName;
			return "[unknown]";
		}

		// The avatar's image handle, 0 for an invalid id, or -1 while it loads (AvatarImageLoaded_t
		// follows on a later frame).
		public static int GetLargeFriendAvatar(CSteamID steamIDFriend) { return SteamStandIn.RequestAvatar(steamIDFriend); }
	}
}
