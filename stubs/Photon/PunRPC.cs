// Stand-in for Photon Unity Networking (classic API): the [PunRPC] attribute that marks the
// methods PhotonView.RPC may call.
using System;

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute
{
}
