/// <summary>
/// The material of each armour part for a class and variant, as a resource path under
/// Avatars/Materials, named like the part's model (see AvatarModels): for example
/// "Avatars/Materials/Marine_Helmet_0".
/// </summary>
public static class AvatarMaterials
{
	const string Folder = "Avatars/Materials/";

	public static string GetHelmet(AvatarClass avatarClass, int variant)
	{
		return Folder + AvatarModels.PartName(avatarClass, "Helmet", variant);
	}

	public static string GetShoulderPads(AvatarClass avatarClass, int variant)
	{
		return Folder + AvatarModels.PartName(avatarClass, "ShoulderPads", variant);
	}

	public static string GetBody(AvatarClass avatarClass, int variant)
	{
		return Folder + AvatarModels.PartName(avatarClass, "Body", variant);
	}

	public static string GetBackPack(AvatarClass avatarClass, int variant)
	{
		return Folder + AvatarModels.PartName(avatarClass, "BackPack", variant);
	}

	public static string GetGloves(AvatarClass avatarClass, int variant)
	{
		return Folder + AvatarModels.PartName(avatarClass, "Gloves", variant);
	}

	public static string GetLegs(AvatarClass avatarClass, int variant)
	{
		return Folder + AvatarModels.PartName(avatarClass, "Legs", variant);
	}

	public static string GetKneePads(AvatarClass avatarClass, int variant)
	{
		return Folder + AvatarModels.PartName(avatarClass, "KneePads", variant);
	}
}
