// Stand-in for the networking plugin (the PhotonNetwork API): Photon.MonoBehaviour, a MonoBehaviour that
// gives the PhotonView on its own GameObject.
namespace Photon
{
	public class MonoBehaviour : UnityEngine.MonoBehaviour
	{
		PhotonView m_photonView;

		public PhotonView photonView
		{
			get
			{
				if (m_photonView == null || m_photonView.gameObject != gameObject) m_photonView = GetComponent<PhotonView>();
				return m_photonView;
			}
		}
	}
}
