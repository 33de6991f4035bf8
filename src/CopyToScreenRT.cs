/*
 * Renders sourceCamera into a screen-sized texture on this object's material. Each frame it places
 * this object in front of mainCam, distanceFromClip short of the far plane, and scales it to fill
 * the view.
 */
using UnityEngine;

[ExecuteInEditMode()]
public class CopyToScreenRT : MonoBehaviour {


	public Camera mainCam;
	public Camera sourceCamera;
	public RenderTexture rt1;

	public float distanceFromClip = 100;
	
	public int depth = 16;
	public RenderTextureFormat RTFormat = RenderTextureFormat.DefaultHDR;

	void Awake () 
	{
		rt1 = new RenderTexture (Screen.width, Screen.height, depth, RTFormat);
		rt1.Create();
		
		GetComponent<MeshRenderer>().sharedMaterial.SetTexture("_MainTex", rt1);

	}
	
	// Update is called once per frame
	void Update () 
	{
		if(sourceCamera == null) return;

		sourceCamera.targetTexture = rt1;
		
		sourceCamera.Render();

		//Set it to the proper position
		float distance = mainCam.farClipPlane - distanceFromClip;
		transform.position = mainCam.transform.position + mainCam.transform.forward * distance;
		
		//Set it to the proper size
		float height = (2f * Mathf.Tan(0.5f*(mainCam.fieldOfView) * Mathf.Deg2Rad) * distance);
		float width = (height * Screen.width) / Screen.height;
		transform.localScale = new Vector3 (width, height, 0);
	}
}
