/*
 * Plain non-equippable natural item; copying relies on the inherited CopyElements.
 */
using UnityEngine;

[System.Serializable]
public class NaturalInfo : NonEquippableInfo
{
    public override string itemClass => "Natural";

    public override ItemInfo MakeCopy()
    {
        NaturalInfo info = new NaturalInfo();
        info.CopyElements(this);
        return info;
    }
}
