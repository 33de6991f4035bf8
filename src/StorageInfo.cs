/*
 * Container item holding its own copy of one non-equippable item as contents, capped at maxStorage
 * units. Name, description, weight, amount and the use actions all defer to the contents when
 * present. With storage null they fall back to the base behaviour or to empty values.
 * SetStorageType fills the contents from a type name or an ItemInfo, copying the template so each
 * container owns its instance. Primary use forwards to the contents, and secondary use discards
 * them.
 */
using UnityEngine;

[System.Serializable]
public class StorageInfo : EquippableInfo
{
    [Header("Storage")]
    public int maxStorage;
    public NonEquippableInfo storage;

    /// <summary>
    /// With contents the name reads "&lt;container type name&gt; w/&lt;contents name&gt;".
    /// </summary>
    public override string displayName => storage != null ? ItemInterface.GetDisplayName(type) + " w/" + storage.displayName : base.displayName;

    public override string itemClass => "Storage";
    public override string description
    {
        get
        {
            if (storage == null)
            {
                return base.description;
            }

            if (string.IsNullOrEmpty(storage.uniqueDescription))
            {
                // The contents' description replaces the container's own, with the container's
                // two-part weight line added in.
                return storage.classDescription + storage.countDescription + weightDescription + "\n\n" + DescriptionInfo(storage.itemDescription);
            }

            return storage.classDescription + storage.countDescription + weightDescription + storage.uniqueDescription + "\n\n" + DescriptionInfo(storage.itemDescription);
        }
    }

    protected override string weightDescription
    {
        get
        {
            if (storage == null)
            {
                return base.weightDescription;
            }

            // Lists the container and contents weights separately, then their sum from
            // totalWeight.
            return "\n" + DescriptionTitle("Weight: ") + DescriptionInfo(weight.ToString()) + DescriptionSpecial(" kgs") + DescriptionInfo(" | " + storage.weight) + DescriptionSpecial(" kgs") + "\n" +
            DescriptionTitle("Total Weight: ") + DescriptionInfo(totalWeight.ToString()) + DescriptionSpecial(" kgs");
        }
    }

    public override float totalWeight
    {
        get
        {
            if (storage == null)
            {
                return base.totalWeight;
            }

            return weight + storage.totalWeight;
        }
    }

    public override int amount
    {
        get
        {
            // An empty container reports 0, and setting an amount without contents is ignored.
            if (storage == null)
            {
                return 0;
            }

            return storage.count;
        }
        set
        {
            if (storage != null)
            {
                storage.count = value;
            }
        }
    }
    public override int maxAmount => maxStorage;

    public override bool hasPrimaryUseAction => storage != null && storage.hasPrimaryUseAction;
    public override string primaryUseAction => storage != null && storage.hasPrimaryUseAction ? storage.primaryUseAction : string.Empty;

    public override bool hasSecondaryUseAction => storage != null;
    public override string secondaryUseAction => "Empty Out";

    public string storageType => storage != null ? storage.type : string.Empty;
    public Sprite storageSprite => storage != null ? storage.icon : null;
    public string storageName => storage != null ? storage.storageName : string.Empty;

    public void SetStorageType(string storageType)
    {
        SetStorageType(Item.Get(storageType));
    }
    public void SetStorageType(ItemInfo info)
    {
        if (info == null || !(info is NonEquippableInfo))
        {
            storage = null;
        }
        else
        {
            // Copying keeps count changes off the shared template from Item.Get; the copy's
            // maxCount is tied to this container's capacity.
            storage = info.MakeCopy() as NonEquippableInfo;
            storage.maxCount = maxStorage;
        }
    }

    public override void Set(int amount, float durability, string storageType)
    {
        // The container itself is always a single item; the requested amount goes to the contents
        // instead.
        base.Set(1, durability, storageType);

        if (string.IsNullOrEmpty(storageType))
        {
            storage = null;
        }
        else
        {
            SetStorageType(storageType);

            if (storage != null)
            {
                // Clamped to capacity, so amount 150 with maxStorage 100 stores 100.
                storage.count = Mathf.Min(amount, maxStorage);
            }
        }
    }

    public override ItemInfo MakeCopy()
    {
        StorageInfo info = new StorageInfo();
        info.CopyElements(this);
        return info;
    }

    protected override void CopyElements(ItemInfo other)
    {
        base.CopyElements(other);

        StorageInfo info = other as StorageInfo;

        maxStorage = info.maxStorage;

        if (info.storage == null)
        {
            storage = null;
        }
        else
        {
            // Contents are copied so source and copy never share a count.
            storage = info.storage.MakeCopy() as NonEquippableInfo;
        }
    }

    public override bool PrimaryUse()
    {
        // When the contents report themselves used up, the container empties. It returns false
        // either way so the container itself stays.
        if (storage != null && storage.hasPrimaryUseAction && storage.PrimaryUse())
        {
            storage = null;
        }

        return false;
    }
    /// <summary>
    /// Offered only while storage is set (hasSecondaryUseAction), which the message relies on to
    /// read storage.type; returns false so the container remains.
    /// </summary>
    public override bool SecondaryUse()
    {
        PlayerGUI.Me.SpawnPopupMessage("Emptied out " + storage.type + " contents");

        storage = null;

        return false;
    }
}
