// Stand-in for the sign-in service's API: EFriendFlags, which relationships a friend query counts.
namespace Steamworks
{
	[System.Flags]
	public enum EFriendFlags
	{
		k_EFriendFlagImmediate = 0x04,
	}
}
