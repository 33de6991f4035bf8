// Stand-in for the game's web backend: private universes and their invites, as
// PrivateServerDatabaseInterface reads them. A universe has an owner (one universe per owner), a
// name that no other universe has (compared without case), its creator's name, nine option values
// and the list of invited user IDs. Lines are '|'-separated: the owner's own universe
// "ID|name|invited|options...", an invited one "ID|name|creator|invited|options...".
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace WebService
{
	sealed class Universes
	{
		static readonly string[] Options = { "alienAmount", "alienAttack", "alienHealth", "resourceModifier", "resourceRecharge", "specialDrop", "playerXPModifier", "playerProficiencyModifier", "playerLevelPoints" };

		readonly Table m_universes = new Table();
		readonly Dictionary<ulong, List<ulong>> m_invites = new Dictionary<ulong, List<ulong>>();

		public void Register(Dictionary<string, Func<Request, Reply>> routes)
		{
			routes["GetPrivateUniverse"] = GetPrivateUniverse;
			routes["GetUniverseInvites"] = GetUniverseInvites;
			routes["GetPlayerInviteListForUniverse"] = GetPlayerInviteListForUniverse;
			routes["PostInviteToUniverse"] = PostInviteToUniverse;
			routes["PostUninviteToUniverse"] = PostUninviteToUniverse;
			routes["PostCreatePrivateUniverse"] = PostCreatePrivateUniverse;
			routes["PostUpdatePrivateUniverse"] = PostUpdatePrivateUniverse;
			routes["PostDeletePrivateUniverse"] = PostDeletePrivateUniverse;
		}

		/// <summary>
		/// The owner's universe, or an empty reply when the owner has none.
		/// </summary>
		Reply GetPrivateUniverse(Request request)
		{
			Record universe = OwnedBy(request.ULong("userOwnerID"));
			if (universe == null)
			{
				return Reply.Ok(string.Empty);
			}
			return Reply.Ok(Line(universe, universe["universeName"], InvitesTo(universe).Count.ToString(CultureInfo.InvariantCulture)));
		}

		/// <summary>
		/// The universes the user is invited to, one line each.
		/// </summary>
		Reply GetUniverseInvites(Request request)
		{
			ulong user = request.ULong("userID");
			return Reply.Lines(m_universes.All.Where(u => InvitesTo(u).Contains(user)).Select(u =>
				Line(u, u["universeName"], u["creatorName"], InvitesTo(u).Count.ToString(CultureInfo.InvariantCulture))));
		}

		/// <summary>
		/// The invited user IDs, one a line; empty for a universe without invites or an unknown one.
		/// </summary>
		Reply GetPlayerInviteListForUniverse(Request request)
		{
			Record universe = m_universes.Find(request.ULong("universeID"));
			return universe == null ? Reply.Ok(string.Empty) : InviteLines(universe);
		}

		/// <summary>
		/// Answers 0 when the user is already invited, else the number of users now invited.
		/// </summary>
		Reply PostInviteToUniverse(Request request)
		{
			ulong id = request.ULong("universeID");
			ulong invitee = request.ULong("inviteeID");
			Record universe = m_universes.Find(id);
			if (universe == null)
			{
				return Reply.NotFound("Universe " + id + " not found");
			}

			List<ulong> invites = InvitesTo(universe);
			if (invites.Contains(invitee))
			{
				return Reply.Ok(0);
			}
			invites.Add(invitee);
			return Reply.Ok((ulong)invites.Count);
		}

		/// <summary>
		/// Answers the user IDs still invited, one a line.
		/// </summary>
		Reply PostUninviteToUniverse(Request request)
		{
			ulong id = request.ULong("universeID");
			ulong user = request.ULong("userID");
			Record universe = m_universes.Find(id);
			if (universe == null)
			{
				return Reply.NotFound("Universe " + id + " not found");
			}
			InvitesTo(universe).Remove(user);
			return InviteLines(universe);
		}

		/// <summary>
		/// Answers the new universe's ID, or a sentence (not a number) when the name is taken, cannot
		/// stand in a line, or the owner already has a universe.
		/// </summary>
		Reply PostCreatePrivateUniverse(Request request)
		{
			ulong owner = request.ULong("userOwnerID");
			string creator = request.Text("creatorName");
			string name = request.Text("universeName").Trim();
			string[] options = OptionValues(request);

			if (name.Length == 0)
			{
				throw new ArgumentError("Empty argument: universeName");
			}
			if (name.IndexOfAny(new[] { '|', '\n', '\r' }) >= 0 || creator.IndexOfAny(new[] { '|', '\n', '\r' }) >= 0)
			{
				return Reply.Ok("Universe and creator names may not hold '|' or line breaks");
			}
			if (m_universes.All.Any(u => string.Equals(u["universeName"], name, StringComparison.OrdinalIgnoreCase)))
			{
				return Reply.Ok("Universe name " + name + " is already taken");
			}
			Record owned = OwnedBy(owner);
			if (owned != null)
			{
				return Reply.Ok("User " + owner + " already owns universe " + owned.ID);
			}

			Record universe = m_universes.Add();
			universe["userOwnerID"] = owner.ToString(CultureInfo.InvariantCulture);
			universe["creatorName"] = creator;
			universe["universeName"] = name;
			SetOptions(universe, options);
			return Reply.Ok(universe.ID);
		}

		/// <summary>
		/// Sets the options; answers the universe's ID.
		/// </summary>
		Reply PostUpdatePrivateUniverse(Request request)
		{
			ulong id = request.ULong("universeID");
			string[] options = OptionValues(request);
			Record universe = m_universes.Find(id);
			if (universe == null)
			{
				return Reply.NotFound("Universe " + id + " not found");
			}
			SetOptions(universe, options);
			return Reply.Ok(universe.ID);
		}

		/// <summary>
		/// Deletes the universe and its invites; answers its ID, or a sentence when there was none.
		/// </summary>
		Reply PostDeletePrivateUniverse(Request request)
		{
			ulong id = request.ULong("universeID");
			if (!m_universes.Remove(id))
			{
				return Reply.Ok("Universe " + id + " not found");
			}
			m_invites.Remove(id);
			return Reply.Ok(id);
		}

		Record OwnedBy(ulong owner)
		{
			string text = owner.ToString(CultureInfo.InvariantCulture);
			return m_universes.All.FirstOrDefault(u => u["userOwnerID"] == text);
		}

		List<ulong> InvitesTo(Record universe)
		{
			List<ulong> invites;
			if (!m_invites.TryGetValue(universe.ID, out invites))
			{
				invites = new List<ulong>();
				m_invites.Add(universe.ID, invites);
			}
			return invites;
		}

		Reply InviteLines(Record universe)
		{
			return Reply.Lines(InvitesTo(universe).Select(user => user.ToString(CultureInfo.InvariantCulture)));
		}

		static string[] OptionValues(Request request)
		{
			return Options.Select(o => request.Int(o).ToString(CultureInfo.InvariantCulture)).ToArray();
		}

		static void SetOptions(Record universe, string[] values)
		{
			for (int i = 0; i < Options.Length; i++)
			{
				universe[Options[i]] = values[i];
			}
		}

		/// <summary>
		/// The ID, the given parts, then the nine options, '|'-separated.
		/// </summary>
		static string Line(Record universe, params string[] parts)
		{
			return string.Join("|", new[] { universe.IDText }.Concat(parts).Concat(Options.Select(o => universe[o])));
		}
	}
}
