/*
 * A weapon slot with no fire or reload action; its wield and deactivate hooks tell PlayerControl
 * that entering or leaving menu mode has finished.
 */
using UnityEngine;

public class PlayerMenu : PlayerWeapon{
	
	protected override float bobSpeedMod{
		get{ return 1.0f; }
	}
	
	public override void OnFireWeaponStart (){}
	
	public override void OnFireWeaponHold (){}
	
	public override void OnReloadWeapon (){}
	
	protected override void OnCompleteWield(){
		PlayerControl.Me.OnCompleteTransitionToMenuMode();
	}
	
	protected override void OnDeactivateWeapon(){
		PlayerControl.Me.OnCompleteTransitionFromMenuMode();
	}
}
