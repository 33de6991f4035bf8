// Stand-in for the Unity engine: Material and Shader. Nothing is drawn; a material keeps the
// shader and properties that are set on it and gives them back.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Shader : Object
	{
		static readonly Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();

		Shader() { }

		// The shader of that name; the same object for the same name.
		public static Shader Find(string name)
		{
			if (name == null) return null;
			Shader shader;
			if (!s_shaders.TryGetValue(name, out shader) || shader == null)
			{
				shader = new Shader();
				shader.name = name;
				s_shaders[name] = shader;
			}
			return shader;
		}
	}

	public class Material : Object
	{
		// Colours and vectors share one store, as in Unity (SetColor then GetVector reads it back).
		readonly Dictionary<string, Vector4> m_vectors = new Dictionary<string, Vector4>();
		readonly Dictionary<string, float> m_floats = new Dictionary<string, float>();
		readonly Dictionary<string, Texture> m_textures = new Dictionary<string, Texture>();
		readonly Dictionary<string, Vector2> m_offsets = new Dictionary<string, Vector2>();

		// The renderer (or null) whose per-renderer copy this is.
		internal Renderer m_owner;

		// For assets built from their saved form.
		Material() { }

		public Material(Shader shader)
		{
			this.shader = shader;
		}

		public Material(Material source)
		{
			name = source.name;
			shader = source.shader;
			foreach (var p in source.m_vectors) m_vectors[p.Key] = p.Value;
			foreach (var p in source.m_floats) m_floats[p.Key] = p.Value;
			foreach (var p in source.m_textures) m_textures[p.Key] = p.Value;
			foreach (var p in source.m_offsets) m_offsets[p.Key] = p.Value;
		}

		public Shader shader { get; set; }

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public Texture mainTexture
		{
			get { return GetTexture("_MainTex"); }
			set { SetTexture("_MainTex", value); }
		}

		public void SetColor(string name, Color value) { m_vectors[name] = value; }

		// An unset "_Color" reads as white, the shaders' default tint; other unset colours as clear.
		public Color GetColor(string name)
		{
			Vector4 v;
			if (m_vectors.TryGetValue(name, out v)) return v;
			return name == "_Color" ? Color.white : Color.clear;
		}

		public void SetVector(string name, Vector4 value) { m_vectors[name] = value; }

		public Vector4 GetVector(string name)
		{
			Vector4 v;
			return m_vectors.TryGetValue(name, out v) ? v : (Vector4)GetColor(name);
		}

		public void SetFloat(string name, float value) { m_floats[name] = value; }

		public float GetFloat(string name)
		{
			float f;
			return m_floats.TryGetValue(name, out f) ? f : 0f;
		}

		public void SetTexture(string name, Texture value) { m_textures[name] = value; }

		public Texture GetTexture(string name)
		{
			Texture t;
			return m_textures.TryGetValue(name, out t) ? t : null;
		}

		public void SetTextureOffset(string name, Vector2 value) { m_offsets[name] = value; }

		public Vector2 GetTextureOffset(string name)
		{
			Vector2 v;
			return m_offsets.TryGetValue(name, out v) ? v : Vector2.zero;
		}

		public void EnableKeyword(string keyword) { }
		public void DisableKeyword(string keyword) { }
	}
}
