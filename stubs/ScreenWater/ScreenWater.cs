// Stand-in for a camera image effect of water drops on the lens: it draws nothing and holds its
// settings.
using UnityEngine;

public class ScreenWater : MonoBehaviour
{
	public float Intens = 0f;
	public float Speed = 0f;
}
