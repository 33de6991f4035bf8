/*
 * Shows a crafting table's contents and craft options in the UI. On first use it collects the slot
 * components under slotContainer and gives each its index. Activate then clears the previous
 * table's buttons and items, builds one button per craft option of the new table, and fills the
 * slots up to its capacity. AddInventory puts items into partly filled slots first and empty slots
 * next, and each slot is copied back to the table with UpdateInventory. CraftRecipe adds a
 * storage-type mode to ItemPair matching.
 */
using UnityEngine;

public class PlayerCraft : MonoBehaviour
{
	[System.Serializable]
	public class CraftRecipe : ItemPair
	{
		public bool isStorageType = false;

		public CraftRecipe() { }

		public CraftRecipe(string type, int amount, bool isStorageType)
			: base(type, amount)
		{
			this.isStorageType = isStorageType;
		}

		public CraftRecipe(CraftRecipe other)
			: base(other)
		{
			isStorageType = other.isStorageType;
		}

		/// <summary>
		/// Returns a CraftRecipe, so copies keep isStorageType.
		/// </summary>
		public override ItemPair MakeCopy()
		{
			return new CraftRecipe(this);
		}

		/// <summary>
		/// In storage-type mode only storageType is compared. Otherwise a storage item with a
		/// non-empty storage type never matches, and every other item uses the base test.
		/// </summary>
		public override bool Matches(InventoryItem item)
		{
			if (isStorageType)
			{
				return type == item.storageType;
			}

			if (item.isStorage)
			{
				if (!string.IsNullOrEmpty(item.storageType))
				{
					return false;
				}

				return base.Matches(item);
			}

			return base.Matches(item);
		}
		public override int AccumulateContents(InventoryItem item)
		{
			if (isStorageType)
			{
				// In storage-type mode the item's info.amount is what counts toward the recipe.
				return item.info.amount;
			}

			return base.AccumulateContents(item);
		}
		public override void RemoveContents(InventoryItem item)
		{
			if (isStorageType)
			{
				// The value RemoveStorage returns replaces amount.
				amount = item.RemoveStorage(amount);
			}
			else
			{
				base.RemoveContents(item);
			}
		}
	}

	[System.Serializable]
	public class CraftOption 
	{
		public ItemPacket resultPacket = null;
		public CraftRecipe[] craftRecipe = null;
	}

	// variables
	public UnityEngine.UI.Text objectName = null;
	public BuildTab craftTab = null;
	public Transform craftOptionsContainer = null;
	public UIBuildHint buildButtonPrefab = null;
	public GameObject slotContainer = null;

	public CraftingTable craftTable = null;

	/// <summary>
	/// One button per craft option of the current table; null until the first table is shown and
	/// after RemoveOldBuildButtons.
	/// </summary>
	private UIBuildHint[] m_craftOptions = null;
	private InventoryItemSlot[] m_craftInventorySlots = null;

	/// <summary>
	/// Prevents InitializePlayerCraft from running twice, since Activate can run it before Start.
	/// </summary>
	private bool m_hasBeenInitialized = false;

	/// <summary>
	/// Set in OnApplicationQuit so that OnDisable skips closing the table during shutdown.
	/// </summary>
	private bool m_isApplicationQuitting = false;

	// get
	public InventoryItemSlot nextEmptySlot
	{
		get
		{
			// Slots past craftTable.capacity are hidden, so with 8 slots and a capacity of 4 only
			// slots 0 to 3 are searched. Returns null when none is empty.
			for( int i = 0; i < m_craftInventorySlots.Length && i < craftTable.capacity; i++ )
			{
				if( m_craftInventorySlots[i].item == null )
				{
					return m_craftInventorySlots[i];
				}
			}	
			
			return null;
		}
	}



	// unity events
	private void Start()
	{
		// Activate may have initialized and filled the UI before Start runs; returning here keeps
		// the buttons from being built twice.
		if( m_hasBeenInitialized )
		{
			return;
		}

		InitializePlayerCraft();

		if( craftTable != null )
		{
			UpdateUIToNewCraftTable( craftTable );
		}
	}

	private void OnApplicationQuit()
	{
		m_isApplicationQuitting = true;
	}

	private void OnDisable()
	{
		if( m_isApplicationQuitting )
		{
			return;
		}

		if( craftTable != null )
		{
			// Hiding the panel closes the table's inventory.
			craftTable.CloseInventory();
		}
	}



	// functions
	// called on start
	private void InitializePlayerCraft()
	{
		m_craftInventorySlots = slotContainer.GetComponentsInChildren<InventoryItemSlot>();

		for( int i = 0; i < m_craftInventorySlots.Length; i++ )
		{
			m_craftInventorySlots[i].AssignCraftController( this, i );
		}

		m_hasBeenInitialized = true;
	}

	// called on start and on activate
	private void UpdateUIToNewCraftTable( CraftingTable newCraftTable )
	{
		craftTable = newCraftTable;

		if( objectName != null )
		{
			objectName.text = craftTable.objectName;
		}

		AddBuildButtons();
		PopulateInternalInventory();
	}

	// called on craft table activate
	private void AddBuildButtons()
	{
		m_craftOptions = new UIBuildHint[craftTable.craftOptions.Length];

		for( int i = 0; i < m_craftOptions.Length; i++ )
		{
			m_craftOptions[i] = Instantiate( buildButtonPrefab, Vector3.zero, Quaternion.identity ) as UIBuildHint;
			// Passing false keeps the prefab's local layout instead of its world position under
			// the container.
			m_craftOptions[i].transform.SetParent( craftOptionsContainer, false );
			m_craftOptions[i].SetItem( craftTable.craftOptions[i] );
		}
	}

	// called on activate
	private void RemoveOldBuildButtons() 
	{
		if( m_craftOptions == null )
		{
			return;
		}

		for( int i = 0; i < m_craftOptions.Length; i++ )
		{
			Destroy( m_craftOptions[i].gameObject );
		}

		m_craftOptions = null;
	}

	// called on start and on activate
	private void PopulateInternalInventory()
	{
		for( int i = 0; i < m_craftInventorySlots.Length; i++ )
		{
			if( i < craftTable.capacity )
			{
				m_craftInventorySlots[i].gameObject.SetActive( true );
				// Slot i shows table item i; slots beyond the table's capacity are hidden.
				PlayerInventory.Me.AssignItemToSlot( craftTable.items[i], m_craftInventorySlots[i], false );
			}
			else
			{
				m_craftInventorySlots[i].gameObject.SetActive( false );
			}
		}
	}

	// called on activate
	private void RemoveOldInternalInventory()
	{
		foreach( InventoryItemSlot itemSlot in m_craftInventorySlots )
		{
			// Empties every slot, so no item from the previous table remains when the new one is
			// shown.
			itemSlot.DestroyItem( false );
		}
	}



	//public functions
	public void Activate( CraftingTable newCraftTable )
	{
		// A null table leaves the panel unchanged.
		if( newCraftTable == null )
		{
			return;
		}

		gameObject.SetActive( true );

		if( !m_hasBeenInitialized )
		{
			InitializePlayerCraft();
		}

		// Old buttons and slot items are cleared before UpdateUIToNewCraftTable adds the new
		// table's buttons and items.
		RemoveOldBuildButtons();
		RemoveOldInternalInventory();
		UpdateUIToNewCraftTable( newCraftTable );

		craftTab.Activate();
	}

	public bool AddInventory( ItemInfo info )
	{
		// Kept so the return value can tell whether anything was placed.
		int oldTotalItems = info.count;

		// loop through our items
		InventoryItemSlot itemSlot = GetAvailableInventorySlot( info.type );

		while( itemSlot != null )
		{
			// An empty slot takes the whole remaining stack, so the count drops to 0.
			if( itemSlot.item == null )
			{
				PlayerInventory.Me.AssignItemToSlot( info, itemSlot, false );
				info.count = 0;
			}
			// we have an item
			else
			{
				// The number AddItems returns becomes the count still to place.
				info.count = itemSlot.item.AddItems( info.count, false );
			}

			if( info.count <= 0 )
			{
				break;
			}

			itemSlot = GetAvailableInventorySlot( info.type );
		}
		
		
		// save the data
		SaveAllSlots(); 
		
		// True when at least part of the stack was placed: 30 in with 10 left returns true, 30
		// left returns false.
		return info.count < oldTotalItems;
	}

	/// <summary>
	/// Partly filled slots are tried first, across all slots rather than only those within
	/// capacity; after that comes the first empty slot within capacity.
	/// </summary>
	private InventoryItemSlot GetAvailableInventorySlot( string type)
	{
		// loop through our items
		for( int i = 0; i < m_craftInventorySlots.Length; i++ )
		{
			// if we have an item and it isn't full then add it here
			if( (m_craftInventorySlots[i].item != null) && m_craftInventorySlots[i].item.HasRoom( type ) )
			{
				return m_craftInventorySlots[i];
			}
		}	
		
		// if we get here there is no room in any existing slots so assign the item to the next empty slot
		return nextEmptySlot;
	}

	// save all of our slots crafting table
	public void SaveAllSlots()
	{
		// Writes every slot, including empty and hidden ones, so the table matches the UI.
		for( int i = 0; i < m_craftInventorySlots.Length; i++ )
		{
			craftTable.UpdateInventory( i, m_craftInventorySlots[i].item );
		}
	}

	public void SaveSlot( int slotID )
	{
		// Out-of-range ids are ignored.
		if( slotID < 0 || slotID >= m_craftInventorySlots.Length )
		{
			return;
		}
		
		craftTable.UpdateInventory( slotID, m_craftInventorySlots[slotID].item );
	}
}
