using UnityEngine;

/// <summary>
/// Base of everything the player holds (guns, melee weapons, tools, consumables, the menu
/// device). PlayerWeaponController instantiates the prefab and sets weaponController and
/// playerOwner; the local copy then activates, hangs itself on the first or third person target
/// and is wielded: WIELDING for wieldDuration, then AT_THE_READY until UnEquipWeapon puts it away
/// (UNWIELDING for unwieldDuration), after which it deactivates, tells the controller and is
/// removed. Fire and reload input reach the subclass only at the ready.
/// In first person the weapon's pose comes from springs, like the view's: a slow pair that holds
/// it at positionOffset/rotationOffset (turning about positionPivot), a fast pair for kicks, and a
/// bob while the player moves. Remote copies only hang on their owner's third person target.
/// </summary>
public abstract class PlayerWeapon : MonoBehaviour
{
	[Header("Pose")]
	public Vector3 defaultPosition = Vector3.zero;
	public Vector3 defaultRotation = Vector3.zero;
	/// <summary>
	/// The point, relative to the weapon's place, that it turns about.
	/// </summary>
	public Vector3 positionPivot = Vector3.zero;

	[Header("Springs")]
	[Range(0, 1f)]
	public float positionSpringStiffness = 0.01f;
	[Range(0, 1f)]
	public float positionSpringDamping = 0.25f;
	[Range(0, 1f)]
	public float positionSpring2Stiffness = 0.95f;
	[Range(0, 1f)]
	public float positionSpring2Damping = 0.25f;
	[Range(0, 1f)]
	public float rotationSpringStiffness = 0.01f;
	[Range(0, 1f)]
	public float rotationSpringDamping = 0.25f;
	[Range(0, 1f)]
	public float rotationSpring2Stiffness = 0.95f;
	[Range(0, 1f)]
	public float rotationSpring2Damping = 0.25f;
	[Range(0, 1f)]
	public float pivotSpringStiffness = 0.01f;
	[Range(0, 1f)]
	public float pivotSpringDamping = 0.5f;

	[Header("Wield")]
	public float wieldDuration = 0.4f;
	public float unwieldDuration = 0.3f;
	/// <summary>
	/// Where the weapon is, relative to its default pose, when it is out of sight (before it has
	/// been raised, after it has been lowered).
	/// </summary>
	public Vector3 wieldPositionOffset = new Vector3(0f, -0.4f, 0f);
	public Vector3 wieldRotationOffset = new Vector3(40f, 0f, 0f);

	[Header("Bob")]
	public float bobRate = 10f;
	public Vector2 bobAmplitude = new Vector2(0.004f, 0.008f);
	/// <summary>
	/// The player's speed at which the bob runs at its full rate and size.
	/// </summary>
	public float bobReferenceSpeed = 4f;

	[Header("Hit")]
	public Vector3 hitPositionForce = new Vector3(0f, -0.02f, -0.04f);
	public Vector3 hitRotationForce = new Vector3(-5f, 0f, 3f);

	[Header("Hand IK")]
	public Transform leftHandIkTarget;
	/// <summary>
	/// Where the left hand grips, in the right hand's frame.
	/// </summary>
	public Vector3 leftHandIkOffset = Vector3.zero;

	[Header("Reticle")]
	public PlayerRedicleController.RedicleInfo redicleInfo;
	/// <summary>
	/// Seconds after a shot before the reticle starts to shrink.
	/// </summary>
	public float redicleDelay = 0.25f;
	/// <summary>
	/// x: how fast the reticle shrinks back, per second; y: how fast it grows while firing.
	/// </summary>
	public Vector2 redicleDelta = new Vector2(1f, 10f);

	public PlayerWeaponController weaponController { get; set; }

	public GameObject playerOwner { get; set; }

	public AudioSource audioSource { get; private set; }

	public WeaponState weaponState { get; private set; }

	public bool isGun
	{
		get { return this is PlayerGun; }
	}

	public bool isMelee
	{
		get { return this is PlayerMelee; }
	}

	public bool isMenu
	{
		get { return this is PlayerMenu; }
	}

	public virtual bool isRifle
	{
		get { return false; }
	}

	public virtual bool isPistol
	{
		get { return false; }
	}

	public virtual bool isRepairTool
	{
		get { return false; }
	}

	public virtual bool isMap
	{
		get { return false; }
	}

	public virtual bool isZoomable
	{
		get { return false; }
	}

	/// <summary>
	/// How fast the first person bob runs: the player's horizontal speed against
	/// bobReferenceSpeed, 0 when standing and at most 2.
	/// </summary>
	protected virtual float bobSpeedMod
	{
		get
		{
			if (m_ownerBody == null || bobReferenceSpeed <= 0f)
				return 0f;

			Vector3 velocity = m_ownerBody.velocity;
			velocity.y = 0f;
			return Mathf.Clamp(velocity.magnitude / bobReferenceSpeed, 0f, 2f);
		}
	}

	/// <summary>
	/// 0..1 size of the reticle: 0 settled, 1 fully spread.
	/// </summary>
	protected float m_redicleLerpValue = 0f;

	/// <summary>
	/// The pose the slow springs hold the weapon at; subclasses move it and call Refresh.
	/// </summary>
	protected Vector3 positionOffset;
	protected Vector3 rotationOffset;

	private vp_Spring m_PositionSpring;
	private vp_Spring m_PositionSpring2;
	private vp_Spring m_RotationSpring;
	private vp_Spring m_RotationSpring2;
	private vp_Spring m_PivotSpring;

	private bool m_isMine = false;
	private Rigidbody m_ownerBody;
	private float m_stateEndTime;
	private float m_bobTime;
	private float m_bobAmount;
	private bool m_redicleRunMode = false;

	// ---- the subclass's part ----

	public abstract void OnFireWeaponStart();

	public abstract void OnFireWeaponHold();

	public abstract void OnReloadWeapon();

	/// <summary>
	/// Runs on every copy, local or remote, before anything else.
	/// </summary>
	protected virtual void WeaponStart(bool isMine)
	{
	}

	/// <summary>
	/// The weapon has been taken in hand (local copy), just before it is raised.
	/// </summary>
	protected virtual void OnActivateWeapon()
	{
	}

	/// <summary>
	/// The weapon has been raised and is at the ready.
	/// </summary>
	protected virtual void OnCompleteWield()
	{
	}

	/// <summary>
	/// The weapon has been put away, just before it is removed.
	/// </summary>
	protected virtual void OnDeactivateWeapon()
	{
	}

	/// <summary>
	/// Every frame of the local copy.
	/// </summary>
	protected virtual void WeaponUpdate()
	{
	}

	/// <summary>
	/// Every physics step of the local copy.
	/// </summary>
	protected virtual void WeaponFixedUpdate()
	{
	}

	/// <summary>
	/// Every physics step while at the ready: a zoomable weapon looks down its sights while the
	/// Zoom button is held.
	/// </summary>
	protected virtual void FixedUpdate_AtTheReady()
	{
		PlayerWeaponController.IsLookingDownSights = isZoomable && PlayerInput.RewiredPlayer != null && PlayerInput.RewiredPlayer.GetButton("Zoom");
	}

	/// <summary>
	/// Every frame while the weapon is out: the reticle takes the run sprite while sprinting and
	/// otherwise its size from m_redicleLerpValue.
	/// </summary>
	protected virtual void OnUpdateRedicle()
	{
		PlayerRedicleController redicle = PlayerGUI.Redicle;
		if (redicle == null)
			return;

		bool running = PlayerControl.Me.IsSprinting();
		if (running != m_redicleRunMode)
		{
			m_redicleRunMode = running;
			redicle.SetToRunMode(running, m_redicleLerpValue);
		}
		else if (!running)
		{
			redicle.SetSize(m_redicleLerpValue);
		}
	}

	/// <summary>
	/// The local player was hit: in first person the weapon is knocked.
	/// </summary>
	protected virtual void OnPlayerHit()
	{
		if (Player.ControlType == ControlType.FirstPerson)
		{
			AddForce2(hitPositionForce, hitRotationForce);
		}
	}

	// ---- life ----

	private void Awake()
	{
		audioSource = GetComponent<AudioSource>();
	}

	private void Start()
	{
		m_isMine = weaponController != null && weaponController.photonView != null && weaponController.photonView.isMine;

		positionOffset = defaultPosition;
		rotationOffset = defaultRotation;
		CreateSprings();

		WeaponStart(m_isMine);

		if (!m_isMine)
		{
			// A remote copy already hangs on its owner's third person target.
			weaponState = WeaponState.AT_THE_READY;
			if (transform.parent != null)
			{
				transform.SetLayerRecursively(transform.parent.gameObject.layer);
			}
			return;
		}

		m_ownerBody = weaponController.GetComponent<Rigidbody>();

		if (Messenger.use != null)
		{
			Messenger.use.Listen("gameplay", this);
		}

		if (PlayerGUI.Redicle != null)
		{
			m_redicleRunMode = false;
			PlayerGUI.Redicle.SetInfo(redicleInfo);
		}

		OnActivateWeapon();

		// Attaching after activation also puts what the activation added on the right layer.
		if (Player.ControlType == ControlType.FirstPerson)
		{
			AttachFirstPerson();
		}
		else
		{
			AttachThirdPerson();
		}

		BeginWield();
	}

	private void OnDestroy()
	{
		if (m_isMine)
		{
			PlayerWeaponController.IsLookingDownSights = false;
		}
	}

	private void Update()
	{
		if (!m_isMine)
			return;

		switch (weaponState)
		{
			case WeaponState.WIELDING:
				PlayerWeaponController.IsLookingDownSights = false;
				if (Time.time >= m_stateEndTime)
				{
					weaponState = WeaponState.AT_THE_READY;
					OnCompleteWield();
				}
				break;

			case WeaponState.UNWIELDING:
				PlayerWeaponController.IsLookingDownSights = false;
				if (Time.time >= m_stateEndTime)
				{
					CompleteUnEquip();
				}
				return;
		}

		WeaponUpdate();
		OnUpdateRedicle();
	}

	private void FixedUpdate()
	{
		if (!m_isMine)
			return;

		m_PositionSpring.FixedUpdate();
		m_PositionSpring2.FixedUpdate();
		m_RotationSpring.FixedUpdate();
		m_RotationSpring2.FixedUpdate();
		m_PivotSpring.FixedUpdate();

		WeaponFixedUpdate();

		if (weaponState == WeaponState.AT_THE_READY)
		{
			FixedUpdate_AtTheReady();
		}
	}

	/// <summary>
	/// In first person the weapon's local pose is the springs' states plus the bob, turned about
	/// the pivot. In third person it stays where it hangs.
	/// </summary>
	private void LateUpdate()
	{
		if (!m_isMine || Player.ControlType != ControlType.FirstPerson)
			return;

		float speed = bobSpeedMod;
		m_bobTime += Time.deltaTime * bobRate * speed;
		m_bobAmount = Mathf.Lerp(m_bobAmount, Mathf.Clamp01(speed), Time.deltaTime * 5f);
		Vector3 bob = new Vector3(Mathf.Sin(m_bobTime * 0.5f) * bobAmplitude.x, Mathf.Sin(m_bobTime) * bobAmplitude.y, 0f) * m_bobAmount;

		Quaternion rotation = Quaternion.Euler(m_RotationSpring.State + m_RotationSpring2.State);
		Vector3 pivot = m_PivotSpring.State;

		transform.localPosition = m_PositionSpring.State + m_PositionSpring2.State + bob + pivot - rotation * pivot;
		transform.localRotation = rotation;
	}

	private void _PlayerHit(MessagePlayerHit msg)
	{
		OnPlayerHit();
	}

	// ---- called by the controller ----

	/// <summary>
	/// Hangs the weapon on the first person target, drawn by the near camera, and snaps its pose.
	/// </summary>
	public void AttachFirstPerson()
	{
		weaponController.AttachWeaponToParent(transform);
		transform.SetLayerRecursively(LayerMask.NameToLayer("Weapon"));
		SnapSprings();
		SnapPivot();
	}

	/// <summary>
	/// Hangs the weapon on the third person target, on that target's layer.
	/// </summary>
	public void AttachThirdPerson()
	{
		weaponController.AttachWeaponToParent(transform);
		transform.SetLayerRecursively(transform.parent.gameObject.layer);
	}

	public void FireWeaponStart()
	{
		if (weaponState == WeaponState.AT_THE_READY)
		{
			OnFireWeaponStart();
		}
	}

	public void FireWeaponHold()
	{
		if (weaponState == WeaponState.AT_THE_READY)
		{
			OnFireWeaponHold();
		}
	}

	public void ReloadWeapon()
	{
		if (weaponState == WeaponState.AT_THE_READY)
		{
			OnReloadWeapon();
		}
	}

	/// <summary>
	/// Starts putting the weapon away. A second call while it is going away changes nothing: the
	/// controller takes its latest choice when this one is gone.
	/// </summary>
	public void UnEquipWeapon()
	{
		if (weaponState == WeaponState.UNWIELDING)
			return;

		weaponState = WeaponState.UNWIELDING;
		m_stateEndTime = Time.time + unwieldDuration;

		positionOffset = defaultPosition + wieldPositionOffset;
		rotationOffset = defaultRotation + wieldRotationOffset;
		Refresh();
	}

	private void BeginWield()
	{
		weaponState = WeaponState.WIELDING;
		m_stateEndTime = Time.time + wieldDuration;

		// Starts out of sight and springs up into the default pose.
		positionOffset = defaultPosition + wieldPositionOffset;
		rotationOffset = defaultRotation + wieldRotationOffset;
		SnapSprings();
		SnapPivot();

		positionOffset = defaultPosition;
		rotationOffset = defaultRotation;
		Refresh();
	}

	private void CompleteUnEquip()
	{
		OnDeactivateWeapon();

		if (PlayerGUI.Redicle != null)
		{
			PlayerGUI.Redicle.SetActive(false);
		}

		PlayerWeaponController controller = weaponController;
		weaponController = null;
		m_isMine = false;
		PlayerWeaponController.IsLookingDownSights = false;
		Destroy(gameObject);

		controller.OnCompleteUnEquipPreviousWeapon();
	}

	// ---- springs ----

	private void CreateSprings()
	{
		// The springs do not move the transform themselves; LateUpdate adds their states.
		m_PositionSpring = new vp_Spring(transform, vp_Spring.UpdateMode.Position, false);
		m_PositionSpring2 = new vp_Spring(transform, vp_Spring.UpdateMode.Position, false);
		m_RotationSpring = new vp_Spring(transform, vp_Spring.UpdateMode.Rotation, false);
		m_RotationSpring2 = new vp_Spring(transform, vp_Spring.UpdateMode.Rotation, false);
		m_PivotSpring = new vp_Spring(transform, vp_Spring.UpdateMode.Position, false);

		Refresh();
		SnapSprings();
		SnapPivot();
	}

	private static void SetSpring(vp_Spring spring, float stiffness, float damping)
	{
		spring.Stiffness = new Vector3(stiffness, stiffness, stiffness);
		// Damping is given as the share of velocity lost per step; the spring keeps the rest.
		spring.Damping = Vector3.one - new Vector3(damping, damping, damping);
	}

	/// <summary>
	/// Pushes the stiffness and damping settings and the current pose (positionOffset,
	/// rotationOffset, positionPivot) into the springs, which then move the weapon there.
	/// </summary>
	protected void Refresh()
	{
		if (m_PositionSpring == null)
			return;

		SetSpring(m_PositionSpring, positionSpringStiffness, positionSpringDamping);
		SetSpring(m_PositionSpring2, positionSpring2Stiffness, positionSpring2Damping);
		SetSpring(m_RotationSpring, rotationSpringStiffness, rotationSpringDamping);
		SetSpring(m_RotationSpring2, rotationSpring2Stiffness, rotationSpring2Damping);
		SetSpring(m_PivotSpring, pivotSpringStiffness, pivotSpringDamping);

		m_PositionSpring.RestState = positionOffset;
		m_RotationSpring.RestState = rotationOffset;
		m_PositionSpring2.RestState = Vector3.zero;
		m_RotationSpring2.RestState = Vector3.zero;
		m_PivotSpring.RestState = positionPivot;
	}

	/// <summary>
	/// Puts the weapon at its current pose at once, with no motion and no kick left.
	/// </summary>
	protected void SnapSprings()
	{
		if (m_PositionSpring == null)
			return;

		m_PositionSpring.RestState = positionOffset;
		m_PositionSpring.State = positionOffset;
		m_PositionSpring.Stop(true);

		m_RotationSpring.RestState = rotationOffset;
		m_RotationSpring.State = rotationOffset;
		m_RotationSpring.Stop(true);

		m_PositionSpring2.State = Vector3.zero;
		m_PositionSpring2.Stop(true);
		m_RotationSpring2.State = Vector3.zero;
		m_RotationSpring2.Stop(true);
	}

	/// <summary>
	/// Puts the pivot at positionPivot at once.
	/// </summary>
	protected void SnapPivot()
	{
		if (m_PivotSpring == null)
			return;

		m_PivotSpring.RestState = positionPivot;
		m_PivotSpring.State = positionPivot;
		m_PivotSpring.Stop(true);
	}

	/// <summary>
	/// Moves the slow springs the given share (0..1) of the way back to rest, and holds back their
	/// velocity for the given seconds (0 for none).
	/// </summary>
	protected void ResetSprings(float positionReset, float rotationReset, float positionPauseTime, float rotationPauseTime)
	{
		m_PositionSpring.State = Vector3.Lerp(m_PositionSpring.State, m_PositionSpring.RestState, positionReset);
		m_RotationSpring.State = Vector3.Lerp(m_RotationSpring.State, m_RotationSpring.RestState, rotationReset);
		m_PivotSpring.State = Vector3.Lerp(m_PivotSpring.State, m_PivotSpring.RestState, positionReset);

		if (positionPauseTime != 0f)
			m_PositionSpring.ForceVelocityFadeIn(positionPauseTime);
		if (rotationPauseTime != 0f)
			m_RotationSpring.ForceVelocityFadeIn(rotationPauseTime);
	}

	/// <summary>
	/// A positional and an angular (degrees) kick on the fast springs, as recoil.
	/// </summary>
	protected void AddForce2(Vector3 positional, Vector3 angular)
	{
		m_PositionSpring2.AddForce(positional);
		m_RotationSpring2.AddForce(angular);
	}

	/// <summary>
	/// A force on the slow springs spread over the given number of physics steps, as a swing.
	/// </summary>
	protected void AddSoftForce(Vector3 positional, Vector3 angular, int frames)
	{
		m_PositionSpring.AddSoftForce(positional, frames);
		m_RotationSpring.AddSoftForce(angular, frames);
	}

	/// <summary>
	/// A force on the fast springs spread over the given number of physics steps.
	/// </summary>
	protected void AddSoftForce2(Vector3 positional, Vector3 angular, int frames)
	{
		m_PositionSpring2.AddSoftForce(positional, frames);
		m_RotationSpring2.AddSoftForce(angular, frames);
	}
}
