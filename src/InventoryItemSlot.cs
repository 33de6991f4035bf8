/*
 * Holds at most one InventoryItem as a child, finds it by searching its children and ignores items
 * already marked dead. Assigning through the item setter checks the slot kind, moves the item here
 * and saves both the old and the new slot. SaveSlot routes the save by eType to the player
 * inventory, the craft controller or the external inventory manager. EQUIP slots mirror their item
 * into equipSlaveSlot on save. Drops from a drag fill an empty slot, merge into a same-type stack
 * with room, or swap the two items.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class InventoryItemSlot : Selectable, IPointerDownHandler,IDropHandler {
    /// <summary>
    /// EQUIP_SLAVE slots only mirror an EQUIP slot: items cannot be dropped into them and they get
    /// no context menu.
    /// </summary>
    public enum EType
    {
        NORMAL,
        EQUIP,
        CRAFT,
        EXTERNAL,
        EQUIP_SLAVE
    }

    public EType eType;
    public InventoryItemSlot equipSlaveSlot;

    private PlayerCraft m_craftController;
    /// <summary>
    /// Set through AssignCraftController or the id setter; SaveSlot passes it to whichever store
    /// eType selects.
    /// </summary>
    private int m_id = -1;

    public PlayerCraft craftController { get { return m_craftController; } }

    public int id { get { return m_id; } set { m_id = value; } }
    public InventoryItem item
    {
        // A dying item stays a child until it is detached, so isDead is checked to report the slot
        // as empty.
        get
        {
            InventoryItem item = transform.GetComponentInChildren<InventoryItem>();
            if (item != null && item.isDead)
                return null;
            return item;
        }
        set
        {
                // Rejects by slot kind and sends the item back with a message. EQUIP needs an
                // equippable item, CRAFT and EXTERNAL refuse permanent items, EQUIP_SLAVE refuses
                // everything, and NORMAL takes anything. The old slot is read before inventorySlot
                // changes so both slots can be saved.
                switch (eType)
                {
                    default: break;
                    case EType.EQUIP:
                        if (!value.isEquippable)
                        {
                            value.ReturnToParent();
                            PlayerGUI.Me.SpawnPopupMessage("Cannot equip this item", FXManager.Me.invalidColor);
                            return;
                        }
                        break;
                    case EType.CRAFT:
                        if (value.isPermanent)
                        {
                            value.ReturnToParent();
                            PlayerGUI.Me.SpawnPopupMessage("This item cannot be removed from your person", FXManager.Me.invalidColor);
                            return;
                        }
                        break;
                    case EType.EXTERNAL:
                        if (value.isPermanent)
                        {
                            value.ReturnToParent();
                            PlayerGUI.Me.SpawnPopupMessage("This item cannot be removed from your person", FXManager.Me.invalidColor);
                            return;
                        }
                        break;
                    case EType.EQUIP_SLAVE:
                        value.ReturnToParent();
                        Debug.LogError("Player Cannot manually add items to this slot");
                        return;
                }
                InventoryItemSlot oldSlot = value.inventorySlot;
                value.inventorySlot = this;
                value.ReturnToParent();

                oldSlot.SaveSlot();
                SaveSlot();
        }
    }

    public bool hasContextMenu { get { return eType != EType.EQUIP_SLAVE; } }

    #region ItemActions
    /// <summary>
    /// Clears the mirror slot without saving when this slot is empty; otherwise copies this item's
    /// info into the mirror.
    /// </summary>
    public void UpdateEquipSlave()
    {
        if (equipSlaveSlot == null)
            return;
        if (item == null)
        {
            equipSlaveSlot.DestroyItem(false);
            return;
        }

        equipSlaveSlot.MatchItem(item);
    }
    /// <summary>
    /// A new mirror is created without saving, then made non-interactive and raycast-transparent so
    /// it cannot be clicked or dragged. An existing mirror is refreshed through SetInfo.
    /// </summary>
    private void MatchItem(InventoryItem newItem)
    {
        if (item == null)
        {
            PlayerInventory.Me.AssignItemToSlot(newItem.info.type, this, false, newItem.info.amount, newItem.durability,newItem.storageType);
            item.GetComponent<CanvasGroup>().interactable = false;
            item.GetComponent<CanvasGroup>().blocksRaycasts = false;
        }
        else
        {
            item.SetInfo(newItem.info);
        }
    }
    /// <summary>
    /// EQUIP slots refresh their mirror before saving, and EQUIP_SLAVE slots are never saved.
    /// </summary>
    public void SaveSlot()
    {
        switch (eType)
        {
            case EType.NORMAL:
                PlayerInventory.Me.SaveSlot(m_id);
                break;
            case EType.EQUIP:
                UpdateEquipSlave();
                PlayerInventory.Me.SaveSlot(m_id);
                break;
            case EType.CRAFT:
                m_craftController.SaveSlot(m_id);
                break;
            case EType.EXTERNAL:
                ExternalInventoryManager.Me.SaveSlot(m_id);
                break;
            case EType.EQUIP_SLAVE:
                return;
        }
    }
    /// <summary>
    /// Applies the same kind rules as the item setter. The slot must then be empty, already hold
    /// this very item, or hold a same-type stack with room. A non-interactable slot accepts
    /// nothing.
    /// </summary>
    public bool CanDrop(InventoryItem dropItem)
    {
        if (!interactable)
            return false;

        switch (eType)
        {
            case EType.EQUIP:
                if (!dropItem.isEquippable)
                    return false;
                break;
            case EType.CRAFT:
                if (dropItem.isPermanent)
                    return false;
                break;
            case EType.EXTERNAL:
                if (dropItem.isPermanent)
                    return false;
                break;
            case EType.EQUIP_SLAVE:
                return false;
        }

        InventoryItem currentItem = item;
        if (currentItem == null)
            return true;
        else if (currentItem == dropItem || currentItem.HasRoom(dropItem.info.type))
            return true;
        else
            return false;
    }
    /// <summary>
    /// Merging moves count minus leftovers off the source. Example: with the target at 8 of 10 and
    /// 5 dropped, leftovers is 3, so 2 leave the source and 3 stay. If the whole source moves it is
    /// destroyed, and the final ReturnToParent does nothing.
    /// </summary>
    public void DropWCursor(InventoryItem dropItem)
    {
        if (item == null)
        {
            item = dropItem;
        }
        else
        {
            if (item.HasRoom(dropItem.info.type))
            {
                InventoryItemSlot oldSlot = dropItem.inventorySlot;
                int leftovers = item.AddItems(dropItem.count, true);
                dropItem.RemoveItems(dropItem.count - leftovers);
                oldSlot.SaveSlot();
                SaveSlot();
            }
        }
        dropItem.ReturnToParent();
    }
    /// <summary>
    /// Drops a single unit. For an empty slot, a one-count info is split off the dragged stack and
    /// a new item is made here, with a sound only if one was created. For a same-type stack with
    /// room, one unit moves across.
    /// </summary>
    public void AddSingleItemToSlot(InventoryItem dropItem)
    {
        if (!CanDrop(dropItem))
            return;
        if(item == null)
        {
            ItemInfo newItem = dropItem.GetItem();

            PlayerInventory.Me.AssignItemToSlot(newItem, this, true);

            if (item != null)
                item.PlayDroppedAudio();
        }
        else if (item.HasRoom(dropItem.info.type))
        {
            InventoryItemSlot oldSlot = dropItem.inventorySlot;
            item.AddItems(1, true);
            dropItem.RemoveItems(1);
            oldSlot.SaveSlot();
            SaveSlot();
        }
    }
    /// <summary>
    /// Returns the amount still to remove; an empty slot or a stack of another type removes
    /// nothing.
    /// </summary>
    public int RemoveItems(string type, int amount)
    {
        InventoryItem currentItem = item;
        if (currentItem == null || currentItem.info.type != type)
            return amount;
        return currentItem.RemoveItems(amount);
    }
    public ItemInfo GetItem(string type)
    {
        InventoryItem currentItem = item;
        if (currentItem == null || currentItem.info.type != type)
            return null;
        return currentItem.GetItem();
    }

    /// <summary>
    /// Only the first matching pair is served, because setting i to the length ends the loop. That
    /// pair's amount is rewritten in place to what is still owed, and the mirror is refreshed.
    /// </summary>
    public void RemoveAvailableResources(ref ItemPair[] itemPairs)
    {
        InventoryItem item = this.item;
        if (item == null)
            return;
        for (int i = 0; i < itemPairs.Length; i++)
        {
            if(itemPairs[i].Matches(item))
            {
                itemPairs[i].RemoveContents(item);
                UpdateEquipSlave();
                i = itemPairs.Length;
            }
        }
    }
    /// <summary>
    /// resources runs parallel to itemPairs: the first pair matching this item has the item's
    /// contribution added at the same index.
    /// </summary>
    public void AddFoundResources(ItemPair[] itemPairs, ref int[] resources)
    {
        InventoryItem item = this.item;
        if (item == null)
            return;
        for (int i = 0; i < itemPairs.Length; i++)
        {
            if (itemPairs[i].Matches(item))
            {
                resources[i] += itemPairs[i].AccumulateContents(item);
                i = itemPairs.Length;
            }
        }   
    }

    /// <summary>
    /// Rehomes the item here with no kind checks. When not saving, an EQUIP slot still refreshes
    /// its mirror, which SaveSlot would otherwise have done.
    /// </summary>
    public void AssignItem(InventoryItem newItem, bool saveAfterAssign)
    {
        newItem.inventorySlot = this;
        newItem.ReturnToParent();

        newItem.transform.localRotation = Quaternion.identity;

        Resize();

        if(saveAfterAssign)
            SaveSlot();
        else if (eType == EType.EQUIP)
            UpdateEquipSlave();
    }
    /// <summary>
    /// item.DestroyItem detaches the item, so the mirror update that follows already sees an empty
    /// slot and clears the mirror.
    /// </summary>
    public void DestroyItem(bool saveSlot)
    {
        if (item != null)
            item.DestroyItem(saveSlot);
        if (!saveSlot && eType == EType.EQUIP)
            UpdateEquipSlave();
    }

    public void AssignCraftController(PlayerCraft controller, int id)
    {
        m_craftController = controller;
        m_id = id;
    }
    #endregion

    public void OnDrop(PointerEventData eventData)
    {
        if (!interactable)
            return;
        if (eventData.button != PointerEventData.InputButton.Left)
            return;
        if (InventoryItem.DraggingItem == null)
            return;

        DropItemIntoSlot(InventoryItem.DraggingItem);
    }

    /// <summary>
    /// A dragged item sits under the character menu, so its old slot is empty during this call.
    /// EQUIP_SLAVE goes to the setter, which rejects it.
    /// </summary>
    public void DropItemIntoSlot(InventoryItem newItem)
    {
        if (item == null || eType == EType.EQUIP_SLAVE)
        {
            item = newItem;
        }
        else
        {
            if(item.HasRoom(newItem.info.type))
            {
                InventoryItemSlot oldSlot = newItem.inventorySlot;
                int leftovers = item.AddItems(newItem.count,false);
                newItem.RemoveItems(newItem.count - leftovers);
                // Plays the merge sound only when the whole dragged stack was absorbed.
                if (newItem.isDead)
                    item.PlayDroppedAudio();
                oldSlot.SaveSlot();
                SaveSlot();
            }
            else // Swap Items
            {
                InventoryItemSlot oldSlot = newItem.inventorySlot;
                InventoryItem tempItem = item;

                // Detaching the current item empties this slot. Both CanDrop calls then only check
                // the kind rules for the two swapped items.
                tempItem.transform.SetParent(PlayerGUI.Me.characterMenu.transform);

                if (oldSlot.CanDrop(tempItem) && CanDrop(newItem))
                {
                    oldSlot.item = tempItem;
                    item = newItem;
                    oldSlot.SaveSlot();
                    SaveSlot();
                }
                else
                {
                    tempItem.ReturnToParent();
                    PlayerGUI.Me.SpawnPopupMessage("Cannot swap items", FXManager.Me.invalidColor);
                }
            }
        }
        Resize();
    }

    #region Events
    /// <summary>
    /// Moves can leave a reparented item at another scale, so it is reset to one.
    /// </summary>
    private void Resize()
    {
        if (item != null)
            item.transform.localScale = Vector3.one;
    }

    public override void OnPointerDown(PointerEventData eventData)
    {
        base.OnPointerDown(eventData);

        switch(eventData.button)
        {
            case PointerEventData.InputButton.Left:
                PlayerInventory.Me.DeactivateCursor();
                break;
            case PointerEventData.InputButton.Right:
                // A right click while a drag is in progress drops one unit of the dragged stack
                // here.
                if(InventoryItem.DraggingItem != null)
                {
                    AddSingleItemToSlot(InventoryItem.DraggingItem);
                }
                break;
        }
    }
    #endregion
}
