// Stand-in for the networking plugin (the PhotonNetwork API): PhotonTransformView, which keeps the
// movement values its owner sets for the other clients' interpolation; ForceNewLocation moves
// the object to a new place at once.
using UnityEngine;

public class PhotonTransformView : MonoBehaviour
{
	Vector3 m_synchronizedSpeed;
	float m_synchronizedTurnSpeed;

	public void SetSynchronizedValues(Vector3 speed, float turnSpeed)
	{
		m_synchronizedSpeed = speed;
		m_synchronizedTurnSpeed = turnSpeed;
	}

	public void ForceNewLocation(Vector3 position, Quaternion rotation)
	{
		transform.position = position;
		transform.rotation = rotation;
	}
}
