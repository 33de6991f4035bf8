using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Replaces one part of a character's model (helmet, body, legs...) with another model loaded
/// from Resources. A skinned part is bound to the character's own skeleton, found under root by
/// bone names, so it moves with the character like the part it replaces.
/// </summary>
public static class ModelSwapper
{
	/// <summary>
	/// Puts the model at modelPath in place of current: same parent, same local placement, same
	/// name. Returns the new renderer; when the model cannot be loaded or has no renderer, current
	/// is kept and returned.
	/// </summary>
	public static Renderer Swap(Renderer current, string modelPath, Transform root)
	{
		GameObject model = Resources.Load(modelPath) as GameObject;
		if (model == null || model.GetComponentInChildren<Renderer>() == null)
		{
			Debug.LogWarning("ModelSwapper: no model at " + modelPath);
			return current;
		}

		GameObject instance = Object.Instantiate(model) as GameObject;
		Renderer renderer = instance.GetComponentInChildren<Renderer>();

		Transform target = renderer.transform;
		target.parent = current.transform.parent;
		target.localPosition = current.transform.localPosition;
		target.localRotation = current.transform.localRotation;
		target.localScale = current.transform.localScale;
		target.name = current.name;

		SkinnedMeshRenderer skinned = renderer as SkinnedMeshRenderer;
		if (skinned != null)
		{
			BindToSkeleton(skinned, root);
		}

		// What is left of the loaded model (its own skeleton, a wrapper) is not needed.
		if (instance != renderer.gameObject)
		{
			Object.Destroy(instance);
		}
		Object.Destroy(current.gameObject);

		return renderer;
	}

	/// <summary>
	/// Points the renderer's bones at the bones of the same names under root; a bone that root does
	/// not have keeps the model's own.
	/// </summary>
	private static void BindToSkeleton(SkinnedMeshRenderer skinned, Transform root)
	{
		Dictionary<string, Transform> skeleton = new Dictionary<string, Transform>();
		foreach (Transform bone in root.GetComponentsInChildren<Transform>(true))
		{
			if (!skeleton.ContainsKey(bone.name))
			{
				skeleton.Add(bone.name, bone);
			}
		}

		Transform[] bones = skinned.bones;
		for (int i = 0; i < bones.Length; i++)
		{
			Transform bone;
			if (bones[i] != null && skeleton.TryGetValue(bones[i].name, out bone))
			{
				bones[i] = bone;
			}
		}
		skinned.bones = bones;

		Transform rootBone;
		if (skinned.rootBone != null && skeleton.TryGetValue(skinned.rootBone.name, out rootBone))
		{
			skinned.rootBone = rootBone;
		}
	}
}
