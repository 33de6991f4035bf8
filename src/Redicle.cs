/*
 * Places a reticle object through the GUI camera at the point where a spot 50 units along the
 * gun's forward appears in the vehicle camera's view. It also swaps the shared material between a
 * standard and an active pair of texture and colour. Start caches the renderer that GetObjPos
 * enables.
 */
using UnityEngine;

public class Redicle : MonoBehaviour
{
	public Transform gun;
	public bool OnlyDrawWhenShooting = false;
	public float distance = 0.0f;
	public LayerMask layerMask;
	public LayerMask LineLayerMask;
	public Transform Circle;
	public Material RedicleMaterial;
	public Color[] RedicleColor;
	public Texture2D[] RedicleTexture;
	public float[] RedicleSize;
	public string State = "STANDARD";
	public Camera GUICam;
	public Camera VehicleCam;
	Vector3 screenPos;
	Vector3 newPos;
	float tempDistance = 50.0f;
	private Renderer RedicaleRndr;
	
	public void Start()
    {
		 RedicaleRndr = gameObject.GetComponent<Renderer>();
    }
	
	public void GetObjPos()
	{
		RedicaleRndr.enabled = true;
		
    	tempDistance = 50.0f;

        screenPos = VehicleCam.WorldToViewportPoint(gun.position + (gun.forward * tempDistance));
		print(screenPos);
        // A viewport z of 1 puts the reticle one unit in front of GUICam.
        newPos = GUICam.ViewportToWorldPoint(new Vector3(screenPos.x, screenPos.y, 1));

        transform.position = newPos;
	}
	
	public void  OnDrawGizmos() 
	{
		if(gun != null)
		{
			
			Gizmos.color = Color.blue;
        	Gizmos.DrawWireSphere (gun.position + (gun.forward * 50.0f), 1.0f);
		}
		
	}
	
	public void SetActiveRedicle(float dist)
	{
		State = "ACTIVE";
		// Index 1 holds the active look and index 0 the standard one, so each array needs at least
		// two entries.
		RedicleMaterial.SetTexture("_MainTex", RedicleTexture[1]);
		RedicleMaterial.SetColor("_Color", RedicleColor[1]);
	}
	
	public void SetStandardRedicle()
	{
		State = "STANDARD";
		RedicleMaterial.SetTexture("_MainTex", RedicleTexture[0]);
		RedicleMaterial.SetColor("_Color", RedicleColor[0]);
	}
	
	public void OnApplicationQuit()
	{
		// Restores the standard texture and colour on the material when the application quits.
		SetStandardRedicle();
	}
}
