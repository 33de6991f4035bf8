/*
 * Tracks whether an attack is in progress through a flag that StartAttack sets and EndAttack
 * clears.
 */
using UnityEngine;

public class PlayerWeaponAnimationEvents : MonoBehaviour
{
	public PlayerWeapon weapon;
	public bool attackActive;

	public void StartAttack()
	{
		attackActive = true;
	}

	public void EndAttack()
	{
		attackActive = false;
	}

	public void AttackContact()
	{
	}
}
