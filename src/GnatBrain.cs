/*
 * Land creature brain whose attacks sometimes become jump attacks, and a jump attack ends in a
 * regroup when it lands.
 */
using UnityEngine;

public class GnatBrain : LandCreatureBrain
{
    [Header("Gnat Attack")]
    public float chanceToJumpAttack = .5f;

	private bool m_isPerformingJumpAttack;

    public override EnemyType enemyType => EnemyType.GNAT;

	protected override void PerformAttack(bool performDefaultChargeAttack)
    {
		// Random.value lies in [0, 1], so with 0.5 about half of all attacks jump and with 0 none
		// do.
		m_isPerformingJumpAttack = Random.value < chanceToJumpAttack;
		if (m_isPerformingJumpAttack)
			PerformJumpAttack();

		// Passes the negated roll as performDefaultChargeAttack.
		base.PerformAttack(!m_isPerformingJumpAttack);
	}

    protected override void UpdatePerformAttack()
    {
        if (m_isPerformingJumpAttack)
			UpdateJumpAttack();
		else
			base.UpdatePerformAttack();
    }

	private void PerformJumpAttack()
	{
		// Jumps straight ahead in directional mode, pitching the body as for a charge.
		state.jump = true;
		state.steer.direction = transform.forward;
		baseMovement.moveMode = AIMovementBase.MoveMode.Directional;
		landCreatureMovement.SetNewPitch(chargeBodyPitch, transitionTimeToChargePitch);
	}

	private void UpdateJumpAttack()
	{

	}

	public override void OnLandFromJump()
	{
		base.OnLandFromJump();
		// Clearing the flag before StartRegroup makes later UpdatePerformAttack calls fall back to
		// the base behaviour.
		if (isPerformingAttack && m_isPerformingJumpAttack)
		{
			m_isPerformingJumpAttack = false;
			StartRegroup();
		}
	}
}
