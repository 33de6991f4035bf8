/*
 * Plain non-equippable material item; copying relies entirely on the inherited CopyElements.
 */
using UnityEngine;

[System.Serializable]
public class ComplexMaterialInfo : NonEquippableInfo
{
    public override string itemClass => "Complex Material";

    public override ItemInfo MakeCopy()
    {
        ComplexMaterialInfo info = new ComplexMaterialInfo();
        info.CopyElements(this);
        return info;
    }
}
