using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Transform helpers. In the setters, t set to true changes the local value instead of the world
/// one. The camera helper is in TransformExtensions.Camera.cs.
/// </summary>
public static partial class TransformExtensions
{
	/// <summary>
	/// The components of type T on the transform's direct children (not on the transform itself
	/// and not deeper), in child order; children without one are skipped.
	/// </summary>
	public static List<T> GetImmediateChildrenComponents<T>(this Transform transform) where T : Component
	{
		List<T> components = new List<T>();
		for (int i = 0; i < transform.childCount; i++)
		{
			T component = transform.GetChild(i).GetComponent<T>();
			if (component != null)
			{
				components.Add(component);
			}
		}
		return components;
	}

	public static void SetPositionX(this Transform transform, float x, bool t = false)
	{
		Vector3 position = t ? transform.localPosition : transform.position;
		position.x = x;
		if (t)
		{
			transform.localPosition = position;
		}
		else
		{
			transform.position = position;
		}
	}

	public static void SetPositionY(this Transform transform, float y, bool t = false)
	{
		Vector3 position = t ? transform.localPosition : transform.position;
		position.y = y;
		if (t)
		{
			transform.localPosition = position;
		}
		else
		{
			transform.position = position;
		}
	}

	public static void SetEulerY(this Transform transform, float y, bool t = false)
	{
		Vector3 euler = t ? transform.localEulerAngles : transform.eulerAngles;
		euler.y = y;
		if (t)
		{
			transform.localEulerAngles = euler;
		}
		else
		{
			transform.eulerAngles = euler;
		}
	}

	/// <summary>
	/// Puts the transform's object and all of its descendants on the layer.
	/// </summary>
	public static void SetLayerRecursively(this Transform transform, int layer)
	{
		transform.gameObject.layer = layer;
		for (int i = 0; i < transform.childCount; i++)
		{
			transform.GetChild(i).SetLayerRecursively(layer);
		}
	}
}
