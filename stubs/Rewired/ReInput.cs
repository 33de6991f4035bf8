// Stand-in for the input plugin (namespace Rewired): ReInput, the entry point that hands out the
// players. The stand-in is always ready; its players read the engine stand-in's input state by
// action name.
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
	public static class ReInput
	{
		static readonly PlayerHelper s_players = new PlayerHelper();

		static ReInput()
		{
			Engine.ResetHooks.Add(s_players.Clear);
		}

		public static PlayerHelper players { get { return s_players; } }

		public sealed class PlayerHelper
		{
			readonly Dictionary<int, Player> m_players = new Dictionary<int, Player>();

			internal PlayerHelper() { }

			// The player with this id, made on first request; every player reads the one local input.
			public Player GetPlayer(int playerId)
			{
				Player player;
				if (!m_players.TryGetValue(playerId, out player))
					m_players[playerId] = player = new Player();
				return player;
			}

			// The player with this name ("Player0", "Player1"...), or null when no id matches it.
			public Player GetPlayer(string playerName)
			{
				int id;
				if (playerName == null || !playerName.StartsWith("Player") || !int.TryParse(playerName.Substring(6), out id)) return null;
				return GetPlayer(id);
			}

			internal void Clear() { m_players.Clear(); }
		}
	}
}
