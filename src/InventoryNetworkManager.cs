/*
 * Holds a container's inventory as a fixed array of capacity slots, built from one serialized
 * string. Networked copies, those with a PhotonView, are synced through that string: the owner
 * rebroadcasts it by RPC after parsing, and OnPhotonSerializeView streams it together with a busy
 * flag. The busy flag stops two players from opening the container at once. Copies without a
 * PhotonView skip the busy check and the sync, and they may destroy themselves once emptied.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using OsirisNewDawn.Core;

public class InventoryNetworkManager : MonoBehaviour, IInteractable
{
    public string objectName = "Inventory Object";
    public int capacity = 12;

    // Internal
    public ItemPacket[] items;
    public CanvasTrigger canvasTrigger;
    public bool destroyOnEmptiedOut;
    /// <summary>
    /// The serialized inventory. The parser reads blocks separated by ';', each shaped as
    /// slot|type|amount, with optional |durability and |storageType fields.
    /// </summary>
    private string m_inventory = string.Empty;

    [Header("Sounds")]
    public AudioClip audioClipClose;
    private bool m_isBusy;

    public float distanceToInteract = 5f;
    public bool hideHUDOnInteract;

    private bool m_init;

    public GameObject staticCanvas;

    public PhotonView photonView { get; private set; }

    public GameObject messageObject
    {
        get
        {
            return gameObject;
        }
    }

    public List<MenuOption> interactOptions
    {
        get
        {
            var list = new List<MenuOption>();

            list.Add(new MenuOption(OsirisNewDawnCore.Concat("Open ", objectName), "OpenInventory"));
                
            return list;
        }
    }
    
    public float interactDistance
    {
        get
        {
            return distanceToInteract;
        }
    }

    public bool hudHideOnInteract
    {
        get
        {
            return hideHUDOnInteract;
        }
    }
    
    public bool isLocal
    {
        get
        {
            // Before Init has run, photonView is still null, so every object reads as local until
            // Start or SetInventory calls Init.
            return (photonView == null);
        }
    }

    public bool isBusy
    {
        get
        {
            return m_isBusy;
        }
    }

    public bool isEmpty
    {
        get
        {
            // Expects items to hold at least capacity entries. Init only allocates the array when
            // a PhotonView is present.
            for (var i = 0; i < capacity; i++)
            {
                if (!items[i].isEmpty)
                {
                    return false;
                }
            }

            return true;
        }
    }

    // external use set
    public void SetInventory(string newInventory)
    {
        m_inventory = newInventory;
        // Calling Init here sets m_init, so Start will not parse a second time. It also
        // reallocates the slots from the new string.
        Init();
    }

    // external use get
    public string GetInventory()
    {
        return m_inventory;
    }

    // Use this for initialization
    void Start()
    {
        if (!m_init)
        {
            Init();
        }
    }

    public virtual void OnActivateInteraction()
    {
        if (staticCanvas != null)
        {
            staticCanvas.SetActive(true);
        }
    }

    public virtual void OnDeactivateInteraction()
    {
        if (staticCanvas != null)
        {
            staticCanvas.SetActive(false);
        }
    }

    private void Init()
    {
        m_init = true;

        if (photonView == null)
        {
            photonView = GetComponent<PhotonView>();
        }

        // Only networked objects allocate and parse here.
        if (photonView != null)
        {
            items = new ItemPacket[capacity];
            LoadInteriorObjectInventory();
        }
    }

    // combines strings and assigns items
    public void LoadInteriorObjectInventory()
    {
        // early out
        if (m_inventory == null || string.IsNullOrEmpty(m_inventory))
        {
            // A null or empty string leaves every slot as an empty packet.
            for (int i = 0; i < capacity; i++)
            {
                items[i] = new ItemPacket();
            }
            return;
        }

        string[] blocks = m_inventory.Split(';');
        Dictionary<int, ItemPacket> inventory = new Dictionary<int, ItemPacket>();

        foreach (string block in blocks)
        {
            // Skips empty blocks, such as the one after a trailing ';'. For example,
            // "0|A|5;3|B|1|0.5;" yields slot 0 holding 5 of A at durability 1 and slot 3 holding B
            // at durability 0.5.
            if (string.IsNullOrEmpty(block))
            {
                continue;
            }

            var items = block.Split('|');
            // A non-numeric slot or amount makes int.Parse throw, which stops the load part way.
            int id = int.Parse(items[0]);
            string type = items[1];
            int amount = int.Parse(items[2]);

            float durability = items.Length > 3
                ? float.Parse(items[3])
                : 1; // only used for tools
            string storageType = items.Length > 4 ? items[4] : String.Empty; // only used for storage tanks

            // Blocks with an empty type are dropped. If a slot id repeats, the later block
            // overwrites the earlier one.
            if (!string.IsNullOrEmpty(type))
            {
                inventory[id] = new ItemPacket(type, amount, durability, storageType);
            }
        }

        for (int i = 0; i < capacity; i++)
        {
            // Ids outside 0 to capacity-1 are never looked up here, so those blocks are silently
            // lost.
            if (inventory.ContainsKey(i))
            {
                items[i] = new ItemPacket(inventory[i]);
            }
            else
            {
                items[i] = new ItemPacket();
            }
        }

        if (photonView.isMine)
        {
            // The owner rebroadcasts the string rebuilt from the slots, so every client settles on
            // the same text. SendInventory ignores it once it matches, which ends the exchange.
            UpdateInventoryString(false);
        }
    }

    protected void UpdateInventoryString(bool saveOnSet)
    {
        var inventoryText = string.Empty;

        for (var i = 0; i < capacity; i++)
        {
            if (!items[i].isEmpty)
            {
                // Writes only non-empty slots, each prefixed with its index, which is the form
                // LoadInteriorObjectInventory parses.
                inventoryText += i + "|" + items[i] + ";";
            }
        }

        photonView.RPC("SendInventory", PhotonTargets.All, inventoryText, saveOnSet);
    }

    private void UpdateBusy(bool value)
    {
        // The owner sets the flag directly. Other clients ask the owner by RPC, since SendBusy
        // only applies the value on the owner. They then see the result through
        // OnPhotonSerializeView.
        if (photonView.isMine)
        {
            m_isBusy = value;
        }
        else
        {
            photonView.RPC("SendBusy", PhotonTargets.All, value);
        }
    }

    public void OpenInventory()
    {
        if (!isLocal)
        {
            // The busy check only applies to networked containers; local ones can always be
            // opened.
            if (m_isBusy)
            {
                PlayerGUI.Me.SpawnPopupMessage("Cannot open while other player is using");
                return;
            }
            UpdateBusy(true);
        }

        if (canvasTrigger != null)
        {
            canvasTrigger.SetActive(false);
        }

        OnActivateOpenInventory();
    }

    public void CloseInventory()
    {
        PlayerGUI.Me.PlayAudio(audioClipClose);

        if (!isLocal)
        {
            UpdateBusy(false);

            // Passing saveOnSet as true makes the owner write the closed inventory to the database
            // once SendInventory sees a change.
            UpdateInventoryString(true);
        }

        if (canvasTrigger != null)
        {
            canvasTrigger.SetActive(true);
        }

        // Only local containers remove themselves when emptied.
        if (isLocal && destroyOnEmptiedOut && isEmpty)
        {
            Destroy(gameObject);
        }
    }
    
    protected virtual void OnActivateOpenInventory()
    {

    }

    public void UpdateInventory(int slot, InventoryItem inventoryItem)
    {
        // An out-of-range slot is ignored rather than throwing.
        if (slot < 0 || slot >= capacity) // invalid slot
        {
            return;
        }

        // A null item empties the slot.
        if (inventoryItem == null)
        {
            items[slot].Reset();
        }
        else
        {
            inventoryItem.CopyToItemPacket(items[slot]);
        }
    }

    private void SaveToDatabase()
    {
        // DontRequireReceiver lets this pass quietly when no component on the object handles the
        // save.
        SendMessage("SaveInventoryToDatabase", SendMessageOptions.DontRequireReceiver);
    }

    [PunRPC]
    public void SendBusy(bool value)
    {
        if (photonView.isMine)
        {
            m_isBusy = value;
        }
    }

    [PunRPC]
    public void SendInventory(string newInventory, bool saveOnSet)
    {
        // Reloads only when the text has changed. Only the owner saves, and only when the sender
        // asked for it.
        if (string.Compare(m_inventory, newInventory) != 0) // different inventories
        {
            m_inventory = newInventory;
            LoadInteriorObjectInventory();

            if (photonView.isMine && saveOnSet) // update the database
            {
                SaveToDatabase();
            }
        }
    }

    //// PhotonView
    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        // read and write functions HAS TO go in the same order
        if (stream.isWriting)
        {
            // Send things
            stream.SendNext(m_isBusy);
            // The reading branch must take values in exactly this order: busy flag first, then the
            // inventory string.
            stream.SendNext(m_inventory);
        }
        else
        {
            // Read things in the same order you send them.
            // Write+Read = two buffers. If you have extra data in one, it will stay there!
            m_isBusy = (bool)stream.ReceiveNext();

            // A changed string is reparsed. If this client owns the view, the parse also triggers
            // a rebroadcast.
            string newInventory = (string)stream.ReceiveNext();
            if (string.Compare(m_inventory, newInventory) != 0) // different inventories
            {
                m_inventory = newInventory;
                LoadInteriorObjectInventory();
            }
        }
    }
}
