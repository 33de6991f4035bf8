/*
 * Hover hint for one entry in a build or craft menu. SetDetails or SetItem fills the shown text,
 * icon and cost. SetItem, SetStructure, SetUtility and SetFurniture each pick what the entry
 * builds and clear the other kinds. buildName and ActivateBuildObject test the kinds in the same
 * order, item first, then structure, utility and furniture. ActivateBuildObject passes the chosen
 * target and a copy of its cost to PlayerGUI.Me.
 */
using OsirisNewDawn.Core;
using UnityEngine;
using UnityEngine.UI;

public class UIBuildHint : UIHint, System.IComparable
{
	public Text textName;
	public Image icon;
	public Text textCount;
	public Image storage;

	public ItemInfo itemInfo;

	public string structure;
	public string utility;
	public string furniture;

	/// <summary>
	/// Only SetDetails or SetItem assign this, and Start reads null as nothing to build.
	/// </summary>
	public ItemPair[] mineralBuildCost
	{
		get;
		private set;
	}

	public int priority;
	/// <summary>
	/// Serves both as the sort key and as the name passed to PlayerGUI; it is empty when no kind is
	/// set.
	/// </summary>
	private string buildName
	{
		get
		{
			if (hasItem) return itemInfo.type;
			if (hasStructure) return structure;
			if (hasUtility) return utility;
			if (hasFurniture) return furniture;
			return string.Empty;
		}
	}

	private bool hasItem
	{
		get
		{
			return (itemInfo != null);
		}
	}

	private bool hasStructure
	{
		get
		{
			return (false == string.IsNullOrEmpty(structure));
		}
	}

	private bool hasUtility
	{
		get
		{
			return (false == string.IsNullOrEmpty(utility));
		}
	}

	private bool hasFurniture
	{
		get
		{
			return (false == string.IsNullOrEmpty(furniture));
		}
	}

	/// <summary>
	/// Sorts hints by buildName. A null argument sorts before this hint, and any other type throws.
	/// </summary>
	public int CompareTo(object obj)
	{
		if (obj == null)
			return 1;

		UIBuildHint other = obj as UIBuildHint;
		if (other != null)
			return buildName.CompareTo(other.buildName);
		else
			throw new System.ArgumentException("Object is not a UIBuildHint");
	}

	/// <summary>
	/// A cost must be assigned before Start runs, or the button is left non-interactable.
	/// </summary>
	void Start()
	{
		if (mineralBuildCost == null)
			GetComponent<Button>().interactable = false;
	}

	public void SetDetails(BuildableObject buildable)
	{
		priority = buildable.buildPriority;
		textName.text = buildable.displayName;

		if (buildable.icon != null)
			icon.sprite = buildable.icon;

		textCount.text = string.Empty;

		storage.enabled = false;

		title = buildable.displayName;
		description = buildable.description;
		mineralBuildCost = buildable.build;
	}

	public void SetItem(PlayerCraft.CraftOption craftOption)
	{
		itemInfo = Item.Get(craftOption.resultPacket.type).MakeCopy();
		itemInfo.Set(craftOption.resultPacket.amount, craftOption.resultPacket.durability, craftOption.resultPacket.storageType);

		textName.text = itemInfo.displayName;
		icon.sprite = itemInfo.icon;
		textCount.text = "x" + itemInfo.count;

		if (itemInfo is StorageInfo)
		{
			storage.sprite = (itemInfo as StorageInfo).storageSprite;
			if (storage.sprite == null)
				storage.enabled = false;
			else
				storage.enabled = true;
		}
		else
			storage.enabled = false;

		title = itemInfo.displayName;
		description = itemInfo.description;
		mineralBuildCost = craftOption.craftRecipe;

		// Places crafting hints 260 units left of the pointer instead of using the default offset
		// from UIHint.
		additionalOffset = new Vector2(-260.0f, 0.0f);

		structure = string.Empty;
		utility = string.Empty;
		furniture = string.Empty;
	}

	public void SetStructure(string structure)
	{
		itemInfo = null;
		this.structure = structure;
		utility = string.Empty;
		furniture = string.Empty;
	}

	public void SetUtility(string utility)
	{
		itemInfo = null;
		structure = string.Empty;
		this.utility = utility;
		furniture = string.Empty;
	}

	public void SetFurniture(string furniture)
	{
		itemInfo = null;
		structure = string.Empty;
		utility = string.Empty;
		this.furniture = furniture;
	}

	public void ActivateBuildObject()
	{
		if (hasItem)
		{
			// Refresh re-activates this hint, so the display rereads its title, description and
			// cost.
			PlayerGUI.Me.SetBuildItem(itemInfo.MakeCopy(), ItemPair.CopyArray(mineralBuildCost));
			Refresh();
		}
		else if (hasStructure)
		{
			PlayerGUI.Me.SetBuildStructure(buildName, ItemPair.CopyArray(mineralBuildCost));
		}
		else if (hasUtility)
		{
			PlayerGUI.Me.SetBuildUtility(buildName, ItemPair.CopyArray(mineralBuildCost));
		}
		else if (hasFurniture)
		{
			// The furniture asset is loaded by name from the Resources folder path "Furniture/"
			// plus the furniture field.
			PlayerGUI.Me.SetBuildFurniture(Resources.Load<Furniture>("Furniture/" + buildName), ItemPair.CopyArray(mineralBuildCost));
		}
	}
}
