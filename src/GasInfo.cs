/*
 * Gas resource whose periodicTableName serves as storageName, so a container holding it is
 * labelled with that name; copying carries the name over.
 */
using UnityEngine;

[System.Serializable]
public class GasInfo : NonEquippableInfo
{
    [Header("Gas")]
    public string periodicTableName;

    public override string storageName => periodicTableName;

    public override string itemClass => "Gas";

    public override ItemInfo MakeCopy()
    {
        GasInfo info = new GasInfo();
        info.CopyElements(this);
        return info;
    }

    protected override void CopyElements(ItemInfo other)
    {
        base.CopyElements(other);

        GasInfo info = other as GasInfo;

        periodicTableName = info.periodicTableName;
    }
}
