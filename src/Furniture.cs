/*
 * Placeable furniture that tracks health, colors and an energy draw, and saves itself either to a
 * local save or to a web endpoint, depending on the game mode. On Start it parents itself under
 * the world's furniture root, raycasts down to find a floor structure and asks it to connect an
 * interior trigger, then applies its colors. Health changes go to the master client: other clients
 * send SendHealthUpdate RPCs, and only the master runs UpdateHealth. UpdateHealth saves after
 * enough drift or at full health, and tears the object down at zero. Health is streamed to other
 * clients in OnPhotonSerializeView, and a receiver runs its own teardown when the streamed value
 * reaches zero.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;

using OsirisNewDawn.Core;

[RequireComponent(typeof(HighlightingSystem.Highlighter))]
[RequireComponent(typeof(PhotonView))]
public class Furniture : BuildableObject, IDamageable, ICustomizable, IHUDable, IInteractable
{
    /// <summary>
    /// Smallest change from m_savedHealth that makes UpdateHealth write a save. For example, with
    /// 100 saved, health 94 is a drift of 6 and does not save, while 93 is a drift of 7 and does.
    /// </summary>
    const int HEALTH_SAVE_THRESHOLD = 7;

    #region Settings
    /// <summary>
    /// Upper clamp for health in UpdateHealth, and the denominator of hudHealthAmount.
    /// </summary>
    public int maxHealth = 100;

    /// <summary>
    /// Current health, set by the network and database initializers and by serialized updates on
    /// non-master clients; reaching zero tears the object down.
    /// </summary>
    public int health = 100;

    /// <summary>
    /// Structure type names this furniture may be placed in; CanBuild(string) checks them, and
    /// structureRequirement joins them into readable text.
    /// </summary>
    [Header("Furniture Settings")]

    public string[] allowedStructures;

    /// <summary>
    /// Interior trigger types accepted by CanBuild; a null or empty array rejects every type.
    /// </summary>
    public InteriorBuildTrigger.InteriorBuildType[] allowedTriggerTypes;

    /// <summary>
    /// Energy drawn per second from the connected structure; zero or less makes doesRequireEnergy
    /// false, so Update does nothing.
    /// </summary>
    public float energyConsumptionRate;
    #endregion

    #region Misc
    /// <summary>
    /// Health at the last save or load; UpdateHealth measures drift against it to decide when to
    /// save again.
    /// </summary>
    private int m_savedHealth;
    #endregion

    #region NonTool Interact Behaviour
    /// <summary>
    /// Returned by interactableComponent outside tool mode; it is cast with as IInteractable, so a
    /// component that does not implement that interface yields null.
    /// </summary>
    [Header("NonTool Interaction")]

    public MonoBehaviour nonToolInteractBehaviour;
    #endregion

    #region Customization

    /// <summary>
    /// Color targets. ActivateInitColor only sets those whose isValid is true, while SetColor calls
    /// Set on the chosen one regardless.
    /// </summary>
    [Header("Customization")]

    public CustomizationSet primary;

    public CustomizationSet secondary;

    public CustomizationSet detail;

    /// <summary>
    /// Set when DestroyFurnitureObject starts; it blocks later damage, repairs and health updates,
    /// and stops serialized health from starting a second teardown.
    /// </summary>
    private bool m_isDead;
    #endregion



    /// <summary>
    /// Null until Start fetches it, which is why the HUD callbacks check it first.
    /// </summary>
    private HighlightingSystem.Highlighter m_highlighter;

    #region PROPERTIES
    // CUSTOMIZABLE
    public int primaryColor { get; set; }

    /// <summary>
    /// Palette indices rather than colors: ActivateInitColor resolves each against the faction
    /// through AvatarColors, and SetColor stores the id taken from the packet.
    /// </summary>
    public int secondaryColor { get; set; }

    public int detailColor { get; set; }

    /// <summary>
    /// Supplies the structure whose energy Update consumes; while it is null the furniture counts
    /// as unpowered.
    /// </summary>
    public InteriorBuildTrigger interiorBuildTrigger { get; set; }

    /// <summary>
    /// Only the master client reports a need, so energy is drawn only there; on other clients
    /// hasEnergyToFunction keeps its last value, false by default.
    /// </summary>
    public bool doesRequireEnergy { get { if (!PhotonNetwork.isMasterClient) return false; return energyConsumptionRate > 0; } }

    /// <summary>
    /// Result of the most recent ConsumeEnergy call in Update.
    /// </summary>
    public bool hasEnergyToFunction { get; private set; }

    /// <summary>
    /// Joins allowedStructures into text such as "Hab, Lab or Dome"; one entry gives just "Hab".
    /// Index 0 is read without a check, so the array needs at least one entry.
    /// </summary>
    public string structureRequirement
    {
        get
        {
            string s = this.allowedStructures[0];

            for (int i = 1; i < this.allowedStructures.Length; i++)
            {
                // Only the last element is joined with " or " and every earlier one with a comma;
                // two entries give "A or B".
                if (i >= this.allowedStructures.Length - 1)
                {
                    s += " or " + this.allowedStructures[i];
                }

                else s += ", " + this.allowedStructures[i];
            }

            return s;
        }
    }
    #endregion

    void Start()
    {
        // Reparents under the shared furniture root before the floor raycast, which uses world
        // position and is unaffected by the parent.
        transform.parent = World.FurnitureParent;

        // Connect to any relevent structures
        InitializeInteriorBuildTriggerConnection();

        m_highlighter = GetComponent<HighlightingSystem.Highlighter>();

        ActivateInitColor();
    }

    /// <summary>
    /// Draws rate times frame time each frame; for example, rate 2 with a 0.05 s frame asks
    /// ConsumeEnergy for 0.1 units.
    /// </summary>
    void Update()
    {
        if (!doesRequireEnergy)
            return;

        if (this.interiorBuildTrigger != null)
        {
            hasEnergyToFunction = this.interiorBuildTrigger.structure.ConsumeEnergy(this.energyConsumptionRate * Time.deltaTime);
        }
        else hasEnergyToFunction = false;
    }

    private void InitializeInteriorBuildTriggerConnection()
    {
        RaycastHit hit;

        // Casts straight down for 1 unit from 0.1 above the pivot, against the Floor layer only. A
        // pivot resting exactly on the floor still hits, because a ray that starts inside a
        // collider does not detect it.
        if (Physics.Raycast(transform.position + Vector3.up * 0.1f, -Vector3.up, out hit, 1.0f, 1 << LayerMask.NameToLayer("Floor")))
        {
            // The hit collider may belong to a child of the structure, hence GetComponentInParent;
            // with no hit or no structure, no connection is made.
            StructureObject structure = hit.collider.GetComponentInParent<StructureObject>();

            if (structure != null)
            {
                structure.ConnectToNearestInteriorTrigger(this);
            }
        }
    }

    /// <summary>
    /// An exact, case-sensitive name match via Linq Contains; a null or empty list allows nothing.
    /// </summary>
    public bool CanBuild(string structureType)
    {
        if (this.allowedStructures == null || this.allowedStructures.Length <= 0)
            return false;

        return this.allowedStructures.Contains(structureType);
    }

    public bool CanBuild(InteriorBuildTrigger.InteriorBuildType triggerType)
    {
        if (this.allowedTriggerTypes == null || this.allowedTriggerTypes.Length <= 0)
            return false;

        return this.allowedTriggerTypes.Contains(triggerType);
    }

    public void OnActivateHUD()
    {
        // Highlights with the shared valid color while this object is the HUD target.
        if (m_highlighter != null) m_highlighter.ConstantOn(FXManager.Me.validColor, FXManager.Me.highlightFadeTime);
    }

    public void OnDeactivateHUD()
    {
        if (m_highlighter != null) m_highlighter.ConstantOff(FXManager.Me.highlightFadeTime);
    }

    public void OnActivateInteraction() { }

    public void OnDeactivateInteraction() { }

    #region Customization
    /// <summary>
    /// Reapplies the stored palette indices; this is called from Start, so colors set before Start
    /// are shown on spawn.
    /// </summary>
    public void ActivateInitColor()
    {
        //go and mod the renderer colors based on the colors
        if (primary.isValid) primary.Set(AvatarColors.GetPrimary(this.faction, this.primaryColor));

        if (secondary.isValid) secondary.Set(AvatarColors.GetSecondary(this.faction, this.secondaryColor));

        if (detail.isValid) detail.Set(AvatarColors.GetDetail(this.faction, this.detailColor));
    }

    /// <summary>
    /// Stores the id so ActivateInitColor can restore the color later, and applies the packet's
    /// color directly; other ColorType values are ignored.
    /// </summary>
    public void SetColor(ColorPacket colorPkt)
    {
        print("SET COLOR: " + colorPkt.colorType + ", " + colorPkt.id + ", " + colorPkt.color);

        switch (colorPkt.colorType)
        {
            case ColorType.Primary:
                this.primaryColor = colorPkt.id;
                this.primary.Set(colorPkt.color);
                break;

            case ColorType.Secondary:
                this.secondaryColor = colorPkt.id;
                this.secondary.Set(colorPkt.color);
                break;

            case ColorType.Detail:
                this.detailColor = colorPkt.id;
                this.detail.Set(colorPkt.color);
                break;
        }
    }
    #endregion

    //******************
    //  SERVER SAVING
    //******************

    public void InitializeNewFurnitureObjectFromNetwork(float healthPercentage)
    {
        // Converts a fraction to health with a floor of 1, so new furniture never spawns dead. For
        // example, maxHealth 100 and 0.456 give 46, and 0 gives 1.
        this.health = Mathf.Max(Mathf.RoundToInt(maxHealth * healthPercentage), 1);
        // The save baseline starts equal to the spawn health, so no threshold save fires right
        // away.
        this.m_savedHealth = this.health;
        this.inventory = string.Empty;

        // Colony defense and any unlisted mode persist nothing. Campaign and private universe post
        // to the web, and local single player writes a save record.
        if (saveToDatabase)
        {
            switch (MainMenu.CurrentGameMode)
            {
                case GameMode.ONLINE_CAMPAIGN:
                    StartCoroutine("SaveNewFurnitureObjectToDatabase");
                    break;

                case GameMode.ONLINE_COLONYDEFENSE:

                    break;

                case GameMode.LOCAL_SINGLEPLAYER:
                    SaveNewLocalFurniture();
                    break;

                case GameMode.ONLINE_PRIVATEUNIVERSE:
                    StartCoroutine("SaveNewFurnitureObjectToDatabase");
                    break;
            }
        }
    }

    /// <summary>
    /// Takes health and the save baseline from the stored value, then pushes the current inventory
    /// string into InventoryNetworkManager if the object has one.
    /// </summary>
    public void InitializeLoadedFurnitureObjectFromDatabase(int health)
    {
        this.health = health;
        this.m_savedHealth = health;

        InventoryNetworkManager im = GetComponent<InventoryNetworkManager>();

        if (im != null)
        {
            im.SetInventory(this.inventory);
        }
    }

    private void SaveNewLocalFurniture()
    {
        // Record layout is
        // type:x|y|z:qx|qy|qz|qw:health:avatarID:colonyID:ownerName:faction:inventory. Unlike the
        // web URLs, the floats here use the current culture's formatting.
        string pkt = type + ":" +
                    transform.position.x + "|" +
                    transform.position.y + "|" +
                    transform.position.z + ":" +
                    transform.rotation.x + "|" +
                    transform.rotation.y + "|" +
                    transform.rotation.z + "|" +
                    transform.rotation.w + ":" +
                    health + ":" +
                    avatarID + ":" +
                    colonyID + ":" +
                    ownerName + ":" +
                    (int)faction + ":" +
                    inventory;

        // ID comes from the value AddNewFurniture returns.
        this.ID = LocalSaveLoadUtility.AddNewFurniture(pkt, true);
    }

    IEnumerator SaveNewFurnitureObjectToDatabase()
    {
        WWW info_get = null;

        // Coordinates use InvariantCulture, so decimals are always written with '.'; only the
        // location is URL-escaped.
        string url = Config.PHP.PostFurnitureObject
            + "?ID=" + this.ID
            + "&type=" + this.type
            + "&location=" + WWW.EscapeURL(MultiplayerController.SaveRoomName)
            + "&position=" + transform.position.x.ToString(CultureInfo.InvariantCulture) + "|" + transform.position.y.ToString(CultureInfo.InvariantCulture) + "|" + transform.position.z.ToString(CultureInfo.InvariantCulture)
            + "&rotation=" + transform.rotation.x.ToString(CultureInfo.InvariantCulture) + "|" + transform.rotation.y.ToString(CultureInfo.InvariantCulture) + "|" + transform.rotation.z.ToString(CultureInfo.InvariantCulture) + "|" + transform.rotation.w.ToString(CultureInfo.InvariantCulture)
            + "&health=" + health
            + "&avatarID=" + avatarID
            + "&colonyID=" + colonyID
            + "&inventory=" + inventory;


        print(url);
        info_get = new WWW(url);

        // Suspends the coroutine until the request completes.
        yield return info_get;

        if (info_get.error != null)
        {
            print("There was an error: " + info_get.error);
        }
        else
        {
            print(info_get.text);
            // On success the response body is the new ID; a non-numeric body makes ulong.Parse
            // throw. On error, ID is left unchanged.
            this.ID = ulong.Parse(info_get.text);
        }
    }

    public void SaveInventoryToDatabase()
    {
        // Public entry point that only saves when saveToDatabase is set; UpdateFurnitureSave
        // itself does not check it.
        if (saveToDatabase)
        {
            UpdateFurnitureSave();
        }
    }

    public void OnRequestConvertToColony()
    {
        // Passes this object and the callback name OnConfirmConvertToColony to the confirm box.
        PlayerGUI.Me.ActivateConfirmBox(gameObject, "OnConfirmConvertToColony", string.Empty, OsirisNewDawnCore.Concat("Are you sure you want to make this ", this.displayName, " public? Once it's registered to your current colony, it cannot be changed."), "Yes", "No");
    }

    public void OnConfirmConvertToColony()
    {
        ConvertToColony(UserStats.ColonyID, UserStats.ColonyName);
    }

    public override void ConvertToColony(uint colonyID, string colonyName)
    {
        // The base runs first, so whatever it changes is in place before UpdateFurnitureSave reads
        // colonyID.
        base.ConvertToColony(colonyID, colonyName);

        UpdateFurnitureSave();
    }

    private void UpdateFurnitureSave()
    {
        // Resets the baseline before sending, so later threshold checks measure from this saved
        // health.
        m_savedHealth = health;

        InventoryNetworkManager im = GetComponent<InventoryNetworkManager>();

        if (im != null)
        {
            // Refreshes the inventory string from InventoryNetworkManager so the saved record
            // matches the live inventory.
            this.inventory = im.GetInventory();
        }

        switch (MainMenu.CurrentGameMode)
        {
            case GameMode.ONLINE_CAMPAIGN:
                StartCoroutine("UpdateFurnitureObjectInDatabase");
                break;

            case GameMode.ONLINE_COLONYDEFENSE:

                break;

            case GameMode.LOCAL_SINGLEPLAYER:
                UpdateLocalFurniture();
                break;

            case GameMode.ONLINE_PRIVATEUNIVERSE:
                StartCoroutine("UpdateFurnitureObjectInDatabase");
                break;
        }
    }

    private void UpdateLocalFurniture()
    {
        // Uses the same record layout as SaveNewLocalFurniture, replacing the entry under the
        // existing ID.
        string pkt = type + ":" +
                    transform.position.x + "|" +
                    transform.position.y + "|" +
                    transform.position.z + ":" +
                    transform.rotation.x + "|" +
                    transform.rotation.y + "|" +
                    transform.rotation.z + "|" +
                    transform.rotation.w + ":" +
                    health + ":" +
                    avatarID + ":" +
                    colonyID + ":" +
                    ownerName + ":" +
                    (int)faction + ":" +
                    inventory;

        LocalSaveLoadUtility.UpdateFurniture(this.ID, pkt);
    }

    public IEnumerator UpdateFurnitureObjectInDatabase()
    {
        WWW info_get = null;

        // Sends ID as the key plus position, rotation, health, colonyID and inventory; type,
        // location, avatarID and owner are not part of an update.
        string url = Config.PHP.PostFurnitureObjectUpdate
            + "?ID=" + this.ID
            + "&position=" + transform.position.x.ToString(CultureInfo.InvariantCulture) + "|" + transform.position.y.ToString(CultureInfo.InvariantCulture) + "|" + transform.position.z.ToString(CultureInfo.InvariantCulture)
            + "&rotation=" + transform.rotation.x.ToString(CultureInfo.InvariantCulture) + "|" + transform.rotation.y.ToString(CultureInfo.InvariantCulture) + "|" + transform.rotation.z.ToString(CultureInfo.InvariantCulture) + "|" + transform.rotation.w.ToString(CultureInfo.InvariantCulture)
            + "&health=" + health
            + "&colonyID=" + colonyID
            + "&inventory=" + inventory;


        print(url);
        info_get = new WWW(url);

        yield return info_get;

        if (info_get.error != null)
        {
            print("There was an error: " + info_get.error);
        }
        else
        {
            print(info_get.text);
        }
    }

    private void DestroyLocalFurniture()
    {
        // Removes the local record first, then destroys the object at once with no wait.
        LocalSaveLoadUtility.RemoveFurniture(this.ID);
        GameObject.Destroy(this.gameObject);
    }

    public IEnumerator DestroyFurnitureObjectInDatabase()
    {
        WWW info_get = null;

        string url = Config.PHP.PostFurnitureObjectDestroy + "?ID=" + this.ID;

        print(url);
        info_get = new WWW(url);

        yield return info_get;

        if (info_get.error != null)
        {
            print("There was an error: " + info_get.error);
        }
        else
        {
            print(info_get.text);
            // The GameObject is destroyed only on success; after an error it stays, already hidden
            // and marked dead by DestroyFurnitureObject.
            GameObject.Destroy(this.gameObject);
        }
    }

    public bool TakeDamage(DamagePacket pkt)
    {
        // The damage counts as accepted only when the packet's avatar or colony owns this
        // furniture, as checked by IsOwnedByAvatar and IsOwnedByColony.
        if (m_isDead)
            return false;

        if (!IsOwnedByAvatar(pkt.avatarID) && !IsOwnedByColony(pkt.colonyID))
            return false;

        // On a non-master client the RPC goes to all, but only the master applies it in
        // SendHealthUpdate, so the change happens once. The method returns true without waiting
        // for the result.
        if (PhotonNetwork.isMasterClient)
        {
            UpdateHealth(-pkt.damage);
        }
        else
            photonView.RPC("SendHealthUpdate", PhotonTargets.All, -pkt.damage);

        return true;
    }

    public void Repair(int amount)
    {
        // Does nothing for dead or full-health furniture; overshoot is clamped in UpdateHealth.
        if (m_isDead || this.health >= this.maxHealth)
            return;

        if (PhotonNetwork.isMasterClient)
        {
            UpdateHealth(amount);
        }
        else photonView.RPC("SendHealthUpdate", PhotonTargets.All, amount);
    }

    #region Interaction
    public void RequestRepair()
    {
        // A local UI check: it shows a popup at full health, and otherwise hands the repair to the
        // player's weapon controller.
        if (this.health <= 0)
            return;

        if (this.health >= this.maxHealth)
        {
            PlayerGUI.Me.SpawnPopupMessage(this.displayName + " is already at full health");
            return;
        }

        PlayerWeaponController.Me.RequestRepair(gameObject);
    }

    public void Customize()
    {
        PlayerGUI.Me.ActivateCustomizationMenu(this);
    }

    public void DestroyObject()
    {
        PlayerGUI.Me.ActivateConfirmBox(gameObject, "OnConfirmDestroyObject", string.Empty, "Are you sure you want to destroy this " + this.displayName + "?", "Yes", "No");
    }

    public void OnConfirmDestroyObject()
    {
        // Subtracting maxHealth clamps any health to zero, which forces teardown through the
        // normal UpdateHealth path.
        if (PhotonNetwork.isMasterClient)
            UpdateHealth(-maxHealth);
        else photonView.RPC("SendHealthUpdate", PhotonTargets.All, -maxHealth);
    }

    private void UpdateHealth(int amount)
    {
        if (m_isDead)
            return;

        // Clamped to 0 to maxHealth. For example, health 95 plus 10 gives 100, which saves because
        // it reached max.
        this.health = Mathf.Clamp(this.health + amount, 0, this.maxHealth);

        if (this.health <= 0)
        {
            DestroyFurnitureObject();
        }

        else
        {
            // With 50 saved, a hit of 5 leaves 45, a drift of 5, so nothing is saved; a further
            // hit of 3 leaves 42, a drift of 8, which saves and resets the baseline to 42.
            if ((Mathf.Abs(health - m_savedHealth) >= HEALTH_SAVE_THRESHOLD || health >= maxHealth) && saveToDatabase)
            {
                UpdateFurnitureSave();
            }
        }
    }

    /// <summary>
    /// Marks the object dead and hides it at once, by disabling the collider and the direct
    /// children, so it vanishes even while a database delete is pending. Only the master removes
    /// the persistent record, and non-masters just destroy their copy.
    /// </summary>
    private void DestroyFurnitureObject()
    {
        m_isDead = true;

        if (GetComponent<Collider>() != null)
        {
            GetComponent<Collider>().enabled = false;
        }

        // Only direct children are deactivated; grandchildren go inactive with them through their
        // parent.
        foreach (Transform child in transform)
        {
            child.gameObject.SetActive(false);
        }

        if (PhotonNetwork.isMasterClient)
        {
            if (saveToDatabase)
            {
                switch (MainMenu.CurrentGameMode)
                {
                    case GameMode.ONLINE_CAMPAIGN:
                        this.StartCoroutine("DestroyFurnitureObjectInDatabase");
                        break;

                    case GameMode.ONLINE_COLONYDEFENSE:

                        break;

                    case GameMode.LOCAL_SINGLEPLAYER:
                        DestroyLocalFurniture();
                        break;

                    case GameMode.ONLINE_PRIVATEUNIVERSE:
                        this.StartCoroutine("DestroyFurnitureObjectInDatabase");
                        break;
                }
            }

            else GameObject.Destroy(this.gameObject);
        }

        else GameObject.Destroy(this.gameObject);
    }
    #endregion

    #region RPC
    [PunRPC]
    public void SendHealthUpdate(int amount)
    {
        if (PhotonNetwork.isMasterClient)
            UpdateHealth(amount);
    }
    #endregion

    public override void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        // The base data is written and read first and health after it, so both sides must keep
        // this same order.
        base.OnPhotonSerializeView(stream, info);

        if (stream.isWriting)
            stream.SendNext(health);

        else
        {
            this.health = (int)stream.ReceiveNext();

            // A receiver tears down locally when the streamed health reaches zero; m_isDead makes
            // sure this runs only once.
            if (health <= 0 && !m_isDead)
            {
                DestroyFurnitureObject();
            }
        }

    }
    #region IInteractable
    // for furniture, just pass on to the passed in interact behaviour
    public IInteractable interactableComponent
    {
        // Only a player with control gets an interactable: tool mode returns this furniture for
        // its repair, customize and destroy menu, otherwise the non-tool behaviour; null means
        // nothing to interact with.
        get
        {
            if (canControl)
            {
                if (PlayerTargetHUDDisplay.Me.toolMode)
                    return this;

                else if (nonToolInteractBehaviour != null)
                    return nonToolInteractBehaviour as IInteractable;
            }

            return null;
        }
    }

    public GameObject messageObject
    {
        get { return gameObject; }
    }

    public List<MenuOption> interactOptions
    {
        get
        {
            // A new list is built on every read; the entries name the public methods above that
            // handle each choice.
            List<MenuOption> menuOptions = new List<MenuOption>();

            menuOptions.Add(new HoldMenuOption("Repair", "RequestRepair"));
            menuOptions.Add(new MenuOption("Customize", "Customize"));
            menuOptions.Add(new MenuOption("Destroy", "DestroyObject"));

            // Offered only while no colony owns it and the local user belongs to a colony, with an
            // ID above zero.
            if (!hasColonyOwner && UserStats.ColonyID > 0)
                menuOptions.Add(new MenuOption("Make Public to Colony", "OnRequestConvertToColony"));

            return menuOptions;
        }
    }

    public float interactDistance
    {
        get { return base.interactThreshold; }
    }

    public bool hudHideOnInteract { get { return false; } }
    #endregion

    #region IHUDable
    public bool hudIsValid
    {
        // Unity's overloaded equality makes this false once the object has been destroyed.
        get { return this != null; }
    }

    public string hudName
    {
        get { return displayName; }
    }

    public string hudSubtitle
    {
        get { return string.Empty; }
    }

    public string hudOwnerName
    {
        get
        {
            return ownershipString;
        }
    }

    public bool hudShowHealth
    {
        get { return true; }
    }


    public float hudHealthAmount
    {
        // Fraction of full health; for example, 45 of 100 gives 0.45.
        get { return (float)health / (float)maxHealth; }
    }

    public Relationship hudRelationship
    {
        get
        {
            // Friendly if the local player can control it, neutral if it shares the local user's
            // faction, otherwise enemy.
            return canControl ? Relationship.FRIENDLY :
                IsInFaction(UserStats.Faction) ? Relationship.NEUTRAL : Relationship.ENEMY;
        }
    }

    public bool hudHasSecondary
    {
        get { return false; }
    }
    public Color hudSecondaryColor
    {
        get { return Color.white; }
    }
    public float hudSecondaryAmount
    {
        get { return 0; }
    }

    public bool refreshOnToolModeChange { get { return true; } }
    #endregion
}
