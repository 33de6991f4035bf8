/*
 * Draws a flat blue editor circle of radius hideRadius around this spot.
 */
using UnityEngine;

[RequireComponent(typeof(SphereCollider))]
public class HidingSpot : MonoBehaviour {
	
	public float hideRadius = 10.0f;

	void OnDrawGizmos() {
		DebugExtension.DrawCircle(transform.position, Vector3.up, Color.blue, hideRadius);
	}
}
