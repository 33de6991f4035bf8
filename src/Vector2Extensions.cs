using UnityEngine;

/// <summary>
/// Helpers for a Vector2 used as a range, x the minimum and y the maximum.
/// </summary>
public static class Vector2Extensions
{
	/// <summary>
	/// A random value between range.x and range.y; with randomSign it is negated half of the time,
	/// so RandomFromRange(new Vector2(1, 2), true) lies in -2..-1 or 1..2.
	/// </summary>
	public static float RandomFromRange(this Vector2 range, bool randomSign = false)
	{
		float value = Random.Range(range.x, range.y);
		if (randomSign && Random.value < 0.5f)
		{
			value = -value;
		}
		return value;
	}
}
