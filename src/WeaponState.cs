/// <summary>
/// State of a held weapon; AT_THE_READY when it can fire or reload.
/// </summary>
public enum WeaponState
{
	AT_THE_READY
}
