using UnityEngine;

/// <summary>
/// Base of the part of a character that shows it: the animated model, usually a child of the
/// physics body (CharacterBase). With smoothFollow on, the model eases toward its place on the
/// body each frame instead of jumping with every physics step. It also says when the animation is
/// grounded: once the body has been on the ground for landingTime, so a new jump waits for the
/// landing to play out.
/// </summary>
public abstract class CharacterAnimationBase : MonoBehaviour
{
	[Header("Base Animation")]
	public bool smoothFollow = true;
	public float smoothFollowSpeed = 20.0f;
	/// <summary>
	/// Seconds after touching down before the animation counts as grounded.
	/// </summary>
	public float landingTime = 0.1f;

	private CharacterBase m_character;
	private Vector3 m_localPosition;
	private Quaternion m_localRotation;
	private Vector3 m_lastPosition;
	private Quaternion m_lastRotation;
	private bool m_follows = false;
	private float m_groundedSince;
	private bool m_wasGrounded = false;

	public bool animationGrounded
	{
		get
		{
			return m_character != null && m_wasGrounded && Time.time >= m_groundedSince + landingTime;
		}
	}

	protected virtual void Start()
	{
		m_character = GetComponentInParent<CharacterBase>();

		// Only a model below the body follows it; one on the body itself moves with the physics.
		m_follows = m_character != null && m_character.transform != transform && transform.parent != null;
		m_localPosition = transform.localPosition;
		m_localRotation = transform.localRotation;
		m_lastPosition = transform.position;
		m_lastRotation = transform.rotation;
	}

	/// <summary>
	/// The point the character turns around.
	/// </summary>
	public virtual Vector3 GetPivotPoint()
	{
		return transform.position;
	}

	protected virtual void LateUpdate()
	{
		UpdateGrounded();

		if (!m_follows)
			return;

		Transform body = transform.parent;
		Vector3 targetPosition = body.TransformPoint(m_localPosition);
		Quaternion targetRotation = body.rotation * m_localRotation;

		if (smoothFollow)
		{
			transform.position = Vector3.Lerp(m_lastPosition, targetPosition, Time.deltaTime * smoothFollowSpeed);
			transform.rotation = Quaternion.Slerp(m_lastRotation, targetRotation, Time.deltaTime * smoothFollowSpeed);
		}
		else
		{
			transform.position = targetPosition;
			transform.rotation = targetRotation;
		}

		m_lastPosition = transform.position;
		m_lastRotation = transform.rotation;
	}

	private void UpdateGrounded()
	{
		bool grounded = m_character != null && m_character.onGround;
		if (grounded && !m_wasGrounded)
		{
			m_groundedSince = Time.time;
		}
		m_wasGrounded = grounded;
	}
}
