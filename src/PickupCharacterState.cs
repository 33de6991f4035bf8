/// <summary>
/// Five movement states with default values in declared order, from Idle as 0 to Jumping as 4.
/// </summary>
public enum PickupCharacterState
{
	Idle,
	Walking,
	Trotting,
	Running,
	Jumping
}
