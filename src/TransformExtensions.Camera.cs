using UnityEngine;

public static partial class TransformExtensions
{
	/// <summary>
	/// Places the transform on the line from the camera to worldPosition, distance in front of
	/// the camera, so it covers that point on screen and is drawn over the world. Returns the
	/// point's depth along the camera's forward axis; when it is not in front of the camera
	/// (depth 0 or less) the transform is not moved. The camera is the world camera of the
	/// transform's Canvas, else the main camera; with neither the result is -1.
	/// </summary>
	public static float SetInFrontOfCamera(this Transform transform, Vector3 worldPosition, float distance)
	{
		Camera camera = null;
		Canvas canvas = transform.GetComponent<Canvas>();
		if (canvas != null)
		{
			camera = canvas.worldCamera;
		}
		if (camera == null)
		{
			camera = Camera.main;
		}
		if (camera == null)
		{
			return -1f;
		}

		Transform cameraTransform = camera.transform;
		Vector3 toPoint = worldPosition - cameraTransform.position;
		float depth = Vector3.Dot(toPoint, cameraTransform.forward);
		if (depth > 0f)
		{
			transform.position = cameraTransform.position + toPoint * (distance / depth);
		}
		return depth;
	}
}
