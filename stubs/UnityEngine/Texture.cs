// Stand-in for the Unity engine: Texture, Texture2D, RenderTexture, Cubemap and their formats.
// Nothing is drawn: a Texture2D keeps its pixels in a Color array (bottom row first, as Unity),
// a RenderTexture keeps its size and settings.
using System;

namespace UnityEngine
{
	public enum TextureFormat
	{
		Alpha8 = 1,
		RGB24 = 3,
		RGBA32 = 4,
		ARGB32 = 5,
		BGRA32 = 14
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
		static Texture2D s_black, s_white;

		TextureFormat m_format;
		Color[] m_pixels;

		// For assets built from their saved form.
		Texture2D() { m_format = TextureFormat.RGBA32; }

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true, false) { }

		public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear)
		{
			m_Width = width;
			m_Height = height;
			m_format = format;
			m_pixels = new Color[Math.Max(0, width * height)];
		}

		// The pixels, bottom row first; sized to the texture when it was built from its saved form.
		Color[] Pixels
		{
			get
			{
				int count = Math.Max(0, m_Width * m_Height);
				if (m_pixels == null || m_pixels.Length != count) m_pixels = new Color[count];
				return m_pixels;
			}
		}

		public TextureFormat format { get { return m_format; } }

		// A 4x4 texture of black or of white pixels, made once.
		public static Texture2D blackTexture { get { return s_black ?? (s_black = Filled("UnityBlack", new Color(0f, 0f, 0f, 0f))); } }
		public static Texture2D whiteTexture { get { return s_white ?? (s_white = Filled("UnityWhite", Color.white)); } }

		static Texture2D Filled(string name, Color color)
		{
			var t = new Texture2D(4, 4);
			t.name = name;
			Color[] pixels = t.Pixels;
			for (int i = 0; i < pixels.Length; i++) pixels[i] = color;
			return t;
		}

		// Coordinates wrap around, as with the default repeat wrap mode.
		int Index(int x, int y)
		{
			x = ((x % m_Width) + m_Width) % m_Width;
			y = ((y % m_Height) + m_Height) % m_Height;
			return y * m_Width + x;
		}

		public Color GetPixel(int x, int y) { return Pixels[Index(x, y)]; }
		public void SetPixel(int x, int y, Color color) { Pixels[Index(x, y)] = color; }
		public Color[] GetPixels() { return (Color[])Pixels.Clone(); }

		public void SetPixels(Color[] colors)
		{
			Color[] pixels = Pixels;
			if (colors == null || colors.Length != pixels.Length) throw new ArgumentException("Array size must be at least width*height");
			Array.Copy(colors, pixels, pixels.Length);
		}

		// Fills the pixels from bytes laid out in the texture's format, bottom row first.
		public void LoadRawTextureData(byte[] data)
		{
			Color[] pixels = Pixels;
			int size;
			switch (m_format)
			{
				case TextureFormat.Alpha8: size = 1; break;
				case TextureFormat.RGB24: size = 3; break;
				default: size = 4; break;
			}
			if (data == null || data.Length < pixels.Length * size)
				throw new Exception("LoadRawTextureData: not enough data provided (will result in overread).");
			for (int i = 0; i < pixels.Length; i++)
			{
				int o = i * size;
				switch (m_format)
				{
					case TextureFormat.Alpha8: pixels[i] = new Color32(255, 255, 255, data[o]); break;
					case TextureFormat.RGB24: pixels[i] = new Color32(data[o], data[o + 1], data[o + 2], 255); break;
					case TextureFormat.ARGB32: pixels[i] = new Color32(data[o + 1], data[o + 2], data[o + 3], data[o]); break;
					case TextureFormat.BGRA32: pixels[i] = new Color32(data[o + 2], data[o + 1], data[o], data[o + 3]); break;
					default: pixels[i] = new Color32(data[o], data[o + 1], data[o + 2], data[o + 3]); break;
				}
			}
		}

		// Uploads to the graphics card in Unity; the pixels here are already where they are read.
		public void Apply() { }
	}

	public class RenderTexture : Texture
	{
		bool m_created;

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

		public bool Create()
		{
			m_created = m_Width > 0 && m_Height > 0;
			return m_created;
		}

		public void Release() { m_created = false; }
		public bool IsCreated() { return m_created; }
	}

	public sealed class Cubemap : Texture
	{
	}
}
