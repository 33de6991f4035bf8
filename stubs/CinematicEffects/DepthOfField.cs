// Stand-in for the engine's cinematic image effects: DepthOfField. It draws nothing and holds its
// focus and blur settings.
using UnityEngine;

namespace UnityStandardAssets.CinematicEffects
{
	public class DepthOfField : MonoBehaviour
	{
		[System.Serializable]
		public class FocusSettings
		{
			public float fStops = 5f;
		}

		[System.Serializable]
		public class BlurSettings
		{
			public float nearRadius = 20f;
			public float farRadius = 20f;
		}

		public FocusSettings focus = new FocusSettings();
		public BlurSettings blur = new BlurSettings();
	}
}
