namespace Utilities
{
	using UnityEngine;

	/// <summary>
	/// Easing of a 0..1 progress value, picked per use in the inspector.
	/// </summary>
	public static class Smooth
	{
		public enum SmoothType
		{
			LINEAR
		}

		/// <summary>
		/// The eased progress for t (clamped to 0..1).
		/// </summary>
		public static float Ease(SmoothType type, float t)
		{
			t = Mathf.Clamp01(t);
			switch (type)
			{
				case SmoothType.LINEAR:
				default:
					return t;
			}
		}

		/// <summary>
		/// The value between from and to at the eased progress t; for example LINEAR from 0.9 to 1
		/// at t 0.5 gives 0.95.
		/// </summary>
		public static float Ease(SmoothType type, float from, float to, float t)
		{
			return from + (to - from) * Ease(type, t);
		}
	}
}
