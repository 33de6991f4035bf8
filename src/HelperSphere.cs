/*
 * Draws an editor sphere gizmo at this object, optionally with a forward ray, and lets other code
 * recolor, resize or hide it.
 */
using UnityEngine;

public class HelperSphere : MonoBehaviour {
	private bool gizmosActive = true;
	public float size = 2f;
	public Color color = Color.green;
	
	public bool drawNormal = true;
	public Color nrmlColor = Color.red;
	public float nrmlRayLength = 20f;
	
	public void OnDrawGizmos() {
		if (gizmosActive) {
			Gizmos.color = color;
			// An attached SphereCollider's radius takes precedence over size.
			if (gameObject.GetComponent<SphereCollider>()) {
				Gizmos.DrawSphere(transform.position, gameObject.GetComponent<SphereCollider>().radius);
			} else {
				Gizmos.DrawSphere(transform.position, size);
			}
	
			if (drawNormal) {
				Gizmos.color = nrmlColor;
				Gizmos.DrawRay(transform.position, transform.forward * nrmlRayLength);
			}
		}
	}

	public void SetGizmo(Color newColor, float newSize) {
		color = newColor;
		size = newSize;
	}

	public void SetGizmo(Color newColor, Color newNormal, float newSize) {
		color = newColor;
		nrmlColor = newNormal;
		size = newSize;
	}

	/// <summary>
	/// newDrawNormal defaults to false, so calls that omit it also hide the forward ray.
	/// </summary>
	public void ActivateGizmo(bool value, Color newColor, float newSize, bool newDrawNormal = false) {
		gizmosActive = value;
		color = newColor;
		size = newSize;
		drawNormal = newDrawNormal;
	}

	public void TurnOnGizmos() {
		gizmosActive = true;
	}

	public void TurnOffGizmos() {
		gizmosActive = false;
	}
}
