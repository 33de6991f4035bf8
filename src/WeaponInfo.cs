/*
 * Weapon holding a private copy of an AmmoInfo magazine plus a remaining-ammo count bounded by
 * that magazine's clip size. The amount property maps onto ammo, and the magazine is dropped when
 * ammo reaches zero, so a null magazine means unloaded. Damage, colour and magazine type read
 * through the magazine and fall back to 0, white or empty when unloaded.
 */
using UnityEngine;

[System.Serializable]
public class WeaponInfo : EquippableInfo
{
    [Header("Weapon")]
    public string[] ammoTypes;
    public AmmoInfo magazine;
    public int ammo;

    public override string itemClass => "Weapon";

    public override string description
    {
        get
        {
            if (magazine == null)
            {
                return base.description;
            }

            // A loaded weapon's description adds the magazine name, remaining ammo and the ammo's
            // own stats.
            return classDescription + weightDescription + magazineDescription + ammoCountDescription + magazine.uniqueDescription + "\n\n" + DescriptionInfo(itemDescription);
        }
    }
    private string magazineDescription => "\n" + DescriptionName(magazine.displayName);
    private string ammoCountDescription => "\n" + DescriptionTitle("Remaining Ammo: ") + DescriptionInfo(ammo.ToString());

    public override int amount
    {
        get
        {
            return ammo;
        }
        set
        {
            if (magazine != null)
            {
                // Clamped to the clip; with maxAmmo 30, setting 45 gives 30 and setting -1 gives
                // 0, which also unloads.
                ammo = Mathf.Clamp(value, 0, magazine.maxAmmo);

                if (ammo <= 0)
                {
                    magazine = null;
                }
            }
            else
            {
                ammo = 0;
            }
        }
    }
    public override int maxAmount => magazine != null ? magazine.maxAmmo : 0;

    public int ammoDamage => magazine != null ? magazine.ammoDamage : 0;

    /// <summary>
    /// Only the first listed type is reported; a null or empty array yields an empty string.
    /// </summary>
    public string ammoType => ammoTypes != null && ammoTypes.Length > 0 ? ammoTypes[0] : string.Empty;
    public string magazineType => magazine != null ? magazine.type : string.Empty;
    public Color storageColor => magazine != null ? magazine.color : Color.white;

    public void LoadAmmo(AmmoInfo newAmmoInfo)
    {
        // Unlike SetMagazineType, this stores the passed instance itself rather than a copy, then
        // fills to clip size.
        magazine = newAmmoInfo;
        ammo = magazine.maxAmmo;
    }

    public void SetMagazineType(string magazineType)
    {
        SetMagazineType(Item.Get(magazineType));
    }
    public void SetMagazineType(ItemInfo info)
    {
        if (info == null || !(info is AmmoInfo))
        {
            magazine = null;
        }
        else
        {
            magazine = info.MakeCopy() as AmmoInfo;
        }
    }

    public override void Set(int amount, float durability, string storageType)
    {
        // Count is forced to 1; the requested amount becomes ammo, clamped to the clip.
        base.Set(1, durability, storageType);

        if (string.IsNullOrEmpty(storageType))
        {
            magazine = null;
            ammo = 0;
        }
        else
        {
            SetMagazineType(storageType);

            if (magazine != null)
            {
                ammo = Mathf.Min(amount, magazine.maxAmmo);
            }
            else
            {
                ammo = 0;
            }
        }
    }

    public override ItemInfo MakeCopy()
    {
        WeaponInfo info = new WeaponInfo();
        info.CopyElements(this);
        return info;
    }

    protected override void CopyElements(ItemInfo other)
    {
        base.CopyElements(other);

        WeaponInfo info = other as WeaponInfo;

        // The ammoTypes array is shared with the source by reference, while the magazine below is
        // copied.
        ammoTypes = info.ammoTypes;
        if (info.magazine == null)
        {
            magazine = null;
        }
        else
        {
            magazine = info.magazine.MakeCopy() as AmmoInfo;
        }
        ammo = info.ammo;
    }
}
