// Stand-in for the networking plugin (the PhotonNetwork API): the [PunRPC] attribute that marks the
// methods PhotonView.RPC may call.
using System;

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute
{
}
