/*
 * Holds the serializable data shared by every item kind and builds its rich-text tooltip. The
 * description property joins class, amount, weight, a per-subclass unique part and the free-text
 * description, each wrapped in colour tags by the Description helpers. Subclasses must supply
 * itemClass and MakeCopy. CopyElements copies the base fields, and EquippableInfo extends it with
 * equipType. Stack size is governed by count and maxCount, which Set and hasRoom both read.
 */
using UnityEngine;
using OsirisNewDawn.Core;

[System.Serializable]
public abstract class ItemInfo
{
	public string type = string.Empty;
	public string specialDisplayName = string.Empty;
	[TextArea]
	public string itemDescription = string.Empty;
	public bool isPermanent = false;
	public bool persistant = false;

	public Sprite icon;
	public float weight = 0.0f;
	public float craftingDifficulty = 0.3f;
	/// <summary>
	/// With the default maxCount of 0, hasRoom is false and Set clamps count to 0 for any positive
	/// amount.
	/// </summary>
	public int maxCount = 0;
	public int count = 0;

	public abstract string itemClass { get; }
    
    public static string DescriptionName(string title)
    {
        return OsirisNewDawnCore.Concat("<color=cyan>", title, "</color>");
    }
    
    public static string DescriptionTitle(string title)
    {
        return OsirisNewDawnCore.Concat("<color=silver>", title, "</color>");
    }
    
    public static string DescriptionInfo(string info)
    {
        return OsirisNewDawnCore.Concat("<color=white>", info, "</color>");
    }

    public static string DescriptionSpecial(string special)
    {
        return OsirisNewDawnCore.Concat("<color=lime>", special, "</color>");
    }
    
    public virtual string displayName { get { return iconName; } }
    
    public string iconName { get
        {
            // Uses specialDisplayName when it is set; otherwise, when it is null or empty, the
            // name comes from ItemInterface.GetDisplayName for the type.
            return string.IsNullOrEmpty(specialDisplayName) ? ItemInterface.GetDisplayName(type) : specialDisplayName;
        } }

    public virtual string description { get
        {            
            // Every part after the class line begins with its own "\n", so the parts stack as
            // separate lines. uniqueDescription adds nothing unless a subclass overrides it.
            return classDescription + countDescription + weightDescription + uniqueDescription + "\n\n" + DescriptionInfo(itemDescription);
        } }
    
    public string classDescription { get
        {
            return DescriptionTitle("Class: ") + DescriptionInfo(itemClass);
        } }

    public string countDescription { get  {
        // For example, count 3 and maxCount 10 display as "3/10".
        return "\n" + DescriptionTitle("Amount: ") + DescriptionInfo(count + "/" + maxCount);
    } }

    protected virtual string weightDescription { get  {
        // The Total Weight line appears only when count is above 1. For example, weight 2.5 and
        // count 4 show 2.5 kgs and a total of 10 kgs.
        return "\n" + DescriptionTitle("Weight: ") + DescriptionInfo(weight.ToString()) + DescriptionSpecial(" kgs") + (count > 1 ? "\n" + DescriptionTitle("Total Weight: ") + DescriptionInfo(totalWeight.ToString()) + DescriptionSpecial(" kgs") : string.Empty);
    } }    

	public virtual string uniqueDescription { get { return string.Empty; } }
	
	public virtual float totalWeight { get { return weight * count; } }
	public virtual int amount { get { return count; } set { count = value; } }
	public virtual int maxAmount { get { return maxCount; } }
	
	/// <summary>
	/// False once count reaches maxCount, so a full stack has no room.
	/// </summary>
	public bool hasRoom { get { return count < maxCount; } }

	public virtual void Set(int amount, float durability, string storageType)
	{
		// The base version ignores durability and storageType. Amounts above maxCount are capped,
		// so Set(15, …) with maxCount 10 stores 10; Mathf.Min does not raise negative amounts.
		count = Mathf.Min(amount, maxCount);
	}
	
	public abstract ItemInfo MakeCopy();
	/// <summary>
	/// Copies fields one by one, so new base fields must be added here or copies will miss them.
	/// icon is assigned by reference, so the copy shares the same Sprite.
	/// </summary>
	protected virtual void CopyElements(ItemInfo other)
	{
		type = other.type;
		specialDisplayName = other.specialDisplayName;
		itemDescription = other.itemDescription;
		isPermanent = other.isPermanent;
		persistant = other.persistant;

		icon = other.icon;
		weight = other.weight;
		craftingDifficulty = other.craftingDifficulty;
		maxCount = other.maxCount;
		count = other.count;
	}

    /// <summary>
    /// By default an item offers no use actions. PrimaryUse and SecondaryUse return false unless a
    /// subclass overrides them.
    /// </summary>
    public virtual bool hasPrimaryUseAction { get { return false; } }
    public virtual string primaryUseAction { get { return string.Empty; } }

    public virtual bool hasSecondaryUseAction { get { return false; } }
    public virtual string secondaryUseAction { get { return string.Empty; } }

    public virtual bool PrimaryUse() { return false; }
    public virtual bool SecondaryUse() { return false; }
}

[System.Serializable]
public abstract class EquippableInfo : ItemInfo
{
	[Header("Equip")]
	public WeaponType equipType;
	protected override void CopyElements(ItemInfo other)
	{
		base.CopyElements(other);
		// Requires other to be an EquippableInfo: the as cast gives null otherwise, and reading
		// equipType on the next line then throws NullReferenceException.
		EquippableInfo eOther = other as EquippableInfo;
		equipType = eOther.equipType;
	}
}

[System.Serializable]
public abstract class NonEquippableInfo : ItemInfo
{
	/// <summary>
	/// Empty by default; subclasses override it to name their storage.
	/// </summary>
	public virtual string storageName{ get { return string.Empty; } }
}
