// Stand-in for the engine's standard image effects: PostEffectsBase, the base of the camera image
// effects. Nothing is rendered; it checks what an effect needs (a shader) and turns the effect off
// when that is missing.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	public class PostEffectsBase : MonoBehaviour
	{
		protected bool isSupported = true;

		public virtual bool CheckResources()
		{
			return isSupported;
		}

		// The stand-in's device supports every effect, with or without the depth texture.
		protected bool CheckSupport(bool needDepth)
		{
			isSupported = true;
			return true;
		}

		// The material for the shader: the one given when it is already made, a new one otherwise;
		// no shader turns the effect off.
		protected Material CheckShaderAndCreateMaterial(Shader s, Material m2Create)
		{
			if (s == null)
			{
				Debug.Log("Missing shader in " + ToString());
				enabled = false;
				return null;
			}
			if (m2Create != null) return m2Create;
			return new Material(s);
		}

		protected void ReportAutoDisable()
		{
			Debug.LogWarning("The image effect " + ToString() + " has been disabled as it's not supported on the current platform.");
		}
	}
}
