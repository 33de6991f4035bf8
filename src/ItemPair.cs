/*
 * Small serializable value types for item data, plus random and string helpers. ItemPair names a
 * type and amount and, through its virtual methods, lets InventoryItemSlot match, count and remove
 * stacks. ItemPacket snapshots an item's type, amount, durability and storage type. ItemPrize
 * picks a weighted random reward, MineralItems picks a mineral name, and ItemInterface reformats
 * type strings.
 */
using UnityEngine;
using System.Xml.Serialization;

[System.Serializable]
public class ItemPair
{
    public string type;
    public int amount;

    public ItemPair()
    {
        type = string.Empty;
        amount = 0;
    }
    public ItemPair(ItemPair other)
    {
        type = other.type;
        amount = other.amount;
    }
    public ItemPair(string type, int amount)
    {
        this.type = type;
        this.amount = amount;
    }

    public bool isEmpty { get { return string.IsNullOrEmpty(type); } }

    public virtual ItemPair MakeCopy()
    {
        return new ItemPair(this);
    }
    /// <summary>
    /// A pair matches a stack only when the type strings are equal.
    /// </summary>
    public virtual bool Matches(InventoryItem item)
    {
        return type == item.info.type;
    }
    public virtual int AccumulateContents(InventoryItem item)
    {
        return item.count;
    }
    /// <summary>
    /// amount becomes what is still owed: amount 5 against a stack of 3 destroys the stack and
    /// leaves 2.
    /// </summary>
    public virtual void RemoveContents(InventoryItem item)
    {
        amount = item.RemoveItems(amount);
    }
    public override string ToString()
    {
        return "(" + type + ", " + amount + ")";
    }

    /// <summary>
    /// Null or empty input yields null rather than an empty array, and each element is copied
    /// through MakeCopy.
    /// </summary>
    public static ItemPair[] CopyArray(ItemPair[] array)
    {
        if (array == null || array.Length <= 0)
            return null;
        ItemPair[] newArray = new ItemPair[array.Length];
        for (int i = 0; i < newArray.Length; i++)
        {
            newArray[i] = array[i].MakeCopy();
        }
        return newArray;
    }
}
[System.Serializable]
public class ItemPacket
{
    public string type;
    public int amount;
    public float durability;
    public string storageType;
    
    /// <summary>
    /// A default packet is the reset, empty packet, so isEmpty is true.
    /// </summary>
    public ItemPacket()
    {
        Reset();
    }
    public ItemPacket(ItemPacket other)
    {
        this.type = other.type;
        this.amount = other.amount;
        this.durability = other.durability;
        this.storageType = other.storageType;
    }
    public ItemPacket(string type, int amount, float durability, string storageType)
    {
        this.type = type;
        this.amount = amount;
        this.durability = durability;
        this.storageType = storageType;
    }

    public bool isEmpty { get { return string.IsNullOrEmpty(type); } }

    public void Reset()
    {
        this.type = string.Empty;
        this.amount = 0;
        this.durability = 0f;
        this.storageType = string.Empty;
    }
    /// <summary>
    /// Null or empty input yields null; otherwise each packet is copied field by field.
    /// </summary>
    public static ItemPacket[] CopyArray(ItemPacket[] array)
    {
        if (array == null || array.Length <= 0)
            return null;
        ItemPacket[] newArray = new ItemPacket[array.Length];
        for(int i = 0; i < newArray.Length; i++)
        {
            newArray[i] = new ItemPacket(array[i]);
        }
        return newArray;
    }

    public override string ToString()
    {
        // Fields are joined with a vertical bar, in declaration order.
        return type + "|" + amount + "|" + durability + "|" + storageType;
    }
}
[System.Serializable]
public class ItemPrize
{
    public string type;
    public Vector2 amount;
    public float chance;

    public ItemPrize()
    {
    }

    public ItemPair GetPrize()
    {
        // Random.Range on floats can return either end and the cast truncates. With amount (1, 4)
        // this gives 1 to 3, and 4 only on an exact hit.
        return new ItemPair(type, (int)Random.Range(amount.x, amount.y));
    }

    public static ItemPair GetPrize(ItemPrize[] prizes)
    {
        // Walks the cumulative chances. With chances 0.2, 0.5 and 0.3 and a roll of 0.6, the
        // running total first reaches 0.7 at the second prize. If the roll exceeds the sum, the
        // last prize is used.
        float random = Random.value;
        float chance = 0f;
        for (int i = 0; i < prizes.Length; i++)
        {
            chance += prizes[i].chance;

            if (random <= chance)
                return prizes[i].GetPrize();
        }
        return prizes[prizes.Length - 1].GetPrize();
    }
}

public static class MineralItems
{
    public static string GetRandom()
    {
        // The integer overload excludes the upper bound, giving 0 to 11, one value per named case.
        int random = Random.Range(0, 12);
        return GetMineralType(random);
    }
    public static string GetMineralType(int index)
    {
        switch (index)
        {
            case 0: return "Iron";
            case 1: return "Lead";
            case 2: return "Aluminum";
            case 3: return "Copper";
            case 4: return "Gold";
            case 5: return "Magnesium";
            case 6: return "Lithium";
            case 7: return "Titanium";
            case 8: return "Diamond";
            case 9: return "Azurnium";
            case 10: return "Carbon";
            case 11: return "Plutonium";
            default: return "Iron";
        }
    }
}

public static class ItemInterface
{
    public static string FormatItemType(string type)
    {
        // Lowercases the whole string and capitalises the first character, so "IRON" becomes
        // "Iron".
        char[] chars = type.ToLower().ToCharArray();
        chars[0] = char.ToUpper(chars[0]);
        return new string(chars);
    }
    public static string GetDisplayName(string type)
    {
        // Puts a space before each capital and trims the leading one, so "InflatableDomeKit"
        // becomes "Inflatable Dome Kit".
        string displayName = System.Text.RegularExpressions.Regex.Replace(type, "[A-Z]", " $0").Trim();
        return displayName;
    }
}
