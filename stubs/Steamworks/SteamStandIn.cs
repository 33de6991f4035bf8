// The sign-in service stand-in's own state and API, for tests: the signed-in user (from the
// environment variables STEAM_USER_ID and STEAM_USER_NAME), the friends (from STEAM_FRIENDS and
// those a test adds), the avatar images (blank, 184 x 184) and the callbacks waiting to be
// delivered. StandIn.Reset clears it.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Steamworks
{
	public static class SteamStandIn
	{
		// A made-up account: universe 1, individual account type, account number 1000001.
		const ulong DefaultUserId = 76561197961265729UL;
		const string DefaultUserName = "Player";
		internal const int AvatarSize = 184;

		internal struct Friend
		{
			public string name;
			public ulong id;
		}

		static readonly List<Friend> s_added = new List<Friend>();
		// Avatar image handles by account id; a handle is loaded once its callback has been delivered.
		static readonly Dictionary<ulong, int> s_avatarHandles = new Dictionary<ulong, int>();
		static readonly HashSet<int> s_loadedImages = new HashSet<int>();
		static readonly List<AvatarImageLoaded_t> s_pending = new List<AvatarImageLoaded_t>();
		internal static readonly List<Action<AvatarImageLoaded_t>> AvatarHandlers = new List<Action<AvatarImageLoaded_t>>();

		static SteamStandIn()
		{
			Engine.ResetHooks.Add(Clear);
		}

		// Adds an immediate friend of the signed-in user.
		public static void AddFriend(string name, ulong id)
		{
			s_added.Add(new Friend { name = name, id = id });
		}

		// The signed-in user's immediate friends: those of STEAM_FRIENDS ("id:name,id:name"; an entry
		// without a readable id is skipped), then those a test added.
		internal static List<Friend> Friends
		{
			get
			{
				var friends = new List<Friend>();
				foreach (string entry in (Environment.GetEnvironmentVariable("STEAM_FRIENDS") ?? "").Split(','))
				{
					int colon = entry.IndexOf(':');
					ulong id;
					if (colon > 0 && ulong.TryParse(entry.Substring(0, colon).Trim(), out id)) friends.Add(new Friend { name = entry.Substring(colon + 1).Trim(), id = id });
				}
				friends.AddRange(s_added);
				return friends;
			}
		}

		static void Clear()
		{
			s_added.Clear();
			s_avatarHandles.Clear();
			s_loadedImages.Clear();
			s_pending.Clear();
			AvatarHandlers.Clear();
		}

		internal static CSteamID UserId
		{
			get
			{
				string text = Environment.GetEnvironmentVariable("STEAM_USER_ID");
				if (string.IsNullOrEmpty(text)) return new CSteamID(DefaultUserId);
				ulong id;
				return new CSteamID(ulong.TryParse(text.Trim(), out id) ? id : 0UL);
			}
		}

		internal static string UserName
		{
			get
			{
				string text = Environment.GetEnvironmentVariable("STEAM_USER_NAME");
				return string.IsNullOrEmpty(text) ? DefaultUserName : text;
			}
		}

		// The image handle of a user's avatar, or -1 while it is still loading: the first request
		// starts the load, and the AvatarImageLoaded_t callback reports it on a later frame.
		internal static int RequestAvatar(CSteamID id)
		{
			if (!id.IsValid()) return 0;
			int handle;
			if (s_avatarHandles.TryGetValue(id.m_SteamID, out handle))
				return s_loadedImages.Contains(handle) ? handle : -1;
			handle = s_avatarHandles.Count + 1;
			s_avatarHandles[id.m_SteamID] = handle;
			s_pending.Add(new AvatarImageLoaded_t { m_steamID = id, m_iImage = handle, m_iWide = AvatarSize, m_iTall = AvatarSize });
			SteamManager.EnsureInstance();
			return -1;
		}

		internal static bool IsLoaded(int image) { return s_loadedImages.Contains(image); }

		// Delivers the finished avatar loads to every registered handler whose owner still lives.
		internal static void RunCallbacks()
		{
			if (s_pending.Count == 0) return;
			var done = s_pending.ToArray();
			s_pending.Clear();
			foreach (AvatarImageLoaded_t loaded in done)
			{
				s_loadedImages.Add(loaded.m_iImage);
				foreach (Action<AvatarImageLoaded_t> handler in AvatarHandlers.ToArray())
				{
					var owner = handler.Target as UnityEngine.Object;
					if (handler.Target is UnityEngine.Object && owner == null)
					{
						AvatarHandlers.Remove(handler);
						continue;
					}
					try
					{
						handler(loaded);
					}
					catch (Exception e)
					{
						Debug.LogException(e);
					}
				}
			}
		}
	}
}
