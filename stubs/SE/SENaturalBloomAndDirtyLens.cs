// Stand-in for the natural bloom and dirty lens image effect: it draws nothing and holds its
// settings.
using UnityEngine;

public class SENaturalBloomAndDirtyLens : MonoBehaviour
{
	public float bloomIntensity = 0.05f;
	public float lensDirtIntensity = 0.05f;
}
