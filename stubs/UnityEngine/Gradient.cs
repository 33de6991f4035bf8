// Stand-in for the Unity engine: Gradient, GradientColorKey and GradientAlphaKey. Evaluate blends
// the colour keys and the alpha keys linearly; a new gradient is opaque white.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct GradientColorKey
	{
		public Color color;
		public float time;

		public GradientColorKey(Color col, float time)
		{
			color = col;
			this.time = time;
		}
	}

	[Serializable]
	public struct GradientAlphaKey
	{
		public float alpha;
		public float time;

		public GradientAlphaKey(float alpha, float time)
		{
			this.alpha = alpha;
			this.time = time;
		}
	}

	[Serializable]
	public class Gradient
	{
		GradientColorKey[] m_ColorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
		GradientAlphaKey[] m_AlphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

		public Color Evaluate(float time)
		{
			Color rgb = Color.white;
			GradientColorKey[] c = m_ColorKeys;
			if (c.Length > 0)
			{
				int i = Segment(c.Length, j => c[j].time, time);
				if (i < 0) rgb = c[0].color;
				else if (i >= c.Length - 1) rgb = c[c.Length - 1].color;
				else rgb = Color.Lerp(c[i].color, c[i + 1].color, Fraction(c[i].time, c[i + 1].time, time));
			}
			float alpha = 1f;
			GradientAlphaKey[] a = m_AlphaKeys;
			if (a.Length > 0)
			{
				int i = Segment(a.Length, j => a[j].time, time);
				if (i < 0) alpha = a[0].alpha;
				else if (i >= a.Length - 1) alpha = a[a.Length - 1].alpha;
				else alpha = Mathf.Lerp(a[i].alpha, a[i + 1].alpha, Fraction(a[i].time, a[i + 1].time, time));
			}
			return new Color(rgb.r, rgb.g, rgb.b, alpha);
		}

		// The index of the last key at or before time; -1 before the first key.
		static int Segment(int count, Func<int, float> timeOf, float time)
		{
			int i = -1;
			while (i + 1 < count && timeOf(i + 1) <= time) i++;
			return i;
		}

		static float Fraction(float t0, float t1, float time) { return t1 > t0 ? (time - t0) / (t1 - t0) : 1f; }
	}
}
