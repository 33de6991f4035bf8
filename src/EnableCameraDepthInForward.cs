/*
 * Gives the attached camera a depth texture at start, only when its depth mode is still None.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class EnableCameraDepthInForward : MonoBehaviour {

	// Use this for initialization
	void Start () {
	    Set();
	}

	private void Set()
	{
	    if (GetComponent<Camera>().depthTextureMode == DepthTextureMode.None)
	    {
	        GetComponent<Camera>().depthTextureMode = DepthTextureMode.Depth;
	    }
	}
}
