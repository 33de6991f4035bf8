/*
 * Turns an item type string into that item's data by loading the asset at the "Items/" resources
 * path. Item is abstract, and each subclass returns its own serialized info field as an ItemInfo,
 * so callers see only the base data type. The static helpers load the asset again on every call. A
 * type with no matching asset yields null or false rather than an error.
 */
using UnityEngine;

public abstract class Item : MonoBehaviour
{
	public abstract ItemInfo itemInfo{ get; }
    
	public static ItemInfo Get(string type)
	{
		// Resources.Load returns null when no asset of type Item exists at "Items/" + type, and
		// that null is passed on to the caller.
		Item obj = Resources.Load<Item>("Items/" + type);
		if (obj == null) return null;
		return obj.itemInfo;
	}

    public static bool CanSpawnWorldObject(string type)
    {
        Item obj = Resources.Load<Item>("Items/" + type);
        if (obj == null) return false;
        // The asset counts as spawnable only when the same object also carries an InventoryPickup
        // component; a missing asset also gives false.
        return obj.GetComponent<InventoryPickup>() != null;
    }

	public static Sprite GetIcon(string type)
	{
		// Goes through Get, so an unknown type or an info with no icon both come back as null.
		ItemInfo itemInfo = Item.Get(type);
		if (itemInfo == null) return null;
		return itemInfo.icon;
	}
}

public class ConsumableItem : Item
{
	public ConsumableInfo info;
	/// <summary>
	/// Each subclass exposes its typed info field through the abstract itemInfo, so Item.Get works
	/// the same way for every kind of item.
	/// </summary>
	public override ItemInfo itemInfo{ get { return info; } }
}

public class StorageItem : Item
{
	public StorageInfo info;
	public override ItemInfo itemInfo{ get { return info; } }
}

public class ToolItem : Item
{
	public ToolInfo info;
	public override ItemInfo itemInfo{ get { return info; } }
}

public class WeaponItem : Item
{
	public WeaponInfo info;
	public override ItemInfo itemInfo{ get { return info; } }
}

public class AmmoItem : Item
{
    public AmmoInfo info;
    public override ItemInfo itemInfo { get { return info; } }
}

public class ComplexLiquidItem : Item
{
    public ComplexLiquidInfo info;
    public override ItemInfo itemInfo { get { return info; } }
}

public class ComplexMaterialItem : Item
{
    public ComplexMaterialInfo info;
    public override ItemInfo itemInfo { get { return info; } }
}

public class GasItem : Item
{
    public GasInfo info;
    public override ItemInfo itemInfo { get { return info; } }
}

public class MineralItem : Item
{
    public MineralInfo info;
    public override ItemInfo itemInfo { get { return info; } }
}

public class NaturalItem : Item
{
    public NaturalInfo info;
    public override ItemInfo itemInfo { get { return info; } }
}
