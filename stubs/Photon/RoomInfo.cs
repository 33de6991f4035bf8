// Stand-in for the networking plugin (the PhotonNetwork API): RoomInfo (a room as the lobby lists it) and
// Room (the room the client is in, with its players).
using System.Collections.Generic;

public class RoomInfo
{
	protected string m_name;
	protected int m_playerCount;
	protected int m_maxPlayers;
	protected bool m_open = true;
	protected bool m_visible = true;

	internal RoomInfo(string name, int playerCount, int maxPlayers, bool open, bool visible)
	{
		m_name = name;
		m_playerCount = playerCount;
		m_maxPlayers = maxPlayers;
		m_open = open;
		m_visible = visible;
	}

	public string name { get { return m_name; } }
	public virtual int playerCount { get { return m_playerCount; } }
	// 0: no limit.
	public int maxPlayers { get { return m_maxPlayers; } }
	public bool open { get { return m_open; } }
	public bool visible { get { return m_visible; } }
}

public class Room : RoomInfo
{
	internal readonly List<PhotonPlayer> m_players = new List<PhotonPlayer>();

	internal Room(string name, RoomOptions options)
		: base(name, 0, options == null ? 0 : options.maxPlayers, options == null || options.isOpen, options == null || options.isVisible)
	{
	}

	public override int playerCount { get { return m_players.Count; } }

	internal bool IsFull { get { return m_maxPlayers > 0 && m_players.Count >= m_maxPlayers; } }

	internal RoomInfo Snapshot() { return new RoomInfo(m_name, playerCount, m_maxPlayers, m_open, m_visible); }
}
