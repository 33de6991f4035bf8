/// <summary>
/// Five weapon categories, from GUN as 0 to MENU as 4.
/// </summary>
public enum WeaponType
{
	GUN,
	MELEE,
	TOOL,
	CONSUMABLE,
	MENU
}
