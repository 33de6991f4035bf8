using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Single window that shows the contents of whichever container was opened last.
/// </summary>
public class ExternalInventoryManager : MonoBehaviour {

    /// <summary>
    /// Only the first instance to run Start sets this; later instances leave it and skip setup.
    /// </summary>
    public static ExternalInventoryManager Me;

    public GameObject slotContainer;
    public Text objectName;

    private RectTransform m_rectTransform;
    private GridLayoutGroup m_layoutGroup;
    private InventoryItemSlot[] m_slots;
    public ObjectInventory currentInventory;
    private int m_currentSize;
    private bool m_isApplicationQuitting;

    /// <summary>
    /// Returns the first empty slot within the container's capacity, or null when every slot is
    /// full.
    /// </summary>
    public InventoryItemSlot nextEmptySlot { get {
            for (int i = 0; i < m_slots.Length && i < currentInventory.capacity; ++i)
            {
                if (m_slots[i].item == null)
                    return m_slots[i];
            }
            return null;
        } }
	
	// Use this for initialization
	private void Start ()
    {
        // An instance that is not Me returns early and keeps its slot array unset.
        if (Me != null)
            return;
        Me = this;

        // Get components
        m_rectTransform = slotContainer.GetComponent<RectTransform>();
        m_layoutGroup = slotContainer.GetComponent<GridLayoutGroup>();
        // Slot ids follow child order and serve as item indexes for SaveSlot.
        m_slots = slotContainer.GetComponentsInChildren<InventoryItemSlot>();
       
        // Set ids for all slots
        for (int i = 0; i < m_slots.Length; ++i)
        {
            m_slots[i].id = i;
        }
    }

    /// <summary>
    /// Set on quit so that OnDisable during shutdown does not call back into the inventory.
    /// </summary>
    private void OnApplicationQuit()
    {
        m_isApplicationQuitting = true;
    }

    private void OnDisable()
    {
        if (m_isApplicationQuitting)
            return;

        // Manage inventory closed
        if (currentInventory != null)
            currentInventory.CloseInventory();
    }

    /// <summary>
    /// Null requests are ignored. The window is switched on before Start is called directly,
    /// because Start needs the components it looks up.
    /// </summary>
    public void Activate(ObjectInventory newObjectInventory)
    {
        if (newObjectInventory == null)
            return;

        // Displaying the window in case it's not visible
        gameObject.SetActive(true);

        // Start is called on Activate if not yet done
        if (Me == null)
            Start();

        // Assign the sending object
        currentInventory = newObjectInventory;

        // Update displayed names
        objectName.text = currentInventory.objectName;

        // Clear slots (prevent items from being assigned)
        foreach (InventoryItemSlot slot in m_slots)
            slot.DestroyItem(false);

        // Update the size of our window
        if (m_currentSize != currentInventory.capacity)
        {
            // Limit the value
            m_currentSize = Mathf.Clamp(currentInventory.capacity, 0, m_slots.Length);

            // Resize window
            for (int i = 0; i < m_slots.Length; ++i)
            {
                // Display slots
                if (i < m_currentSize)
                    m_slots[i].gameObject.SetActive(true);
                // Disable other slots
                else
                    m_slots[i].gameObject.SetActive(false);
            }
            // The grid is four columns wide, so 6 slots need 2 rows: the height is the padding
            // plus 2 cells plus 1 gap.
            int lines = Mathf.CeilToInt((float)m_currentSize / 4f);
            m_rectTransform.sizeDelta = new Vector2(m_rectTransform.sizeDelta.x, m_layoutGroup.padding.top + m_layoutGroup.padding.bottom + m_layoutGroup.cellSize.y * lines + m_layoutGroup.spacing.y * (lines - 1));
        }

        // Display all items in the new window
        for (int i = 0; i < m_currentSize; ++i)
            PlayerInventory.Me.AssignItemToSlot(currentInventory.items[i], m_slots[i], false);
    }

    /// <summary>
    /// Moves items in slot order and stops at the first one that will not fit, leaving the rest in
    /// the container.
    /// </summary>
    public void TakeAll()
    {
        // Try to move all items to player's inventory
        for (int i = 0; i < m_currentSize; ++i)
        {
            // No item in this slot? Just skip
            if (m_slots[i].item == null)
                continue;

            // Afterwards, a slot still holding an item means that item could not be moved.
            PlayerInventory.Me.UnequipInventoryItem(m_slots[i].item, false);

            // If item is still there, then its quantity must be different than 0, meaning we don't have enough room
            if (m_slots[i].item != null)
            {
                // Warn user
                PlayerGUI.Me.SpawnPopupMessage("No more room for remaining items", FXManager.Me.invalidColor);
                return;
            }
        }
    }

    /// <summary>
    /// Ids outside the container's capacity are ignored.
    /// </summary>
    public void SaveSlot(int slotID)
    {
        // Security
        if (slotID < 0 || slotID >= currentInventory.capacity)
            return;

        // Update the item in the sending inventory
        currentInventory.UpdateInventory(slotID, m_slots[slotID].item);
    }
}
