// Stand-in for the post-processing effect ScionEngine.ScionPostProcess: it draws nothing and holds
// its settings.
using UnityEngine;

namespace ScionEngine
{
	public class ScionPostProcess : MonoBehaviour
	{
		public float chromaticAberrationIntensity = 0f;
		public float m_whitePoint = 5f;
	}
}
