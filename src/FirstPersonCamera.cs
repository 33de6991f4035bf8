using UnityEngine;

/// <summary>
/// The local player's first person view: the world camera and the near (weapon) camera sit at the
/// player's eyes and turn with look input, and shakes (shots, hits, landings) are forces on
/// springs that pull the view back to rest. The ground's quakes and heavy steps shake the view in
/// use. Only the copy under the local player's PhotonView keeps itself (Me); it stays inactive
/// until Activate.
/// </summary>
public class FirstPersonCamera : MonoBehaviour
{
	public static FirstPersonCamera Me;

	[Header("References")]
	public Camera mainCamera;
	public Camera nearCamera;
	public AudioListener listener;
	/// <summary>
	/// The eye point on the player; without one the view sits eyeHeight above the player's origin.
	/// </summary>
	public Transform positionTarget;
	public float eyeHeight = 1.7f;

	[Header("Rotation")]
	public Vector2 rotationPitchLimit = new Vector2(-80, 80);

	[Header("Position Springs")]
	[Range(0, 1f)]
	public float positionSpringStiffness = 0.02f;
	[Range(0, 1f)]
	public float positionSpringDamping = 0.25f;
	[Range(0, 1f)]
	public float positionSpring2Stiffness = 0.95f;
	[Range(0, 1f)]
	public float positionSpring2Damping = 0.25f;

	[Header("Rotation Springs")]
	[Range(0, 1f)]
	public float rotationSpringStiffness = 0.02f;
	[Range(0, 1f)]
	public float rotationSpringDamping = 0.25f;
	[Range(0, 1f)]
	public float rotationSpring2Stiffness = 0.9f;
	[Range(0, 1f)]
	public float rotationSpring2Damping = 0.3f;

	[Header("Hit")]
	/// <summary>
	/// Pitch, yaw and roll kick (degrees) of a hit; yaw and roll take a random side.
	/// </summary>
	public Vector3 hitRotationForce = new Vector3(-3f, 1.5f, 4f);
	public Vector3 hitPositionForce = new Vector3(0f, -0.05f, -0.05f);

	[Header("Landing")]
	/// <summary>
	/// Landings slower than this (units per second downward) do not move the view.
	/// </summary>
	public float landingMinSpeed = 2f;
	public float landingPositionForce = 0.015f;
	public float landingRotationForce = 0.4f;
	public int landingSoftForceFrames = 4;
	public float landingMaxSpeed = 30f;

	[Header("Quakes and Stomps")]
	/// <summary>
	/// A heavy step shakes the view by its intensity for stompShakeTime, less with distance, not
	/// at all from stompDistance away.
	/// </summary>
	public float stompDistance = 30f;
	public float stompShakeTime = 0.5f;
	public float shakeSpeed = 10f;

	// world-space look angles in degrees
	private float m_Pitch;
	private float m_Yaw;

	// the primary springs carry slow motions (landing), the secondary ones short kicks
	private vp_Spring m_PositionSpring;
	private vp_Spring m_PositionSpring2;
	private vp_Spring m_RotationSpring;
	private vp_Spring m_RotationSpring2;

	private float m_ShakeStart;
	private float m_ShakeTime;
	private Vector3 m_ShakeAmplitude;

	private void Awake()
	{
		// GetComponentInParent must find a PhotonView above this object.
		if (GetComponentInParent<PhotonView>().isMine)
		{
			Me = this;
			CreateSprings();
			if (Messenger.use != null)
				Messenger.use.Listen("gameplay", this);
			gameObject.SetActive(false);
		}
		else
		{
			Destroy(gameObject);
		}
	}

	private void CreateSprings()
	{
		// The springs do not move the transform themselves; LateUpdate adds their states.
		m_PositionSpring = new vp_Spring(transform, vp_Spring.UpdateMode.Position, false);
		m_PositionSpring2 = new vp_Spring(transform, vp_Spring.UpdateMode.Position, false);
		m_RotationSpring = new vp_Spring(transform, vp_Spring.UpdateMode.Rotation, false);
		m_RotationSpring2 = new vp_Spring(transform, vp_Spring.UpdateMode.Rotation, false);

		SetSpring(m_PositionSpring, positionSpringStiffness, positionSpringDamping);
		SetSpring(m_PositionSpring2, positionSpring2Stiffness, positionSpring2Damping);
		SetSpring(m_RotationSpring, rotationSpringStiffness, rotationSpringDamping);
		SetSpring(m_RotationSpring2, rotationSpring2Stiffness, rotationSpring2Damping);
	}

	private static void SetSpring(vp_Spring spring, float stiffness, float damping)
	{
		spring.Stiffness = new Vector3(stiffness, stiffness, stiffness);
		// Damping is given as the share of velocity lost per step; the spring keeps the rest.
		spring.Damping = Vector3.one - new Vector3(damping, damping, damping);
		spring.RestState = Vector3.zero;
		spring.State = Vector3.zero;
		spring.Stop(true);
	}

	/// <summary>
	/// Makes this the player's view: first person control, the compositor's cameras, the listener.
	/// The view starts level, facing where the player faces.
	/// </summary>
	public void Activate()
	{
		Player.ControlType = ControlType.FirstPerson;
		CameraCompositor.Me.ActivateNewCamera();

		m_Yaw = Player.Transform.eulerAngles.y;
		m_Pitch = 0f;
		SetSpring(m_PositionSpring, positionSpringStiffness, positionSpringDamping);
		SetSpring(m_PositionSpring2, positionSpring2Stiffness, positionSpring2Damping);
		SetSpring(m_RotationSpring, rotationSpringStiffness, rotationSpringDamping);
		SetSpring(m_RotationSpring2, rotationSpring2Stiffness, rotationSpring2Damping);
		UpdatePositionRotation();

		Player.Camera = mainCamera;

		gameObject.SetActive(true);
		mainCamera.enabled = true;
		nearCamera.enabled = true;
		listener.enabled = true;
	}

	/// <summary>
	/// Deactivating triggers OnDisable, which turns off the cameras and the listener.
	/// </summary>
	public void Deactivate()
	{
		gameObject.SetActive(false);
	}

	private void OnDisable()
	{
		mainCamera.enabled = false;
		nearCamera.enabled = false;
		listener.enabled = false;
	}

	/// <summary>
	/// A positional kick on the fast spring.
	/// </summary>
	public void AddForce2(Vector3 force)
	{
		m_PositionSpring2.AddForce(force);
	}

	/// <summary>
	/// A positional and an angular (degrees) kick on the fast springs, as a shot does.
	/// </summary>
	public void AddPositionRotationForce2(Vector3 positionForce, Vector3 rotationForce)
	{
		m_PositionSpring2.AddForce(positionForce);
		m_RotationSpring2.AddForce(rotationForce);
	}

	/// <summary>
	/// Jolts the view when the player is hit: a pitch kick and a yaw and roll to a random side.
	/// </summary>
	public void PlayerHit()
	{
		float yawSide = Random.value < 0.5f ? -1f : 1f;
		float rollSide = Random.value < 0.5f ? -1f : 1f;
		m_RotationSpring2.AddForce(new Vector3(hitRotationForce.x, hitRotationForce.y * yawSide, hitRotationForce.z * rollSide));
		m_PositionSpring2.AddForce(hitPositionForce);
	}

	/// <summary>
	/// Dips and nods the view on landing, in proportion to the speed of the fall (the player's
	/// vertical velocity, negative when falling).
	/// </summary>
	public void EnterGround(float verticalVelocity)
	{
		float impact = Mathf.Min(-verticalVelocity, landingMaxSpeed);
		if (impact < landingMinSpeed)
			return;

		m_PositionSpring.AddSoftForce(Vector3.down * impact * landingPositionForce, landingSoftForceFrames);
		m_RotationSpring2.AddForce(Vector3.right * impact * landingRotationForce);
	}

	private void _CameraEarthQuake(MessageCameraEarthQuake msg)
	{
		Shake(msg.duration, msg.magnitude);
	}

	private void _CameraGroundStomp(MessageCameraGroundStomp msg)
	{
		float strength = (1f - Vector3.Distance(transform.position, msg.position) / stompDistance) * msg.intensity;
		if (strength > 0f)
			Shake(stompShakeTime, Vector3.one * strength);
	}

	/// <summary>
	/// In third person the third person camera shakes; in first person this view is thrown about
	/// by up to the amplitude, fading out over the time.
	/// </summary>
	private void Shake(float time, Vector3 amplitude)
	{
		if (Player.ControlType == ControlType.ThirdPerson)
		{
			ThirdPersonCamera.Me.ActivateCameraShake(time, amplitude);
			return;
		}
		m_ShakeStart = Time.time;
		m_ShakeTime = time;
		m_ShakeAmplitude = amplitude;
	}

	private void Update()
	{
		if (Player.Transform == null || Player.IsDead)
			return;
		if (PlayerGUI.IsInMenu || ChatPanel.IsChatActive)
			return;

		Vector2 mouseInput = PlayerInput.Me.GetMouseLook();
		if (Player.VehicleState == VehicleState.ON_FOOT && Player.LocationType == LocationType.Planet)
		{
			// On foot on the ground the look turns the body and the view takes the body's heading,
			// so moving forward follows the view and a body turned by other means turns the view.
			Player.Transform.Rotate(0f, mouseInput.x, 0f);
			m_Yaw = Player.Transform.eulerAngles.y;
		}
		else
		{
			m_Yaw = Mathf.Repeat(m_Yaw + mouseInput.x, 360f);
		}
		// Positive look input tilts the view up, which is a negative rotation about X.
		m_Pitch = Mathf.Clamp(m_Pitch + mouseInput.y, rotationPitchLimit.x, rotationPitchLimit.y);
	}

	// physics increments happen only in FixedUpdate()
	private void FixedUpdate()
	{
		m_PositionSpring.FixedUpdate();
		m_PositionSpring2.FixedUpdate();
		m_RotationSpring.FixedUpdate();
		m_RotationSpring2.FixedUpdate();
	}

	private void LateUpdate()
	{
		if (Player.Transform == null)
			return;

		UpdatePositionRotation();
	}

	/// <summary>
	/// The look rotation is kept in world space so the body turning toward the view does not turn
	/// the view again; the spring offsets are added in the view's own frame.
	/// </summary>
	private void UpdatePositionRotation()
	{
		Vector3 eye = positionTarget != null ? positionTarget.position : Player.Transform.position + Player.Transform.up * eyeHeight;
		Quaternion look = Quaternion.Euler(-m_Pitch, m_Yaw, 0f);

		transform.rotation = look * Quaternion.Euler(m_RotationSpring.State + m_RotationSpring2.State);
		float shake = m_ShakeTime > 0f ? 1f - Mathf.Clamp01((Time.time - m_ShakeStart) / m_ShakeTime) : 0f;
		Vector3 shaken = Vector3.Scale(vp_SmoothRandom.GetVector3Centered(shakeSpeed), m_ShakeAmplitude) * shake;
		transform.position = eye + look * (m_PositionSpring.State + m_PositionSpring2.State + shaken);
	}
}
