/*
 * Declares settings only: a VR flag, a speed and a per-axis range.
 */
using UnityEngine;

public class SmoothRandomPosition : MonoBehaviour
{
	public bool		disableIfVR;


	public float speed 	= 1.0f;
	public Vector3 range = new Vector3(1.0f, 1.0f, 1.0f);

}
