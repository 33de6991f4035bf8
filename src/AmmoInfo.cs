/*
 * Describes an ammunition item: clip size, base damage and an optional random bonus. These values
 * feed both the description text and the per-hit damage roll in ammoDamage. MakeCopy builds a
 * fresh instance and lets CopyElements take the inherited fields and then the ammo fields from the
 * source.
 */
using UnityEngine;

[System.Serializable]
public class AmmoInfo : NonEquippableInfo
{
    [Header("Ammo")]
    public Color color = Color.white;
    public int maxAmmo;
    public int damageAmount;
    public float chanceForBonusDamage;
    public int bonusDamage;

    public override string itemClass => "Ammo";
    public override string uniqueDescription
    {
        get
        {
            string description =
            "\n" + DescriptionTitle("Clip Size: ") + DescriptionInfo(maxAmmo.ToString()) + "\n" +
            DescriptionTitle("Damage: ") + DescriptionInfo(damageAmount.ToString());

            if (bonusDamage > 0)
            {
                // The bonus suffix appears only when bonusDamage is positive, with the chance
                // shown as a rounded percent; for example, 0.25 and 5 give " (25% chance +5)".
                description += DescriptionInfo(" (" + Mathf.RoundToInt((chanceForBonusDamage * 100)) + "% chance ") + DescriptionSpecial("+" + bonusDamage) + DescriptionInfo(")");
            }

            return description;
        }
    }

    /// <summary>
    /// Each read rolls Random.value anew, so read it once per hit. A chance of 0 never adds the
    /// bonus, and 0.25 adds it on roughly a quarter of reads.
    /// </summary>
    public int ammoDamage => damageAmount + (Random.value < chanceForBonusDamage ? bonusDamage : 0);

    public override ItemInfo MakeCopy()
    {
        AmmoInfo info = new AmmoInfo();
        info.CopyElements(this);
        return info;
    }

    protected override void CopyElements(ItemInfo other)
    {
        base.CopyElements(other);

        AmmoInfo info = other as AmmoInfo;

        color = info.color;

        maxAmmo = info.maxAmmo;
        damageAmount = info.damageAmount;
        chanceForBonusDamage = info.chanceForBonusDamage;
        bonusDamage = info.bonusDamage;
    }
}
