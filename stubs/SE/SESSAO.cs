// Stand-in for the screen-space ambient occlusion image effect: it draws nothing and holds only
// whether it is enabled.
using UnityEngine;

public class SESSAO : MonoBehaviour
{
}
