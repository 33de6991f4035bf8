/*
 * Turns this object toward target each LateUpdate, optionally after snapping it to anchorPosition.
 * With smooth on, it aims at a point that eases toward the target instead of the target itself.
 */
using UnityEngine;

public class SmoothLookAt : MonoBehaviour
{

	public	Transform		target;
	
	public	Transform			anchorPosition;
	public	Transform			anchorParent;

	public	float			damping 		= 6.0f;
	public	bool			smooth 			= true;
	
	/// <summary>
	/// Starts at the zero vector, so the first smooth frames sweep from the world origin toward the
	/// target.
	/// </summary>
	private	Vector3			smoothTargetPos;
	
	// Use this for initialization
	public void Start()
	{
		if(anchorParent)
		{
			transform.parent = anchorParent;
		}
		
		if(GetComponent<Rigidbody>()!=null)
		{
			// Freezing physics rotation leaves LookAt as the only thing that turns the body.
			GetComponent<Rigidbody>().freezeRotation = true;
		}
	}
	
	// Update is called once per frame
	public void LateUpdate()
	{
		if(anchorPosition)
		{
			transform.position			= anchorPosition.position;
		}
		
		if(target != null)
		{
			if(smooth)
			{
				// Look at and dampen the rotation
				smoothTargetPos			= Vector3.Slerp(smoothTargetPos,target.position,Time.deltaTime * damping);
				transform.LookAt(smoothTargetPos);
			}
			else
			{
				transform.LookAt(target);
			}
		}
	}
	
}
