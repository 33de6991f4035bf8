// Stand-in for the networking plugin: the other clients of the server, which this one-process
// stand-in has not. The networking stand-in's own API for tests: another player joins or leaves a
// room, and what it sends reaches this client (its PhotonNetwork.Instantiate, its RPCs, its
// views' serialized state), each delivered at the call as the plugin delivers a network event.
using UnityEngine;

public static class PhotonStandIn
{
	// Another player joins the named room, making it (with at most maxPlayers, 0: no limit) when it
	// does not exist; null when the room is full or closed.
	public static PhotonPlayer Join(string playerName, string roomName, int maxPlayers = 0)
	{
		return PhotonNetwork.RemoteJoin(playerName, roomName, maxPlayers);
	}

	public static void Leave(PhotonPlayer player)
	{
		PhotonNetwork.RemoteLeave(player);
	}

	public static GameObject Instantiate(PhotonPlayer player, string prefabName, Vector3 position, Quaternion rotation)
	{
		return PhotonNetwork.RemoteInstantiate(player, prefabName, position, rotation);
	}

	public static void RPC(PhotonPlayer player, PhotonView view, string methodName, params object[] parameters)
	{
		PhotonNetwork.RemoteRpc(player, view, methodName, parameters);
	}

	// The values the view's owner wrote in OnPhotonSerializeView, in order.
	public static void Serialize(PhotonView view, params object[] values)
	{
		PhotonNetwork.RemoteSerialize(view, values);
	}
}
