/*
 * Makes a giant beetle out of LandCreature while keeping all of its behavior: every override, from
 * the Unity callbacks to the state and attack-step handlers, only calls the base version. The
 * overrides stay protected, as C# requires for overrides of protected members, so subclasses of
 * this type can still hook any step.
 */
using UnityEngine;

public class GiantBeetle : LandCreature {

	// Use this for initialization
	protected override void Awake () {
		base.Awake();
	}
	
	// Use this for initialization
	protected override void Start () {
		base.Start();
	}
	
	/// <summary>
	/// Collision handling is entirely the base class's; nothing beetle-specific is added.
	/// </summary>
	protected override void OnCollisionEnter(Collision collision) {
		base.OnCollisionEnter(collision);
	}
	
	protected override void OnDrawGizmos() {
		base.OnDrawGizmos();
	}
	
	// Update is called once per frame
	protected override void Update () {
		base.Update();
	}
	
	protected override void FixedUpdate() {
		base.FixedUpdate();
	}
	
	protected override void DebugInput() {
		base.DebugInput();
		
	}
	
	protected override void ChangeState(State newState) {
		base.ChangeState(newState);
		
		// The base call runs first, so code placed in a case would act after the base class has
		// handled the change. Each case is empty, so a state change behaves exactly as in
		// LandCreature.
		switch (newState) {
		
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
			
		case State.Ragdoll:
			break;
		}
	}
	
	protected override void Idle() {
		base.Idle();
	}
	
	protected override void Wander() {
		base.Wander();
	}
	
	protected override void Pursue() {
		base.Pursue();
	}
	
	protected override void Attack() {
		base.Attack();
	}
	
	
	protected override void Evade() {
		base.Evade();
	}
	
	protected override void Recoil() {
		base.Recoil();
	}
	
	protected override void Hide() {
		base.Hide();
	}
	
	protected override void PreparingForAttack() {
		base.PreparingForAttack();
	}
	
	protected override void Tell() {
		base.Tell();
	}
	
	protected override void Attacking() {
		base.Attacking();	
	}
	
	protected override void Recovering() {
		base.Recovering();
	}
	
	protected override void DelayBeforeNextAttack() {
		base.DelayBeforeNextAttack();
	}
	
	protected override void StartPreparingForAttack() {
		base.StartPreparingForAttack();
	}
	
	protected override void StartTell() {
		base.StartTell();
	}

	protected override void StartAttack() {
		base.StartAttack();
	}

	protected override void StartRecover() {
		base.StartRecover();
	}

	protected override void StartDelayAfterAttack() {
		base.StartDelayAfterAttack();
	}
}
