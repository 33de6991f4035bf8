/// <summary>
/// The model of each armour part for a class and variant, as a resource path under
/// Avatars/Models: "Avatars/Models/&lt;Class&gt;_&lt;Part&gt;_&lt;variant&gt;", for example
/// "Avatars/Models/Marine_Helmet_0". AvatarMaterials names the matching material the same way.
/// </summary>
public static class AvatarModels
{
	const string Folder = "Avatars/Models/";

	public static string GetHelmet(AvatarClass avatarClass, int variant)
	{
		return GetPart(avatarClass, "Helmet", variant);
	}

	public static string GetShoulderPads(AvatarClass avatarClass, int variant)
	{
		return GetPart(avatarClass, "ShoulderPads", variant);
	}

	public static string GetBody(AvatarClass avatarClass, int variant)
	{
		return GetPart(avatarClass, "Body", variant);
	}

	public static string GetBackPack(AvatarClass avatarClass, int variant)
	{
		return GetPart(avatarClass, "BackPack", variant);
	}

	public static string GetGloves(AvatarClass avatarClass, int variant)
	{
		return GetPart(avatarClass, "Gloves", variant);
	}

	public static string GetLegs(AvatarClass avatarClass, int variant)
	{
		return GetPart(avatarClass, "Legs", variant);
	}

	public static string GetKneePads(AvatarClass avatarClass, int variant)
	{
		return GetPart(avatarClass, "KneePads", variant);
	}

	/// <summary>
	/// The part's name without its folder; a negative variant reads as variant 0.
	/// </summary>
	internal static string PartName(AvatarClass avatarClass, string part, int variant)
	{
		return CategoryConverter.ClassToString(avatarClass) + "_" + part + "_" + (variant < 0 ? 0 : variant);
	}

	static string GetPart(AvatarClass avatarClass, string part, int variant)
	{
		return Folder + PartName(avatarClass, part, variant);
	}
}
