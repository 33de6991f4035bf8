// Stand-in for the networking plugin (the PhotonNetwork API): PhotonAnimatorView, which would send the
// Animator's parameters to the other clients; there are none in this one-process stand-in.
using UnityEngine;

public class PhotonAnimatorView : MonoBehaviour
{
}
