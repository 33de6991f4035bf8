// Stand-in for the camera motion blur effect: it draws nothing and holds only whether it is
// enabled.
using UnityEngine;

public class AmplifyMotionEffectBase : MonoBehaviour
{
}

public class AmplifyMotionEffect : AmplifyMotionEffectBase
{
}
