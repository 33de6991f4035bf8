/*
 * Stackable liquid that, when drinkable, offers its whole stack as thirst replenishment on primary
 * use and removes only the units actually needed. storageName returns the display name, which
 * StorageInfo reads when this liquid is its contents.
 */
using UnityEngine;

[System.Serializable]
public class ComplexLiquidInfo : NonEquippableInfo
{
    [Header("Liquid")]
    public bool canDrink;
    public AudioClip drinkAudioClip;
    public float quenchBonus;

    public override string storageName => displayName;

    public override string itemClass => "Complex Liquid";
    /// <summary>
    /// A liquid that cannot be drunk adds no unique description line.
    /// </summary>
    public override string uniqueDescription => canDrink ? "\n" + DescriptionTitle("Quench Bonus: ") + DescriptionInfo(quenchBonus.ToString() + " per count") : string.Empty;

    public override bool hasPrimaryUseAction => canDrink;
    public override string primaryUseAction => "Drink";

    public override ItemInfo MakeCopy()
    {
        ComplexLiquidInfo info = new ComplexLiquidInfo();
        info.CopyElements(this);
        return info;
    }

    protected override void CopyElements(ItemInfo other)
    {
        base.CopyElements(other);

        ComplexLiquidInfo info = other as ComplexLiquidInfo;

        canDrink = info.canDrink;
        drinkAudioClip = info.drinkAudioClip;
        quenchBonus = info.quenchBonus;
    }

    public override bool PrimaryUse()
    {
        if (!canDrink)
        {
            return false;
        }

        // Offers the full stack's worth (quenchBonus times count); PlayerHealth returns the amount
        // actually applied.
        float change = PlayerHealth.Me.ReplenishThirst(false, quenchBonus * count);

        if (change > 0)
        {
            // Turns the applied amount back into units, rounding down but taking at least one;
            // with quenchBonus 10, a change of 25 uses 2 units and a change of 5 uses 1.
            count -= Mathf.Max(Mathf.FloorToInt(change / (quenchBonus)), 1);

            PlayerGUI.Me.SpawnPopupMessage("Replenished " + change.ToDisplayFloatingPoint() + " thirst");

            if (drinkAudioClip != null)
            {
                PlayerGUI.Me.PlayAudio(drinkAudioClip);
            }

            // True only once the stack is used up; a partial drink returns false so the remainder
            // stays.
            return count <= 0;
        }

        // A change of zero or less means thirst took nothing, so the stack is left untouched.
        PlayerGUI.Me.SpawnPopupMessage("Your vitals are already stable", FXManager.Me.invalidColor);
        PlayerGUI.Me.PlayErrorAudio();

        return false;
    }
}
