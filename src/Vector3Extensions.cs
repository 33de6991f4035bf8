using UnityEngine;

/// <summary>
/// Helpers for positions and directions measured on the horizontal plane.
/// </summary>
public static class Vector3Extensions
{
	/// <summary>
	/// The vector with its height (y) set to 0.
	/// </summary>
	public static Vector3 NoHeight(this Vector3 vector)
	{
		return new Vector3(vector.x, 0f, vector.z);
	}

	/// <summary>
	/// The vector with its height (y) replaced.
	/// </summary>
	public static Vector3 SetHeight(this Vector3 vector, float height)
	{
		return new Vector3(vector.x, height, vector.z);
	}
}
