/*
 * Turns the object at start to face the ground point found straight below the target.
 */
using UnityEngine;

public class StructureRamp : MonoBehaviour {
  public LayerMask groundMask;
  public Transform target;

  void Start() {
    RaycastHit hit;
    if (Physics.Raycast(target.position, -Vector3.up, out hit, Mathf.Infinity, groundMask)) {
      transform.LookAt(hit.point);
    }
  }
}
