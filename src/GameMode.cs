/// <summary>
/// The ways a session can be played, chosen in the main menu. Declared in the order the menu and
/// the world loader list them.
/// </summary>
public enum GameMode
{
	ONLINE_CAMPAIGN,
	ONLINE_COLONYDEFENSE,
	LOCAL_SINGLEPLAYER,
	ONLINE_PRIVATEUNIVERSE
}
