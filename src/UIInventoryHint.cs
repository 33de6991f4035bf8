/*
 * Hint whose title and description come from the InventoryItem on the same object; that component
 * is looked up on first use and then cached.
 */
using UnityEngine;

public class UIInventoryHint : UIHint
{
	private InventoryItem m_inventoryItem;
	private InventoryItem inventoryItem
	{
		get
		{
			if (m_inventoryItem == null)
				m_inventoryItem = GetComponent<InventoryItem>();

			return m_inventoryItem;
		}
	}

	public override string hintTitle
	{
		get
		{
			return inventoryItem.info.displayName;
		}
	}

	public override string hintDescription
	{
		get
		{
			return inventoryItem.info.description;
		}
	}
}
