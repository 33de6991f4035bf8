/*
 * Tool item whose durability is a fraction from 0 to 1. Each use lowers it by
 * durabilityLossPerUse, unless the item is permanent, in which case durability stays pinned at 1.
 */
using UnityEngine;

[System.Serializable]
public class ToolInfo : EquippableInfo
{
    [Header("Tool")]
    public float durabilityLossPerUse;
    public float durability;

    public override string itemClass => "Tool";
    /// <summary>
    /// Durability is shown as a rounded percent, e.g. 0.46 reads "46%".
    /// </summary>
    public override string uniqueDescription => "\n" + DescriptionTitle("Durability: ") +
    (isPermanent ? DescriptionInfo("Indestructible") : DescriptionInfo(Mathf.RoundToInt(durability * 100).ToString()) + DescriptionSpecial("%"));

    public float ConsumeDurability()
    {
        if (isPermanent)
        {
            durability = 1.0f;
        }
        else
        {
            // Clamping stops at zero; durability 0.05 with loss 0.1 becomes 0.
            durability = Mathf.Clamp01(durability - durabilityLossPerUse);
        }

        return durability;
    }

    public override void Set(int amount, float durability, string storageType)
    {
        // Count is forced to 1, and incoming durability is clamped into 0 to 1.
        base.Set(1, durability, storageType);

        this.durability = isPermanent ? 1.0f : Mathf.Clamp01(durability);
    }

    public override ItemInfo MakeCopy()
    {
        ToolInfo info = new ToolInfo();
        info.CopyElements(this);
        return info;
    }

    protected override void CopyElements(ItemInfo other)
    {
        base.CopyElements(other);

        ToolInfo info = other as ToolInfo;

        durabilityLossPerUse = info.durabilityLossPerUse;
        durability = info.durability;
    }
}
