// Stand-in for a camera image effect of blood on the screen: it draws nothing.
using UnityEngine;

public class BleedBehavior : MonoBehaviour
{
}
