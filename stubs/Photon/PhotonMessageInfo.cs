// Stand-in for the networking plugin (the PhotonNetwork API): PhotonMessageInfo, who sent an RPC or a
// serialized update, when, and through which PhotonView. It is a class here: src compares it
// with null (ChatManager.Chat).
public class PhotonMessageInfo
{
	public readonly PhotonPlayer sender;
	public readonly PhotonView photonView;
	readonly double m_timestamp;

	public PhotonMessageInfo(PhotonPlayer player, double timestamp, PhotonView view)
	{
		sender = player;
		m_timestamp = timestamp;
		photonView = view;
	}

	public double timestamp { get { return m_timestamp; } }
}
