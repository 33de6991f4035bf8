/*
 * Equippable consumable carrying up to five optional vital bonuses: health, nutrition, thirst,
 * oxygen and suit integrity. A bonus counts as active only when it is nonzero. That check decides
 * both which description lines appear and which replenish calls PrimaryUse makes. PrimaryUse
 * applies the active bonuses through PlayerHealth and joins the reported changes into one popup.
 * It succeeds only if at least one vital actually changed.
 */
using UnityEngine;

[System.Serializable]
public class ConsumableInfo : EquippableInfo
{
    [Header("Consumable")]
    public string consumeActionName = "Consume";
    public AudioClip consumeAudioClip;
    public int healthBonus;
    public float nutritionBonus;
    public float quenchBonus;
    public float oxygenBonus;
    public float suitIntegrityBonus;

    public override string itemClass => "Consumable";
    public override string uniqueDescription
    {
        get
        {
            // Starts empty, so a consumable with no active bonus has no unique description.
            string description = string.Empty;

            if (hasHealthBonus)
            {
                description += "\n" + DescriptionTitle("Health Bonus: ") + DescriptionInfo(healthBonus.ToString());
            }

            if (hasNutritionBonus)
            {
                description += "\n" + DescriptionTitle("Nutrition Bonus: ") + DescriptionInfo(nutritionBonus.ToString());
            }

            if (hasQuenchBonus)
            {
                description += "\n" + DescriptionTitle("Quench Bonus: ") + DescriptionInfo(quenchBonus.ToString());
            }

            if (hasOxygenBonus)
            {
                description += "\n" + DescriptionTitle("Oxygen Bonus: ") + DescriptionInfo(oxygenBonus.ToString());
            }

            if (hasSuitIntegrityBonus)
            {
                description += "\n" + DescriptionTitle("Suit Integrity Bonus: ") + DescriptionInfo(suitIntegrityBonus.ToString());
            }

            return description;
        }
    }

    public override bool hasPrimaryUseAction => true;
    public override string primaryUseAction => consumeActionName;

    /// <summary>
    /// Using the absolute value lets a negative bonus count as active, so a harmful consumable both
    /// shows and applies its penalty.
    /// </summary>
    public bool hasHealthBonus => Mathf.Abs(healthBonus) > 0;
    public bool hasNutritionBonus => Mathf.Abs(nutritionBonus) > 0.0f;
    public bool hasQuenchBonus => Mathf.Abs(quenchBonus) > 0.0f;
    public bool hasOxygenBonus => Mathf.Abs(oxygenBonus) > 0.0f;
    public bool hasSuitIntegrityBonus => Mathf.Abs(suitIntegrityBonus) > 0.0f;

    public override ItemInfo MakeCopy()
    {
        ConsumableInfo info = new ConsumableInfo();
        info.CopyElements(this);
        return info;
    }

    protected override void CopyElements(ItemInfo other)
    {
        base.CopyElements(other);

        ConsumableInfo info = other as ConsumableInfo;

        consumeActionName = info.consumeActionName;
        consumeAudioClip = info.consumeAudioClip;
        healthBonus = info.healthBonus;
        nutritionBonus = info.nutritionBonus;
        quenchBonus = info.quenchBonus;
        oxygenBonus = info.oxygenBonus;
        suitIntegrityBonus = info.suitIntegrityBonus;
    }

    /// <summary>
    /// Bonuses are applied in a fixed order. Each helper returns a fragment ending in ", ", or an
    /// empty string when that vital did not change.
    /// </summary>
    public override bool PrimaryUse()
    {
        string resultText = string.Empty;

        if (hasHealthBonus)
        {
            resultText += ReplenishHealth();
        }

        if (hasNutritionBonus)
        {
            resultText += ReplenishNutrition();
        }

        if (hasQuenchBonus)
        {
            resultText += ReplenishThirst();
        }

        if (hasOxygenBonus)
        {
            resultText += ReplenishOxygen();
        }

        if (hasSuitIntegrityBonus)
        {
            resultText += ReplenishSuitIntegrity();
        }

        // Empty text means no vital changed, so the item is not used up and an error cue plays
        // instead.
        if (string.IsNullOrEmpty(resultText))
        {
            PlayerGUI.Me.SpawnPopupMessage("Your vitals are already stable", FXManager.Me.invalidColor);
            PlayerGUI.Me.PlayErrorAudio();

            return false;
        }

        // Drops the trailing ", " of the last fragment; "+5 health, +2 thirst, " becomes "+5
        // health, +2 thirst".
        PlayerGUI.Me.SpawnPopupMessage(resultText.Substring(0, resultText.Length - 2));

        if (consumeAudioClip != null)
        {
            PlayerGUI.Me.PlayAudio(consumeAudioClip);
        }

        // True reports the item as used up, which StorageInfo's PrimaryUse answers by discarding
        // its contents.
        return true;
    }

    private string ReplenishHealth()
    {
        // The sign picks the text: positive gets an explicit "+", negative already carries "-",
        // and zero adds nothing to the popup.
        int change = PlayerHealth.Me.ReplenishHitpoints(false, healthBonus);

        return change > 0 ? "+" + change + " health, " : change < 0 ? change + " health, " : string.Empty;
    }

    private string ReplenishNutrition()
    {
        float change = PlayerHealth.Me.ReplenishHunger(false, nutritionBonus);

        return change > 0 ? "+" + change.ToDisplayFloatingPoint() + " nutrition, " : change < 0 ? change.ToDisplayFloatingPoint() + " nutrition, " : string.Empty;
    }

    private string ReplenishThirst()
    {
        float change = PlayerHealth.Me.ReplenishThirst(false, quenchBonus);

        return change > 0 ? "+" + change.ToDisplayFloatingPoint() + " thirst, " : change < 0 ? change.ToDisplayFloatingPoint() + " thirst, " : string.Empty;
    }

    private string ReplenishOxygen()
    {
        float change = PlayerHealth.Me.ReplenishFreshOxygen(false, oxygenBonus);

        return change > 0 ? "+" + change.ToDisplayFloatingPoint() + " oxygen, " : change < 0 ? change.ToDisplayFloatingPoint() + " oxygen, " : string.Empty;
    }

    private string ReplenishSuitIntegrity()
    {
        float change = PlayerHealth.Me.ReplenishSuitIntegrity(false, suitIntegrityBonus);

        // Suit integrity is shown as a percentage, unlike the other vitals.
        return change > 0 ? "+" + change.ToDisplayPercentage() + " suit integrity, " : change < 0 ? change.ToDisplayPercentage() + " suit integrity, " : string.Empty;
    }
}
