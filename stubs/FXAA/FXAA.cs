// Stand-in for a camera anti-aliasing image effect (FXAA): it draws nothing and holds only whether
// it is enabled.
using UnityEngine;

public class FXAA : MonoBehaviour
{
}
