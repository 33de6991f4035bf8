// Stand-in for the networking plugin (the PhotonNetwork API): PhotonPlayer, one client in a room: the
// local player, or another client that a test brings in through PhotonStandIn.
public class PhotonPlayer
{
	readonly int m_id;
	public readonly bool isLocal;

	internal PhotonPlayer(bool isLocal, int id, string name)
	{
		this.isLocal = isLocal;
		m_id = id;
		this.name = name;
	}

	public int ID { get { return m_id; } }
	public string name { get; internal set; }
	public bool isMasterClient { get { return PhotonNetwork.IsMasterClientId(m_id); } }
}
