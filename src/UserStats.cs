/// <summary>
/// The signed-in user and the avatar chosen for this session. The Name, AvatarID, ColonyID,
/// ColonyName and Faction shortcuts read the chosen avatar and give empty values while none is
/// chosen.
/// </summary>
public static class UserStats
{
	/// <summary>
	/// The sign-in service's id of the user; 0 when signed out.
	/// </summary>
	public static ulong ID;
	public static string Username = string.Empty;
	public static bool Offline;

	public static AvatarSettings PlayerAvatar;

	public static string Name
	{
		get { return PlayerAvatar != null ? PlayerAvatar.name : string.Empty; }
	}

	public static ulong AvatarID
	{
		get { return PlayerAvatar != null ? PlayerAvatar.ID : 0; }
	}

	public static uint ColonyID
	{
		get { return PlayerAvatar != null ? PlayerAvatar.colonyID : 0; }
	}

	public static string ColonyName
	{
		get { return PlayerAvatar != null ? PlayerAvatar.colonyName : string.Empty; }
	}

	public static AvatarFaction Faction
	{
		get { return PlayerAvatar != null ? PlayerAvatar.faction : AvatarFaction.UNE; }
	}

	/// <summary>
	/// Called by the login with the id and persona name that the sign-in service reports. A new
	/// sign-in starts without a chosen avatar.
	/// </summary>
	public static void InitializeUser(ulong id, string username, bool offline)
	{
		ID = id;
		Username = username ?? string.Empty;
		Offline = offline;
		PlayerAvatar = null;
	}
}
