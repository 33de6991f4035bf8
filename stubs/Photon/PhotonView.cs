// Stand-in for the networking plugin (the PhotonNetwork API): PhotonView, the network identity of a
// GameObject: its view id, its owner and the RPCs sent through it.
using UnityEngine;

public class PhotonView : Photon.MonoBehaviour
{
	[SerializeField] internal int m_viewID;
	// The player who controls this view; 0 for a scene view that the master client controls.
	public int ownerId;
	public int group;
	// The first view id of the PhotonNetwork.Instantiate call that made this object; 0 otherwise.
	internal int m_instantiationId;

	public int viewID
	{
		get
		{
			PhotonNetwork.EnsureSceneViewId(this);
			return m_viewID;
		}
		set
		{
			if (value == m_viewID) return;
			PhotonNetwork.UnregisterView(this);
			m_viewID = value;
			PhotonNetwork.RegisterView(this);
		}
	}

	public bool isSceneView { get { return viewID / PhotonNetwork.MaxViewIds == 0; } }
	public bool isMine { get { return PhotonNetwork.IsMine(this); } }
	public PhotonPlayer owner { get { return PhotonNetwork.FindPlayer(ownerId); } }

	public static PhotonView Find(int viewID) { return PhotonNetwork.FindView(viewID); }

	public void TransferOwnership(PhotonPlayer newOwner) { TransferOwnership(newOwner.ID); }
	public void TransferOwnership(int newOwnerId) { ownerId = newOwnerId; }

	public void RPC(string methodName, PhotonTargets target, params object[] parameters) { PhotonNetwork.SendRpc(this, methodName, target, parameters); }
	public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters) { PhotonNetwork.SendRpc(this, methodName, targetPlayer, parameters); }

	void Awake()
	{
		PhotonNetwork.EnsureSceneViewId(this);
		PhotonNetwork.RegisterView(this);
	}

	void OnDestroy() { PhotonNetwork.UnregisterView(this); }
}
