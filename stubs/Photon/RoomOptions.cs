// Stand-in for the networking plugin (the PhotonNetwork API): RoomOptions (the settings of a room to
// create) and TypedLobby (the lobby it is listed in).
public class RoomOptions
{
	public bool isVisible = true;
	public bool isOpen = true;
	// 0: no limit.
	public byte maxPlayers;
}

public class TypedLobby
{
	public static readonly TypedLobby Default = new TypedLobby();

	public string name = "";
}
