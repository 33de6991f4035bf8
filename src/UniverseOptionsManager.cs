/*
 * Holds the current universe settings in static fields and turns them into gameplay values, and
 * also drives the options panel that edits them. Each setting is a level from 0 to 4 (alien amount
 * 0 to 3), and -1 means unset; in every getter, -1 behaves like the matching DEFAULT_ level.
 * Values enter the panel through InitializeSettings, which clamps each level, moves its slider and
 * calls the matching setter, so the static field and its label change together. OnEnable restores
 * a locally saved settings string, and Launch writes it back before handing over to the server
 * screen.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UniverseOptionsManager : MonoBehaviour
{
	/// <summary>
	/// These static fields are shared by all instances and are read by the getters below. The value
	/// -1 means nothing has been set yet.
	/// </summary>
	public static string 		UniverseName							= string.Empty;
	public static int 			AlienAmount 							= -1;
	public static int 			AlienAttack								= -1;
	public static int 			AlienHealth 							= -1;
	public static int 			ResourceModifier 						= -1;
	public static int 			ResourceRecharge 						= -1;
	public static int 			SpecialDrop 							= -1;
	public static int 			PlayerXPModifier 						= -1;
	public static int 			PlayerProficiencyModifier 				= -1;
	public static int 			PlayerLevelPoints 						= -1;
	
	public InputField			inputFieldUniverseName;
	public Slider				sliderAlienAmount;
	public Slider				sliderAlienAttack;
	public Slider				sliderAlienHealth;
	public Slider				sliderResourceModifier;
	public Slider				sliderResourceRecharge;
	public Slider				sliderSpecialDrop;
	public Slider				sliderPlayerXPModifier;
	public Slider				sliderPlayerProficiencyModifier;
	public Slider				sliderPlayerLevelPoints;
	
	public Text					textAlienAmountDescription;
	public Text					textAlienAttackDescription;
	public Text					textAlienHealthDescription;
	public Text					textResourceModifierDescription;
	public Text					textResourceRechargeDescription;
	public Text					textSpecialDropDescription;
	public Text					textPlayerXPModifierDescription;
	public Text					textPlayerProficiencyModifierDescription;
	public Text					textPlayerLevelPointsDescription;
	
	/// <summary>
	/// These serve as the parameter defaults of the private InitializeSettings, so a call with only
	/// a name gives a new universe these levels.
	/// </summary>
	public const int			DEFAULT_ALIEN_AMOUNT					= 3;
	public const int			DEFAULT_ALIEN_ATTACK					= 2;
	public const int			DEFAULT_ALIEN_HEALTH					= 2;
	public const int			DEFAULT_RESOURCE_MODIFIER				= 2;
	public const int			DEFAULT_RESOURCE_RECHARGE				= 2;
	public const int			DEFAULT_SPECIAL_DROP					= 2;
	public const int			DEFAULT_PLAYER_XP_MODIFIER				= 1;
	public const int			DEFAULT_PLAYER_PROFICIENCY_MODIFIER		= 1;
	public const int			DEFAULT_PLAYER_LEVEL_POINTS				= 1;

	/// <summary>
	/// When false, OnEnable skips the local save, and the panel is filled only through
	/// InitializeSettings(PrivateServerInfo).
	/// </summary>
	public bool					isLocal 								= true;
	
	public static string UniverseOptionsSaveString
	{
		get
		{
			// Fields are joined with colons in the order OnEnable parses them: the name at index
			// 0, then the nine levels in declaration order. For example, default levels with the
			// name A give "A:3:2:2:2:2:2:1:1:1".
			return	UniverseName + ":" + AlienAmount + ":" + AlienAttack + ":" + AlienHealth + ":" + ResourceModifier + ":" + ResourceRecharge + ":" + SpecialDrop + ":" + PlayerXPModifier + ":" + PlayerProficiencyModifier + ":" + PlayerLevelPoints;
		}
	}
	
	public static bool CanSpawnCreatures
	{
		get
		{
			// Only level 0 stops creatures, and an unset -1 still allows them.
			return AlienAmount != 0;
		}
	}
	
	public static bool CanSpawnNightHunters
	{
		get
		{
			// Night hunters need level 2 or more and traps (below) need level 3; an unset -1
			// allows both.
			return (AlienAmount == -1 || AlienAmount > 1);
		}
	}
	
	public static bool CanSpawnTraps
	{
		get
		{
			return (AlienAmount == -1 || AlienAmount > 2);
		}
	}
	
	public static float AlienAttackMultiplier
	{
		get
		{
			float result = 1.0f;
			// Levels 0, 1, 3 and 4 give 0.4, 0.75, 1.25 and 1.75. Level 2, unset and any other
			// value keep 1.0.
			switch(AlienAttack)
			{
				case 0:
					result = 0.4f;
				break;
				case 1:
					result = 0.75f;
				break;
				case 3:
					result = 1.25f;
				break;
				case 4:
					result = 1.75f;
				break;
			}
			return result;
		}
	}
	
	public static float AlienHealthMultiplier
	{
		get
		{
			float result = 1.0f;
			// Levels 0 to 4 give 0.5, 0.75, 1, 1.5 and 2. Level 2 and unset fall through to 1.0.
			switch(AlienHealth)
			{
				case 0:
					result = 0.5f;
				break;
				case 1:
					result = 0.75f;
				break;
				case 3:
					result = 1.5f;
				break;
				case 4:
					result = 2f;
				break;
			}
			return result;
		}
	}
	
	/// <summary>
	/// Picks a whole amount between reward.x as the minimum and reward.y as the maximum. Level 0
	/// always gives x and level 4 always gives y. Levels 1 to 3 draw a float with Random.Range,
	/// which includes both ends, and truncate it with the int cast.
	/// </summary>
	public static int ResourceRewardModifier(Vector2 reward)
	{
		int result = 0;
		switch(ResourceModifier)
		{
			case 0:
				result = (int) reward.x;
			break;
            case 1:
				result = (int) UnityEngine.Random.Range(reward.x, reward.y);
            break;
            // C# reaches default only when no case matches, wherever it is written, so levels 3
            // and 4 still use their own cases. For reward (3,5), level 1 draws from [3,5] and
            // almost always gives 3 or 4. Level 2 or unset draws from [3,6] and gives 3 to 5 about
            // evenly. Level 3 draws from [4,5] and almost always gives 4.
            default:
				result = (int) UnityEngine.Random.Range(reward.x, reward.y + 1);
            break;
            case 3:
				result = (int) UnityEngine.Random.Range(reward.x + 1, reward.y);
            break;
            case 4:
				result = (int) reward.y;
            break;
		}
		return result;
	}
	
	public static float ResourceRechargeMultiplier
	{
		get
		{
			float result = 1.0f;
			// The multiplier runs opposite to the level: 0 gives 2, 1 gives 1.5, 3 gives 0.75 and
			// 4 gives 0.5, so "Very Quick" at level 4 pairs with 0.5.
			switch(ResourceRecharge)
			{
				case 0:
					result = 2;
				break;
				case 1:
					result = 1.5f;
				break;
				case 3:
					result = 0.75f;
				break;
				case 4:
					result = 0.5f;
				break;
			}
			return result;
		}
	}
	
	public static float ChanceOfRareDrop
	{
		get
		{
			// Level 2 and unset give 0.5, and the value ranges from 0.2 at level 0 to 0.95 at
			// level 4.
			float result = 0.5f;
			switch(SpecialDrop)
			{
				case 0:
					result = 0.2f;
				break;
				case 1:
					result = 0.35f;
				break;
				case 3:
					result = 0.75f;
				break;
				case 4:
					result = 0.95f;
				break;
			}
			return result;
		}
	}
	
	public static float PlayerXPMultiplier
	{
		get
		{
			float result = 1.0f;
			// Level 1 and unset keep 1.0, level 0 halves, and levels 2 to 4 multiply by the level
			// number. PlayerProficiencyMultiplier below uses the same mapping.
			switch(PlayerXPModifier)
			{
				case 0:
					result = 0.5f;
				break;
				case 2:
					result = 2.0f;
				break;
				case 3:
					result = 3.0f;
				break;
				case 4:
					result = 4.0f;
				break;
			}
			return result;
		}
	}
	
	public static float PlayerProficiencyMultiplier
	{
		get
		{
			float result = 1.0f;
			switch(PlayerProficiencyModifier)
			{
				case 0:
					result = 0.5f;
				break;
				case 2:
					result = 2.0f;
				break;
				case 3:
					result = 3.0f;
				break;
				case 4:
					result = 4.0f;
				break;
			}
			return result;
		}
	}
	
	public static int AmountPlayerLevelPoints
	{
		get
		{
			// The result is the level plus one, which matches the "+n per Level" labels: 0 gives 1
			// and 4 gives 5. Unset gives 2, the same as the default level 1.
			int result = 2;
			switch(PlayerLevelPoints)
			{
				case 0:
					result = 1;
				break;
				case 2:
					result = 3;
				break;
				case 3:
					result = 4;
				break;
				case 4:
					result = 5;
				break;
			}
			return result;
		}
	}
	
	void OnEnable()
	{
		// A non-local panel keeps whatever InitializeSettings(PrivateServerInfo) loaded and
		// ignores the local save.
		if(!isLocal) return;
		
		string saveString;
		if(LocalSaveLoadUtility.LoadUniverseOptions(UserStats.Name, out saveString))
		{
			// Expects at least ten colon-separated fields. A missing field throws
			// IndexOutOfRangeException and a non-integer level throws FormatException. Both land
			// in the catch, which restores the defaults with the default name and unlocks the name
			// field.
			string[] split = saveString.Split(':');
			try
			{
				// A successfully loaded save keeps its name, so the name field is locked.
				inputFieldUniverseName.interactable = false;
				InitializeSettings( split[0],
                                    int.Parse(split[1]),
                                    int.Parse(split[2]),
                                    int.Parse(split[3]),
                                    int.Parse(split[4]),
                                    int.Parse(split[5]),
                                    int.Parse(split[6]),
                                    int.Parse(split[7]),
                                    int.Parse(split[8]),
                                    int.Parse(split[9]));
			}
			catch(Exception e)
			{
				print("Exception reading data: " + e);
				inputFieldUniverseName.interactable = true;
				InitializeSettings("Osiris");
			}
		}
		else
		{
			inputFieldUniverseName.interactable = true;
			InitializeSettings("Osiris");
		}
	}
	
	public void InitializeSettings(PrivateServerInfo serverInfo)
	{
		// Null means a new universe: the default name and levels, with the name field and every
		// slider editable.
		if(serverInfo == null)
		{
			inputFieldUniverseName.interactable = true;
			InitializeSettings("Osiris");
			sliderAlienAmount.interactable				= true;
			sliderAlienAttack.interactable				= true;
			sliderAlienHealth.interactable				= true;
			sliderResourceModifier.interactable			= true;
			sliderResourceRecharge.interactable			= true;
			sliderSpecialDrop.interactable				= true;
			sliderPlayerXPModifier.interactable			= true;
			sliderPlayerProficiencyModifier.interactable= true;
			sliderPlayerLevelPoints.interactable		= true;
		}
		else
		{
			// The name of an existing universe is locked for everyone, owner included.
			inputFieldUniverseName.interactable = false;
			InitializeSettings( serverInfo.universeName,
								serverInfo.alienAmount,
								serverInfo.alienAttack,
								serverInfo.alienHealth,
								serverInfo.resourceModifier,
								serverInfo.resourceRecharge,
								serverInfo.specialDrop,
								serverInfo.playerXPModifier,
								serverInfo.playerProficiencyModifier,
								serverInfo.playerLevelPoints);
			
			// Only the owner, matched by username, can move the sliders.
			if(serverInfo.ownerName != UserStats.Username)
			{
				sliderAlienAmount.interactable				= false;
				sliderAlienAttack.interactable				= false;
				sliderAlienHealth.interactable				= false;
				sliderResourceModifier.interactable			= false;
				sliderResourceRecharge.interactable			= false;
				sliderSpecialDrop.interactable				= false;
				sliderPlayerXPModifier.interactable			= false;
				sliderPlayerProficiencyModifier.interactable= false;
				sliderPlayerLevelPoints.interactable		= false;
			}
			else
			{
				sliderAlienAmount.interactable				= true;
				sliderAlienAttack.interactable				= true;
				sliderAlienHealth.interactable				= true;
				sliderResourceModifier.interactable			= true;
				sliderResourceRecharge.interactable			= true;
				sliderSpecialDrop.interactable				= true;
				sliderPlayerXPModifier.interactable			= true;
				sliderPlayerProficiencyModifier.interactable= true;
				sliderPlayerLevelPoints.interactable		= true;
			}
		}
	}
	
	void InitializeSettings(	string name, int alienAmount = DEFAULT_ALIEN_AMOUNT, 
								int alienAttack = DEFAULT_ALIEN_ATTACK, int alienHealth = DEFAULT_ALIEN_HEALTH, 
								int resourceModifier = DEFAULT_RESOURCE_MODIFIER, int resourceRecharge = DEFAULT_RESOURCE_RECHARGE, 
								int specialDrop = DEFAULT_SPECIAL_DROP, int playerXPModifier = DEFAULT_PLAYER_XP_MODIFIER, 
								int playerProficiencyModifier = DEFAULT_PLAYER_PROFICIENCY_MODIFIER, int playerLevelPoints = DEFAULT_PLAYER_LEVEL_POINTS)
	{
		inputFieldUniverseName.text = name;
		SetUniverseName(name);
		
		// Clamping keeps each level inside its slider range. An unset -1 becomes 0, so a -1 alien
		// amount loads as "None" and CanSpawnCreatures then returns false. Alien amount tops out
		// at 3 and the other settings at 4.
		alienAmount = Mathf.Clamp(alienAmount, 0, 3);
		sliderAlienAmount.value = alienAmount;
		// The setter is called directly after the slider moves so that the static field and the
		// label update without depending on the slider's change event.
		SetAlienAmount(alienAmount);
		
		alienAttack = Mathf.Clamp(alienAttack, 0, 4);
		sliderAlienAttack.value = alienAttack;
		SetAlienAttack(alienAttack);
		
		alienHealth = Mathf.Clamp(alienHealth, 0, 4);
		sliderAlienHealth.value = alienHealth;
		SetAlienHealth(alienHealth);
		
		resourceModifier = Mathf.Clamp(resourceModifier, 0, 4);
		sliderResourceModifier.value = resourceModifier;
		SetResourceModifier(resourceModifier);
		
		resourceRecharge = Mathf.Clamp(resourceRecharge, 0, 4);
		sliderResourceRecharge.value = resourceRecharge;
		SetResourceRecharge(resourceRecharge);
		
		specialDrop = Mathf.Clamp(specialDrop, 0, 4);
		sliderSpecialDrop.value = specialDrop;
		SetSpecialDrop(specialDrop);
		
		playerXPModifier = Mathf.Clamp(playerXPModifier, 0, 4);
		sliderPlayerXPModifier.value = playerXPModifier;
		SetPlayerXPModifier(playerXPModifier);
		
		playerProficiencyModifier = Mathf.Clamp(playerProficiencyModifier, 0, 4);
		sliderPlayerProficiencyModifier.value = playerProficiencyModifier;
		SetPlayerProficiencyModifier(playerProficiencyModifier);
		
		playerLevelPoints = Mathf.Clamp(playerLevelPoints, 0, 4);
		sliderPlayerLevelPoints.value = playerLevelPoints;
		SetPlayerLevelPoints(playerLevelPoints);
	}
	
	public void SetUniverseName(string name)
	{
		UniverseName = name;
	}
	
	/// <summary>
	/// The float parameter matches a Slider's value-changed event, and the cast truncates it. A
	/// value outside 0 to 3 still sets the static field but leaves the label as it was.
	/// </summary>
	public void SetAlienAmount(float value)
	{
		AlienAmount = (int) value;
		switch(AlienAmount)
		{
			case 0:
				textAlienAmountDescription.text = "None";
			break;
			case 1:
				textAlienAmountDescription.text = "Casual";
			break;
			case 2:
				textAlienAmountDescription.text = "Dangerous";
			break;
			case 3:
				textAlienAmountDescription.text = "Infested";
			break;
		}
	}
	
	public void SetAlienAttack(float value)
	{
		AlienAttack = (int) value;
		switch(AlienAttack)
		{
			case 0:
				textAlienAttackDescription.text = "Pathetic";
			break;
			case 1:
				textAlienAttackDescription.text = "Weak";
			break;
			case 2:
				textAlienAttackDescription.text = "Normal";
			break;
			case 3:
				textAlienAttackDescription.text = "Powerful";
			break;
			case 4:
				textAlienAttackDescription.text = "Vicious";
			break;
		}
	}
	
	public void SetAlienHealth(float value)
	{
		AlienHealth = (int) value;
		switch(AlienHealth)
		{
			case 0:
				textAlienHealthDescription.text = "Fragile";
			break;
			case 1:
				textAlienHealthDescription.text = "Soft";
			break;
			case 2:
				textAlienHealthDescription.text = "Normal";
			break;
			case 3:
				textAlienHealthDescription.text = "Tough";
			break;
			case 4:
				textAlienHealthDescription.text = "Fortress";
			break;
		}
	}
	
	public void SetResourceModifier(float value)
	{
		ResourceModifier = (int) value;
		switch(ResourceModifier)
		{
			case 0:
				textResourceModifierDescription.text = "Minimal";
			break;
			case 1:
				textResourceModifierDescription.text = "Low";
			break;
			case 2:
				textResourceModifierDescription.text = "Normal";
			break;
			case 3:
				textResourceModifierDescription.text = "High";
			break;
			case 4:
				textResourceModifierDescription.text = "Max";
			break;
		}
	}
	
	public void SetResourceRecharge(float value)
	{
		// The labels go from slow to quick as ResourceRechargeMultiplier falls from 2 to 0.5.
		ResourceRecharge = (int) value;
		switch(ResourceRecharge)
		{
			case 0:
				textResourceRechargeDescription.text = "Very Slow";
			break;
			case 1:
				textResourceRechargeDescription.text = "Slow";
			break;
			case 2:
				textResourceRechargeDescription.text = "Normal";
			break;
			case 3:
				textResourceRechargeDescription.text = "Quick";
			break;
			case 4:
				textResourceRechargeDescription.text = "Very Quick";
			break;
		}
	}
	
	public void SetSpecialDrop(float value)
	{
		SpecialDrop = (int) value;
		switch(SpecialDrop)
		{
			case 0:
				textSpecialDropDescription.text = "Super Rare";
			break;
			case 1:
				textSpecialDropDescription.text = "Rare";
			break;
			case 2:
				textSpecialDropDescription.text = "Normal";
			break;
			case 3:
				textSpecialDropDescription.text = "Frequent";
			break;
			case 4:
				textSpecialDropDescription.text = "Common";
			break;
		}
	}
	
	public void SetPlayerXPModifier(float value)
	{
		// The x0.5 to x4 labels show the same factors that PlayerXPMultiplier returns.
		PlayerXPModifier = (int) value;
		switch(PlayerXPModifier)
		{
			case 0:
				textPlayerXPModifierDescription.text = "x0.5";
			break;
			case 1:
				textPlayerXPModifierDescription.text = "Normal";
			break;
			case 2:
				textPlayerXPModifierDescription.text = "x2";
			break;
			case 3:
				textPlayerXPModifierDescription.text = "x3";
			break;
			case 4:
				textPlayerXPModifierDescription.text = "x4";
			break;
		}
	}
	
	public void SetPlayerProficiencyModifier(float value)
	{
		PlayerProficiencyModifier = (int) value;
		switch(PlayerProficiencyModifier)
		{
			case 0:
				textPlayerProficiencyModifierDescription.text = "x0.5";
			break;
			case 1:
				textPlayerProficiencyModifierDescription.text = "Normal";
			break;
			case 2:
				textPlayerProficiencyModifierDescription.text = "x2";
			break;
			case 3:
				textPlayerProficiencyModifierDescription.text = "x3";
			break;
			case 4:
				textPlayerProficiencyModifierDescription.text = "x4";
			break;
		}
	}
	
	public void SetPlayerLevelPoints(float value)
	{
		// Level n is labelled "+(n+1) per Level", the same count that AmountPlayerLevelPoints
		// returns.
		PlayerLevelPoints = (int) value;
		switch(PlayerLevelPoints)
		{
			case 0:
				textPlayerLevelPointsDescription.text = "+1 per Level";
			break;
			case 1:
				textPlayerLevelPointsDescription.text = "+2 per Level";
			break;
			case 2:
				textPlayerLevelPointsDescription.text = "+3 per Level";
			break;
			case 3:
				textPlayerLevelPointsDescription.text = "+4 per Level";
			break;
			case 4:
				textPlayerLevelPointsDescription.text = "+5 per Level";
			break;
		}
	}
	
	public void Launch()
	{
		// The fallback to the default name has to run before saving because
		// UniverseOptionsSaveString reads UniverseName.
		if(string.IsNullOrEmpty(UniverseName))
		{
			UniverseName = "Osiris";
		}
		LocalSaveLoadUtility.SaveUniverseOptions(UserStats.Name, UniverseOptionsSaveString);
		// The scene comes from the player avatar's planet name and not from these settings. The
		// universe name is handed to the multiplayer controller before BringInServer.
		MainMenu.SceneToLoad = UserStats.PlayerAvatar.planetName;
		MultiplayerController.Me.universe = UniverseName;
		MainMenu.Me.BringInServer();
	}
}
