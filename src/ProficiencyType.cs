/// <summary>
/// The five proficiencies of the stats panel, in the order of its proficiency rows (the debug keys
/// cast 0 to 4). TOOL is raised by tool use and read by the build mini-game.
/// </summary>
public enum ProficiencyType
{
	LIGHTWEAPON,
	HEAVYWEAPON,
	SPECIALWEAPON,
	MELEE,
	TOOL
}
