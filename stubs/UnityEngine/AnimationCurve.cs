// Stand-in for the Unity engine: AnimationCurve and Keyframe. Evaluate interpolates between keys
// with cubic Hermite splines from their tangents and holds the end values outside the keys.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Keyframe
	{
		float m_Time;
		float m_Value;
		float m_InTangent;
		float m_OutTangent;

		public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }

		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			m_Time = time;
			m_Value = value;
			m_InTangent = inTangent;
			m_OutTangent = outTangent;
		}

		public float time { get { return m_Time; } set { m_Time = value; } }
		public float value { get { return m_Value; } set { m_Value = value; } }
		public float inTangent { get { return m_InTangent; } set { m_InTangent = value; } }
		public float outTangent { get { return m_OutTangent; } set { m_OutTangent = value; } }
	}

	[Serializable]
	public class AnimationCurve
	{
		Keyframe[] m_Curve = new Keyframe[0];

		public AnimationCurve() { }

		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

		// The keys, sorted by time; a copy either way, as Unity gives.
		public Keyframe[] keys
		{
			get { return (Keyframe[])m_Curve.Clone(); }
			set
			{
				var copy = value == null ? new Keyframe[0] : (Keyframe[])value.Clone();
				Array.Sort(copy, (a, b) => a.time.CompareTo(b.time));
				m_Curve = copy;
			}
		}

		/// <summary>
		/// Outside the keys this stub always holds the end values, like Unity's default clamp wrap
		/// mode. It has no preWrapMode or postWrapMode, so Unity's loop and ping-pong wrapping
		/// can't be chosen, and it ignores the tangent weights that Unity's Keyframe can carry.
		/// </summary>
		public float Evaluate(float time)
		{
			Keyframe[] k = m_Curve;
			if (k.Length == 0) return 0f;
			if (time <= k[0].time) return k[0].value;
			int last = k.Length - 1;
			if (time >= k[last].time) return k[last].value;
			int i = 0;
			while (i < last - 1 && time >= k[i + 1].time) i++;
			Keyframe a = k[i], b = k[i + 1];
			float dt = b.time - a.time;
			if (dt <= 0f) return b.value;
			if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value;
			float s = (time - a.time) / dt;
			float s2 = s * s, s3 = s2 * s;
			float h00 = 2f * s3 - 3f * s2 + 1f;
			float h10 = s3 - 2f * s2 + s;
			float h01 = -2f * s3 + 3f * s2;
			float h11 = s3 - s2;
			return h00 * a.value + h10 * dt * a.outTangent + h01 * b.value + h11 * dt * b.inTangent;
		}
	}
}
