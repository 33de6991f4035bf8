/*
 * Runs on the locally owned networked player and fronts the level, experience, weapon proficiency
 * and stat point data kept in UserStats.PlayerAvatar.profile. Start publishes the owning instance
 * through the static Me and disables copies owned by other clients, so other code reaches it as
 * PlayerLevel.Me. The gain methods add experience to the profile and, when the profile reports a
 * level-up, show a center message and play a clip through PlayerGUI.Me. The getters and reset
 * methods read or overwrite profile fields directly, and the component keeps no instance state
 * besides the audio clip.
 */
using UnityEngine;

public class PlayerLevel : MonoBehaviour
{
    #region Static Variables
    /// <summary>
    /// Assigned only by the instance whose PhotonView is locally owned, and stays null until that
    /// instance's Start has run.
    /// </summary>
    public static PlayerLevel Me;
    #endregion

    #region Unity Callbacks
    void Start()
    {
        // Every method reads UserStats.PlayerAvatar rather than anything tied to this object, so
        // only the owner's copy is exposed through Me.
        if (GetComponent<PhotonView>().isMine)
        {
            Me = this;
        }
        else
        {
            // Disabling stops Unity callbacks on remote copies, but their public methods can still
            // be called directly.
            enabled = false;
        }

    }
    #endregion

    #region Main Methods
    /// <summary>
    /// Adds scaled player experience and grants unused stat points when a new level is reached.
    /// </summary>
    public void GainXP(uint amount)
    {
        uint level;

        // The scaled amount is truncated when cast back to uint: 100 XP at a multiplier of 1.5
        // adds 150, while 3 XP at 0.25 gives 0.75 and adds 0. The level reported through the out
        // parameter is not used here.
        if(UserStats.PlayerAvatar.profile.AddXP( (uint)((float)amount * UniverseOptionsManager.PlayerXPMultiplier), out level))//if achieved a new level, reward player
        {
            // Read once so the message shows the same count that was granted.
            int reward = UniverseOptionsManager.AmountPlayerLevelPoints;

            UserStats.PlayerAvatar.profile.AddUnusedStatPoints((byte)reward);
            PlayerGUI.Me.SpawnCenterMessage("Player Level Up", "Rewarded " + reward + " stat points");

            PlayerGUI.Me.PlayAudio(proficiencyLevelUpAudioClip);
        }
    }

    /// <summary>
    /// Maps each proficiency to its level field on the profile; an unrecognised type returns 0.
    /// </summary>
    public uint GetProficiencyLevel(ProficiencyType type)
    {
        switch (type)
        {
            case ProficiencyType.LIGHTWEAPON:
                return UserStats.PlayerAvatar.profile.lightWeaponsLevel;
            case ProficiencyType.HEAVYWEAPON:
                return UserStats.PlayerAvatar.profile.heavyWeaponsLevel;
            case ProficiencyType.SPECIALWEAPON:
                return UserStats.PlayerAvatar.profile.specialWeaponsLevel;
            case ProficiencyType.MELEE:
                return UserStats.PlayerAvatar.profile.meleeLevel;
            case ProficiencyType.TOOL:
                return UserStats.PlayerAvatar.profile.toolsLevel;
            default:
                return 0;
        }
    }

    /// <summary>
    /// Same mapping as GetProficiencyLevel but for accumulated proficiency experience; unrecognised
    /// types return 0.
    /// </summary>
    public float GetProficiencyXP(ProficiencyType type)
    {
        switch (type)
        {
            case ProficiencyType.LIGHTWEAPON:
                return UserStats.PlayerAvatar.profile.lightWeaponsXP;
            case ProficiencyType.HEAVYWEAPON:
                return UserStats.PlayerAvatar.profile.heavyWeaponsXP;
            case ProficiencyType.SPECIALWEAPON:
                return UserStats.PlayerAvatar.profile.specialWeaponsXP;
            case ProficiencyType.MELEE:
                return UserStats.PlayerAvatar.profile.meleeXP;
            case ProficiencyType.TOOL:
                return UserStats.PlayerAvatar.profile.toolsXP;
            default:
                return 0;
        }
    }

    /// <summary>
    /// Returns the profile's progress value for the chosen proficiency, or 0 for an unrecognised
    /// type.
    /// </summary>
    public float GetProficiencyXPPercentage(ProficiencyType type)
    {
        switch (type)
        {
            case ProficiencyType.LIGHTWEAPON:
                return UserStats.PlayerAvatar.profile.lightWeaponsXPPercentage;
            case ProficiencyType.HEAVYWEAPON:
                return UserStats.PlayerAvatar.profile.heavyWeaponsXPPercentage;
            case ProficiencyType.SPECIALWEAPON:
                return UserStats.PlayerAvatar.profile.specialWeaponsXPPercentage;
            case ProficiencyType.MELEE:
                return UserStats.PlayerAvatar.profile.meleeXPPercentage;
            case ProficiencyType.TOOL:
                return UserStats.PlayerAvatar.profile.toolsXPPercentage;
            default:
                return 0;
        }
    }

    /// <summary>
    /// Unlike GainXP, the amount is added unscaled and a level-up only shows a message and plays
    /// the clip; no stat points are awarded. An unrecognised type does nothing.
    /// </summary>
    public void AddProficiency(ProficiencyType type, uint amount)
    {
        uint level;

        switch (type)
        {
            case ProficiencyType.LIGHTWEAPON:
                if (UserStats.PlayerAvatar.profile.AddLightWeaponsXP(amount, out level))
                {
                    PlayerGUI.Me.SpawnCenterMessage("Light Weapons Proficiency Level Up", "Level " + level + " Reached");
                    PlayerGUI.Me.PlayAudio(proficiencyLevelUpAudioClip);
                }
                break;
            case ProficiencyType.HEAVYWEAPON:
                if (UserStats.PlayerAvatar.profile.AddHeavyWeaponsXP(amount, out level))
                {
                    PlayerGUI.Me.SpawnCenterMessage("Heavy Weapons Proficiency Level Up", "Level " + level + " Reached");
                    PlayerGUI.Me.PlayAudio(proficiencyLevelUpAudioClip);
                }
                break;
            case ProficiencyType.SPECIALWEAPON:
                if (UserStats.PlayerAvatar.profile.AddSpecialWeaponsXP(amount, out level))
                {
                    PlayerGUI.Me.SpawnCenterMessage("Special Weapons Proficiency Level Up", "Level " + level + " Reached");
                    PlayerGUI.Me.PlayAudio(proficiencyLevelUpAudioClip);
                }
                break;
            case ProficiencyType.MELEE:
                if (UserStats.PlayerAvatar.profile.AddMeleeXP(amount, out level))
                {
                    PlayerGUI.Me.SpawnCenterMessage("Melee Proficiency Level Up", "Level " + level + " Reached");
                    PlayerGUI.Me.PlayAudio(proficiencyLevelUpAudioClip);
                }
                break;
            case ProficiencyType.TOOL:
                if (UserStats.PlayerAvatar.profile.AddToolXP(amount, out level))
                {
                    PlayerGUI.Me.SpawnCenterMessage("Tools Proficiency Level Up", "Level " + level + " Reached");
                    PlayerGUI.Me.PlayAudio(proficiencyLevelUpAudioClip);
                }
                break;
        }
    }

    /// <summary>
    /// Returns the points already spent on the given stat, or 0 for an unrecognised stat.
    /// </summary>
    public int GetStatBonus(StatType type)
    {
        switch(type)
        {
            case StatType.HEALTH:
                return UserStats.PlayerAvatar.profile.healthStatPoints;
            case StatType.STAMINA:
                return UserStats.PlayerAvatar.profile.staminaStatPoints;
            case StatType.STRENGTH:
                return UserStats.PlayerAvatar.profile.strengthStatPoints;
            case StatType.SPEED:
                return UserStats.PlayerAvatar.profile.speedStatPoints;
            default:
                return 0;
        }
    }

    /// <summary>
    /// Spends one unused point on a stat and returns whether it was spent.
    /// </summary>
    public bool TransferStatBonus(StatType type)
    {
        // No unused points means false, with the profile left as it was.
        if (statPoints > 0)//check requirements
        {
            switch (type)
            {
                case StatType.HEALTH:
                    // The stat is raised first and the unused point removed only if that succeeds,
                    // so a refused add leaves the pool unchanged and falls through to false.
                    if (UserStats.PlayerAvatar.profile.AddHealthStatPoint())
                    {
                        UserStats.PlayerAvatar.profile.RemoveUnusedStatPoint();
                        return true;
                    }
                    break;
                case StatType.STAMINA:
                    if (UserStats.PlayerAvatar.profile.AddStaminaStatPoint())
                    {
                        UserStats.PlayerAvatar.profile.RemoveUnusedStatPoint();
                        return true;
                    }
                    break;
                case StatType.STRENGTH:
                    if (UserStats.PlayerAvatar.profile.AddStrengthStatPoint())
                    {
                        UserStats.PlayerAvatar.profile.RemoveUnusedStatPoint();
                        return true;
                    }
                    break;
                case StatType.SPEED:
                    if (UserStats.PlayerAvatar.profile.AddSpeedStatPoint())
                    {
                        UserStats.PlayerAvatar.profile.RemoveUnusedStatPoint();
                        return true;
                    }
                    break;
            }
        }

        return false;
    }

    /// <summary>
    /// Writes only the xp field; playerLevel and unused points are not set here.
    /// </summary>
    public void ResetLevel()
    {
        UserStats.PlayerAvatar.profile.xp = 0;
    }

    /// <summary>
    /// Zeroes experience for all five proficiencies; the level fields are not written.
    /// </summary>
    public void ResetProficiencies()
    {
        UserStats.PlayerAvatar.profile.lightWeaponsXP = 0;
        UserStats.PlayerAvatar.profile.heavyWeaponsXP = 0;
        UserStats.PlayerAvatar.profile.specialWeaponsXP = 0;
        UserStats.PlayerAvatar.profile.meleeXP = 0;
        UserStats.PlayerAvatar.profile.toolsXP = 0;
    }

    /// <summary>
    /// Spent points are zeroed and nothing is added back to the unused pool here.
    /// </summary>
    public void ResetStats()
    {
        UserStats.PlayerAvatar.profile.healthStatPoints = 0;
        UserStats.PlayerAvatar.profile.staminaStatPoints = 0;
        UserStats.PlayerAvatar.profile.strengthStatPoints = 0;
        UserStats.PlayerAvatar.profile.speedStatPoints = 0;
    }
    #endregion

    #region Getters
    /// <summary>
    /// The getters below pass profile values straight through with no caching.
    /// </summary>
    public uint xp
    {
        get
        {
            return UserStats.PlayerAvatar.profile.xp;
        }
    }

    public uint xpLevel
    {
        get
        {
            return UserStats.PlayerAvatar.profile.playerLevel;
        }
    }

    public uint xpToNextLevel
    {
        get
        {
            return UserStats.PlayerAvatar.profile.xpToNextLevel;
        }
    }

    public float xpPercentage
    {
        get
        {
            return UserStats.PlayerAvatar.profile.xpPercentage;
        }
    }

    /// <summary>
    /// TransferStatBonus checks this count before spending a point.
    /// </summary>
    public uint statPoints
    { 
        get
        {
            return UserStats.PlayerAvatar.profile.unusedStatPoints;
        }
    }
    #endregion

    /// <summary>
    /// One clip serves both player and proficiency level-ups.
    /// </summary>
    [Header("Audio")]
    public AudioClip proficiencyLevelUpAudioClip;
}
