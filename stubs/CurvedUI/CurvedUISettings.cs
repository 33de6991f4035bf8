// Stand-in for the curved UI plugin: CurvedUISettings, a canvas's curvature. Nothing is bent; it
// holds the angle.
using UnityEngine;

namespace CurvedUI
{
	public class CurvedUISettings : MonoBehaviour
	{
		[SerializeField]
		int angle = 90;

		// The angle in degrees that the canvas spans.
		public int Angle
		{
			get { return angle; }
			set { angle = value; }
		}
	}
}
