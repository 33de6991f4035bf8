// Stand-in for the game's web backend: the avatars. Each avatar keeps the fields it was posted with
// (PostAvatar: userOwnerID and the avatar's "key=value" fields), changed by the update posts, and is
// read back as one line "ID=<id>&key=value&..." with each key and value percent-encoded, the form
// that AvatarSettings.StringToAvatar parses.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace WebService
{
	sealed class Avatars
	{
		const string OwnerKey = "userOwnerID";

		readonly Table m_avatars = new Table();

		public void Register(Dictionary<string, Func<Request, Reply>> routes)
		{
			routes["GetAvatar"] = GetAvatar;
			routes["GetAvatars"] = GetAvatars;
			routes["PostAvatar"] = PostAvatar;
			routes["PostAvatarRemove"] = PostAvatarRemove;
			routes["PostAvatarProfileUpdate"] = PostAvatarUpdate;
			routes["PostAvatarUpdateLocation"] = PostAvatarUpdate;
			routes["PostAvatarUpdateColony"] = PostAvatarUpdateColony;
		}

		/// <summary>
		/// The avatar's name, or empty for an unknown avatar.
		/// </summary>
		public string NameOf(ulong avatarID)
		{
			Record avatar = m_avatars.Find(avatarID);
			return avatar == null ? string.Empty : avatar["name"];
		}

		/// <summary>
		/// The avatar's faction number, or "0" for an unknown avatar.
		/// </summary>
		public string FactionOf(ulong avatarID)
		{
			Record avatar = m_avatars.Find(avatarID);
			return avatar == null || avatar["faction"].Length == 0 ? "0" : avatar["faction"];
		}

		/// <summary>
		/// The avatar's line, or an empty reply for an unknown ID.
		/// </summary>
		Reply GetAvatar(Request request)
		{
			Record avatar = m_avatars.Find(request.ULong("ID"));
			return Reply.Ok(avatar == null ? string.Empty : Line(avatar));
		}

		/// <summary>
		/// The owner's avatars, one line each, in the order they were made; empty when there are none.
		/// </summary>
		Reply GetAvatars(Request request)
		{
			string owner = Number(request.ULong(OwnerKey));
			return Reply.Lines(m_avatars.All.Where(a => a[OwnerKey] == owner).Select(Line));
		}

		/// <summary>
		/// Keeps every field given except ID, which the backend assigns; answers the new ID.
		/// </summary>
		Reply PostAvatar(Request request)
		{
			string owner = Number(request.ULong(OwnerKey));
			request.Text("name");

			Record avatar = m_avatars.Add();
			avatar[OwnerKey] = owner;
			Take(request, avatar);
			return Reply.Ok(avatar.ID);
		}

		Reply PostAvatarRemove(Request request)
		{
			ulong id = request.ULong("ID");
			return Reply.Ok(m_avatars.Remove(id) ? "AVATAR " + id + " removed!" : "AVATAR " + id + " not found");
		}

		/// <summary>
		/// The profile and location updates: every field given replaces the stored one.
		/// </summary>
		Reply PostAvatarUpdate(Request request)
		{
			ulong id = request.ULong("ID");
			Record avatar = m_avatars.Find(id);
			if (avatar == null)
			{
				return Reply.NotFound("Avatar " + id + " not found");
			}
			Take(request, avatar);
			return Reply.Ok("Avatar " + id + " Successfully Updated");
		}

		/// <summary>
		/// Sets colonyID. The colony's name is the one given as colonyName, else the one that an avatar
		/// already in that colony holds; colony 0 (no colony) has none.
		/// </summary>
		Reply PostAvatarUpdateColony(Request request)
		{
			ulong id = request.ULong("ID");
			uint colonyID = request.UInt("colonyID");
			Record avatar = m_avatars.Find(id);
			if (avatar == null)
			{
				return Reply.NotFound("Avatar " + id + " not found");
			}

			string colony = Number(colonyID);
			string colonyName = string.Empty;
			if (request.Has("colonyName"))
			{
				colonyName = request.Text("colonyName");
			}
			else if (colonyID != 0)
			{
				Record member = m_avatars.All.FirstOrDefault(a => a["colonyID"] == colony && a["colonyName"].Length > 0);
				colonyName = member == null ? string.Empty : member["colonyName"];
			}

			avatar["colonyID"] = colony;
			avatar["colonyName"] = colonyName;
			return Reply.Ok("Avatar " + id + " Successfully Updated");
		}

		static void Take(Request request, Record avatar)
		{
			foreach (KeyValuePair<string, string> pair in request.Pairs)
			{
				if (pair.Key != "ID" && pair.Key != OwnerKey)
				{
					avatar[pair.Key] = pair.Value;
				}
			}
		}

		static string Line(Record avatar)
		{
			StringBuilder line = new StringBuilder("ID=").Append(avatar.IDText);
			foreach (string key in avatar.Keys)
			{
				if (key != OwnerKey)
				{
					line.Append('&').Append(Uri.EscapeDataString(key)).Append('=').Append(Uri.EscapeDataString(avatar[key]));
				}
			}
			return line.ToString();
		}

		static string Number(ulong value)
		{
			return value.ToString(CultureInfo.InvariantCulture);
		}
	}
}
