// Stand-in for the Unity engine: Vector3.
using System;
using System.Globalization;

namespace UnityEngine
{
	/// <summary>
	/// Value type for 3D points and directions whose Normalize gives zero for lengths of kEpsilon
	/// or less. RotateTowards and SlerpUnclamped turn the unit direction about the cross product of
	/// the two directions, using OppositeAxis when they point opposite ways, and fall back to
	/// MoveTowards or LerpUnclamped when either length is below kEpsilon. SmoothDamp first clamps
	/// the whole change to maxSpeed times smoothTime, then damps each component with
	/// Mathf.SmoothDamp. == treats vectors less than about 1E-05 apart as equal, while Equals
	/// compares the components exactly.
	/// </summary>
	public struct Vector3 : IEquatable<Vector3>
	{
		public const float kEpsilon = 1E-05f;
		public float x;
		public float y;
		public float z;

		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public Vector3(float x, float y) { this.x = x; this.y = y; z = 0f; }

		public float this[int index]
		{
			get
			{
				switch (index)
				{
					case 0: return x;
					case 1: return y;
					case 2: return z;
					default: throw new IndexOutOfRangeException("Invalid Vector3 index!");
				}
			}
			set
			{
				switch (index)
				{
					case 0: x = value; break;
					case 1: y = value; break;
					case 2: z = value; break;
					default: throw new IndexOutOfRangeException("Invalid Vector3 index!");
				}
			}
		}

		public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
		public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }
		public static Vector3 up { get { return new Vector3(0f, 1f, 0f); } }
		public static Vector3 down { get { return new Vector3(0f, -1f, 0f); } }
		public static Vector3 left { get { return new Vector3(-1f, 0f, 0f); } }
		public static Vector3 right { get { return new Vector3(1f, 0f, 0f); } }
		public static Vector3 forward { get { return new Vector3(0f, 0f, 1f); } }
		public static Vector3 back { get { return new Vector3(0f, 0f, -1f); } }

		public float magnitude { get { return Mathf.Sqrt(x * x + y * y + z * z); } }
		public float sqrMagnitude { get { return x * x + y * y + z * z; } }
		public Vector3 normalized { get { return Normalize(this); } }

		public void Set(float newX, float newY, float newZ) { x = newX; y = newY; z = newZ; }
		public void Normalize() { this = Normalize(this); }
		public void Scale(Vector3 scale) { x *= scale.x; y *= scale.y; z *= scale.z; }

		public static Vector3 Normalize(Vector3 value)
		{
			float mag = value.magnitude;
			return mag > kEpsilon ? value / mag : zero;
		}

		public static float Dot(Vector3 a, Vector3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }
		public static Vector3 Cross(Vector3 a, Vector3 b) { return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x); }
		public static float Distance(Vector3 a, Vector3 b) { return (a - b).magnitude; }
		public static float Magnitude(Vector3 v) { return v.magnitude; }
		public static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
		public static Vector3 Min(Vector3 a, Vector3 b) { return new Vector3(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y), Mathf.Min(a.z, b.z)); }
		public static Vector3 Max(Vector3 a, Vector3 b) { return new Vector3(Mathf.Max(a.x, b.x), Mathf.Max(a.y, b.y), Mathf.Max(a.z, b.z)); }
		public static Vector3 Lerp(Vector3 a, Vector3 b, float t) { return LerpUnclamped(a, b, Mathf.Clamp01(t)); }
		public static Vector3 LerpUnclamped(Vector3 a, Vector3 b, float t) { return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t); }

		public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
		{
			Vector3 delta = target - current;
			float dist = delta.magnitude;
			if (dist <= maxDistanceDelta || dist < float.Epsilon) return target;
			return current + delta / dist * maxDistanceDelta;
		}

		public static Vector3 ClampMagnitude(Vector3 vector, float maxLength)
		{
			if (vector.sqrMagnitude > maxLength * maxLength) return vector.normalized * maxLength;
			return vector;
		}

		public static float Angle(Vector3 from, Vector3 to)
		{
			float denominator = Mathf.Sqrt(from.sqrMagnitude * to.sqrMagnitude);
			if (denominator < 1E-15f) return 0f;
			float dot = Mathf.Clamp(Dot(from, to) / denominator, -1f, 1f);
			return Mathf.Acos(dot) * Mathf.Rad2Deg;
		}

		public static Vector3 Project(Vector3 vector, Vector3 onNormal)
		{
			float sqrMag = Dot(onNormal, onNormal);
			if (sqrMag < Mathf.Epsilon) return zero;
			return onNormal * Dot(vector, onNormal) / sqrMag;
		}

		public static Vector3 Reflect(Vector3 inDirection, Vector3 inNormal) { return -2f * Dot(inNormal, inDirection) * inNormal + inDirection; }

		public static void OrthoNormalize(ref Vector3 normal, ref Vector3 tangent)
		{
			normal = Normalize(normal);
			if (normal == zero) normal = forward;
			tangent = Normalize(tangent - Project(tangent, normal));
			if (tangent == zero) tangent = Normalize(Cross(normal, Mathf.Abs(normal.y) < 0.9f ? up : right));
		}

		public static void OrthoNormalize(ref Vector3 normal, ref Vector3 tangent, ref Vector3 binormal)
		{
			OrthoNormalize(ref normal, ref tangent);
			binormal = binormal - Project(binormal, normal) - Project(binormal, tangent);
			binormal = Normalize(binormal);
			if (binormal == zero) binormal = Cross(normal, tangent);
		}

		// Rotates a direction towards another, turning by at most maxRadiansDelta and changing its
		// length by at most maxMagnitudeDelta.
		public static Vector3 RotateTowards(Vector3 current, Vector3 target, float maxRadiansDelta, float maxMagnitudeDelta)
		{
			float currentMag = current.magnitude, targetMag = target.magnitude;
			if (currentMag < kEpsilon || targetMag < kEpsilon) return MoveTowards(current, target, maxMagnitudeDelta);
			Vector3 from = current / currentMag, to = target / targetMag;
			float angle = Mathf.Acos(Mathf.Clamp(Dot(from, to), -1f, 1f));
			float newMag = Mathf.MoveTowards(currentMag, targetMag, maxMagnitudeDelta);
			if (angle < 1E-06f) return to * newMag;
			float step = Mathf.Min(angle, maxRadiansDelta);
			Vector3 axis = Cross(from, to);
			if (axis.sqrMagnitude < 1E-12f) axis = OppositeAxis(from);
			return Quaternion.AngleAxis(step * Mathf.Rad2Deg, axis.normalized) * from * newMag;
		}

		// The axis to turn a direction about towards its opposite: the one at right angles to it
		// nearest the world's up, so that a level direction turns through level headings; for an
		// upright direction, right.
		static Vector3 OppositeAxis(Vector3 from)
		{
			Vector3 side = Cross(from, up);
			return side.sqrMagnitude < 1E-12f ? right : Cross(side, from);
		}

		public static Vector3 Slerp(Vector3 a, Vector3 b, float t) { return SlerpUnclamped(a, b, Mathf.Clamp01(t)); }

		public static Vector3 SlerpUnclamped(Vector3 a, Vector3 b, float t)
		{
			float magA = a.magnitude, magB = b.magnitude;
			if (magA < kEpsilon || magB < kEpsilon) return LerpUnclamped(a, b, t);
			Vector3 from = a / magA, to = b / magB;
			float angle = Mathf.Acos(Mathf.Clamp(Dot(from, to), -1f, 1f));
			float mag = Mathf.LerpUnclamped(magA, magB, t);
			if (angle < 1E-06f) return LerpUnclamped(from, to, t).normalized * mag;
			Vector3 axis = Cross(from, to);
			if (axis.sqrMagnitude < 1E-12f) axis = OppositeAxis(from);
			return Quaternion.AngleAxis(angle * t * Mathf.Rad2Deg, axis.normalized) * from * mag;
		}

		public static Vector3 SmoothDamp(Vector3 current, Vector3 target, ref Vector3 currentVelocity, float smoothTime)
		{
			return SmoothDamp(current, target, ref currentVelocity, smoothTime, Mathf.Infinity, Time.deltaTime);
		}

		public static Vector3 SmoothDamp(Vector3 current, Vector3 target, ref Vector3 currentVelocity, float smoothTime, float maxSpeed)
		{
			return SmoothDamp(current, target, ref currentVelocity, smoothTime, maxSpeed, Time.deltaTime);
		}

		public static Vector3 SmoothDamp(Vector3 current, Vector3 target, ref Vector3 currentVelocity, float smoothTime, float maxSpeed, float deltaTime)
		{
			float vx = currentVelocity.x, vy = currentVelocity.y, vz = currentVelocity.z;
			float maxChange = maxSpeed * Mathf.Max(0.0001f, smoothTime);
			Vector3 change = ClampMagnitude(current - target, maxChange);
			Vector3 clampedTarget = current - change;
			Vector3 result = new Vector3(
				Mathf.SmoothDamp(current.x, clampedTarget.x, ref vx, smoothTime, Mathf.Infinity, deltaTime),
				Mathf.SmoothDamp(current.y, clampedTarget.y, ref vy, smoothTime, Mathf.Infinity, deltaTime),
				Mathf.SmoothDamp(current.z, clampedTarget.z, ref vz, smoothTime, Mathf.Infinity, deltaTime));
			currentVelocity = new Vector3(vx, vy, vz);
			return result;
		}

		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator *(float d, Vector3 a) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }
		public static bool operator ==(Vector3 lhs, Vector3 rhs) { return (lhs - rhs).sqrMagnitude < 9.99999944E-11f; }
		public static bool operator !=(Vector3 lhs, Vector3 rhs) { return !(lhs == rhs); }

		public bool Equals(Vector3 other) { return x.Equals(other.x) && y.Equals(other.y) && z.Equals(other.z); }
		public override bool Equals(object other) { return other is Vector3 && Equals((Vector3)other); }
		public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2); }

		public override string ToString() { return ToString("F1"); }

		public string ToString(string format)
		{
			return "(" + x.ToString(format, CultureInfo.InvariantCulture) + ", " + y.ToString(format, CultureInfo.InvariantCulture) + ", " + z.ToString(format, CultureInfo.InvariantCulture) + ")";
		}
	}
}
