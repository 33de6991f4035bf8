/*
 * Drives a posed character with no live input. Each frame it shows the weapon object that matches
 * stanceType, steers toward a point offset from a target transform, and passes the resulting move
 * vector and action flags to PlayerPoserMovement. Start parents the object under
 * World.PlayerParent, puts the movement component on foot and sets up its materials. inputMove is
 * shared state: UpdateOffset writes it and DoPlayerMovement sends it on. PlayerPoserMovement also
 * reads inputMagnitude, hasWeaponEquipped, isSprinting and isAiming back from this object.
 */
using UnityEngine;

public class PlayerPoserControl : MonoBehaviour 
{

	public enum ActionType
	{
		NONE,
		WALK,
		SPRINT,
		ATTACK,
		CROUCH,
		FLY,
	}

	public enum StanceType
	{
		NONE,
		RIFLE,
		PISTOL,
		MELEE,
		TOOL,
	}

	public enum TeamType
	{
		NONE,
		PLAYER,
		ENEMY,
	}

	public AvatarSettings avatarSettings;
	public PlayerPoserMovement playerMovement;
	public PlayerMaterialManager playerMaterialManager;
	public GameObject rifle;
	public GameObject pistol;
	public GameObject melee;
	public GameObject tool;

	public StanceType stanceType;
	public ActionType actionType;
	public TeamType teamType;

	public Vector2 inputMove;

	public bool hasWeaponEquipped
	{
		get
		{
			// Any stance other than NONE counts as armed, and PlayerPoserMovement uses this to
			// choose how the turn amount is worked out.
			return stanceType != StanceType.NONE;
		}
	}

	public bool isSprinting
	{
		get
		{
			return actionType == ActionType.SPRINT;
		}
	}

	public bool isAiming
	{
		get
		{
			// Being armed counts as aiming, so any weapon stance slows grounded animation unless
			// the character is attacking or sprinting.
			return hasWeaponEquipped;
		}
	}

	public float inputMagnitude
	{
		get
		{
			// With no action the magnitude reads zero even when inputMove is non-zero; for example
			// (1, -1) gives about 1.414 while walking and 0 under NONE.
			return actionType == ActionType.NONE ? 0 : inputMove.magnitude;
		}
	}

	public Transform target;
	public Vector2 offsetFromTarget;
	/// <summary>
	/// When true, UpdateOffset replaces target with Player.Transform every frame; when false, Start
	/// reparents the assigned target under World.PlayerParent.
	/// </summary>
	public bool tetherToPlayer = true;
	public float rotationSpeed = 180;
	/// <summary>
	/// Radius around the offset point inside which inputMove is zeroed, so the poser stops there.
	/// </summary>
	public float arriveDistance = 2f;

	// Use this for initialization
	void Start()
	{
		transform.parent = World.PlayerParent;

		SetControlType(ControlType.ThirdPerson);
		SetVehicleState(VehicleState.ON_FOOT, null);

		playerMovement.SwapWeapon();

		playerMaterialManager.InitializeClass(false, avatarSettings);

		if(!tetherToPlayer)
		{
			target.parent = World.PlayerParent;
		}
	}

	// Update is called once per frame
	void Update() 
	{	
		UpdateWeapon();
		UpdatePlayerMovement();
	}

	void UpdateWeapon()
	{
		// Exactly one weapon object is active per stance, and NONE hides all four.
		switch(stanceType)
		{
			case StanceType.NONE:
				ActivateWeapon(false, false, false, false);
				break;
			case StanceType.RIFLE:
				ActivateWeapon(true, false, false, false);
				break;
			case StanceType.PISTOL:
				ActivateWeapon(false, true, false, false);
				break;
			case StanceType.MELEE:
				ActivateWeapon(false, false, true, false);
				break;
			case StanceType.TOOL:
				ActivateWeapon(false, false, false, true);
				break;
		}

		// This runs every frame, so changing stanceType at runtime retargets the animator layer
		// weights with no other call.
		playerMovement.SwapWeapon();
	}

	void ActivateWeapon(bool rifleActive, bool pistolActive, bool meleeActive, bool toolActive)
	{
		rifle.SetActive(rifleActive);
		pistol.SetActive(pistolActive);
		melee.SetActive(meleeActive);
		tool.SetActive(toolActive);
	}

	void UpdatePlayerMovement()
	{
		UpdateOffset();
		DoPlayerMovement();
	}

	void UpdateOffset()
	{
		if(tetherToPlayer)
		{
			target = Player.Transform;
		}

		if(target == null)
		{
			return;
		}

		// The offset is measured in the target's own frame, y along its forward and x along its
		// right; (2, -3) puts the goal 3 units behind the target and 2 to its right.
		Vector3 targetPos = target.position + (target.forward * offsetFromTarget.y) + (target.right * offsetFromTarget.x);
		Vector3 direction = (targetPos - transform.position).normalized;
		float turnAmount = 0f;

		// Scene-view aids: red from target to goal, green from poser to goal, and blue showing the
		// arrive radius.
		Debug.DrawLine(target.position, targetPos, Color.red);
		Debug.DrawLine(transform.position, targetPos, Color.green);
		DebugExtension.DebugCircle(targetPos, Vector3.up, Color.blue, arriveDistance);
		DebugExtension.DebugWireSphere(targetPos, Color.blue, 1f);

		switch(teamType)
		{

			case TeamType.NONE:
				// A NONE team leaves inputMove and rotation untouched this frame.
				return;

			case TeamType.PLAYER:

				// Unarmed or untethered posers turn toward the goal, while armed tethered ones
				// match the target's facing. A dot product with transform.right gives a signed
				// turn from -1 to 1, positive when the goal lies to the right.
				if(stanceType == StanceType.NONE || !tetherToPlayer)
				{
					turnAmount = Vector3.Dot(transform.right, direction);
				}
				else
				{
					turnAmount = Vector3.Dot(transform.right, target.forward);
				}

				// Forward input is always full ahead or full back, depending on whether the goal
				// is in front.
				inputMove.y = Vector3.Dot(transform.forward, direction) > 0f ? 1f : -1f;

				if(Vector3.Distance(transform.position, targetPos) < arriveDistance)
				{
					inputMove = Vector2.zero;
				}

				// Unarmed posers only move forward or back, and their turn is scaled by
				// sqrMagnitude, so they stop turning once inside arriveDistance. When backing up,
				// the turn snaps to ±1, which means a full rotationSpeed degrees per second.
				if(stanceType == StanceType.NONE)
				{
					inputMove.x = 0;

					if(inputMove.y < 0f)
					{
						turnAmount = Mathf.Sign(turnAmount);
					}

					transform.Rotate(Vector3.up * Time.deltaTime * turnAmount * rotationSpeed * inputMove.sqrMagnitude);
				}
				else
				{
					// Armed posers strafe by how far the goal lies to the side and keep rotating
					// even after arriving.
					inputMove.x = Vector3.Dot(transform.right, direction);
					transform.Rotate(Vector3.up * Time.deltaTime * turnAmount * rotationSpeed);
				}
				

				
				break;

			case TeamType.ENEMY:

				if(stanceType == StanceType.NONE || !tetherToPlayer)
				{
					turnAmount = Vector3.Dot(transform.right, direction);
				}
				else
				{
					// Enemies follow the player branch but use the target's backward direction, so
					// an armed tethered enemy ends up facing the target.
					turnAmount = Vector3.Dot(transform.right, -target.forward);
				}

				inputMove.y = Vector3.Dot(transform.forward, direction) > 0f ? 1f : -1f;

				if(Vector3.Distance(transform.position, targetPos) < arriveDistance)
				{
					inputMove = Vector2.zero;
				}

				if(stanceType == StanceType.NONE)
				{
					inputMove.x = 0;

					if(inputMove.y < 0f)
					{
						turnAmount = Mathf.Sign(turnAmount);
					}

					transform.Rotate(Vector3.up * Time.deltaTime * turnAmount * rotationSpeed * inputMove.sqrMagnitude);
				}
				else
				{
					inputMove.x = Vector3.Dot(transform.right, direction);
					transform.Rotate(Vector3.up * Time.deltaTime * turnAmount * rotationSpeed);
				}




				break;



		}

	}

	/// <summary>
	/// Earliest Time.time at which the ATTACK action may begin another attack.
	/// </summary>
	float m_nextAttack;

	void DoPlayerMovement()
	{

		// FLY is passed in CleanInput's jump slot.
		bool sprint = false;
		bool fly = false;
		bool crouch = false;

		switch(actionType)
		{
		case ActionType.NONE:
			SetZeroMovement();
			return;
		case ActionType.WALK:
			break;
		case ActionType.SPRINT:
			sprint = true;
			break;
		case ActionType.ATTACK:

			// This allows at most one StartAttack call per half second, and movement input is
			// still sent while attacking.
			if(Time.time > m_nextAttack)
			{
				m_nextAttack = Time.time + 0.5f;
				playerMovement.StartAttack();
			}

			break;
		case ActionType.CROUCH:
			crouch = true;
			break;
		case ActionType.FLY:
			fly = true;
			break;
		}

		playerMovement.CleanInput(inputMove, crouch, fly, sprint);
	}

	void SetZeroMovement()
	{
		playerMovement.CleanInput(Vector3.zero, false, false, false);
	}

	void SetControlType(ControlType controlType)
	{
		playerMovement.SetControlType();
	}

	void SetVehicleState(VehicleState vehicleState, GameObject vehicle)
	{
		playerMovement.SetVehicleState();
	}

}
