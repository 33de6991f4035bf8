// Stand-in for the camera filter image effects: the four filters src uses. They draw nothing and
// hold their settings.
using UnityEngine;

public class CameraFilterPack_TV_BrokenGlass : MonoBehaviour
{
	public float Broken_Small = 0f;
	public float Broken_Medium = 0f;
	public float Broken_High = 0f;
	public float Broken_Big = 0f;
}

public class CameraFilterPack_Blur_Focus : MonoBehaviour
{
	public float ChangeSize = 1f;
}

public class CameraFilterPack_FX_Glitch1 : MonoBehaviour
{
	// Whether the glitch is shown.
	public bool glitch;

	// 1 shows the glitch, 0 hides it.
	public void ToggleGlitch(int on)
	{
		glitch = on != 0;
	}
}

public class CameraFilterPack_TV_WideScreenHorizontal : MonoBehaviour
{
	public float Size = 0.55f;
}
