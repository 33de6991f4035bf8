// Stand-in for the Unity engine: Rigidbody, ForceMode, RigidbodyConstraints and
// RigidbodyInterpolation. Each fixed step a non-kinematic body takes gravity, the forces and
// torques added since the last step and its drag, then moves its transform by its velocity and
// turns it by its angular velocity; kinematic bodies only follow MovePosition/MoveRotation.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode
	{
		Force = 0,
		Impulse = 1,
		VelocityChange = 2,
		Acceleration = 5
	}

	[Flags]
	public enum RigidbodyConstraints
	{
		None = 0,
		FreezePositionX = 2,
		FreezePositionY = 4,
		FreezePositionZ = 8,
		FreezeRotationX = 16,
		FreezeRotationY = 32,
		FreezeRotationZ = 64,
		FreezePosition = 14,
		FreezeRotation = 112,
		FreezeAll = 126
	}

	public enum RigidbodyInterpolation
	{
		None = 0,
		Interpolate = 1,
		Extrapolate = 2
	}

	public class Rigidbody : Component
	{
		const float MaxAngularVelocity = 7f;

		Vector3 m_velocity;
		Vector3 m_angularVelocity;
		float m_mass = 1f;
		float m_drag;
		float m_angularDrag = 0.05f;
		bool m_useGravity = true;
		bool m_isKinematic;
		RigidbodyConstraints m_constraints;
		RigidbodyInterpolation m_interpolation;
		Vector3 m_centerOfMass;
		bool m_centerOfMassSet;
		// Per unit of mass, in the body's local axes; zero until first needed.
		Vector3 m_inertiaPerMass;

		// Added since the last step: forces (N) and impulses (N s), torques and angular impulses.
		Vector3 m_force, m_impulse, m_torque, m_angularImpulse;
		bool m_hasMovePosition, m_hasMoveRotation;
		Vector3 m_movePosition;
		Quaternion m_moveRotation;

		public Rigidbody() { PhysicsWorld.Add(this); }

		public Vector3 velocity { get { return m_velocity; } set { m_velocity = value; } }
		public Vector3 angularVelocity { get { return m_angularVelocity; } set { m_angularVelocity = value; } }

		public float mass
		{
			get { return m_mass; }
			set { m_mass = Mathf.Max(1E-07f, value); }
		}

		public float drag { get { return m_drag; } set { m_drag = Mathf.Max(0f, value); } }
		public float angularDrag { get { return m_angularDrag; } set { m_angularDrag = Mathf.Max(0f, value); } }
		public bool useGravity { get { return m_useGravity; } set { m_useGravity = value; } }
		public bool isKinematic { get { return m_isKinematic; } set { m_isKinematic = value; } }
		public RigidbodyConstraints constraints { get { return m_constraints; } set { m_constraints = value; } }
		/// <summary>
		/// The interpolation mode is only stored: Simulate moves the transform once per fixed step,
		/// whereas Unity smooths the drawn transform between steps when this is set.
		/// </summary>
		public RigidbodyInterpolation interpolation { get { return m_interpolation; } set { m_interpolation = value; } }

		public bool freezeRotation
		{
			get { return (m_constraints & RigidbodyConstraints.FreezeRotation) == RigidbodyConstraints.FreezeRotation; }
			set
			{
				if (value) m_constraints |= RigidbodyConstraints.FreezeRotation;
				else m_constraints &= ~RigidbodyConstraints.FreezeRotation;
			}
		}

		public Vector3 position
		{
			get { return transform.position; }
			set { transform.position = value; }
		}

		public Quaternion rotation
		{
			get { return transform.rotation; }
			set { transform.rotation = value; }
		}

		// In local space; by default the centre of the body's colliders.
		public Vector3 centerOfMass
		{
			get
			{
				if (!m_centerOfMassSet) ResetCenterOfMass();
				return m_centerOfMass;
			}
			set
			{
				m_centerOfMass = value;
				m_centerOfMassSet = true;
			}
		}

		public void ResetCenterOfMass()
		{
			// This is the centre of the box around all the colliders. Unity works it out from each
			// collider's own shape and volume, so uneven sets of colliders give a different centre
			// there.
			Bounds? b = CollidersBounds();
			m_centerOfMass = b.HasValue ? transform.InverseTransformPoint(b.Value.center) : Vector3.zero;
			m_centerOfMassSet = true;
		}

		// That of a solid box the size of the body's colliders (a unit box without colliders).
		public void ResetInertiaTensor()
		{
			// Unity derives the tensor from the real shapes of the colliders, so spheres, capsules
			// or several separate colliders give values other than those of this one box.
			Bounds? b = CollidersBounds();
			Vector3 size = Vector3.one;
			if (b.HasValue)
			{
				Vector3 local = Quaternion.Inverse(transform.rotation) * b.Value.size;
				size = new Vector3(Mathf.Abs(local.x), Mathf.Abs(local.y), Mathf.Abs(local.z));
			}
			float x2 = size.x * size.x, y2 = size.y * size.y, z2 = size.z * size.z;
			m_inertiaPerMass = new Vector3(Mathf.Max(1E-04f, (y2 + z2) / 12f), Mathf.Max(1E-04f, (x2 + z2) / 12f), Mathf.Max(1E-04f, (x2 + y2) / 12f));
		}

		// The world box around the live colliders that belong to this body.
		Bounds? CollidersBounds()
		{
			Bounds? all = null;
			foreach (Collider c in gameObject.GetComponentsInChildren<Collider>())
			{
				if (!PhysicsWorld.IsLive(c) || !ReferenceEquals(PhysicsWorld.BodyOf(c), this)) continue;
				Bounds b = c.WorldBounds();
				if (all.HasValue)
				{
					Bounds u = all.Value;
					u.Encapsulate(b);
					all = u;
				}
				else all = b;
			}
			return all;
		}

		internal Vector3 worldCenterOfMass { get { return transform.TransformPoint(centerOfMass); } }

		// ---- forces ----

		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			switch (mode)
			{
				case ForceMode.Force: m_force += force; break;
				case ForceMode.Acceleration: m_force += force * m_mass; break;
				case ForceMode.Impulse: m_impulse += force; break;
				case ForceMode.VelocityChange: m_impulse += force * m_mass; break;
			}
		}

		public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force) { AddForce(transform.TransformDirection(force), mode); }
		public void AddRelativeForce(float x, float y, float z, ForceMode mode = ForceMode.Force) { AddRelativeForce(new Vector3(x, y, z), mode); }

		// Torques are in world space; Acceleration and VelocityChange ignore the inertia.
		public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
		{
			switch (mode)
			{
				case ForceMode.Force: m_torque += torque; break;
				case ForceMode.Acceleration: m_torque += ApplyInertia(torque) * m_mass; break;
				case ForceMode.Impulse: m_angularImpulse += torque; break;
				case ForceMode.VelocityChange: m_angularImpulse += ApplyInertia(torque) * m_mass; break;
			}
		}

		public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force) { AddTorque(transform.TransformDirection(torque), mode); }

		public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
		{
			AddForce(force, mode);
			AddTorque(Vector3.Cross(position - worldCenterOfMass, force), mode);
		}

		// A push away from the explosion (lowered by upwardsModifier) that falls off linearly to
		// nothing at the radius; a radius of 0 reaches everywhere at full strength.
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
		{
			Vector3 center = worldCenterOfMass;
			float distance = Vector3.Distance(center, explosionPosition);
			if (explosionRadius > 0f && distance > explosionRadius) return;
			float falloff = explosionRadius > 0f ? 1f - distance / explosionRadius : 1f;
			Vector3 away = center - (explosionPosition - Vector3.up * upwardsModifier);
			if (away.sqrMagnitude < 1E-12f) away = Vector3.up;
			AddForce(away.normalized * (explosionForce * falloff), mode);
		}

		public Vector3 GetPointVelocity(Vector3 worldPoint)
		{
			return m_velocity + Vector3.Cross(m_angularVelocity, worldPoint - worldCenterOfMass);
		}

		public void MovePosition(Vector3 position)
		{
			m_movePosition = position;
			m_hasMovePosition = true;
		}

		public void MoveRotation(Quaternion rot)
		{
			m_moveRotation = rot;
			m_hasMoveRotation = true;
		}

		// The inertia tensor applied to a world vector (torque to angular acceleration times mass).
		Vector3 ApplyInertia(Vector3 world)
		{
			if (m_inertiaPerMass == Vector3.zero) ResetInertiaTensor();
			Quaternion r = transform.rotation;
			Vector3 local = Quaternion.Inverse(r) * world;
			return r * Vector3.Scale(local, m_inertiaPerMass);
		}

		Vector3 DivideByInertia(Vector3 world)
		{
			if (m_inertiaPerMass == Vector3.zero) ResetInertiaTensor();
			Quaternion r = transform.rotation;
			Vector3 local = Quaternion.Inverse(r) * world;
			var i = m_inertiaPerMass * m_mass;
			return r * new Vector3(local.x / i.x, local.y / i.y, local.z / i.z);
		}

		// ---- the fixed step ----

		internal void Simulate(float dt)
		{
			Transform t = transform;
			if (m_hasMovePosition) t.position = m_movePosition;
			if (m_hasMoveRotation) t.rotation = m_moveRotation;
			m_hasMovePosition = m_hasMoveRotation = false;
			if (m_isKinematic)
			{
				m_force = m_impulse = m_torque = m_angularImpulse = Vector3.zero;
				return;
			}

			Vector3 v = m_velocity + m_force * (dt / m_mass) + m_impulse / m_mass;
			if (m_useGravity) v += PhysicsWorld.gravity * dt;
			v *= Mathf.Clamp01(1f - m_drag * dt);

			Vector3 w = m_angularVelocity;
			if (m_torque != Vector3.zero || m_angularImpulse != Vector3.zero)
				w += DivideByInertia(m_torque * dt + m_angularImpulse);
			w *= Mathf.Clamp01(1f - m_angularDrag * dt);
			if (w.sqrMagnitude > MaxAngularVelocity * MaxAngularVelocity) w = w.normalized * MaxAngularVelocity;

			RigidbodyConstraints c = m_constraints;
			if ((c & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0f;
			if ((c & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0f;
			if ((c & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0f;
			if ((c & RigidbodyConstraints.FreezeRotationX) != 0) w.x = 0f;
			if ((c & RigidbodyConstraints.FreezeRotationY) != 0) w.y = 0f;
			if ((c & RigidbodyConstraints.FreezeRotationZ) != 0) w.z = 0f;

			m_velocity = v;
			m_angularVelocity = w;
			m_force = m_impulse = m_torque = m_angularImpulse = Vector3.zero;

			float speed = w.magnitude;
			if (speed > 1E-09f)
			{
				// Turns about the centre of mass.
				Vector3 pivot = worldCenterOfMass;
				Quaternion turn = Quaternion.AngleAxis(speed * dt * Mathf.Rad2Deg, w / speed);
				t.position = pivot + turn * (t.position - pivot);
				t.rotation = turn * t.rotation;
			}
			if (v.sqrMagnitude > 0f) t.position += v * dt;
		}
	}
}
