// Stand-in for the sign-in service's API: SteamUser, the signed-in user's account id (from the
// environment variable STEAM_USER_ID, or a made-up account; an unreadable value gives an invalid
// id).
namespace Steamworks
{
	public static class SteamUser
	{
		public static CSteamID GetSteamID() { return SteamStandIn.UserId; }
	}
}
