/*
 * Plain non-equippable mineral item; copying relies on the inherited CopyElements.
 */
using UnityEngine;

[System.Serializable]
public class MineralInfo : NonEquippableInfo
{
    public override string itemClass => "Mineral";

    public override ItemInfo MakeCopy()
    {
        MineralInfo info = new MineralInfo();
        info.CopyElements(this);
        return info;
    }
}
