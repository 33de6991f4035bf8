using UnityEngine;
using System.Collections;

/// <summary>
/// Moves collider objects onto their targets every UpdateRate seconds instead of every frame.
/// </summary>
public class AttachObject : MonoBehaviour
 {
	public GameObject ColliderContainer;
	public Transform[] ColliderObj ;			//limb that holds collider prefabs
	public Transform[] Target;					//limb that this object follows
	public Vector3[] Offset;					//offset to target ( object/limb )
	private float NextUpdate;				//number used for refresh
	public float UpdateRate = 0.1f;			//how fast the literal update is.. lower value = more refresh
	
	System.Collections.ArrayList limbList = new System.Collections.ArrayList();
	System.Collections.ArrayList targetList = new System.Collections.ArrayList();
	System.Collections.ArrayList offsetList = new System.Collections.ArrayList();	
	
	public void  Start ()
	{
		// Target and Offset are paired with ColliderObj by index and must be at least as long.
		for(int i=0;i<ColliderObj.Length;i++)
		{
			limbList.Add(ColliderObj[i]);
			targetList.Add(Target[i]);
			offsetList.Add(Offset[i]);
		}
	}
	
	/// <summary>
	/// Limbs are matched by GameObject name, not by reference.
	/// </summary>
	public void RemoveLimb (GameObject currentLimb)
	{
		for(int i=0;i<limbList.Count;i++)
		{
			Transform cl = (Transform)limbList[i];
			if(cl.gameObject.name == currentLimb.name)
			{
				limbList.RemoveAt(i);
				targetList.RemoveAt(i);
				offsetList.RemoveAt(i);				
			}
		}
	}
	
	public void Update ()
	{
		// If something deactivates the container, it is switched back on the next frame.
		if(!ColliderContainer.activeSelf)
			ColliderContainer.SetActive(true);
		
		if (Time.time > NextUpdate)
		{
			NextUpdate = Time.time + UpdateRate;
			//loop  through the target array and update the masterobj index with rotation and position of real target
			for(int i=0;i<limbList.Count;i++)
			{
				Transform limb = (Transform)limbList[i];
				Transform target = (Transform)targetList[i];
				Vector3 offset = (Vector3)offsetList[i];
				// The offset is in the target's local axes, so (0,0,1) stays one unit along the
				// target's forward as it turns. TransformDirection ignores scale.
				limb.position = target.position + target.TransformDirection(offset);
				limb.rotation = target.rotation;
			}
		}
	}
}
