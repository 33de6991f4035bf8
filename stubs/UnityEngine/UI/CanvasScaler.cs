// Stand-in for the Unity engine: UI CanvasScaler. Nothing is drawn, so there is nothing to scale;
// scripts only turn it on and off.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class CanvasScaler : UIBehaviour
	{
	}
}
