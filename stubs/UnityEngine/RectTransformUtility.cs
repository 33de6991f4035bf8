// Stand-in for the Unity engine: RectTransformUtility, the screen-to-UI geometry.
namespace UnityEngine
{
	public static class RectTransformUtility
	{
		// Where the ray through the screen point meets the rectangle's plane. Without a camera (a
		// canvas drawn over the screen) the ray runs straight into the screen from the point itself.
		public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
		{
			worldPoint = Vector3.zero;
			Ray ray = cam != null
				? cam.ScreenPointToRay(screenPoint)
				: new Ray(new Vector3(screenPoint.x, screenPoint.y, -100f), Vector3.forward);
			Vector3 normal = rect.rotation * Vector3.back;
			float facing = Vector3.Dot(ray.direction, normal);
			if (Mathf.Abs(facing) < 1e-6f) return false;
			float distance = Vector3.Dot(rect.position - ray.origin, normal) / facing;
			if (distance < 0f) return false;
			worldPoint = ray.GetPoint(distance);
			return true;
		}
	}
}
