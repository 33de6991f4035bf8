/// <summary>
/// State of a held weapon: WIELDING while it is being raised (a weapon starts so), AT_THE_READY
/// when it can fire or reload, UNWIELDING while it is being put away.
/// </summary>
public enum WeaponState
{
	WIELDING,
	AT_THE_READY,
	UNWIELDING
}
