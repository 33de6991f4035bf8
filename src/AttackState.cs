/// <summary>
/// Steps of a creature attack, in the order the cycle runs: prepare, tell, attack, recover, then
/// a delay before preparing again. Each step is named after the method that runs it.
/// </summary>
public enum AttackState
{
	PreparingForAttack,
	Tell,
	Attacking,
	Recovering,
	DelayBeforeNextAttack
}
