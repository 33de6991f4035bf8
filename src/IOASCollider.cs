/*
 * Draws a yellow wire box matching this object's BoxCollider unless gizmos are turned off.
 * IOASCluster writes its cluster number into id.
 */
using UnityEngine;

public class IOASCollider : MonoBehaviour {

	public int id;
	bool gizmosActive = true;

	public void OnDrawGizmos () {
		if(gizmosActive)
		{
			// For simplicity, lets use BC.size to instantiate the gizmo wire
			BoxCollider bc = gameObject.GetComponent<BoxCollider>();

			// With Gizmos.matrix set, the cube drawn at Vector3.zero with bc.size follows the
			// object's position, rotation and scale.
			Matrix4x4 rotationMatrix = Matrix4x4.TRS(transform.position, transform.rotation, transform.lossyScale);
           	Gizmos.matrix = rotationMatrix;
        	Gizmos.color = Color.yellow;

	  		Gizmos.DrawWireCube(Vector3.zero, bc.size);   
		} 
	}

	public void TurnOffGizmos()
	{
		gizmosActive = false;
	}

	public void TurnOnGizmos()
	{
		gizmosActive = true;
	}
}
