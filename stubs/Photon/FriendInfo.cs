// Stand-in for the networking plugin (the PhotonNetwork API): FriendInfo, one entry of
// PhotonNetwork.Friends (the answer to a friend lookup).
public class FriendInfo
{
	public string Name { get; internal set; }
	public bool IsOnline { get; internal set; }
	public string Room { get; internal set; }
	public bool IsInRoom { get { return IsOnline && !string.IsNullOrEmpty(Room); } }
}
