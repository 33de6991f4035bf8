// Stand-in for the first-person kit's utilities (vp_*): vp_Spring, a damped spring on a Vector3
// state. Each FixedUpdate pulls the state towards RestState by Stiffness, scales the velocity by
// Damping, moves the state by the velocity and, when it updates its transform, writes the state to
// the transform's local position, euler angles or scale. Soft forces are spread over the following
// fixed steps.
using UnityEngine;

public class vp_Spring
{
	public enum UpdateMode
	{
		Position,
		Rotation,
		Scale
	}

	const int MaxSoftForceFrames = 120;
	const float MinVelocity = 0.0000001f;
	const float MaxVelocity = 10000f;

	readonly Transform m_transform;
	readonly UpdateMode m_mode;
	readonly bool m_autoUpdate;

	public Vector3 State = Vector3.zero;
	public Vector3 RestState = Vector3.zero;
	public Vector3 Stiffness = new Vector3(0.5f, 0.5f, 0.5f);
	public Vector3 Damping = new Vector3(0.75f, 0.75f, 0.75f);

	Vector3 m_velocity = Vector3.zero;
	readonly Vector3[] m_softForceFrames = new Vector3[MaxSoftForceFrames];
	// While velocity fades back in after ForceVelocityFadeIn, the share of it that moves the state.
	float m_velocityFadeInCap = 1f;
	float m_velocityFadeInEndTime;
	float m_velocityFadeInLength;

	public vp_Spring(Transform transform, UpdateMode mode, bool autoUpdate = true)
	{
		m_transform = transform;
		m_mode = mode;
		m_autoUpdate = autoUpdate;
		switch (mode)
		{
			case UpdateMode.Position: State = transform.localPosition; break;
			case UpdateMode.Rotation: State = transform.localEulerAngles; break;
			case UpdateMode.Scale: State = transform.localScale; break;
		}
		RestState = State;
	}

	public void FixedUpdate()
	{
		if (m_velocityFadeInEndTime > Time.time)
			m_velocityFadeInCap = Mathf.Clamp01(1f - (m_velocityFadeInEndTime - Time.time) / m_velocityFadeInLength);
		else
			m_velocityFadeInCap = 1f;

		if (m_softForceFrames[0] != Vector3.zero)
		{
			AddForceInternal(m_softForceFrames[0]);
			for (int i = 0; i < MaxSoftForceFrames - 1; i++) m_softForceFrames[i] = m_softForceFrames[i + 1];
			m_softForceFrames[MaxSoftForceFrames - 1] = Vector3.zero;
		}

		Calculate();

		if (m_autoUpdate && m_transform != null)
		{
			switch (m_mode)
			{
				case UpdateMode.Position: m_transform.localPosition = State; break;
				case UpdateMode.Rotation: m_transform.localEulerAngles = State; break;
				case UpdateMode.Scale: m_transform.localScale = State; break;
			}
		}
	}

	void Calculate()
	{
		if (State == RestState && m_velocity == Vector3.zero) return;
		m_velocity += Vector3.Scale(RestState - State, Stiffness);
		m_velocity = Vector3.Scale(m_velocity, Damping);
		m_velocity = Vector3.ClampMagnitude(m_velocity, MaxVelocity);
		if (m_velocity.sqrMagnitude > MinVelocity * MinVelocity)
			State += m_velocity * m_velocityFadeInCap;
		else
		{
			m_velocity = Vector3.zero;
			State = RestState;
		}
	}

	// Adds the force to the velocity at once.
	public void AddForce(Vector3 force)
	{
		AddForceInternal(force * m_velocityFadeInCap);
	}

	void AddForceInternal(Vector3 force)
	{
		m_velocity += force;
	}

	// Spreads the force evenly over the given number of fixed steps (1 to 120).
	public void AddSoftForce(Vector3 force, float frames)
	{
		int count = Mathf.Clamp(Mathf.RoundToInt(frames), 1, MaxSoftForceFrames);
		Vector3 share = force * m_velocityFadeInCap / count;
		AddForceInternal(share);
		for (int i = 0; i < count - 1; i++) m_softForceFrames[i] += share;
	}

	// Stops the spring's motion, and its pending soft forces when asked.
	public void Stop(bool includeSoftForce = false)
	{
		m_velocity = Vector3.zero;
		if (includeSoftForce)
			for (int i = 0; i < MaxSoftForceFrames; i++) m_softForceFrames[i] = Vector3.zero;
	}

	// Mutes the velocity and lets it come back in over the given seconds.
	public void ForceVelocityFadeIn(float seconds)
	{
		m_velocityFadeInLength = seconds;
		m_velocityFadeInEndTime = Time.time + seconds;
		m_velocityFadeInCap = 0f;
	}
}
