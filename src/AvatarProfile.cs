using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// An avatar's progression: player XP and level, stat points, the five proficiencies, credits,
/// days survived, the mission log and the carried inventory.
/// XP counts toward the next level only: reaching the threshold of the current level (100 XP per
/// level, so 100 at level 1 and 300 at level 3) raises the level and carries the rest over.
/// Proficiencies use the same thresholds and stop at level 10. Levels start at 1.
/// Two profiles are Equal when every field matches, which is how the inventory decides whether a
/// save is due.
/// </summary>
[Serializable]
public class AvatarProfile
{
	const uint XPPerLevel = 100;
	/// <summary>
	/// The build mini-game maps proficiency levels 1 to 10 onto its slider.
	/// </summary>
	const uint MaxProficiencyLevel = 10;
	/// <summary>
	/// The stats panel shows each stat bonus with two digits.
	/// </summary>
	const int MaxStatPoints = 99;

	public uint xp;
	public uint playerLevel = 1;
	public uint unusedStatPoints;

	public int healthStatPoints;
	public int staminaStatPoints;
	public int strengthStatPoints;
	public int speedStatPoints;

	public float lightWeaponsXP;
	public uint lightWeaponsLevel = 1;
	public float heavyWeaponsXP;
	public uint heavyWeaponsLevel = 1;
	public float specialWeaponsXP;
	public uint specialWeaponsLevel = 1;
	public float meleeXP;
	public uint meleeLevel = 1;
	public float toolsXP;
	public uint toolsLevel = 1;

	public uint credits;
	public uint daysSurvived;

	/// <summary>
	/// "SetName|1|0|0" as the mission system writes it; empty when no mission is in progress.
	/// </summary>
	public string missionLog = string.Empty;
	/// <summary>
	/// The carried items as the inventory writes them ("slot|packet;" per item).
	/// </summary>
	public string inventory = string.Empty;

	public AvatarProfile()
	{
	}

	public AvatarProfile(AvatarProfile other)
	{
		xp = other.xp;
		playerLevel = other.playerLevel;
		unusedStatPoints = other.unusedStatPoints;
		healthStatPoints = other.healthStatPoints;
		staminaStatPoints = other.staminaStatPoints;
		strengthStatPoints = other.strengthStatPoints;
		speedStatPoints = other.speedStatPoints;
		lightWeaponsXP = other.lightWeaponsXP;
		lightWeaponsLevel = other.lightWeaponsLevel;
		heavyWeaponsXP = other.heavyWeaponsXP;
		heavyWeaponsLevel = other.heavyWeaponsLevel;
		specialWeaponsXP = other.specialWeaponsXP;
		specialWeaponsLevel = other.specialWeaponsLevel;
		meleeXP = other.meleeXP;
		meleeLevel = other.meleeLevel;
		toolsXP = other.toolsXP;
		toolsLevel = other.toolsLevel;
		credits = other.credits;
		daysSurvived = other.daysSurvived;
		missionLog = other.missionLog;
		inventory = other.inventory;
	}

	#region Getters
	public uint xpToNextLevel
	{
		get { return XPForLevel(playerLevel); }
	}

	/// <summary>
	/// Progress toward the next level, 0 to 1.
	/// </summary>
	public float xpPercentage
	{
		get { return Percentage(xp, xpToNextLevel); }
	}

	public float lightWeaponsXPPercentage
	{
		get { return ProficiencyPercentage(lightWeaponsXP, lightWeaponsLevel); }
	}

	public float heavyWeaponsXPPercentage
	{
		get { return ProficiencyPercentage(heavyWeaponsXP, heavyWeaponsLevel); }
	}

	public float specialWeaponsXPPercentage
	{
		get { return ProficiencyPercentage(specialWeaponsXP, specialWeaponsLevel); }
	}

	public float meleeXPPercentage
	{
		get { return ProficiencyPercentage(meleeXP, meleeLevel); }
	}

	public float toolsXPPercentage
	{
		get { return ProficiencyPercentage(toolsXP, toolsLevel); }
	}

	public bool hasSavedMission
	{
		get { return !string.IsNullOrEmpty(missionLog); }
	}
	#endregion

	#region XP
	/// <summary>
	/// Returns true when the XP raised the level, one or more times; level is the level reached.
	/// </summary>
	public bool AddXP(uint amount, out uint level)
	{
		if (playerLevel < 1)
		{
			playerLevel = 1;
		}

		ulong total = (ulong)xp + amount;
		bool levelUp = false;
		while (total >= XPForLevel(playerLevel))
		{
			total -= XPForLevel(playerLevel);
			playerLevel++;
			levelUp = true;
		}
		xp = (uint)total;
		level = playerLevel;
		return levelUp;
	}

	public bool AddLightWeaponsXP(uint amount, out uint level)
	{
		return AddProficiencyXP(ref lightWeaponsXP, ref lightWeaponsLevel, amount, out level);
	}

	public bool AddHeavyWeaponsXP(uint amount, out uint level)
	{
		return AddProficiencyXP(ref heavyWeaponsXP, ref heavyWeaponsLevel, amount, out level);
	}

	public bool AddSpecialWeaponsXP(uint amount, out uint level)
	{
		return AddProficiencyXP(ref specialWeaponsXP, ref specialWeaponsLevel, amount, out level);
	}

	public bool AddMeleeXP(uint amount, out uint level)
	{
		return AddProficiencyXP(ref meleeXP, ref meleeLevel, amount, out level);
	}

	public bool AddToolXP(uint amount, out uint level)
	{
		return AddProficiencyXP(ref toolsXP, ref toolsLevel, amount, out level);
	}

	/// <summary>
	/// At the top level the XP stays at 0 and the bar reads full.
	/// </summary>
	static bool AddProficiencyXP(ref float proficiencyXP, ref uint proficiencyLevel, uint amount, out uint level)
	{
		if (proficiencyLevel < 1)
		{
			proficiencyLevel = 1;
		}

		bool levelUp = false;
		if (proficiencyLevel < MaxProficiencyLevel)
		{
			proficiencyXP += amount;
			while (proficiencyLevel < MaxProficiencyLevel && proficiencyXP >= XPForLevel(proficiencyLevel))
			{
				proficiencyXP -= XPForLevel(proficiencyLevel);
				proficiencyLevel++;
				levelUp = true;
			}
		}
		if (proficiencyLevel >= MaxProficiencyLevel)
		{
			proficiencyXP = 0;
		}
		level = proficiencyLevel;
		return levelUp;
	}

	static uint XPForLevel(uint level)
	{
		return XPPerLevel * Math.Max(level, 1u);
	}

	static float Percentage(float value, uint total)
	{
		float percentage = value / total;
		return percentage < 0f ? 0f : (percentage > 1f ? 1f : percentage);
	}

	static float ProficiencyPercentage(float proficiencyXP, uint proficiencyLevel)
	{
		if (proficiencyLevel >= MaxProficiencyLevel)
		{
			return 1f;
		}
		return Percentage(proficiencyXP, XPForLevel(proficiencyLevel));
	}
	#endregion

	#region Stat Points
	public void AddUnusedStatPoints(byte amount)
	{
		unusedStatPoints += amount;
	}

	/// <summary>
	/// Does nothing when no unused point is left.
	/// </summary>
	public void RemoveUnusedStatPoint()
	{
		if (unusedStatPoints > 0)
		{
			unusedStatPoints--;
		}
	}

	/// <summary>
	/// The Add*StatPoint methods raise one stat by a point and return false, changing nothing, when
	/// the stat is already at its maximum. Spending the unused point is the caller's part.
	/// </summary>
	public bool AddHealthStatPoint()
	{
		return AddStatPoint(ref healthStatPoints);
	}

	public bool AddStaminaStatPoint()
	{
		return AddStatPoint(ref staminaStatPoints);
	}

	public bool AddStrengthStatPoint()
	{
		return AddStatPoint(ref strengthStatPoints);
	}

	public bool AddSpeedStatPoint()
	{
		return AddStatPoint(ref speedStatPoints);
	}

	static bool AddStatPoint(ref int statPoints)
	{
		if (statPoints >= MaxStatPoints)
		{
			return false;
		}
		statPoints++;
		return true;
	}
	#endregion

	/// <summary>
	/// The carried inventory stays with the body, and the count of days survived starts again.
	/// </summary>
	public void OnDeath()
	{
		inventory = string.Empty;
		daysSurvived = 0;
	}

	#region Text
	/// <summary>
	/// The query-string part that the backend's profile update receives: "&amp;key=value" for each
	/// field that differs from previous, or for every field when all is set or there is no
	/// previous. Empty when nothing changed. The keys are the field names.
	/// </summary>
	public string GeneratePostString(AvatarProfile previous, bool all)
	{
		List<KeyValuePair<string, string>> fields = GetFields();
		List<KeyValuePair<string, string>> previousFields = (all || previous == null) ? null : previous.GetFields();

		StringBuilder result = new StringBuilder();
		for (int i = 0; i < fields.Count; i++)
		{
			if (previousFields == null || previousFields[i].Value != fields[i].Value)
			{
				result.Append('&');
				AvatarSettings.AppendField(result, fields[i].Key, fields[i].Value);
			}
		}
		return result.ToString();
	}

	/// <summary>
	/// Every field as text, always in the same order.
	/// </summary>
	List<KeyValuePair<string, string>> GetFields()
	{
		List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		Add(fields, "xp", xp);
		Add(fields, "playerLevel", playerLevel);
		Add(fields, "unusedStatPoints", unusedStatPoints);
		Add(fields, "healthStatPoints", healthStatPoints);
		Add(fields, "staminaStatPoints", staminaStatPoints);
		Add(fields, "strengthStatPoints", strengthStatPoints);
		Add(fields, "speedStatPoints", speedStatPoints);
		fields.Add(new KeyValuePair<string, string>("lightWeaponsXP", AvatarSettings.FloatToText(lightWeaponsXP)));
		Add(fields, "lightWeaponsLevel", lightWeaponsLevel);
		fields.Add(new KeyValuePair<string, string>("heavyWeaponsXP", AvatarSettings.FloatToText(heavyWeaponsXP)));
		Add(fields, "heavyWeaponsLevel", heavyWeaponsLevel);
		fields.Add(new KeyValuePair<string, string>("specialWeaponsXP", AvatarSettings.FloatToText(specialWeaponsXP)));
		Add(fields, "specialWeaponsLevel", specialWeaponsLevel);
		fields.Add(new KeyValuePair<string, string>("meleeXP", AvatarSettings.FloatToText(meleeXP)));
		Add(fields, "meleeLevel", meleeLevel);
		fields.Add(new KeyValuePair<string, string>("toolsXP", AvatarSettings.FloatToText(toolsXP)));
		Add(fields, "toolsLevel", toolsLevel);
		Add(fields, "credits", credits);
		Add(fields, "daysSurvived", daysSurvived);
		fields.Add(new KeyValuePair<string, string>("missionLog", missionLog ?? string.Empty));
		fields.Add(new KeyValuePair<string, string>("inventory", inventory ?? string.Empty));
		return fields;
	}

	static void Add(List<KeyValuePair<string, string>> fields, string key, long value)
	{
		fields.Add(new KeyValuePair<string, string>(key, value.ToString(System.Globalization.CultureInfo.InvariantCulture)));
	}

	/// <summary>
	/// Takes the value of each profile field named in fields; fields not named keep their value.
	/// </summary>
	internal void ReadFields(Dictionary<string, string> fields)
	{
		string value;
		if (fields.TryGetValue("xp", out value)) xp = AvatarSettings.ParseUInt(value);
		if (fields.TryGetValue("playerLevel", out value)) playerLevel = AvatarSettings.ParseUInt(value);
		if (fields.TryGetValue("unusedStatPoints", out value)) unusedStatPoints = AvatarSettings.ParseUInt(value);
		if (fields.TryGetValue("healthStatPoints", out value)) healthStatPoints = AvatarSettings.ParseInt(value);
		if (fields.TryGetValue("staminaStatPoints", out value)) staminaStatPoints = AvatarSettings.ParseInt(value);
		if (fields.TryGetValue("strengthStatPoints", out value)) strengthStatPoints = AvatarSettings.ParseInt(value);
		if (fields.TryGetValue("speedStatPoints", out value)) speedStatPoints = AvatarSettings.ParseInt(value);
		if (fields.TryGetValue("lightWeaponsXP", out value)) lightWeaponsXP = AvatarSettings.ParseFloat(value);
		if (fields.TryGetValue("lightWeaponsLevel", out value)) lightWeaponsLevel = AvatarSettings.ParseUInt(value);
		if (fields.TryGetValue("heavyWeaponsXP", out value)) heavyWeaponsXP = AvatarSettings.ParseFloat(value);
		if (fields.TryGetValue("heavyWeaponsLevel", out value)) heavyWeaponsLevel = AvatarSettings.ParseUInt(value);
		if (fields.TryGetValue("specialWeaponsXP", out value)) specialWeaponsXP = AvatarSettings.ParseFloat(value);
		if (fields.TryGetValue("specialWeaponsLevel", out value)) specialWeaponsLevel = AvatarSettings.ParseUInt(value);
		if (fields.TryGetValue("meleeXP", out value)) meleeXP = AvatarSettings.ParseFloat(value);
		if (fields.TryGetValue("meleeLevel", out value)) meleeLevel = AvatarSettings.ParseUInt(value);
		if (fields.TryGetValue("toolsXP", out value)) toolsXP = AvatarSettings.ParseFloat(value);
		if (fields.TryGetValue("toolsLevel", out value)) toolsLevel = AvatarSettings.ParseUInt(value);
		if (fields.TryGetValue("credits", out value)) credits = AvatarSettings.ParseUInt(value);
		if (fields.TryGetValue("daysSurvived", out value)) daysSurvived = AvatarSettings.ParseUInt(value);
		if (fields.TryGetValue("missionLog", out value)) missionLog = value;
		if (fields.TryGetValue("inventory", out value)) inventory = value;
	}
	#endregion

	public override bool Equals(object obj)
	{
		AvatarProfile other = obj as AvatarProfile;
		if (other == null)
		{
			return false;
		}
		return GeneratePostString(other, false).Length == 0;
	}

	public override int GetHashCode()
	{
		return GeneratePostString(null, true).GetHashCode();
	}
}
