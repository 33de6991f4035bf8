/*
 * Shows the player's level, XP and stat bonuses from PlayerLevel.Me, and passes stat-point
 * spending on to it. The text is refreshed on enable and after each change. Update holds debug
 * keys that only work while Comma is held.
 */
using UnityEngine;
using UnityEngine.UI;

public class CharacterStatsPanel : MonoBehaviour {
    public Text level;
    public Slider xpAmount;
    public Text xp;

	public Text health;
    public Text stamina;
    public Text strength;
    public Text movementSpeed;

    public Text hungerTolerance;
    public Text thirstTolerance;

    public Text statPoints;

    /// <summary>
    /// Indexed by the ProficiencyType integer value. The debug keys use indexes 0 to 4, so the
    /// entries must follow the enum order.
    /// </summary>
    public ProficiencyUI[] proficiencyUI;

    private void OnEnable() {
        UpdateXP();
        UpdateStats();
    }

    private void Update() {
        // Debug commands
        if(PlayerLevel.Me == null) {
            return;
        }

        if(Input.GetKey(KeyCode.Comma)) {
            if(Input.GetKeyDown(KeyCode.X)) {
                // Comma+X grants 10 times the current level in XP; for example, 30 XP at level 3.
                PlayerLevel.Me.GainXP(10 * PlayerLevel.Me.xpLevel);
                UpdateXP();
            }
            if(Input.GetKeyDown(KeyCode.C)) {
                ResetStats();
            }
            if(Input.GetKeyDown(KeyCode.V)) {
                ResetLevel();
            }
            if(Input.GetKeyDown(KeyCode.B)) {
                ResetProficiencies();
            }
            if(Input.GetKeyDown(KeyCode.N)) {
                // Keys N, M, A, S and D map to proficiency types 0 to 4. Each adds 50 times that
                // proficiency's current level, e.g. 100 at level 2, then prints the new XP and
                // refreshes that entry.
                ProficiencyType type = (ProficiencyType)0;
                PlayerLevel.Me.AddProficiency(type, 50u * PlayerLevel.Me.GetProficiencyLevel(type));
                print(PlayerLevel.Me.GetProficiencyXP(type));
                proficiencyUI[(int)type].UpdateUI();
            }
            if(Input.GetKeyDown(KeyCode.M)) {
                ProficiencyType type = (ProficiencyType)1;
                PlayerLevel.Me.AddProficiency(type, 50u * PlayerLevel.Me.GetProficiencyLevel(type));
                print(PlayerLevel.Me.GetProficiencyXP(type));
                proficiencyUI[(int)type].UpdateUI();
            }
            if(Input.GetKeyDown(KeyCode.A)) {
                ProficiencyType type = (ProficiencyType)2;
                PlayerLevel.Me.AddProficiency(type, 50u * PlayerLevel.Me.GetProficiencyLevel(type));
                print(PlayerLevel.Me.GetProficiencyXP(type));
                proficiencyUI[(int)type].UpdateUI();
            }
            if(Input.GetKeyDown(KeyCode.S)) {
                ProficiencyType type = (ProficiencyType)3;
                PlayerLevel.Me.AddProficiency(type, 50u * PlayerLevel.Me.GetProficiencyLevel(type));
                print(PlayerLevel.Me.GetProficiencyXP(type));
                proficiencyUI[(int)type].UpdateUI();
            }
            if(Input.GetKeyDown(KeyCode.D)) {
                ProficiencyType type = (ProficiencyType)4;
                PlayerLevel.Me.AddProficiency(type, 50u * PlayerLevel.Me.GetProficiencyLevel(type));
                print(PlayerLevel.Me.GetProficiencyXP(type));
                proficiencyUI[(int)type].UpdateUI();
            }
        }
    }

    private void UpdateXP() {
        if(PlayerLevel.Me == null) {
            return;
        }

        level.text = "Level " + PlayerLevel.Me.xpLevel.ToString();
        xpAmount.value = PlayerLevel.Me.xpPercentage;
        xp.text = "XP: " + PlayerLevel.Me.xp + "/" + PlayerLevel.Me.xpToNextLevel;
        // "D2" pads to at least two digits, so 5 shows as "05".
        statPoints.text = PlayerLevel.Me.statPoints.ToString("D2");
    }

    public void UpdateStats() {
        if(PlayerLevel.Me == null) {
            return;
        }
        
        // Shown in the form "+07%".
        health.text = "+" + PlayerLevel.Me.GetStatBonus(StatType.HEALTH).ToString("D2") + "%";
        stamina.text = "+" + PlayerLevel.Me.GetStatBonus(StatType.STAMINA).ToString("D2") + "%";
        strength.text = "+" + PlayerLevel.Me.GetStatBonus(StatType.STRENGTH).ToString("D2") + "%";
        movementSpeed.text = "+" + PlayerLevel.Me.GetStatBonus(StatType.SPEED).ToString("D2") + "%";
        statPoints.text = PlayerLevel.Me.statPoints.ToString("D2");
    }

    private void ResetStats() {
        PlayerLevel.Me.ResetStats();
        UpdateStats();
    }

    private void ResetLevel() {
        PlayerLevel.Me.ResetLevel();
        UpdateXP();
    }

    private void ResetProficiencies() {
        PlayerLevel.Me.ResetProficiencies();
        for(int i = 0; i < proficiencyUI.Length; ++i) {
            proficiencyUI[i].UpdateUI();
        }
    }

    /// <summary>
    /// These button handlers refresh the text only when TransferStatBonus reports success.
    /// </summary>
    public void IncreaseHealthStat() {
        if(PlayerLevel.Me.TransferStatBonus(StatType.HEALTH)) {
            UpdateStats();
        }
    }

    public void IncreaseStaminaStat() {
        if(PlayerLevel.Me.TransferStatBonus(StatType.STAMINA)) {
            UpdateStats();
        }
    }

    public void IncreaseStrengthStat() {
        if(PlayerLevel.Me.TransferStatBonus(StatType.STRENGTH)) {
            UpdateStats();
        }
    }

    public void IncreaseMovementSpeedStat() {
        if(PlayerLevel.Me.TransferStatBonus(StatType.SPEED)) {
            UpdateStats();
        }
    }
}
