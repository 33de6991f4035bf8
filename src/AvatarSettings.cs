using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

/// <summary>
/// One avatar: its look (gender, class, faction, armour part variants and colour ids), its colony,
/// where it last played and its progression (profile).
///
/// Text forms. Every form is a query string, "key=value&amp;key=value...", with each key and value
/// percent-encoded (Uri.EscapeDataString); the keys are the field names, vectors are written
/// "x|y|z" and rotations "x|y|z|w", floats in the invariant culture and enums as their int value.
/// - localAvatarString, and each line that the backend's GetAvatars (one avatar per line) and
///   GetAvatar return: ID, the look, the colony, the location and every profile field.
///   StringToAvatar reads it back; a missing key keeps its default, a line without ID or name or
///   with a pair that has no "=" is refused with a FormatException.
/// - postAvatarString (PostAvatar): userOwnerID (the signed-in user) and the same fields without
///   ID, which the backend assigns.
/// - postLocationString (PostAvatarUpdateLocation): ID and the location fields.
/// - GetSerializedString (other players' copies): ID, the look, the colony and teamMemberID.
/// </summary>
[Serializable]
public class AvatarSettings
{
	/// <summary>
	/// The planet a new avatar starts on, the one the narrator also falls back to.
	/// </summary>
	const string StartPlanet = "Proteus2";

	[Header("Identity")]
	public ulong ID;
	public string name = string.Empty;
	public AvatarGender gender;
	public AvatarFaction faction;
	public AvatarClass avatarClass;

	[Header("Colours (palette ids)")]
	public int primaryColor;
	public int secondaryColor;
	public int detailColor;
	public int glowColor;

	[Header("Part variants")]
	public int helmet;
	public int shoulderPads;
	public int body;
	public int backpack;
	public int gloves;
	public int legs;
	public int kneePads;
	public int boots;

	[Header("Colony")]
	public uint colonyID;
	public string colonyName = string.Empty;
	/// <summary>
	/// The seat (1 to 3) on the faction's team in colony defense.
	/// </summary>
	public int teamMemberID;

	[Header("Location")]
	public string universeName = string.Empty;
	public string planetName = StartPlanet;
	public Vector3 position;
	public Quaternion rotation = Quaternion.identity;
	public Vector3 safePosition;
	public Quaternion safeRotation = Quaternion.identity;

	[Header("Progression")]
	public AvatarProfile profile = new AvatarProfile();

	public AvatarSettings()
	{
	}

	public AvatarSettings(ulong id, string name)
	{
		ID = id;
		this.name = name ?? string.Empty;
	}

	#region Colours
	public Color primaryAvatarColor
	{
		get { return AvatarColors.Get(ColorType.Primary, faction, primaryColor); }
	}

	public Color secondaryAvatarColor
	{
		get { return AvatarColors.Get(ColorType.Secondary, faction, secondaryColor); }
	}

	public Color detailAvatarColor
	{
		get { return AvatarColors.Get(ColorType.Detail, faction, detailColor); }
	}

	public Color glowAvatarColor
	{
		get { return AvatarColors.Get(ColorType.GLOW, faction, glowColor); }
	}
	#endregion

	#region Colony
	/// <summary>
	/// The colony's name, or "Colony &lt;id&gt;" while it has none, or "None" outside a colony.
	/// </summary>
	public string colonyDisplayName
	{
		get
		{
			if (colonyID == 0)
			{
				return "None";
			}
			return string.IsNullOrEmpty(colonyName) ? "Colony " + colonyID : colonyName;
		}
	}

	/// <summary>
	/// A colony that an avatar founds takes the avatar's ID as its own.
	/// </summary>
	public bool ownsCurrentColony
	{
		get { return colonyID > 0 && colonyID == (uint)ID; }
	}

	/// <summary>
	/// Colony 0 with an empty name leaves the colony.
	/// </summary>
	public void SetNewColony(uint newColonyID, string newColonyName)
	{
		colonyID = newColonyID;
		colonyName = newColonyName ?? string.Empty;
	}

	/// <summary>
	/// In colony defense each faction's team is one colony (UNE 1, Outlanders 2), so teammates
	/// count as colony members.
	/// </summary>
	public void SetColonyIDToTeam()
	{
		SetNewColony((uint)faction + 1, CategoryConverter.FactionToString(faction));
	}
	#endregion

	#region Location
	/// <summary>
	/// location is the room name, "&lt;universe&gt;_&lt;planet&gt;": the part before the first
	/// underscore is the universe and the rest the planet. A name without an underscore is a planet
	/// with no universe. A safe location also becomes the place to return to after death.
	/// </summary>
	public void SetLastPlayedLocation(string location, Vector3 newPosition, Quaternion newRotation, bool isSafeLocation)
	{
		location = location ?? string.Empty;
		int split = location.IndexOf('_');
		if (split < 0)
		{
			universeName = string.Empty;
			planetName = location;
		}
		else
		{
			universeName = location.Substring(0, split);
			planetName = location.Substring(split + 1);
		}

		position = newPosition;
		rotation = newRotation;
		if (isSafeLocation)
		{
			safePosition = newPosition;
			safeRotation = newRotation;
		}
	}

	/// <summary>
	/// True unless the avatar's last played location is this room, so a new avatar, or one entering
	/// another universe or planet, starts at the crash site.
	/// </summary>
	public bool IsFirstPlay(string location)
	{
		if (string.IsNullOrEmpty(universeName))
		{
			return true;
		}
		return location != universeName + "_" + planetName;
	}
	#endregion

	#region Text Forms
	public string localAvatarString
	{
		get
		{
			StringBuilder result = new StringBuilder();
			AppendField(result, "ID", ID.ToString(CultureInfo.InvariantCulture));
			AppendLook(result);
			AppendColony(result);
			AppendLocation(result);
			result.Append(profile.GeneratePostString(null, true));
			return result.ToString();
		}
	}

	public string postAvatarString
	{
		get
		{
			StringBuilder result = new StringBuilder();
			AppendField(result, "userOwnerID", UserStats.ID.ToString(CultureInfo.InvariantCulture));
			AppendLook(result);
			AppendColony(result);
			AppendLocation(result);
			result.Append(profile.GeneratePostString(null, true));
			return result.ToString();
		}
	}

	public string postLocationString
	{
		get
		{
			StringBuilder result = new StringBuilder();
			AppendField(result, "ID", ID.ToString(CultureInfo.InvariantCulture));
			AppendLocation(result);
			return result.ToString();
		}
	}

	public string GetSerializedString()
	{
		StringBuilder result = new StringBuilder();
		AppendField(result, "ID", ID.ToString(CultureInfo.InvariantCulture));
		AppendLook(result);
		AppendColony(result);
		AppendNumber(result, "teamMemberID", teamMemberID);
		return result.ToString();
	}

	public static AvatarSettings BuildFromSerializedString(string serializedString)
	{
		return FromFields(ParseFields(serializedString));
	}

	public static AvatarSettings StringToAvatar(string avatarString)
	{
		return FromFields(ParseFields(avatarString));
	}

	void AppendLook(StringBuilder result)
	{
		AppendField(result, "name", name ?? string.Empty);
		AppendNumber(result, "gender", (int)gender);
		AppendNumber(result, "faction", (int)faction);
		AppendNumber(result, "avatarClass", (int)avatarClass);
		AppendNumber(result, "primaryColor", primaryColor);
		AppendNumber(result, "secondaryColor", secondaryColor);
		AppendNumber(result, "detailColor", detailColor);
		AppendNumber(result, "glowColor", glowColor);
		AppendNumber(result, "helmet", helmet);
		AppendNumber(result, "shoulderPads", shoulderPads);
		AppendNumber(result, "body", body);
		AppendNumber(result, "backpack", backpack);
		AppendNumber(result, "gloves", gloves);
		AppendNumber(result, "legs", legs);
		AppendNumber(result, "kneePads", kneePads);
		AppendNumber(result, "boots", boots);
	}

	void AppendColony(StringBuilder result)
	{
		AppendNumber(result, "colonyID", colonyID);
		AppendField(result, "colonyName", colonyName ?? string.Empty);
	}

	void AppendLocation(StringBuilder result)
	{
		AppendField(result, "universeName", universeName ?? string.Empty);
		AppendField(result, "planetName", planetName ?? string.Empty);
		AppendField(result, "position", VectorToText(position));
		AppendField(result, "rotation", RotationToText(rotation));
		AppendField(result, "safePosition", VectorToText(safePosition));
		AppendField(result, "safeRotation", RotationToText(safeRotation));
	}

	static AvatarSettings FromFields(Dictionary<string, string> fields)
	{
		string value;
		if (!fields.ContainsKey("ID") || !fields.ContainsKey("name"))
		{
			throw new FormatException("An avatar needs an ID and a name.");
		}

		AvatarSettings avatar = new AvatarSettings(ulong.Parse(fields["ID"], CultureInfo.InvariantCulture), fields["name"]);

		if (fields.TryGetValue("gender", out value)) avatar.gender = (AvatarGender)ParseInt(value);
		if (fields.TryGetValue("faction", out value)) avatar.faction = (AvatarFaction)ParseInt(value);
		if (fields.TryGetValue("avatarClass", out value)) avatar.avatarClass = (AvatarClass)ParseInt(value);
		if (fields.TryGetValue("primaryColor", out value)) avatar.primaryColor = ParseInt(value);
		if (fields.TryGetValue("secondaryColor", out value)) avatar.secondaryColor = ParseInt(value);
		if (fields.TryGetValue("detailColor", out value)) avatar.detailColor = ParseInt(value);
		if (fields.TryGetValue("glowColor", out value)) avatar.glowColor = ParseInt(value);
		if (fields.TryGetValue("helmet", out value)) avatar.helmet = ParseInt(value);
		if (fields.TryGetValue("shoulderPads", out value)) avatar.shoulderPads = ParseInt(value);
		if (fields.TryGetValue("body", out value)) avatar.body = ParseInt(value);
		if (fields.TryGetValue("backpack", out value)) avatar.backpack = ParseInt(value);
		if (fields.TryGetValue("gloves", out value)) avatar.gloves = ParseInt(value);
		if (fields.TryGetValue("legs", out value)) avatar.legs = ParseInt(value);
		if (fields.TryGetValue("kneePads", out value)) avatar.kneePads = ParseInt(value);
		if (fields.TryGetValue("boots", out value)) avatar.boots = ParseInt(value);

		if (fields.TryGetValue("colonyID", out value)) avatar.colonyID = ParseUInt(value);
		if (fields.TryGetValue("colonyName", out value)) avatar.colonyName = value;
		if (fields.TryGetValue("teamMemberID", out value)) avatar.teamMemberID = ParseInt(value);

		if (fields.TryGetValue("universeName", out value)) avatar.universeName = value;
		if (fields.TryGetValue("planetName", out value)) avatar.planetName = value;
		if (fields.TryGetValue("position", out value)) avatar.position = ParseVector(value);
		if (fields.TryGetValue("rotation", out value)) avatar.rotation = ParseRotation(value);
		if (fields.TryGetValue("safePosition", out value)) avatar.safePosition = ParseVector(value);
		if (fields.TryGetValue("safeRotation", out value)) avatar.safeRotation = ParseRotation(value);

		avatar.profile.ReadFields(fields);
		return avatar;
	}
	#endregion

	#region Text Helpers
	/// <summary>
	/// Appends "key=value", percent-encoded, after an "&amp;" unless the text is still empty or
	/// already ends in one.
	/// </summary>
	internal static void AppendField(StringBuilder result, string key, string value)
	{
		if (result.Length > 0 && result[result.Length - 1] != '&')
		{
			result.Append('&');
		}
		result.Append(Uri.EscapeDataString(key)).Append('=').Append(Uri.EscapeDataString(value));
	}

	static void AppendNumber(StringBuilder result, string key, long value)
	{
		AppendField(result, key, value.ToString(CultureInfo.InvariantCulture));
	}

	/// <summary>
	/// Reads "key=value&amp;..." into a table; surrounding white space is ignored and a later key
	/// replaces an earlier one.
	/// </summary>
	internal static Dictionary<string, string> ParseFields(string text)
	{
		if (text == null)
		{
			throw new FormatException("No avatar text.");
		}

		Dictionary<string, string> fields = new Dictionary<string, string>();
		string[] pairs = text.Trim().Split('&');
		for (int i = 0; i < pairs.Length; i++)
		{
			if (pairs[i].Length == 0)
			{
				continue;
			}
			int equals = pairs[i].IndexOf('=');
			if (equals < 0)
			{
				throw new FormatException("Not a key=value pair: " + pairs[i]);
			}
			fields[Uri.UnescapeDataString(pairs[i].Substring(0, equals))] = Uri.UnescapeDataString(pairs[i].Substring(equals + 1));
		}
		return fields;
	}

	internal static string FloatToText(float value)
	{
		return value.ToString("R", CultureInfo.InvariantCulture);
	}

	internal static float ParseFloat(string text)
	{
		return float.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
	}

	internal static int ParseInt(string text)
	{
		return int.Parse(text, NumberStyles.Integer, CultureInfo.InvariantCulture);
	}

	internal static uint ParseUInt(string text)
	{
		return uint.Parse(text, NumberStyles.Integer, CultureInfo.InvariantCulture);
	}

	static string VectorToText(Vector3 value)
	{
		return FloatToText(value.x) + "|" + FloatToText(value.y) + "|" + FloatToText(value.z);
	}

	static string RotationToText(Quaternion value)
	{
		return FloatToText(value.x) + "|" + FloatToText(value.y) + "|" + FloatToText(value.z) + "|" + FloatToText(value.w);
	}

	static Vector3 ParseVector(string text)
	{
		string[] parts = text.Split('|');
		if (parts.Length != 3)
		{
			throw new FormatException("Not a vector: " + text);
		}
		return new Vector3(ParseFloat(parts[0]), ParseFloat(parts[1]), ParseFloat(parts[2]));
	}

	static Quaternion ParseRotation(string text)
	{
		string[] parts = text.Split('|');
		if (parts.Length != 4)
		{
			throw new FormatException("Not a rotation: " + text);
		}
		return new Quaternion(ParseFloat(parts[0]), ParseFloat(parts[1]), ParseFloat(parts[2]), ParseFloat(parts[3]));
	}
	#endregion
}
