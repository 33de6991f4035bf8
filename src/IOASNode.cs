/*
 * Draws a sphere at the node and a line along its forward axis, which IOASCluster sets as the
 * node's normal. SetGizmo changes the colors and sphere size, and the Turn methods switch drawing
 * on or off.
 */
using UnityEngine;

public class IOASNode : MonoBehaviour {

	/// <summary>
	/// Stays -1 until IOASCluster.FillNodeList numbers the node by its child order.
	/// </summary>
	public int id = -1;
	public float size = 2f;
	public float normalLength = 1;
	public Color color = Color.green;
	public Color nrmlColor = Color.red;
	public bool gizmosActive = true;

	void OnDrawGizmos () { 
		if(gizmosActive)
		{
			Gizmos.color = color;
	  		Gizmos.DrawSphere(transform.position, size);   
	  		
	  		// draw forward as well
	  		Gizmos.color = nrmlColor;
	  		// normalLength affects only the drawn line, not the node.
	  		Gizmos.DrawLine(transform.position, transform.position + transform.forward * normalLength);
		}
	}

	public void SetGizmo(Color color, float size)
	{
		this.color = color;
		this.size = size;
	}

	public void SetGizmo(Color color, Color nrml, float size)
	{
		this.color = color;
		this.nrmlColor = nrml;
		this.size = size;
	}

	public void TurnOnGizmos()
	{
		gizmosActive = true;
	}

	public void TurnOffGizmos()
	{
		gizmosActive = false;
	}
}
