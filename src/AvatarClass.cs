/// <summary>
/// The first four are the classes a player picks on the creation screen, in the order of its
/// class buttons (IDs 0 to 3). Vassa is the Outlander side's class in colony defense. Fang, Hunter,
/// Object and Poser are the other model sets that the appearance debug keys switch to. Stored as
/// its int value, so the order must not change.
/// </summary>
public enum AvatarClass
{
	SCIENTIST,
	MARINE,
	ENGINEER,
	RANGER,
	Vassa,
	Fang,
	Hunter,
	Object,
	Poser
}
