/// <summary>
/// The display names of the avatar categories, as the menus show them.
/// </summary>
public static class CategoryConverter
{
	public static string ClassToString(AvatarClass avatarClass)
	{
		switch (avatarClass)
		{
			case AvatarClass.SCIENTIST:
				return "Scientist";
			case AvatarClass.MARINE:
				return "Marine";
			case AvatarClass.ENGINEER:
				return "Engineer";
			case AvatarClass.RANGER:
				return "Ranger";
			default:
				// The other class names are already written as they are shown.
				return avatarClass.ToString();
		}
	}

	public static string FactionToString(AvatarFaction faction)
	{
		switch (faction)
		{
			case AvatarFaction.UNE:
				return "U.N.E.";
			case AvatarFaction.OUTLANDER:
				return "Outlanders";
			default:
				return faction.ToString();
		}
	}
}
