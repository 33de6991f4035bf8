/*
 * Displays one inventory stack as a draggable UI element and keeps its ItemInfo and its on-screen
 * widgets in step. The count, durability and storage setters write to info and then redraw the
 * matching text or meter, so changes should go through them. SetInfo fills everything from a new
 * ItemInfo, the action methods change amounts and return what could not be applied, and
 * DestroyItem detaches and destroys the element while saving its slot. Pointer handlers drive
 * drag-and-drop through the static DraggingItem, which slots read on drop, and build a right-click
 * menu whose options name methods of this class.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;

public class InventoryItem : MonoBehaviour,
    IBeginDragHandler, IPointerDownHandler, IPointerClickHandler, IEndDragHandler, IPointerUpHandler,IDragHandler
{
    /// <summary>
    /// Set for the whole drag, from OnBeginDrag to OnEndDrag. Slots read it in OnDrop and on
    /// right-click to find the stack under the cursor, and OnPointerDown uses it to tell a drop
    /// click from a plain click.
    /// </summary>
    public static InventoryItem DraggingItem = null;

    [Header("Common")]
    public Text nameText;
    public Image itemIcon;
    public Text countText;

    [Header("Equippable")]
    public GameObject equippableIcon;

    [Header("Durability")]
    public Image durabilityMeter;
    public Color durabilityEmptyColor = Color.red;
    public Color durabilityFullColor = Color.magenta;

    [Header("Storage")]
    public Image storageMeter;
    public Color storageEmptyColor = Color.red;
    public Color storageFullColor = Color.green;
    public Text storageName;
    public Sprite storageSprite;

    [Header("Audio")]
    public AudioClip soundPickup = null;
    public AudioClip soundDrop = null;
    public AudioClip soundOpenContextMenu = null;
    public AudioClip soundContextMenuOption = null;
    public AudioClip soundDiscard = null;

    private AudioSource m_audioSource;
    private Canvas m_canvas;
    private RectTransform m_rectTransform;
    /// <summary>
    /// Slot that owns this item. ReturnToParent reparents under it, so a slot moving an item
    /// updates inventorySlot before calling ReturnToParent.
    /// </summary>
    private InventoryItemSlot m_currentSlot;
    /// <summary>
    /// Set by DestroyItem. Unity destroys the object only later in the frame, so slots check isDead
    /// to treat a dying item as already gone.
    /// </summary>
    private bool m_isDead = false;
    /// <summary>
    /// Captured in OnPointerDown and read in OnPointerClick, because the click arrives after the
    /// press.
    /// </summary>
    private bool ignoreContextMenu { get; set; }
    private bool holdingSpecialModifierKey { get; set; }

    public ItemInfo info;
    /// <summary>
    /// The is/Info pairs classify the stack by the runtime subtype of info; each casting getter
    /// returns null when its test fails.
    /// </summary>
    public bool isEquippable { get { return info is EquippableInfo; } }
    public EquippableInfo equippableInfo { get { return info as EquippableInfo; } }

    public bool isWeapon { get { return info is WeaponInfo; } }
    public WeaponInfo weaponInfo { get { return info as WeaponInfo; } }
    public bool isTool { get { return info is ToolInfo; } }
    public ToolInfo toolInfo { get { return info as ToolInfo; } }
    public bool isStorage { get { return info is StorageInfo; } }
    public StorageInfo storageInfo { get { return info as StorageInfo; } }
    public bool isConsumable { get { return info is ConsumableInfo; } }
    public ConsumableInfo consumableInfo { get { return info as ConsumableInfo; } }

    public bool isPermanent { get { return info.isPermanent; } }

    /// <summary>
    /// Setting count also redraws the label as count/max, so 3 of 10 shows "3/10". Write through
    /// this setter rather than info.count so the label stays current.
    /// </summary>
    public int count
    {
        get { return info.count; }
        private set
        {
            info.count = value;
            countText.text = info.count + "/" + info.maxCount;
        }
    }

    /// <summary>
    /// Non-tools report full durability (1), and that is what packets and spawns receive for them.
    /// The setter writes toolInfo, so it is only used on tools; it also fills the meter and tints
    /// it, with SmoothStep easing the colour blend.
    /// </summary>
    public float durability
    {
        get
        {
            if (isTool)
                return toolInfo.durability;
            else
                return 1f;
        }
        private set
        {
            toolInfo.durability = value;
            durabilityMeter.fillAmount = value;
            durabilityMeter.color = Color.Lerp(durabilityEmptyColor, durabilityFullColor, Mathf.SmoothStep(0f, 1f, value));
        }
    }

    /// <summary>
    /// Storage items report their own storage type, weapons report their magazine type, and
    /// everything else reports an empty string.
    /// </summary>
    public string storageType
    {
        get
        {
            if (isStorage)
                return storageInfo.storageType;
            else if (isWeapon)
                return weaponInfo.magazineType;
            else
                return string.Empty;
        }
    }
    /// <summary>
    /// Writing storage redraws the meter. Fill is amount/maxAmount, so 30 of 120 gives 0.25, and it
    /// stays 0 when maxAmount is 0 to avoid dividing by zero.
    /// </summary>
    private int storage
    {
        get { return info.amount; }
        set
        {
            info.amount = value;
            float percentage = 0f;
            if (info.maxAmount > 0)
                percentage = (float)info.amount / (float)info.maxAmount;
            storageMeter.fillAmount = percentage;
            // Storage items show a white meter with their own sprite (falling back to
            // storageSprite) and their storage name. Loaded weapons use the weapon's colour.
            // Anything else blends from the empty colour to the full colour by fill.
            if (isStorage)
            {
                storageMeter.color = Color.white;
                storageMeter.sprite = storageInfo.storageSprite;
                if(storageMeter.sprite == null)
                    storageMeter.sprite = storageSprite;
                storageName.text = storageInfo.storageName;
            }
            else if (isWeapon && weaponInfo.magazine != null)
            {
                storageMeter.color = weaponInfo.storageColor;
                storageMeter.sprite = storageSprite;
                storageName.text = string.Empty;
            }
            else
            {
                storageMeter.color = Color.Lerp(storageEmptyColor, storageFullColor, Mathf.SmoothStep(0f, 1f, percentage));
                storageMeter.sprite = storageSprite;
                storageName.text = string.Empty;
            }
        }
    }

    /// <summary>
    /// These components are looked up on first use and cached.
    /// </summary>
    private AudioSource audioSource { get { if (m_audioSource == null) m_audioSource = GetComponent<AudioSource>(); return m_audioSource; } }
    public Canvas canvas { get { if (m_canvas == null) m_canvas = GetComponentInParent<Canvas>(); return m_canvas; } }
    public RectTransform rectTransform { get { if (m_rectTransform == null) m_rectTransform = GetComponent<RectTransform>(); return m_rectTransform; } }
    public InventoryItemSlot inventorySlot { get { return m_currentSlot; } set { m_currentSlot = value; } }
    public int inventorySlotID { get { return m_currentSlot.id; } }

    public bool isDead { get { return m_isDead; } }

    /// <summary>
    /// True only for a stack of the same type whose ItemInfo reports room, so stacks of different
    /// types never merge.
    /// </summary>
    public bool HasRoom(string type)
    {
        if (info.type != type)
            return false;
        else
            return info.hasRoom;
    }
    /// <summary>
    /// info is replaced first because every derived property reads it, and count is assigned last
    /// to refresh the label. Stores newInfo.MakeCopy() rather than newInfo itself. The durability
    /// meter is shown only for non-permanent tools; the storage meter and name are shown for
    /// storage items and weapons.
    /// </summary>
    public void SetInfo(ItemInfo newInfo)
    {
        info = newInfo.MakeCopy();

        nameText.text = info.iconName;
        itemIcon.sprite = info.icon;

        equippableIcon.SetActive(isEquippable);

        if (isTool && !isPermanent)
        {
            durabilityMeter.gameObject.SetActive(true);
            durability = toolInfo.durability;
        }
        else
        {
            durabilityMeter.gameObject.SetActive(false);
        }

        if (isStorage || isWeapon)
        {
            storageMeter.gameObject.SetActive(true);
            storageName.gameObject.SetActive(true);
            storage = info.amount;
        }
        else
        {
            storageMeter.gameObject.SetActive(false);
            storageName.gameObject.SetActive(false);
        }

        count = info.count;
    }

    /// <summary>
    /// Both packet forms take durability and storageType from the derived properties, so a non-tool
    /// gets 1 and a plain item gets an empty storage type.
    /// </summary>
    public void CopyToItemPacket(ItemPacket itemPacket)
    {
        itemPacket.type = info.type;
        itemPacket.amount = info.amount;
        itemPacket.durability = durability;
        itemPacket.storageType = storageType;
    }
    public ItemPacket MakeItemPacket()
    {
        return new ItemPacket(info.type, info.amount, durability, storageType);
    }

    #region Actions
    /// <summary>
    /// Returns 0 without loading when this is not a weapon or there is no ammo. Otherwise it loads
    /// the ammo, redraws the meter from the updated amount and returns the ammo's maxAmmo.
    /// </summary>
    public int SetAmmo(AmmoInfo newAmmo)
    {
        if (!isWeapon || newAmmo == null)
            return 0;

        weaponInfo.LoadAmmo(newAmmo);
        storage = info.amount;
        return newAmmo.maxAmmo;
    }
    /// <summary>
    /// Returns how many did not fit. Example: with count 8 and maxCount 10, adding 5 gives
    /// leftovers 3, so the stack fills to 10 and 3 is returned. The drop sound plays only when
    /// everything fits.
    /// </summary>
    public int AddItems(int numItems, bool playDroppedAudio = false)
    {
        int leftovers = (count + numItems) - info.maxCount;
        if (leftovers > 0)
        {
            count = info.maxCount;
            return leftovers;
        }
        else
        {
            count += numItems;
            if (playDroppedAudio)
                PlayDroppedAudio();
            return 0;
        }
    }
    /// <summary>
    /// Returns how many could not be removed, and permanent items refuse the whole request. Taking
    /// at least the whole stack destroys it: count 3 with 5 requested returns 2, and exactly 3
    /// returns 0. count is still readable after DestroyItem because destruction is deferred.
    /// </summary>
    public int RemoveItems(int numItems)
    {
        if (isPermanent)
            return numItems;
        else if (numItems >= count)
        {
            DestroyItem();
            return numItems - count;
        }
        else
        {
            count -= numItems;
            return 0;
        }
    }
    /// <summary>
    /// Splits off one unit. The returned info has count 1, this stack drops by one, and it is
    /// destroyed when it reaches zero.
    /// </summary>
    public ItemInfo GetItem()
    {
        ItemInfo item = info.MakeCopy();
        item.count = 1;
        count--;
        if (count <= 0)
            DestroyItem();
        return item;
    }
    /// <summary>
    /// Returns true only when a tool's durability runs out and the item is destroyed; non-tools are
    /// left untouched.
    /// </summary>
    public bool ConsumeDurability()
    {
        if (isTool)
        {
            durability = toolInfo.ConsumeDurability();
            if (durability <= 0.0f)
            {
                DestroyItem();
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// An empty container adopts the incoming storage type, while a non-empty one rejects other
    /// types by returning the full amount. Example: with maxAmount 100 and storage 80, adding 30
    /// gives leftover 10, so storage becomes 100 and 10 is returned.
    /// </summary>
    public int AddStorage(string type, int amountStorage)
    {
        if (!isStorage)
            return amountStorage;

        if (storage > 0)
        {
            if (type != storageInfo.storageType)
                return amountStorage;
        }
        else
        {
            storageInfo.SetStorageType(type);
        }

        int leftover = (amountStorage + storage) - info.maxAmount;
        if (leftover > 0)
        {
            storage = info.maxAmount;
            return leftover;
        }
        else
        {
            storage += amountStorage;
            return 0;
        }
    }
    /// <summary>
    /// Returns the shortfall: with storage 5 and 8 requested, storage is emptied and 3 is returned.
    /// </summary>
    public int RemoveStorage(int amountStorage)
    {
        if (amountStorage > storage)
        {
            int leftover = amountStorage - storage;
            storage = 0;
            return leftover;
        }
        else
        {
            storage -= amountStorage;
            return 0;
        }
    }
    /// <summary>
    /// Takes one round from a weapon's loaded amount and redraws the meter; other items are
    /// unchanged.
    /// </summary>
    public void RemoveAmmo()
    {
        if (!isWeapon)
            return;
        storage--;
    }

    /// <summary>
    /// Only the dome kit type starts the dome build, and it passes one kit as the build cost.
    /// </summary>
    public void BuildInflatableDome()
    {
        if(info.type == "InflatableDomeKit")
            PlayerGUI.Me.SetBuildStructure("InflatableDome", new ItemPair[] { new ItemPair("InflatableDomeKit", 1) });
    }
    /// <summary>
    /// When the item's primary action returns true, one unit is consumed. Storage items then
    /// refresh their name and meter from info, since the action can change them.
    /// </summary>
    public void PrimaryUse()
    {
        if(info.hasPrimaryUseAction)
        {
            if (info.PrimaryUse())
                RemoveItems(1);
            if (isStorage)
            {
                nameText.text = info.displayName;
                storage = storageInfo.amount;
            }

        }
    }
    /// <summary>
    /// Same flow as PrimaryUse, for the secondary action.
    /// </summary>
    public void SecondaryUse()
    {
        if (info.hasSecondaryUseAction)
        {
            if (info.SecondaryUse())
                RemoveItems(1);
            if (isStorage)
            {
                nameText.text = info.displayName;
                storage = storageInfo.amount;
            }

        }
    }
    #endregion

    /// <summary>
    /// Moves the element under the character menu while it is dragged. The old slot then has no
    /// child item, and its item getter returns null.
    /// </summary>
    public void Pickup()
    {
        transform.SetParent(PlayerGUI.Me.characterMenu.transform);
        transform.localPosition = Vector3.zero;
    }
    /// <summary>
    /// Reparents under the current slot and recentres the anchors that OnDrag moved. It does
    /// nothing for a destroyed item, so calling it after a stack was fully merged away has no
    /// effect.
    /// </summary>
    public void ReturnToParent()
    {
        if (m_isDead)
            return;
        transform.SetParent(m_currentSlot.transform);
        rectTransform.anchorMin = Vector2.one * 0.5f;
        rectTransform.anchorMax = Vector2.one * 0.5f;
        transform.localPosition = Vector3.zero;
    }
    /// <summary>
    /// Marks the item dead and detaches it before the deferred Destroy, so the slot saved here
    /// already reads as empty. Passing saveSlot false skips that save for callers that handle it
    /// themselves.
    /// </summary>
    public void DestroyItem(bool saveSlot = true)
    {
        m_isDead = true;
        InventoryItemSlot oldSlot = inventorySlot;
        transform.SetParent(null);
        if (saveSlot)
            oldSlot.SaveSlot();
        Destroy(this.gameObject);
    }

    public void PlayDroppedAudio()
    {
        audioSource.PlayOneShot(soundDrop);
    }

    /// <summary>
    /// Only left-button drags move items. Raycasts are switched off on the dragged element so the
    /// pointer reaches the slot underneath, and that slot then receives OnDrop.
    /// </summary>
    public void OnBeginDrag(PointerEventData eventData)
    {
        if (eventData.button != PointerEventData.InputButton.Left)
            return;

        DraggingItem = this;
        GetComponent<CanvasGroup>().blocksRaycasts = false;
        Pickup();
        PlayerInventory.Me.DeactivateCursor();
        audioSource.PlayOneShot(soundPickup);
    }
    public void OnDrag(PointerEventData eventData)
    {
        if (eventData.button != PointerEventData.InputButton.Left)
            return;

        // Moves the element by setting both anchors to the cursor's viewport position, 0 to 1 on
        // each axis, instead of changing its position.
        Vector2 pos = canvas.worldCamera.ScreenToViewportPoint(Input.mousePosition);
        rectTransform.anchorMin = pos;
        rectTransform.anchorMax = pos;
    }
    /// <summary>
    /// Unity's input module sends OnDrop before OnEndDrag. A receiving slot has therefore already
    /// reassigned inventorySlot, and ReturnToParent settles the item there, or back in its old slot
    /// if nothing took it.
    /// </summary>
    public void OnEndDrag(PointerEventData eventData)
    {
        if (eventData.button != PointerEventData.InputButton.Left)
            return;

        DraggingItem = null;
        GetComponent<CanvasGroup>().blocksRaycasts = true;
        ReturnToParent();
        PlayDroppedAudio();
    }
    /// <summary>
    /// A press while another item is being dragged marks this click as a drop, so OnPointerClick
    /// shows no menu. Left Shift is sampled at press time. The press is forwarded to the slot
    /// because this element receives it in place of the slot.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData)
    {
        if (DraggingItem != null)
            ignoreContextMenu = true;
        else
            ignoreContextMenu = false;

        holdingSpecialModifierKey = Input.GetKey(KeyCode.LeftShift);
        inventorySlot.OnPointerDown(eventData);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
    }
    /// <summary>
    /// A left click acts only with Shift held, as a quick move chosen by slot kind and by whether
    /// external storage is open. Shift with a right click discards non-permanent items, and a plain
    /// right click opens the context menu.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        if (ignoreContextMenu || !inventorySlot.hasContextMenu)
            return;

        switch(eventData.button)
        {
            case PointerEventData.InputButton.Left:
                if(holdingSpecialModifierKey)
                {
                    switch(inventorySlot.eType)
                    {
                        case InventoryItemSlot.EType.NORMAL:
                            if (isEquippable && !(PlayerGUI.Me.isInteractingWithExternalStorage))
                                EquipItem();
                            else if (PlayerGUI.Me.isInteractingWithExternalStorage)
                                StoreItem();
                            break;

                        case InventoryItemSlot.EType.EQUIP:
                            if (PlayerGUI.Me.isInteractingWithExternalStorage)
                                StoreItem();
                            else
                                BackpackItem();
                            break;

                        default:
                            BackpackItem();
                            break;
                    }
                }
                break;

            case PointerEventData.InputButton.Right:
                if(holdingSpecialModifierKey && !isPermanent)
                {
                    Discard();
                }
                else
                {
                    // Each option pairs a label with the name of a public method of this class, so
                    // renaming such a method means renaming its string here.
                    List<MenuOption> menuOptions = new List<MenuOption>();

                    if (info.type == "InflatableDomeKit")
                        menuOptions.Add(new MenuOption("Build", "BuildInflatableDome"));

                    if (info.hasPrimaryUseAction)
                        menuOptions.Add(new MenuOption(info.primaryUseAction, "PrimaryUse"));

                    if (info.hasSecondaryUseAction)
                        menuOptions.Add(new MenuOption(info.secondaryUseAction, "SecondaryUse"));

                    switch (inventorySlot.eType)
                    {
                        case InventoryItemSlot.EType.NORMAL:
                            if (PlayerGUI.Me.isInteractingWithExternalStorage)
                                menuOptions.Add(new MenuOption("Store in Inventory", "StoreItem"));
                            if (isEquippable)
                                menuOptions.Add(new MenuOption("Equip", "EquipItem"));
                            if (count > 1)
                                menuOptions.Add(new MenuOption("Split", "SplitItem"));
                            break;

                        case InventoryItemSlot.EType.EQUIP:
                            if (PlayerGUI.Me.isInteractingWithExternalStorage)
                                menuOptions.Add(new MenuOption("Store", "StoreItem"));
                            menuOptions.Add(new MenuOption("Unequip", "BackpackItem"));
                            break;

                        case InventoryItemSlot.EType.CRAFT:
                        case InventoryItemSlot.EType.EXTERNAL:
                        default:
                            if (isEquippable)
                                menuOptions.Add(new MenuOption("Equip", "EquipItem"));
                            menuOptions.Add(new MenuOption("Add to Backpack", "BackpackItem"));
                            break;
                    }
                    if (!isPermanent)
                        menuOptions.Add(new MenuOption("Drop", "Discard"));
                    ContextMenuDisplay.ActivateContextMenu(this.gameObject, menuOptions);
                    audioSource.PlayOneShot(soundOpenContextMenu);
                }
                break;
        }
    }

    public void EquipItem()
    {
        audioSource.PlayOneShot(soundContextMenuOption);
        PlayerInventory.Me.EquipInventoryItem(this, true);
    }
    public void BackpackItem()
    {
        audioSource.PlayOneShot(soundContextMenuOption);
        PlayerInventory.Me.UnequipInventoryItem(this, true);
    }
    public void SplitItem()
    {
        audioSource.PlayOneShot(soundContextMenuOption);
        PlayerInventory.Me.SplitInventoryItem(this, true);
    }
    public void StoreItem()
    {
        audioSource.PlayOneShot(soundContextMenuOption);
        // ExecuteStoreItem is called by name through Invoke 0.05 seconds later, so renaming it
        // breaks this call.
        Invoke("ExecuteStoreItem", 0.05f);
    }
    private void ExecuteStoreItem()
    {
        PlayerInventory.Me.StoreInventoryItem(this, true);
    }
    public void Discard()
    {
        AudioSource.PlayClipAtPoint(soundDiscard,Player.Camera.transform.position);
        // The spawn point is in front of the player: forward is flattened and normalised, pushed
        // out 2 units and raised 1.5 along up. Example: forward (0, 0.6, 0.8) becomes (0, 0, 1),
        // then (0, 0, 2), plus the player's position and 1.5 up.
        Vector3 position = Player.Transform.forward;
        position.y = 0f;
        position.Normalize();
        position *= 2f;
        position += Player.Transform.position + Player.Transform.up * 1.5f;
        Quaternion rotation = Player.Transform.rotation;

        God.Me.SpawnNewItem(info.type, position, rotation, info.amount, durability, storageType, false, false);
        PlayerGUI.Me.SpawnPopupMessage("Dropped " + info.count + " " + info.type);
        // The UI element is destroyed only after the world item has been spawned from its info.
        DestroyItem();
    }
}
