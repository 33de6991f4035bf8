/// <summary>
/// Behaviour state of a creature brain (LandCreature and its species, FlyingCreatureController,
/// Actor). Idle is zero, so a creature that was never given a state stands idle.
/// </summary>
public enum State
{
	Idle,
	Wander,
	Pursue,
	Attack,
	Evade,
	Recoil,
	Hide,
	Ragdoll,
	UnderPlayerControl,
	Move,
	CUSTOM,
	NormalEnvironmentState,
	ReorientAfterAttack,
	PlayerAsTarget,
	STATUETTE_DEATH_JITTER
}
