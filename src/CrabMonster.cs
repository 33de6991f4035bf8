/*
 * Specializes a land creature into a rideable crab whose attack cycle is driven by its leg
 * manager. Attacks step through preparing, tell, attacking and recovering, and each stage waits on
 * a timer or on the leg manager's tell and strike flags before calling the next Start method. In
 * the player-controlled state, Update reads the sprint and strike buttons each frame. EnterVehicle
 * and ExitVehicle move the player on and off and toggle collision between the player and the crab.
 * Most other overrides defer to the base creature.
 */
using UnityEngine;

public class CrabMonster : LandCreature
{
	public Collider collisionObject;
	public Transform playerMountTarget;
	public Transform playerExitTarget;
	public Transform spitPosition;

	public float mountedSpeed = 12f;
	public float mountedRunSpeed = 20f;
	public Vector2 spitRate = new Vector2(1.5f, 4f);
	public float spitDuration = 2f;

	protected override void Awake()
	{
		base.Awake();
	}

	protected override void Start()
	{
		base.Start();
	}

	protected override void OnCollisionEnter(Collision collision)
	{
		base.OnCollisionEnter(collision);
	}

	protected override void OnDrawGizmos()
	{
		base.OnDrawGizmos();
	}

	protected override void Update()
	{
		base.Update();
		if (state == State.UnderPlayerControl)
		{
			ControlInput();
		}
	}

	protected override void FixedUpdate()
	{
		base.FixedUpdate();
	}

	protected override void DebugInput()
	{
		base.DebugInput();
	}

	protected override void ChangeState(State newState)
	{
		base.ChangeState(newState);

		// Cleared on every transition, so only the UnderPlayerControl case leaves the controller
		// in player mode, at mounted walking speed.
		movementController.isUnderPlayerControl = false;

		switch (newState)
		{
			case State.NormalEnvironmentState:
				break;
			case State.Idle:
				break;
			case State.Wander:
				break;
			case State.ReorientAfterAttack:
				break;
			case State.Attack:
				break;
			case State.Recoil:
				break;
			case State.Hide:
				break;
			case State.PlayerAsTarget:
				break;
			case State.UnderPlayerControl:
				movementController.isUnderPlayerControl = true;
				currentSpeed = mountedSpeed;
				break;
		}
	}

	protected override void ActivateRagdoll()
	{
		base.ActivateRagdoll();

		// The ragdoll falls as a dynamic body of mass 40 under gravity, and the animation on the
		// named child model is stopped.
		creatureRB.isKinematic = false;
		creatureRB.mass = 40;
		creatureRB.useGravity = true;
		transform.Find("Scorpion_Clean Art").gameObject.GetComponent<Animation>().Stop();
	}

	protected override void Idle()
	{
		base.Idle();
	}

	protected override void Wander()
	{
		base.Wander();
	}

	/// <summary>
	/// Having established direction based on whether or not the creature reached a target after wandering, 
	/// the player has entered the creature's passive target sphere
	/// and is near enough to be interesting, the creature moves towards the player.
	/// </summary>
	protected override void Pursue()
	{
		base.Pursue();
	}

	protected override void Attack()
	{
		base.Attack();
	}

	protected override void Evade()
	{
		base.Evade();
	}

	protected override void Recoil()
	{
		base.Recoil();
	}

	protected override void Hide()
	{
		base.Hide();
	}

	protected override void Ragdoll()
	{
		base.Ragdoll();
	}

	protected override void PreparingForAttack()
	{
		movementController.MoveToTarget(Vector3.zero, 0);
		movementController.RotateToTarget(directionToPrey, distanceToPrey);
        // Once the delay set by StartPreparingForAttack has passed, the tell starts. Until then,
        // prey beyond 1.2 times attackRange sends the crab back to wandering; for a range of 5
        // that is anything past 6.
        if (Time.time > m_nextAttack)
        {
            StartTell();//when wanting to attack we start the tell, which would also start the attack when finished
        }
        else if (distanceToPrey > attackRange * 1.2f)//target out of passive range
        {
            ChangeState(State.Wander);
        }
	}

	protected override void Tell()
	{
		// The strike begins only after the leg manager reports that its tell has finished.
		if (!legManager.isPerformingTell)
		{
			StartAttack();
		}
	}

	protected override void Attacking()
	{
		movementController.MoveToTarget(Vector3.zero, 0);
		movementController.RotateToTarget(Vector3.zero, 0);// We want to move directly toward the target instead of in a curve so we zero out the direction
		// Recovery starts once the leg manager stops striking, which also ends the window in which
		// DamagePlayer applies damage.
		if (!legManager.isStriking)
		{
			StartRecover();
		}
	}

	protected override void Recovering()
	{
		if (Time.time > m_nextAttack)
		{
            StartPreparingForAttack();
		}
	}

	protected override void DelayBeforeNextAttack()
	{
		base.DelayBeforeNextAttack();
	}

	protected override void StartPreparingForAttack()
	{
		attackState = AttackState.PreparingForAttack;
		// The delay is drawn between half and one and a half times attackRate: with attackRate 2,
		// the next tell comes 1 to 3 seconds later.
		m_nextAttack = Time.time + Random.Range(attackRate / 2f, attackRate + attackRate / 2f);
	}

	protected override void StartTell()
	{
		attackState = AttackState.Tell;
		legManager.PerformTell();
	}

	protected override void StartAttack()
	{
		attackState = AttackState.Attacking;
		legManager.StrikeTarget(false, false);
	}
	

	protected override void StartRecover()
	{
		attackState = AttackState.Recovering;
        // Recovering waits this one second before preparing the next attack.
        m_nextAttack = Time.time + 1f;
	}

	protected override void StartDelayAfterAttack()
	{
		base.StartDelayAfterAttack();
	}

	void ControlInput()
	{
		// Run speed applies from the sprint press until its release; these edges are only read
		// while the crab is mounted.
		if (PlayerInput.RewiredPlayer.GetButtonDown("Sprint"))
		{
			currentSpeed = mountedRunSpeed;
		}
		else if (PlayerInput.RewiredPlayer.GetButtonUp("Sprint"))
		{
			currentSpeed = mountedSpeed;
		}

		if (legManager.canStrike)
		{
			// Striking is offered only when the leg manager allows it. A Fire or Zoom press starts
			// a strike and sets overrideMovement, and the next frame with canStrike clears it
			// again.
			movementController.overrideMovement = false;
			if (PlayerInput.RewiredPlayer.GetButtonDown("Fire"))
			{
				legManager.StrikeTarget(true, false);
				movementController.overrideMovement = true;
			}
			else if (PlayerInput.RewiredPlayer.GetButtonDown("Zoom"))
			{
				legManager.StrikeTarget(true, true);
				movementController.overrideMovement = true;
			}
		}

	}

	public override void SetToHiveAI()
	{
		// Takes a LegManager from the children instead of the legManager field.
		LegManager legManager = gameObject.GetComponentInChildren<LegManager>();
		legManager.SetToHiveAI();
	}

	/// <summary>
	/// Calls default damage function if the tentacle wants to strike, otherwise nothing happens
	/// </summary>
	public override void DamagePlayer(GameObject playerObj, Vector3 hitPosition, Vector3 hitNormal, Vector3 heading)
	{
		if (legManager.isStriking)
			base.DamagePlayer(playerObj, hitPosition, hitNormal, heading);
	}

	public void EnterVehicle()
	{
		overrideInitState = true;
		ChangeState(State.UnderPlayerControl);
		Physics.IgnoreCollision(Player.Transform.GetComponent<Collider>(), collisionObject, true);
		// The crab's PhotonView ID goes with the teleport; ExitVehicle passes -1 there instead.
		PlayerControl.Me.TeleportToPosition(playerMountTarget.position, playerMountTarget.rotation, GetComponent<PhotonView>().viewID);
	}

	public void ExitVehicle()
	{
		StopAndIdle();
		Physics.IgnoreCollision(Player.Transform.GetComponent<Collider>(), collisionObject, false);
		PlayerControl.Me.TeleportToPosition(playerExitTarget.position, playerExitTarget.rotation, -1);
	}
}
