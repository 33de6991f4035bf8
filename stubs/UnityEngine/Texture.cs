// Stand-in for the Unity engine: Texture, Texture2D, RenderTexture, Cubemap and their formats.
// Nothing is drawn: a Texture2D keeps its size and format, a RenderTexture its size and settings.
using System;

namespace UnityEngine
{
	public enum TextureFormat
	{
		Alpha8 = 1,
		RGB24 = 3,
		RGBA32 = 4
	}

	public enum RenderTextureFormat
	{
		ARGB32 = 0,
		Depth = 1,
		ARGBHalf = 2,
		Default = 7,
		DefaultHDR = 9
	}

	public class Texture : Object
	{
		// The size, as the asset is saved.
		[SerializeField] internal int m_Width, m_Height;

		protected Texture() { }

		public virtual int width
		{
			get { return m_Width; }
			set { throw new Exception("not implemented"); }
		}

		public virtual int height
		{
			get { return m_Height; }
			set { throw new Exception("not implemented"); }
		}
	}

	public class Texture2D : Texture
	{
		static Texture2D s_black;

		TextureFormat m_format;

		// For assets built from their saved form.
		Texture2D() { m_format = TextureFormat.RGBA32; }

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true, false) { }

		public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear)
		{
			m_Width = width;
			m_Height = height;
			m_format = format;
		}

		// A 4x4 texture, made once.
		public static Texture2D blackTexture { get { return s_black ?? (s_black = new Texture2D(4, 4) { name = "UnityBlack" }); } }

		// Checks that the bytes fill the texture in its format; nothing reads pixels back, so none are kept.
		public void LoadRawTextureData(byte[] data)
		{
			int size = m_format == TextureFormat.Alpha8 ? 1 : m_format == TextureFormat.RGB24 ? 3 : 4;
			if (data == null || data.Length < Math.Max(0, m_Width * m_Height) * size)
				throw new Exception("LoadRawTextureData: not enough data provided (will result in overread).");
		}

		// Uploads to the graphics card in Unity; nothing is drawn here.
		public void Apply() { }
	}

	public class RenderTexture : Texture
	{
		// For assets built from their saved form.
		RenderTexture() { }

		public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }

		public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
		{
			m_Width = width;
			m_Height = height;
			this.depth = depth;
			this.format = format;
		}

		public override int width
		{
			get { return m_Width; }
			set { m_Width = value; }
		}

		public override int height
		{
			get { return m_Height; }
			set { m_Height = value; }
		}

		public int depth { get; set; }
		public RenderTextureFormat format { get; set; }
		public bool isCubemap { get; set; }
		public bool useMipMap { get; set; }

		public bool Create() { return m_Width > 0 && m_Height > 0; }

		// Frees the texture's memory on the graphics card in Unity; nothing is held here.
		public void Release() { }
	}

	public sealed class Cubemap : Texture
	{
	}
}
