using UnityEngine;

/// <summary>
/// Rotation helpers.
/// </summary>
public static class QuaternionExtensions
{
	/// <summary>
	/// The rotation that takes from to to, relative to from: from * Diff(from, to) == to. Used to
	/// keep a bone's rotation relative to its root.
	/// </summary>
	public static Quaternion Diff(this Quaternion from, Quaternion to)
	{
		return Quaternion.Inverse(from) * to;
	}
}
