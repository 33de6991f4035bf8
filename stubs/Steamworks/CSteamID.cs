// Stand-in for the sign-in service's API: CSteamID, a 64-bit account id. It is valid when it names
// a universe and an account type, as the service's own ids do.
namespace Steamworks
{
	public struct CSteamID
	{
		public ulong m_SteamID;

		public CSteamID(ulong id)
		{
			m_SteamID = id;
		}

		// The universe sits in the top 8 bits and the account type in the 4 bits below them.
		public bool IsValid()
		{
			ulong universe = m_SteamID >> 56;
			ulong accountType = (m_SteamID >> 52) & 0xF;
			return universe != 0 && accountType != 0 && (m_SteamID & 0xFFFFFFFF) != 0;
		}

		public override string ToString() { return m_SteamID.ToString(); }
	}
}
