/*
 * Manages the owning player's inventory: backpack and quick-select slots gathered from child
 * containers, a selection-driven cursor for moving items, weight bands, build-cost checks and the
 * cycle of which quick-select slot is equipped. Awake collects the slots only on the owning
 * client, and Start then fills them from the saved profile string, the configured loadouts or
 * nothing, depending on how the player enters. Every item change calls SaveInventory, which only
 * rewrites the inventory string inside the in-memory profile. Update then periodically compares
 * the profile against the lastSavedProfile snapshot and persists any difference to a local file or
 * a web request. The equipped index is 1-based: 0 means nothing is equipped and n selects
 * m_quickSelectSlots[n - 1].
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Utilities;
using System;
using OsirisNewDawn.Core;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class PlayerInventory : MonoBehaviour {
    /// <summary>
    /// Serializable so the cursor Image can be set in the inspector. It follows the UI selection
    /// from slot to slot, optionally carries one picked-up item, and colours itself by whether that
    /// item can be dropped on the slot it is over.
    /// </summary>
    [System.Serializable]
    public class InventoryCursor {
        public enum State {
            NEUTRAL,
            VALID,
            INVALID
        }

        public Image cursor;
        public InventoryItemSlot currentSlot;
        public InventoryItem currentItem;
        public State currentState;
        /// <summary>
        /// Backing field for active. The setter also shows or hides the cursor image.
        /// </summary>
        bool m_active = false;

        /// <summary>
        /// Turning the cursor off hides it, forgets the slot and sends any carried item back to its
        /// parent. SetCursorState(NEUTRAL) is what clears currentItem, so that call also ends the
        /// carry.
        /// </summary>
        public bool active {
            get { return m_active; }
            set {
                m_active = value;
                if (m_active) {
                    cursor.gameObject.SetActive(true);
                }
                else {
                    cursor.gameObject.SetActive(false);
                    currentSlot = null;
                    if (currentItem != null) {
                        currentItem.ReturnToParent();
                        SetCursorState(State.NEUTRAL);
                    }
                }
            }
        }

        /// <summary>
        /// Nothing happens when there is no selection or the same slot is reselected. currentSlot
        /// is overwritten before the component check, so selecting an object without an
        /// InventoryItemSlot leaves currentSlot null.
        /// </summary>
        public void UpdateCursor(GameObject currentSelection) {
            if (currentSelection == null || (currentSlot != null && currentSlot.gameObject == currentSelection)) {
                return;
            }

            currentSlot = currentSelection.GetComponent<InventoryItemSlot>();

            if (currentSlot == null)
                return;

            cursor.transform.position = currentSlot.transform.position;

            if (currentItem != null) {
                // A carried item is moved along with the cursor, and the colour shows whether the
                // slot under it accepts the item.
                currentItem.transform.position = cursor.transform.position;
                if (currentSlot.CanDrop(currentItem)) {
                    SetCursorState(State.VALID);
                }
                else {
                    SetCursorState(State.INVALID);
                }
            }
            else {
                SetCursorState(State.NEUTRAL);
            }
        }

        /// <summary>
        /// Alternates between two actions: pick up the item in the current slot, or drop the
        /// carried one. currentSlot must be set, as it is after UpdateCursor lands on a slot.
        /// </summary>
        public void PerformAction() {
            if (currentItem == null) {
                currentItem = currentSlot.item;
                if (currentItem != null) {
                    currentItem.Pickup();
                    SetCursorState(State.VALID);
                }
            }
            else {
                currentSlot.DropWCursor(currentItem);
                // NEUTRAL releases the carried reference here even though DropWCursor's outcome is
                // not checked in this method.
                SetCursorState(State.NEUTRAL);
            }
        }

        /// <summary>
        /// Only NEUTRAL changes state beyond colour, by dropping the carried item reference. VALID
        /// and INVALID only recolour the cursor green or red.
        /// </summary>
        void SetCursorState(State newState) {
            switch (newState) {
                case State.NEUTRAL:
                    cursor.color = Color.white;
                    currentItem = null;
                    break;
                case State.VALID:
                    cursor.color = Color.green;
                    break;
                case State.INVALID:
                    cursor.color = Color.red;
                    break;
            }
        }
    }

    public delegate void OnCompleteSaveAvatarProfile();

    /// <summary>
    /// Invoked once the profile save started by UpdateProfileOnChange completes or fails, or
    /// immediately if there was nothing to save. Each UpdateProfileOnChange call replaces it.
    /// </summary>
    public OnCompleteSaveAvatarProfile onCompleteSaveAvatarProfile;

	/// <summary>
	/// Set only by the instance whose PhotonView is owned locally, so other players' copies never
	/// claim it.
	/// </summary>
	public static PlayerInventory Me;

    [Header("Debug")]
    public bool resetSavedInventory;

	public bool startWithEquipWeapons;
	
	/// <summary>
	/// These packets fill the first quick-select slots in order. intitialEquippedItems continues
	/// right after them, and only at the crash site.
	/// </summary>
	public ItemPacket[] permanentEquippedItems;

    public ItemPacket[] intitialEquippedItems;

	[Header("Inventory HUD")]
	public Transform[] hudEquipSlots;
	
	public Transform hudEquipSlotCursor;

	/// <summary>
	/// 0 means nothing is equipped, and 1..N selects m_quickSelectSlots[N - 1]. Every accessor
	/// subtracts 1 before indexing.
	/// </summary>
	int m_currentEquippedItem;
	
	[Header("Inventory Containers")]
	public GameObject playerContainer;
	
	public ExternalInventoryManager externalInventoryContainer;

	public PlayerCraft externalCraftingContainer;

    [Header("Save Options")]
    public float profileSaveRate = 30f;

    /// <summary>
    /// Copy of the profile as of the last completed save. A difference from the live profile is
    /// what triggers another save.
    /// </summary>
    public AvatarProfile lastSavedProfile;

    /// <summary>
    /// Update calls UpdateProfileOnChange once Time.time passes this value.
    /// </summary>
    float m_nextCheckForSaveTime;

	[Header("Other")]
	public BuildTreePanel buildTreePanel;

	public InventoryCursor inventoryCursor;
	
	public GameObject backpack;
	
	public GameObject quickSelect;
	
	public InventoryItem inventoryItemPrefab;
	
	public Text backpackCurrentWeightText;
	
	public Text backpackMaxWeightText;

	public float maxBackpackWeight = 25f;

    InventoryItemSlot[] m_backpackSlots;
	
	InventoryItemSlot[] m_quickSelectSlots;
	
	/// <summary>
	/// Despite its name, this sums items in both the backpack and quick-select slots. It is
	/// recomputed from scratch by UpdateInventoryWeight.
	/// </summary>
	float m_currentBackpackWeight;
	
	ObjectInventory m_currentObjectInventory;

	CraftingTable m_currentCraftingTable;
	
	/// <summary>
	/// Set by ActivateExternalInventory or ActivateExternalCraftingTable. OnActivatePanel reads it
	/// when the panel opens.
	/// </summary>
	bool m_startWithCursorActive;
	
	/// <summary>
	/// Indexes with m_currentEquippedItem - 1, so it can only be read while something is equipped.
	/// GetEquippedItem is the variant that returns null for index 0.
	/// </summary>
	public InventoryItem currentEquippedItem {
		get { return m_quickSelectSlots[m_currentEquippedItem - 1].item; }
	}
	
	/// <summary>
	/// Ratio of carried weight to the limit. For example, 30 kg against 25 kg gives 1.2.
	/// </summary>
	public float currentWeightCapacity {
		get { return m_currentBackpackWeight / maxBackpackWeight; }
	}
	
	/// <summary>
	/// The bands are exclusive. Up to and including 1.0 is none of them, (1, 2) is encumbered, [2,
	/// 2.5) is severely encumbered and from 2.5 up is immobilized. With a 25 kg limit that is 25 kg
	/// none, 40 kg encumbered, 50 kg severe and 62.5 kg immobilized.
	/// </summary>
	public bool isEncumbered {
		get { return currentWeightCapacity > 1f && currentWeightCapacity < 2f; }
	}
	
	public bool isSeverelyEncumbered {
		get { return currentWeightCapacity >= 2f && currentWeightCapacity < 2.5f; }
	}

	public bool isImmobilized {
		get { return currentWeightCapacity >= 2.5f; }
	}

    /// <summary>
    /// 1-based index of the item put away by ToggleEquippedWeapon. It is 0 when nothing is waiting
    /// to be brought back.
    /// </summary>
    int hiddenWeapon {
        get; set;
    }

    /// <summary>
    /// Set by the OnActivate* handlers. StoreInventoryItem reads it to choose between the crafting
    /// container and the storage container.
    /// </summary>
    bool isInteractingWithCraftingTable {
        get; set;
    }

	/// <summary>
	/// The first empty backpack slot in GetComponentsInChildren order, or null when every slot is
	/// filled.
	/// </summary>
	public InventoryItemSlot nextEmptyBackpackSlot {
		get {
            for (int i=0; i < m_backpackSlots.Length; i++) {
				if (m_backpackSlots[i].item == null) {
					return m_backpackSlots[i];
				}
			}
			return null;
		}
	}
	
	public InventoryItemSlot nextEmptyQuickSelectSlot {
		get {
			for (int i=0; i < m_quickSelectSlots.Length; i++) {
				if (m_quickSelectSlots[i].item == null) {
					return m_quickSelectSlots[i];
				}
			}
			return null;
		}
	}
	
	/// <summary>
	/// Writes one "id|packet;" entry per occupied slot, with quick-select slots first. Quick-select
	/// ids are 100 + index and backpack ids are the index, so slot 2 of the quick-select bar
	/// becomes id 102. Backpack ids therefore have to stay below 100 to remain distinct.
	/// InitializeInventory reads the fields after the id as type, amount, then optional durability
	/// and storage type.
	/// </summary>
	public string saveInventoryString {
		get {
            string result = string.Empty;

            for (int i = 0; i < m_quickSelectSlots.Length; i++) {
                if (m_quickSelectSlots[i].item != null) {
                    result += (100 + i) + "|" + m_quickSelectSlots[i].item.MakeItemPacket() + ";";
                }
            }
            for (int i = 0; i < m_backpackSlots.Length; i++) {
				if (m_backpackSlots[i].item != null) {
					result += i + "|" + m_backpackSlots[i].item.MakeItemPacket() + ";";
				}
			}
			return result;
		}
	}

	/// <summary>
	/// Uses the same id scheme as saveInventoryString, with ids starting at 100, so these packets
	/// land in quick-select slots when parsed. Each packet is written through its string
	/// conversion, and empty packets are skipped.
	/// </summary>
	string permanentLoadOutString {
		get {
			string result = string.Empty;
			for (int i=0; i < permanentEquippedItems.Length; i++) {
				if (!permanentEquippedItems[i].isEmpty) {
					result += (100 + i) + "|" + permanentEquippedItems[i] + ";";
				}
			}
			return result;
		}
	}

	// Use this for initialization
	void Awake() {
		// Only the owning client's copy collects slots and registers the static instances. Remote
		// copies disable themselves, which stops their Update loop.
		if (GetComponentInParent<PhotonView>().isMine) {
			Me = this;
            BuildTreePanel.Me = buildTreePanel;
            m_backpackSlots = backpack.GetComponentsInChildren<InventoryItemSlot>(true);
            m_quickSelectSlots = quickSelect.GetComponentsInChildren<InventoryItemSlot>(true);
        }
		else {
			enabled = false;
		}
	}

	void Start() {
		if (GetComponentInParent<PhotonView>().isMine) {
            // The snapshot taken here becomes the baseline for change detection, so the first save
            // only happens after the live profile diverges from it.
            lastSavedProfile = new AvatarProfile(UserStats.PlayerAvatar.profile);
            m_nextCheckForSaveTime = Time.time + profileSaveRate;
            // The player starts with nothing equipped, matching the hidden HUD cursor.
            m_currentEquippedItem = 0;
            HideHUDEquipCursor();
			InitializeInventory();
		}
        if (Messenger.use != null) {
            Messenger.use.Listen("gameplay", this);
        }
	}
	
	void _DeathCrawl() {
		print("_DeathCrawl");
		// Disabling the component stops Update, which ends both periodic profile saves and debug
		// input.
		enabled = false;
	}
	
	void Update() {
        // While chat is open every key belongs to chat, so save checks and debug keys are both
        // skipped for that frame.
        if (ChatPanel.IsChatActive) {
            return;
        }

        if (Time.time > m_nextCheckForSaveTime) {
            UpdateProfileOnChange();
        }

        // Debug keys need the cheat flag and Right Shift held down.
        if (God.Cheat && Input.GetKey(KeyCode.RightShift)) {
            DebugInput();
        }
	}

	/// <summary>
	/// Letter keys add 5 of a material, or 1 bandage or medkit. Holding Slash with a letter spawns
	/// the material as a pickup instead. Because the letter checks come first in the chain, Slash,
	/// Period and Comma with digit keys only run when no letter key was pressed, and those branches
	/// add tools, chemicals, materials or food straight to the inventory.
	/// </summary>
	void DebugInput() {
		const int amount = 5;

		if (Input.GetKeyDown(KeyCode.A)) {
			DebugSpawn("Iron", amount, Input.GetKey(KeyCode.Slash));
		}
		else if (Input.GetKeyDown(KeyCode.S)) {
			DebugSpawn("Lead", amount, Input.GetKey(KeyCode.Slash));
		}
		else if (Input.GetKeyDown(KeyCode.D)) {
			DebugSpawn("Aluminum", amount, Input.GetKey(KeyCode.Slash));
		}
		else if (Input.GetKeyDown(KeyCode.F)) {
			DebugSpawn("Copper", amount, Input.GetKey(KeyCode.Slash));
		}
		else if (Input.GetKeyDown(KeyCode.G)) {
			DebugSpawn("Gold", amount, Input.GetKey(KeyCode.Slash));
		}
		else if (Input.GetKeyDown(KeyCode.H)) {
			DebugSpawn("Magnesium", amount, Input.GetKey(KeyCode.Slash));
		}
		else if (Input.GetKeyDown(KeyCode.J)) {
			DebugSpawn("Lithium", amount, Input.GetKey(KeyCode.Slash));
		}
		else if (Input.GetKeyDown(KeyCode.K)) {
			DebugSpawn("Titanium", amount, Input.GetKey(KeyCode.Slash));
		}
		else if (Input.GetKeyDown(KeyCode.L)) {
			DebugSpawn("Diamond", amount, Input.GetKey(KeyCode.Slash));
		}
		else if (Input.GetKeyDown(KeyCode.Z)) {
			DebugSpawn("Azurnium", amount, Input.GetKey(KeyCode.Slash));
		}
		else if (Input.GetKeyDown(KeyCode.X)) {
			DebugSpawn("Carbon", amount, Input.GetKey(KeyCode.Slash));
		}
		else if (Input.GetKeyDown(KeyCode.C)) {
			DebugSpawn("Plutonium", amount, Input.GetKey(KeyCode.Slash));
		}
		else if (Input.GetKeyDown(KeyCode.V)) {
			DebugSpawn("Nitrogen", amount, Input.GetKey(KeyCode.Slash));
		}
		else if (Input.GetKeyDown(KeyCode.B)) {
			DebugSpawn("Hydrogen", amount, Input.GetKey(KeyCode.Slash));
		}
		else if (Input.GetKeyDown(KeyCode.N)) {
			DebugSpawn("Oxygen", amount, Input.GetKey(KeyCode.Slash));
		}
		else if (Input.GetKeyDown(KeyCode.M)) {
			DebugSpawn("Flourine", amount, Input.GetKey(KeyCode.Slash));
		}
		else if (Input.GetKeyDown(KeyCode.Q)) {
			DebugSpawn("Chlorine", amount, Input.GetKey(KeyCode.Slash));
		}
        else if (Input.GetKeyDown(KeyCode.W)) {
            DebugSpawn("Bandages", 1, Input.GetKey(KeyCode.Slash));
        }
        else if (Input.GetKeyDown(KeyCode.E)) {
            DebugSpawn("Medkit", 1, Input.GetKey(KeyCode.Slash));
        }
        else if (Input.GetKey(KeyCode.Slash)) {
            if (Input.GetKeyDown(KeyCode.Alpha1)) {
                AddInventory("RepairTool", 1);
            }
            else if (Input.GetKeyDown(KeyCode.Alpha2)) {
                AddInventory("Pistol", 0);
            }
            else if (Input.GetKeyDown(KeyCode.Alpha3)) {
                AddInventory("AssaultRifle", 0);
            }
            else if (Input.GetKeyDown(KeyCode.Alpha4)) {
                AddInventory("HeavyAssaultRifle", 0);
            }
            else if (Input.GetKeyDown(KeyCode.Alpha5)) {
                AddInventory("SniperRifle", 0);
            }
            else if (Input.GetKeyDown(KeyCode.Alpha6)) {
                AddInventory("Chisel", 1);
            }
            else if (Input.GetKeyDown(KeyCode.Alpha7)) {
                AddInventory("Shovel", 1);
            }
            else if (Input.GetKeyDown(KeyCode.Alpha8)) {
                AddInventory("GlassContainer", 0);
            }
            else if (Input.GetKeyDown(KeyCode.Alpha9)) {
                AddInventory("Ladder", 1);
            }
            else if (Input.GetKeyDown(KeyCode.Alpha0)) {
                AddInventory("Map", 1);
            }
            else if (Input.GetKeyDown(KeyCode.Minus)) {
                AddInventory("Wire", 1);
            }
            else if (Input.GetKeyDown(KeyCode.Equals)) {
                AddInventory("CircuitBoard", 1);
            }
            else if (Input.GetKeyDown(KeyCode.Backspace)) {
                AddInventory("Battery", 1);
            }
            else if (Input.GetKeyDown(KeyCode.LeftBracket)) {
                AddInventory("InflatableDomeKit", 1);
            }
        }
        else if (Input.GetKey(KeyCode.Period)) {
            if (Input.GetKeyDown(KeyCode.Alpha1)) {
                AddInventory("Water", 1);
            }
            else if (Input.GetKeyDown(KeyCode.Alpha2)) {
                AddInventory("Rubber", amount);
            }
            else if (Input.GetKeyDown(KeyCode.Alpha3)) {
                AddInventory("Plastic", amount);
            }
            else if (Input.GetKeyDown(KeyCode.Alpha4)) {
                AddInventory("Phencyclidine", amount);
            }
            else if (Input.GetKeyDown(KeyCode.Alpha5)) {
                AddInventory("PCX", amount);
            }
            else if (Input.GetKeyDown(KeyCode.Alpha6)) {
                AddInventory("Flourescence", amount);
            }
            else if (Input.GetKeyDown(KeyCode.Alpha7)) {
                AddInventory("Hydrazine", amount);
            }
            else if (Input.GetKeyDown(KeyCode.Alpha8)) {
                AddInventory("HydrochloricAcid", amount);
            }
        }
        else if (Input.GetKey(KeyCode.Comma)) {
            if (Input.GetKeyDown(KeyCode.Alpha1)) {
                AddInventory("Steel", amount);
            }
            else if (Input.GetKeyDown(KeyCode.Alpha2)) {
                AddInventory("Glass", amount);
            }
            else if (Input.GetKeyDown(KeyCode.Alpha3)) {
                AddInventory("Barrel", 0);
            }
            else if (Input.GetKeyDown(KeyCode.Alpha4)) {
                AddInventory("Apple", amount);
            }
            else if (Input.GetKeyDown(KeyCode.Alpha5)) {
                AddInventory("Potato", amount);
            }
            else if (Input.GetKeyDown(KeyCode.Alpha6)) {
                AddInventory("Carrot", amount);
            }
            else if (Input.GetKeyDown(KeyCode.Alpha7)) {
                AddInventory("Berry", amount);
            }
        }
	}

	/// <summary>
	/// asPickup places the items in the world in front of the player rather than putting them into
	/// the backpack.
	/// </summary>
	void DebugSpawn(string type, int amount, bool asPickup) {
		if (asPickup) {
			SpawnPickup(type, amount);
		}
		else {
			AddInventory(type, amount);
		}
	}
	
	/// <summary>
	/// Has three entry paths. At the crash site, slots get their ids and the quick-select slots are
	/// filled from permanentEquippedItems and then intitialEquippedItems: with 2 permanent and 3
	/// initial packets, slots 0–1 take the permanent ones, slots 2–4 take initial[0..2] and later
	/// slots stay empty. On the in-pod path this method assigns nothing and sets no ids. Otherwise
	/// the saved profile string is parsed, or the permanent loadout when no string was saved.
	/// </summary>
	void InitializeInventory() {
        if (God.Me.enterAtCrashSite) {
            for (int i=0; i < m_backpackSlots.Length; i++) {
                m_backpackSlots[i].id = i;
            }
            for (int i=0; i < m_quickSelectSlots.Length; i++) {
                m_quickSelectSlots[i].id = 100 + i;
                if (i < permanentEquippedItems.Length) {
                    if (!permanentEquippedItems[i].isEmpty) {
                        AssignItemToSlot(permanentEquippedItems[i], m_quickSelectSlots[i], false);
                    }
                }
                else if (i < permanentEquippedItems.Length + intitialEquippedItems.Length) {
                    if (!intitialEquippedItems[i - permanentEquippedItems.Length].isEmpty) {
                        AssignItemToSlot(intitialEquippedItems[i - permanentEquippedItems.Length], m_quickSelectSlots[i], false);
                    }
                }
            }
        }
        else if (!God.Me.enterInPod) {
            string[] invString = null;
            if (UserStats.PlayerAvatar.profile.inventory != null && !string.IsNullOrEmpty(UserStats.PlayerAvatar.profile.inventory)) {
                invString = UserStats.PlayerAvatar.profile.inventory.Split(';');
            }
            else {
                invString = permanentLoadOutString.Split(';');
            }

            // Keyed by slot id. Dictionary.Add throws if the same id appears twice in the string.
            Dictionary<int, ItemPacket> packets = new Dictionary<int, ItemPacket>();
            if (invString != null) {
                for (int i = 0; i < invString.Length; i++) {
                    if (string.IsNullOrEmpty(invString[i])) {
                        continue;
                    }
                    // For an entry such as 3|Iron|5, the id is 3 and the amount is 5, durability
                    // defaults to 1 and the storage type defaults to empty. int.Parse and
                    // float.Parse throw on malformed text, and float.Parse follows the current
                    // culture's decimal separator.
                    string[] temporary = invString[i].Split('|');
                    int id = int.Parse(temporary[0]);
                    string type = temporary[1];
                    int amount = int.Parse(temporary[2]);
                    float durability = temporary.Length > 3 ? float.Parse(temporary[3]) : 1;
                    string storageType = temporary.Length > 4 ? temporary[4] : string.Empty;
                    if (!string.IsNullOrEmpty(type)) {
                        packets.Add(id, new ItemPacket(type, amount, durability, storageType));
                    }
                }
            }

            // Ids are assigned here so each slot can later report its position through SaveSlot.
            // Packets whose id matches no slot are ignored.
            for (int i = 0; i < m_backpackSlots.Length; i++) {
                m_backpackSlots[i].id = i;
                if (packets.ContainsKey(i)) {
                    AssignItemToSlot(new ItemPacket(packets[i]), m_backpackSlots[i], false);
                }
            }
            for (int i = 0; i < m_quickSelectSlots.Length; i++) {
                m_quickSelectSlots[i].id = 100 + i;
                if (packets.ContainsKey(100 + i)) {
                    AssignItemToSlot(new ItemPacket(packets[100 + i]), m_quickSelectSlots[i], false);
                }
            }
        }
		// Runs on all three paths, so the weight label is filled in even when the inventory starts
		// empty.
		UpdateInventoryWeight();
	}

    /// <summary>
    /// Replaces any pending callback and pushes the next periodic check 30 seconds out. It saves
    /// only when the live profile differs from the snapshot, and otherwise calls the callback
    /// straight away. In the colony-defence game mode SaveAvatarProfile does nothing, so the
    /// callback is not called on that path.
    /// </summary>
    public void UpdateProfileOnChange(OnCompleteSaveAvatarProfile callback = null) {
        onCompleteSaveAvatarProfile = callback;
        m_nextCheckForSaveTime = Time.time + 30f;
        if (!UserStats.PlayerAvatar.profile.Equals(lastSavedProfile)) {
            SaveAvatarProfile();
        }
        else if (onCompleteSaveAvatarProfile != null) {
            onCompleteSaveAvatarProfile();
        }
    }

    /// <summary>
    /// Lets the profile's OnDeath clear what it holds, then persists that state immediately instead
    /// of waiting for the periodic check.
    /// </summary>
    void RemoveSavedInventory() {
        UserStats.PlayerAvatar.profile.OnDeath();
        UpdateProfileOnChange();
    }

	/// <summary>
	/// Only updates the in-memory profile string and the weight. Persisting happens later through
	/// UpdateProfileOnChange. Scavenge missions re-check their materials before the string is
	/// rebuilt.
	/// </summary>
	void SaveInventory() {
        if (MissionSystem.Me != null && MissionSystem.Me.isActive && MissionSystem.Me.isCurrentMissionScavenge) {
            MissionSystem.Me.TestScavengedMaterials();
        }

        UserStats.PlayerAvatar.profile.inventory = saveInventoryString;

        UpdateInventoryWeight();
    }

    /// <summary>
    /// In quick-level-test mode the current profile is marked as saved without being written
    /// anywhere, and the callback still runs.
    /// </summary>
    public void SaveAvatarProfile() {
        if (God.Me.quickLevelTest) {
            lastSavedProfile = new AvatarProfile(UserStats.PlayerAvatar.profile);
            if (onCompleteSaveAvatarProfile != null) {
                onCompleteSaveAvatarProfile();
            }
            return;
        }

        switch (MainMenu.CurrentGameMode) {
            case GameMode.ONLINE_CAMPAIGN:
                // Started by name, so the string form of StopCoroutine can stop it.
                StartCoroutine("SaveAvatarProfileToDatabase");
                break;
            case GameMode.ONLINE_COLONYDEFENSE:
                break;
            case GameMode.LOCAL_SINGLEPLAYER:
                // The local write is synchronous, so the snapshot and callback can follow
                // immediately.
                LocalSaveLoadUtility.SaveLocalPlayer(UserStats.Name, UserStats.PlayerAvatar.localAvatarString);
                lastSavedProfile = new AvatarProfile(UserStats.PlayerAvatar.profile);
                Debug.Log("Saving Avatar Profile");
                if (onCompleteSaveAvatarProfile != null) {
                    onCompleteSaveAvatarProfile();
                }
                break;
            case GameMode.ONLINE_PRIVATEUNIVERSE:
                StartCoroutine("SaveAvatarProfileToDatabase");
                break;
        }
    }

    IEnumerator SaveAvatarProfileToDatabase() {
        // A GET request whose query string holds the avatar ID plus text built by the profile's
        // GeneratePostString from the current profile and lastSavedProfile.
        string url = Config.PHP.PostAvatarProfileUpdate + "?ID=" + UserStats.AvatarID + UserStats.PlayerAvatar.profile.GeneratePostString(lastSavedProfile, false);
        // The snapshot advances only after the request succeeds, so a failed request is retried by
        // the periodic check.
        AvatarProfile sentProfile = new AvatarProfile(UserStats.PlayerAvatar.profile);
        print(url);
        Debug.Log("Saving Avatar Profile");
        WWW info_get = new WWW(url);
        // Suspends the coroutine until the request finishes. On error, lastSavedProfile stays
        // unchanged, so the next check sees a difference again.
        yield return info_get;
        if (!string.IsNullOrEmpty(info_get.error)) {
            Debug.Log("There was an error: " + info_get.error);
        }
        else {
            Debug.Log(info_get.text);
            lastSavedProfile = sentProfile;
        }

        // The callback runs after both success and failure.
        if (onCompleteSaveAvatarProfile != null) {
            onCompleteSaveAvatarProfile();
        }
    }

	/// <summary>
	/// Negative ids are ignored. Any other id rewrites the whole inventory string, not just that
	/// one slot.
	/// </summary>
	public void SaveSlot(int slotID) {
		if (slotID < 0) {
			return;
		}
		SaveInventory();
	}

	/// <summary>
	/// The label shows, for example, 12.5 kg of 25 as "12.50 / 25.00 kgs" followed on a new line by
	/// "50.0% Weight Capacity".
	/// </summary>
	void UpdateInventoryWeight() {
		m_currentBackpackWeight = 0f;
		foreach (InventoryItemSlot slot in m_backpackSlots) {
			if (slot.item != null) {
				m_currentBackpackWeight += slot.item.info.totalWeight;
			}
		}
		foreach (InventoryItemSlot slot in m_quickSelectSlots) {
			if (slot.item != null) {
				m_currentBackpackWeight += slot.item.info.totalWeight;
			}
		}
        if (backpackCurrentWeightText != null) {
            backpackCurrentWeightText.text = OsirisNewDawnCore.Concat(m_currentBackpackWeight.ToString("F2"), " / ", maxBackpackWeight.ToString("F2"), " kgs\n", (currentWeightCapacity * 100).ToString("F1"), "% Weight Capacity");
        }
    }

	/// <summary>
	/// Prefers the first backpack stack of this type that still has room, then the first empty
	/// backpack slot. It returns null when neither exists, and quick-select slots are never
	/// considered.
	/// </summary>
	InventoryItemSlot GetAvailableInventorySlot(string type) {
		for (int i=0; i < m_backpackSlots.Length; i++) {
			if (m_backpackSlots[i].item != null) {
				if (m_backpackSlots[i].item.HasRoom(type)) {
					return m_backpackSlots[i];
				}
			}
		}
		return nextEmptyBackpackSlot;
	}
	
	/// <summary>
	/// Each of these three handlers shows exactly one container. Only the crafting-table handler
	/// sets isInteractingWithCraftingTable to true.
	/// </summary>
	public void OnActivatePersonalInventory() {
		playerContainer.SetActive(true);
		externalInventoryContainer.gameObject.SetActive(false);
		externalCraftingContainer.gameObject.SetActive(false);
        isInteractingWithCraftingTable = false;
	}
	
	public void OnActivateExternalInventory() {
		playerContainer.SetActive(false);
		// Uses the inventory stored earlier by ActivateExternalInventory.
		externalInventoryContainer.Activate(m_currentObjectInventory);
		externalCraftingContainer.gameObject.SetActive(false);
        isInteractingWithCraftingTable = false;
    }

	public void OnActivateExternalCraftingTable() {
		playerContainer.SetActive(false);
		externalInventoryContainer.gameObject.SetActive(false);
		externalCraftingContainer.Activate(m_currentCraftingTable);
        isInteractingWithCraftingTable = true;
    }
	
	/// <summary>
	/// In cursor mode, selection starts on the first backpack slot (so at least one must exist) and
	/// the mouse is locked and hidden. Otherwise the mouse is freed for pointer use.
	/// </summary>
	public void OnActivatePanel() {
		inventoryCursor.active = m_startWithCursorActive;
		if (m_startWithCursorActive) {
			EventSystem.current.SetSelectedGameObject(m_backpackSlots[0].gameObject);
			inventoryCursor.UpdateCursor(EventSystem.current.currentSelectedGameObject);
			Cursor.lockState = CursorLockMode.Locked;
			Cursor.visible = false;
		}
		else {
			Cursor.lockState = CursorLockMode.None;
			Cursor.visible = true;
		}
	}

	public void OnDeactivatePanel() {
		// Turning the cursor off returns any carried item to its parent before selection is
		// cleared.
		inventoryCursor.active = false;
		EventSystem.current.SetSelectedGameObject(null);
	}
	
	/// <summary>
	/// Stores the target and cursor mode, then asks the GUI to bring the panel in.
	/// OnActivateExternalInventory and OnActivatePanel read these values later.
	/// </summary>
	public void ActivateExternalInventory(ObjectInventory inventory, bool startWithCursorActive = false) {
		m_startWithCursorActive = startWithCursorActive;
		m_currentObjectInventory = inventory;
		PlayerGUI.Me.BringInExternalInventory();
	}

	public void ActivateExternalCraftingTable(CraftingTable craftingTable, bool startWithCursorActive = false) {
		m_startWithCursorActive = startWithCursorActive;
		m_currentCraftingTable = craftingTable;
		PlayerGUI.Me.BringInExternalCraftingTable();
	}
	
	public void ActivateCursor() {
		inventoryCursor.active = true;
		EventSystem.current.SetSelectedGameObject(m_backpackSlots[0].gameObject);
		inventoryCursor.UpdateCursor(EventSystem.current.currentSelectedGameObject);
	}

	public void DeactivateCursor() {
		if (inventoryCursor.active) {
			inventoryCursor.active = false;
		}
	}

	/// <summary>
	/// A null info or an occupied slot leaves the slot unchanged, and an occupied slot also shows a
	/// popup. The new item is created at the origin and handed to the slot, with saveAfterAssign
	/// passed on to the slot's AssignItem.
	/// </summary>
	public void AssignItemToSlot(ItemInfo info, InventoryItemSlot inventorySlot, bool saveAfterAssign) {
		if (info == null) {
			return;
		}
        if (inventorySlot.item != null) {
            PlayerGUI.Me.SpawnPopupMessage("Cannot assign to occupied slot");
            return;
        }
		
		InventoryItem newInventoryItem = Instantiate(inventoryItemPrefab, Vector3.zero, Quaternion.identity) as InventoryItem;
		
		newInventoryItem.SetInfo(info);
		
		inventorySlot.AssignItem(newInventoryItem, saveAfterAssign);
	}
	
	public void AssignItemToSlot(ItemPacket itemPkt, InventoryItemSlot inventorySlot, bool saveAfterAssign) {
		AssignItemToSlot(itemPkt.type, inventorySlot, saveAfterAssign, itemPkt.amount, itemPkt.durability, itemPkt.storageType);
	}

	/// <summary>
	/// An empty type is ignored. An unknown type logs an error and assigns nothing. Otherwise the
	/// item's amount, durability and storage type are set before the slot receives it.
	/// </summary>
	public void AssignItemToSlot(string type, InventoryItemSlot inventorySlot, bool saveAfterAssign, int amount, float durability, string storageType) {
		if (string.IsNullOrEmpty(type)) {
			return;
		}
        if (inventorySlot.item != null) {
            PlayerGUI.Me.SpawnPopupMessage("Cannot assign to occupied slot", FXManager.Me.invalidColor);
            return;
        }
		
		ItemInfo info = Item.Get(type);
		if (info == null) {
            Debug.LogError("The item type " + type + " failed to load");
			return;
		}
		info.Set(amount, durability, storageType);

        InventoryItem newInventoryItem = Instantiate(inventoryItemPrefab, Vector3.zero, Quaternion.identity) as InventoryItem;
		
		newInventoryItem.SetInfo(info);
		inventorySlot.AssignItem(newInventoryItem, saveAfterAssign);
	}
	
	/// <summary>
	/// Only the first empty quick-select slot is tried. If that slot is not interactable, the equip
	/// fails even when a later slot is free.
	/// </summary>
	public void EquipInventoryItem(InventoryItem item, bool showErrorMsg = true) {
        InventoryItemSlot nextSpot = nextEmptyQuickSelectSlot;
        if (nextSpot == null || !nextSpot.interactable) {
            if (showErrorMsg) {
                PlayerGUI.Me.SpawnPopupMessage("No empty equip slots available", FXManager.Me.invalidColor);
            }
        }
        else {
            nextSpot.DropItemIntoSlot(item);
        }
    }
	
	/// <summary>
	/// Moves the item into the first empty backpack slot. When none exists, it only optionally
	/// shows a message.
	/// </summary>
	public void UnequipInventoryItem(InventoryItem item, bool showErrorMsg = true) {
        InventoryItemSlot nextSpot = nextEmptyBackpackSlot;
        if (nextSpot == null) {
            if (showErrorMsg) {
                PlayerGUI.Me.SpawnPopupMessage("No empty backpack slots available", FXManager.Me.invalidColor);
            }
        }
        else {
            nextSpot.DropItemIntoSlot(item);
        }
    }

	/// <summary>
	/// The new stack gets half the count, rounded down, and the original keeps the rest. A stack of
	/// 7 becomes 3 in the next empty backpack slot and 4 left behind. Nothing changes when the
	/// backpack has no empty slot.
	/// </summary>
	public void SplitInventoryItem(InventoryItem item, bool showErrorMsg = true) {
		InventoryItemSlot nextSpot = nextEmptyBackpackSlot;
		if (nextSpot == null) {
			if (showErrorMsg) {
				PlayerGUI.Me.SpawnPopupMessage("No empty backpack slots available", FXManager.Me.invalidColor);
			}
			return;
		}

		int amount = item.count / 2;
		AssignItemToSlot(item.info.type, nextSpot, false, amount, item.durability, item.storageType);
		item.RemoveItems(amount);
    }
	
	public void StoreInventoryItem(InventoryItem item, bool showErrorMsg = true) {
        // The target container depends on which external panel was last opened.
        InventoryItemSlot nextSpot = isInteractingWithCraftingTable ? externalCraftingContainer.nextEmptySlot : externalInventoryContainer.nextEmptySlot;
        if (nextSpot == null) {
            if (showErrorMsg) {
                PlayerGUI.Me.SpawnPopupMessage("No empty storage slots available", FXManager.Me.invalidColor);
            }
        }
        else {
            nextSpot.DropItemIntoSlot(item);
        }
    }
	
	/// <summary>
	/// Moves every non-permanent item into the given container, sized to the player's total slot
	/// count. The player's saved inventory is then cleared and persisted.
	/// </summary>
	public void TransferInventory(ObjectInventory objectInventory) {
		objectInventory.objectName = "Dead Astronaut";
		objectInventory.capacity = m_backpackSlots.Length + m_quickSelectSlots.Length;
		objectInventory.SetInventory(GetAllInventoryString());
		RemoveSavedInventory();
	}
	
	/// <summary>
	/// Renumbers entries from 0 without gaps, quick-select items first, and leaves out permanent
	/// items. A quick-select item plus backpack items in slots 0 and 4 become ids 0, 1 and 2.
	/// </summary>
	string GetAllInventoryString() {
		string all = string.Empty;
		int counter = 0;
        for (int i = 0; i < m_quickSelectSlots.Length; i++) {
            if (m_quickSelectSlots[i].item != null && !m_quickSelectSlots[i].item.isPermanent) {
                all += counter++ + "|" + m_quickSelectSlots[i].item.MakeItemPacket() + ";";
            }
        }
        for (int i = 0; i < m_backpackSlots.Length; i++) {
			if (m_backpackSlots[i].item != null && !m_backpackSlots[i].item.isPermanent) {
				all += counter++ + "|" + m_backpackSlots[i].item.MakeItemPacket() + ";";
			}
		}
		return all;
	}
	
	/// <summary>
	/// The item is created with full durability and no storage type. A count of zero or less
	/// returns false without a message.
	/// </summary>
	public bool AddInventory(string type, int amount, bool showPopupMsg = true) {
        ItemInfo info = Item.Get(type);
        if (info == null) {
            Debug.LogError("The item type " + type + " failed to load");
            return false;
        }
		info.Set(amount, 1f, string.Empty);
        if (info.count <= 0) {
            return false;
        }
		return AddInventory(info, showPopupMsg);
	}

	/// <summary>
	/// Fills existing stacks with room first, then empty backpack slots, until nothing is left or
	/// no slot fits. AddItems returns the amount that did not fit. For 12 items with one stack
	/// holding room for 5, 7 remain and go to the next slot found. The passed-in info is changed,
	/// and its count ends as the leftover.
	/// </summary>
	public bool AddInventory(ItemInfo info, bool showPopupMsg = true) {
		int amount = info.count;
		InventoryItemSlot slotToAdd = GetAvailableInventorySlot(info.type);
		while (slotToAdd != null) {
			if (slotToAdd.item == null) {
				InventoryItem newInventoryItem = Instantiate(inventoryItemPrefab, Vector3.zero, Quaternion.identity) as InventoryItem;
				newInventoryItem.SetInfo(info);
				// An empty slot takes the whole remainder, so the count drops to zero and the loop
				// ends.
				info.count = 0;
                slotToAdd.AssignItem(newInventoryItem, false);
            }
			else {
				info.count = slotToAdd.item.AddItems(info.count, false);
			}
			if (info.count <= 0) {
				break;
			}
			slotToAdd = GetAvailableInventorySlot(info.type);
		}

		// amountPlaced is how many were actually placed. A partial fit still counts as success, and the
		// part that did not fit is dropped without a message.
		int amountPlaced = amount - info.count;
		if (amountPlaced <= 0) {
			if (showPopupMsg) {
                PlayerGUI.Me.SpawnPopupMessage("No room for " + info.displayName, FXManager.Me.invalidColor);
			}
			return false;
		}
		else {
			if (showPopupMsg) {
                PlayerGUI.Me.SpawnPopupMessage("Added +" + amountPlaced + " " + info.displayName + " to backpack");
            }
            // The inventory string is rewritten only when something was placed.
            SaveInventory();
            return true;
		}
	}
	
	/// <summary>
	/// Networked spawn at a random rotation. SpawnLocalPickup below makes the same call through
	/// God.Me.SpawnNewLocalItem.
	/// </summary>
	public void SpawnPickup(Vector3 position, ItemPair item, bool runLocalPhysics = false) {
		Quaternion facing = UnityEngine.Random.rotation;
        God.Me.SpawnNewItem(item.type, position, facing, item.amount, 1, string.Empty, true, runLocalPhysics);
	}

    public void SpawnLocalPickup(Vector3 position, ItemPair item, bool runLocalPhysics = false) {
        Quaternion facing = UnityEngine.Random.rotation;
        God.Me.SpawnNewLocalItem(item.type, position, facing, item.amount, 1, string.Empty, true, runLocalPhysics);
    }

	/// <summary>
	/// Places the pickup 2 units ahead on the horizontal plane and 1.5 units up. If the player
	/// looks straight up or down, the flattened vector normalizes to zero and the pickup appears
	/// 1.5 units above the player.
	/// </summary>
	public void SpawnPickup(string type, int amount) {
		Vector3 position = Player.Transform.forward;
		position.y = 0f;
		position.Normalize();

		position *= 2f;
		position += Player.Transform.position + Player.Transform.up * 1.5f;

		Quaternion facing = Player.Transform.rotation;

		God.Me.SpawnNewItem(type, position, facing, amount, 1, string.Empty, false, false);
	}
	
	/// <summary>
	/// Counts only the backpack, so matching items in quick-select slots are not included.
	/// </summary>
	public int GetInventoryItemCount(string type) {
		if (string.IsNullOrEmpty(type)) {
			return 0;
		}
		int result = 0;
		InventoryItem invItem = null;
		for (int i=0; i < m_backpackSlots.Length; i++) {
			invItem = m_backpackSlots[i].item;
			if (invItem != null && invItem.info.type == type) {
				result += invItem.count;
			}
		}
		return result;
	}
	
	/// <summary>
	/// Relies on RemoveAvailableResources lowering each amount as it is taken. The cost is met once
	/// every amount is at or below zero.
	/// </summary>
	bool HasSatisfiedBuildCost(ItemPair[] buildCost) {
		for (int i=0; i < buildCost.Length; i++) {
			if (buildCost[i].amount > 0) {
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Returns what the first backpack slot yields for the type and saves, since that slot may have
	/// given up its item. An empty type returns null with no popup, while a miss shows errorMsg.
	/// </summary>
	public ItemInfo GetItemFromInventory(string type, string errorMsg) {
		if (string.IsNullOrEmpty(type)) {
			return null;
		}
		ItemInfo itemInfo = null;
		for (int i=0; i < m_backpackSlots.Length; i++) {
			itemInfo = m_backpackSlots[i].GetItem(type);
			if (itemInfo != null) {
				SaveInventory();
				return itemInfo;
			}
		}
		PlayerGUI.Me.SpawnPopupMessage(errorMsg, FXManager.Me.invalidColor);
		return null;
	}

    /// <summary>
    /// The check and the removal both use only the backpack. Each slot's RemoveItems returns what
    /// is still owed: needing 8 with 5 in slot 0 and 10 in slot 1 leaves 3 after slot 0 and 0 after
    /// slot 1. The popup shows the originally requested amount, because it is built before the
    /// loop.
    /// </summary>
    public bool RemoveFromInventory(string type, int amount, bool showPopupMsg = true, bool showErrorMsg = false, string errorMsg = "Not enough minerals") {
        if (GetInventoryItemCount(type) < amount) {
            if (showErrorMsg) {
                PlayerGUI.Me.SpawnPopupMessage(errorMsg, FXManager.Me.invalidColor);
            }
            return false;
        }
		string result = "-" + amount + " " + ItemInterface.GetDisplayName(type);
		for (int i=0; i < m_backpackSlots.Length; i++) {
			amount = m_backpackSlots[i].RemoveItems(type, amount);
			if (amount <= 0) {
				break;
			}
		}
        if (showPopupMsg) {
            PlayerGUI.Me.SpawnPopupMessage(result, FXManager.Me.invalidColor);
        }
        SaveInventory();
        return true;
    }

    /// <summary>
    /// The requirement check counts both slot groups, and removal then walks the backpack before
    /// the quick-select slots. The message is built from the requested amounts before anything is
    /// removed. Trimming the trailing ", " is possible because HasBuildRequirement has already
    /// rejected an empty cost. Both the inventory string and the full profile are saved right away.
    /// </summary>
    public bool RemoveBuildCostFromInventory(ItemPair[] buildCost, bool showPopupMsg = true, bool showErrorMsg = false, string errorMsg = "Not enough minerals") {
        if (!HasBuildRequirement(buildCost, showErrorMsg, errorMsg)) {
            return false;
        }
        bool satisfiesBuildCost = false;
		string result = string.Empty;
		foreach (ItemPair pair in buildCost) {
			result += "-" + pair.amount + " " + ItemInterface.GetDisplayName(pair.type) + ", ";
		}
		result = result.Substring(0, result.Length - 2);
		for (int i=0; i < m_backpackSlots.Length; i++) {
			if (satisfiesBuildCost) {
				break;
			}
			m_backpackSlots[i].RemoveAvailableResources(ref buildCost);
			satisfiesBuildCost = HasSatisfiedBuildCost(buildCost);
		}
		for (int i=0; i < m_quickSelectSlots.Length; i++) {
			if (satisfiesBuildCost) {
				break;
			}
			m_quickSelectSlots[i].RemoveAvailableResources(ref buildCost);
			satisfiesBuildCost = HasSatisfiedBuildCost(buildCost);
		}
        if (showPopupMsg) {
            PlayerGUI.Me.SpawnPopupMessage(result, FXManager.Me.invalidColor);
        }
        SaveInventory();
        UpdateProfileOnChange();
        return true;
    }

	/// <summary>
	/// Each pickup is raised by a random 0.5–2.5 units and offset by
	/// Utilities.Helpers.RandomOnUnitCircle() scaled by 1, so pickups are scattered rather than
	/// stacked.
	/// </summary>
	public void SpawnPickups(Vector3 position, ItemPair[] itemPairs) {
		foreach (ItemPair item in itemPairs) {
			SpawnPickup(position + (Vector3.up * UnityEngine.Random.Range(0.5f, 2.5f)) + (Utilities.Helpers.RandomOnUnitCircle() * 1.0f), item);
		}
	}

	/// <summary>
	/// A null or empty cost always shows its own popup and returns false, whatever showErrorMsg
	/// says. Otherwise each slot adds its matching quantities into resourcesToDisplay at the same
	/// index as the cost entry. Any entry below its required amount fails the check.
	/// </summary>
	public bool HasBuildRequirement(ItemPair[] buildCost, bool showErrorMsg = false, string errorMsg = "Not enough minerals") {
		if (buildCost == null || buildCost.Length <= 0) {
			PlayerGUI.Me.SpawnPopupMessage("There is no build cost for this object", FXManager.Me.invalidColor);
			return false;
		}
		int[] resourcesToDisplay = new int[buildCost.Length];
		for (int i=0; i < m_backpackSlots.Length; i++) {
			m_backpackSlots[i].AddFoundResources(buildCost, ref resourcesToDisplay);
		}
		for (int i=0; i < m_quickSelectSlots.Length; i++) {
			m_quickSelectSlots[i].AddFoundResources(buildCost, ref resourcesToDisplay);
		}
		for (int i=0; i < buildCost.Length; i++) {
			if (resourcesToDisplay[i] < buildCost[i].amount) {
                if (showErrorMsg) {
                    PlayerGUI.Me.SpawnPopupMessage(errorMsg, FXManager.Me.invalidColor);
                }
                return false;
			}
		}
		return true;
	}
	
	/// <summary>
	/// Same tally as HasBuildRequirement, returned per cost entry for display without any message.
	/// It returns null for an empty cost.
	/// </summary>
	public int[] GetBuildReport(ItemPair[] buildCost) {
		if (buildCost == null || buildCost.Length <= 0) {
			return null;
		}
		int[] resourcesToDisplay = new int[buildCost.Length];
		for (int i=0; i < m_backpackSlots.Length; i++) {
			m_backpackSlots[i].AddFoundResources(buildCost, ref resourcesToDisplay);
		}
		for (int i=0; i < m_quickSelectSlots.Length; i++) {
			m_quickSelectSlots[i].AddFoundResources(buildCost, ref resourcesToDisplay);
		}
		return resourcesToDisplay;
	}

    public void HideCurrentEquippedItem() {
        // Only the weapon controller switches to menu mode. m_currentEquippedItem is kept, so
        // ShowCurrentEquippedItem can bring the same item back.
        SwapToNewEquipItem(true);
    }

    public void ShowCurrentEquippedItem() {
		// If the equipped slot was emptied while hidden, for example by moving the item in the
		// menu, the index falls back to 0 before swapping.
		if (m_currentEquippedItem > 0 && m_quickSelectSlots[m_currentEquippedItem - 1].item == null) {
			m_currentEquippedItem = 0;
		}
		SwapToNewEquipItem(false);
	}

	/// <summary>
	/// Hiding switches the weapon controller to menu mode. Index 0 hides the HUD cursor and clears
	/// the weapon. Any other index moves the cursor and swaps to that slot's item, which callers
	/// must make sure exists.
	/// </summary>
	void SwapToNewEquipItem(bool switchToHideMode) {
		InventoryItem item = null;

        if (switchToHideMode) {
            PlayerWeaponController.Me.SwapWeaponToMenuMode();
        }
        else if (m_currentEquippedItem == 0) {
			HideHUDEquipCursor();
			PlayerWeaponController.Me.SwapToWeapon((ItemInfo)null);
		}
		else {
			MoveHUDEquipCursorTo(m_currentEquippedItem - 1);
			item = m_quickSelectSlots[m_currentEquippedItem - 1].item;
			PlayerWeaponController.Me.SwapToWeapon(item.info);
		}
	}

	void HideHUDEquipCursor() {
		hudEquipSlotCursor.gameObject.SetActive(false);
	}

	void MoveHUDEquipCursorTo(int idx, bool isHidden = false) {
		if (!hudEquipSlotCursor.gameObject.activeSelf) {
			hudEquipSlotCursor.gameObject.SetActive(true);
		}
		hudEquipSlotCursor.position = hudEquipSlots[idx].position;
		hudEquipSlotCursor.rotation = hudEquipSlots[idx].rotation;
        // Fades to 0.75 alpha when marking a hidden weapon, or to full alpha otherwise, over 0.15
        // seconds regardless of time scale.
        hudEquipSlotCursor.GetComponent<Image>().CrossFadeAlpha(isHidden ? 0.75f : 1.0f, 0.15f, true);
    }

	/// <summary>
	/// Steps forward through 0..N, wrapping around and skipping empty slots. 0 is always a valid
	/// stop. With 4 slots, starting at 1 with slots 2 and 3 empty, it lands on 4. If every other
	/// slot is empty it ends at 0, or stays put when already there.
	/// </summary>
	public void SwapDown() {
		int newEquippedItem = (m_currentEquippedItem + 1) % (m_quickSelectSlots.Length + 1);
		while (newEquippedItem != m_currentEquippedItem) {
			if (newEquippedItem == 0 || m_quickSelectSlots[newEquippedItem - 1].item != null) {
				break;
			}
			newEquippedItem = (newEquippedItem + 1) % (m_quickSelectSlots.Length + 1);
		}
		m_currentEquippedItem = newEquippedItem;
		SwapToNewEquipItem(false);
	}
	
	public void SwapUp() {
		// Moving up from 0 wraps to the last slot. The rest mirrors SwapDown.
		int newEquippedItem = (m_currentEquippedItem == 0) ? m_quickSelectSlots.Length : m_currentEquippedItem - 1;
		while (newEquippedItem != m_currentEquippedItem) {
			if (newEquippedItem == 0 || m_quickSelectSlots[newEquippedItem - 1].item != null) {
				break;
			}
			newEquippedItem = (newEquippedItem == 0) ? m_quickSelectSlots.Length : newEquippedItem - 1;
		}
		m_currentEquippedItem = newEquippedItem;
		SwapToNewEquipItem(false);
	}

	/// <summary>
	/// Slot 0 is always accepted, which unequips. Other slots are ignored if out of range, already
	/// equipped or empty.
	/// </summary>
	public void SwapToEquipSlot(int slot) {
		if (slot < 0 || slot > m_quickSelectSlots.Length) {
			return;
		}
		if (slot != 0) {
			if (slot == m_currentEquippedItem || m_quickSelectSlots[slot - 1].item == null) {
				return;
			}
		}
		m_currentEquippedItem = slot;
		SwapToNewEquipItem(false);
	}

    /// <summary>
    /// The first call puts the item away, remembers it and leaves the HUD cursor on its slot
    /// dimmed, re-showing the cursor after SwapToEquipSlot(0) hid it. The next call re-equips it
    /// and forgets it.
    /// </summary>
    public void ToggleEquippedWeapon() {
        if (m_currentEquippedItem > 0) {
            hiddenWeapon = m_currentEquippedItem;
            SwapToEquipSlot(0);
            MoveHUDEquipCursorTo(hiddenWeapon - 1, true);
        }
        else if (hiddenWeapon > 0) {
            SwapToEquipSlot(hiddenWeapon);
            hiddenWeapon = 0;
        }
    }
	
	public InventoryItem GetEquippedItem() {
		if (m_currentEquippedItem <= 0) {
			return null;
		}
		return m_quickSelectSlots[m_currentEquippedItem - 1].item;
	}
	
	/// <summary>
	/// Indexes with m_currentEquippedItem - 1, so something must be equipped. If using the item
	/// emptied its slot, the player falls back to nothing equipped.
	/// </summary>
	public void UseEquippedItem() {
		if (m_quickSelectSlots[m_currentEquippedItem - 1].item.info.hasPrimaryUseAction) {
			m_quickSelectSlots[m_currentEquippedItem - 1].item.PrimaryUse();
			m_quickSelectSlots[m_currentEquippedItem - 1].UpdateEquipSlave();
			if (m_quickSelectSlots[m_currentEquippedItem - 1].item == null) {
				m_currentEquippedItem = 0;
				SwapToNewEquipItem(false);
			}
		}
	}
	
	/// <summary>
	/// Returns the item's amount after storing, or 0 when nothing is equipped or the item is not
	/// storage.
	/// </summary>
	public int AddStorageToEquippedItem(string type, int amount) {
		if (m_currentEquippedItem <= 0) {
			return 0;
		}
		InventoryItem item = m_quickSelectSlots[m_currentEquippedItem - 1].item;
		if (item.isStorage) {
			item.AddStorage(type, amount);
			m_quickSelectSlots[m_currentEquippedItem - 1].UpdateEquipSlave();
			return item.info.amount;
		}
		return 0;
	}
	
	public int RemoveStorageFromEquippedItem(int amount) {
		if (m_currentEquippedItem <= 0) {
			return 0;
		}
		InventoryItem item = m_quickSelectSlots[m_currentEquippedItem - 1].item;
		if (item.isStorage) {
			item.RemoveStorage(amount);
			m_quickSelectSlots[m_currentEquippedItem - 1].UpdateEquipSlave();
			return item.info.amount;
		}
		return 0;
	}

    /// <summary>
    /// ammoDamage is 0 unless a weapon is equipped. The return value is the weapon's remaining
    /// amount after one round is removed.
    /// </summary>
    public int RemoveAmmo(out int ammoDamage) {
        ammoDamage = 0;
        if (m_currentEquippedItem <= 0) {
            return 0;
        }
        InventoryItem item = m_quickSelectSlots[m_currentEquippedItem - 1].item;
		if (item.isWeapon) {
			ammoDamage = item.weaponInfo.ammoDamage;
			item.RemoveAmmo();
			m_quickSelectSlots[m_currentEquippedItem - 1].UpdateEquipSlave();
			return item.info.amount;
		}
		return 0;
	}
	
	/// <summary>
	/// Returns empty when nothing is equipped or the item is not a weapon. GetInventoryItemCount
	/// turns that into 0 magazines.
	/// </summary>
	public string GetAmmoType() {
		if (m_currentEquippedItem <= 0) {
			return string.Empty;
		}
		InventoryItem item = m_quickSelectSlots[m_currentEquippedItem - 1].item;
		if (item.isWeapon) {
			return item.weaponInfo.ammoType;
		}
		return string.Empty;
	}
	
	public int NumMagazinesForCurrentWeapon() {
		return GetInventoryItemCount(GetAmmoType());
	}
	
	/// <summary>
	/// Takes one magazine from the backpack through GetItemFromInventory, which saves on success
	/// and shows "Out of Ammo" on failure. An empty ammo type returns null before that popup. The
	/// weapon's SetAmmo result is reported as the loaded ammo count.
	/// </summary>
	public bool ConsumeAmmoClip(out int ammo, out int remainingMagazines) {
		ItemInfo info = GetItemFromInventory(GetAmmoType(), "Out of Ammo");
		if (info != null) {
			ammo = m_quickSelectSlots[m_currentEquippedItem - 1].item.SetAmmo(info as AmmoInfo);
			m_quickSelectSlots[m_currentEquippedItem - 1].UpdateEquipSlave();
			remainingMagazines = NumMagazinesForCurrentWeapon();
			return true;
		}
		ammo = 0;
		remainingMagazines = 0;
		return false;
	}
	
	/// <summary>
	/// Only affects tools. When ConsumeDurability reports the tool worn out, the player is told and
	/// switched to nothing equipped. Otherwise the slot is refreshed through UpdateEquipSlave.
	/// </summary>
	public void ConsumeDurability() {
		if (m_currentEquippedItem <= 0) {
			return;
		}
		InventoryItem item = m_quickSelectSlots[m_currentEquippedItem - 1].item;
		if (item.isTool) {
			if (item.ConsumeDurability()) {
				PlayerGUI.Me.SpawnPopupMessage("Your " + item.info.displayName + " wore out", FXManager.Me.validColor);
				m_currentEquippedItem = 0;
				SwapToNewEquipItem(false);
			}
			else {
				m_quickSelectSlots[m_currentEquippedItem - 1].UpdateEquipSlave();
			}
		}
	}
}
