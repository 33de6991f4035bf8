/*
 * A LandCreature whose overrides all defer to the base class; the only addition is an animation
 * toggle run after the base Update each frame.
 */
using UnityEngine;

public class Beetle : LandCreature
{


	protected override void Awake()
	{
		base.Awake();
	}


	// Use this for initialization
	protected override void Start ()
	{
		base.Start ();
	}


	protected override void OnCollisionEnter(Collision collision)
	{
		base.OnCollisionEnter(collision);
	}


	protected override void OnDrawGizmos()
	{
		base.OnDrawGizmos();
	}


	// Update is called once per frame
	protected override void Update ()
	{
		base.Update();

		UpdateAnimation();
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

		// Every case only breaks, so a state change behaves exactly as in LandCreature.
		switch (newState)
		{
			case State.Idle:
				break;
			case State.Wander:
				break;
			case State.Pursue:
				break;
			case State.Attack:
				break;
			case State.Evade:
				break;
			case State.Recoil:
				break;
			case State.Hide:
				break;
			case State.CUSTOM:
				break;
		}
	}


	//Behaviours
	protected override void Idle()
	{
		base.Idle();
	}



	protected override void Wander()
	{
		base.Wander();
	}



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



	//Attack Behaviours

	protected override void PreparingForAttack()
	{
		base.PreparingForAttack();
	}



	protected override void Tell()
	{
		base.Tell();
	}



	protected override void Attacking()
	{
		base.Attacking();
	}



	protected override void Recovering()
	{
		base.Recovering();
	}



	protected override void DelayBeforeNextAttack()
	{
		base.DelayBeforeNextAttack();
	}


	protected override void StartPreparingForAttack()
	{
		base.StartPreparingForAttack();
	}


	protected override void StartTell()
	{
		base.StartTell();
	}


	protected override void StartAttack()
	{
		base.StartAttack();
	}


	protected override void StartRecover()
	{
		base.StartRecover();
	}


	protected override void StartDelayAfterAttack()
	{
		base.StartDelayAfterAttack();
	}



	void UpdateAnimation()
	{
		// Comparing squared speed with 1 means a speed above 1 unit per second, with no square
		// root needed. A moving beetle starts its animation only if it is stopped, and a slower
		// one stops it only if it is playing, so Play and Stop are called only on a change.
		if (creatureRB.velocity.sqrMagnitude > 1f)
		{
			if (!animComponent.isPlaying) animComponent.Play();
		}
		else if (animComponent.isPlaying) animComponent.Stop();
	}
}
