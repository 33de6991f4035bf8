/*
 * Keeps a built structure's fragment health, frame health, backup energy and airlock state in step
 * across players and the save store used by the current game mode. Damage, repair and rebuild
 * requests reach the master client either directly or through an RPC sent to all clients, whose
 * handler only acts on the master. The master applies the change and rebuilds the pipe-separated
 * health and variant strings. Those strings reach other clients through the serialize callback and
 * reach storage through local save calls or HTTP GET coroutines. After fragment health changes,
 * the airlock is re-evaluated, which can start or stop a once-per-second breach flash.
 */
using UnityEngine;
using System.Collections;
using System.Globalization;
using HighlightingSystem;

public class StructureObject : BuildableObject {

  #region Nested Types

  [System.Serializable]
  public class FragmentState {
    public bool alive;
    public int variant;
  }

  [System.Serializable]
  public class PressurizedSegment {
    public bool useAllFragments = true;
    public FlashRenderer[] flashRenderers;
    public StructureFragment[] pressurizedFragments;

    [System.Serializable]
    public class StructureMessager {
      public GameObject gameObject;
      public string message = string.Empty;
      public bool sendParameter;

      public void SendMessage(bool value) {
        if (string.IsNullOrEmpty(message)) {
          gameObject.SetActive(value);
        } else if (sendParameter) {
          gameObject.SendMessage(message, value);
        } else {
          gameObject.SendMessage(message);
        }
      }
    }

    public StructureMessager[] pressureRelatedGameObjects;
    public Collider[] pressureRelatedTriggers;

    /// <summary>
    /// Write-only; assigning it gives every flash renderer the same colour, so the whole segment
    /// changes together.
    /// </summary>
    public Color color {
      set {
        foreach (FlashRenderer flash in flashRenderers) {
          flash.color = value;
        }
      }
    }
    public bool isPressurized { get; private set; }

    /// <summary>
    /// The toggle is set to true here so that the first ToggleFlash turns it false and shows the
    /// normal colour, making the flash alternate starting from the flash colour set below.
    /// </summary>
    public void Depressurize(Color flashColor) {
      isPressurized = false;
      m_flashToggle = true;
      this.color = flashColor;
      foreach (StructureMessager messager in pressureRelatedGameObjects) {
        messager.SendMessage(false);
      }
      foreach (Collider triggers in pressureRelatedTriggers) {
        triggers.enabled = false;
      }
    }

    /// <summary>
    /// The flash toggle is not reset here; the owner stops the repeating flash once the segment is
    /// pressurized.
    /// </summary>
    public void Repressurize(Color normalColor) {
      isPressurized = true;
      this.color = normalColor;
      foreach (StructureMessager messager in pressureRelatedGameObjects) {
        messager.SendMessage(true);
      }
      foreach (Collider triggers in pressureRelatedTriggers) {
        triggers.enabled = true;
      }
    }

    private bool m_flashToggle;

    /// <summary>
    /// Called once per second by the owner while breached, alternating every renderer between the
    /// two colours.
    /// </summary>
    public void ToggleFlash(Color normalColor, Color flashColor) {
      m_flashToggle = !m_flashToggle;
      if (m_flashToggle) {
        this.color = flashColor;
      } else {
        this.color = normalColor;
      }
    }
  }

  #endregion

  public bool isUtilityObject;

  /// <summary>
  /// Frame health is separate from fragment hit points; TakeFrameDamage only lowers it once no
  /// fragment has health left, and reaching zero destroys the structure.
  /// </summary>
  public int frameHealth;
  public int maxFrameHealth;
  /// <summary>
  /// When set, or for utility objects, losing the last fragment destroys the whole structure, and
  /// network initialization scales fragment hit points instead of frame health.
  /// </summary>
  public bool destroyOnLastFragment;
  /// <summary>
  /// Turns on all airlock logic; when false the pressurized segment is never read or changed.
  /// </summary>
  public bool pressurized;
  /// <summary>
  /// A fragment's position in this array is its ID, assigned in AssignIDs and used by RPCs and by
  /// the health and variant strings.
  /// </summary>
  public StructureFragment[] structureFragment;
  public FragmentState[] newStructureState;

  public StructureDoor[] structureDoor;
  public Highlighter[] highlighters;

  public PressurizedSegment pressurizedSegment;

  /// <summary>
  /// Shown while the airlock is breached, alternating with normalColor.
  /// </summary>
  [ColorUsage(true, true, 0, 8, 0.125f, 3)]
  public Color flashColor;

  [ColorUsage(true, true, 0, 8, 0.125f, 3)]
  public Color normalColor;

  public Light interiorLight;

  /// <summary>
  /// Objects with this flag delete themselves in Start before any other setup runs.
  /// </summary>
  public bool levelDesignObject;

  public SolarPanel solarPanel { get; set; }

  public float maxBackupEnergy = 100;
  public float backupEnergy { get; private set; }
  /// <summary>
  /// Fraction of backup energy left, e.g. 25 of 100 gives 0.25.
  /// </summary>
  public float remainingEnergyPercentage {
    get { return backupEnergy / maxBackupEnergy; }
  }

  /// <summary>
  /// True when every fragment has no health; also true for an empty fragment array, because the
  /// loop then never returns false.
  /// </summary>
  public bool isMissingAllFragments {
    get {
      for (int f = 0; f < structureFragment.Length; f++) {
        if (!structureFragment[f].hasNoHealth) {
          return false;
        }
      }
      return true;
    }
  }

  /// <summary>
  /// Sums current and maximum hit points over all fragments, e.g. fragments at 30/50 and 20/50 give
  /// 50/100 = 0.5. A maximum total of zero, including an empty array, returns 0 instead of
  /// dividing.
  /// </summary>
  public float overallHealthPercentage {
    get {
      int totalHealth = 0, maxHealth = 0;
      for (int f = 0; f < structureFragment.Length; f++) {
        totalHealth += structureFragment[f].hitPoints;
        maxHealth += structureFragment[f].maxHitPoints;
      }
      if (maxHealth <= 0f) {
        return 0f;
      }
      return (float) totalHealth / (float) maxHealth;
    }
  }

  /// <summary>
  /// E.g. 40 of 200 gives 0.2; a maximum that is not positive returns 0.
  /// </summary>
  public float frameHealthPercentage {
    get {
      if (maxFrameHealth <= 0f) {
        return 0f;
      }
      return (float) frameHealth / (float) maxFrameHealth;
    }
  }

  public System.DateTime lastDestructionTime;

  public void Start() {
    // The interior light is switched off first so every structure starts in the outside state.
    OnExitStructure();

    if (levelDesignObject) {
      Destroy(gameObject);
      return;
    }

    // IDs must exist before any lookup by fragment or door index.
    AssignIDs();

    if (isUtilityObject) {
      transform.parent = World.UtilityParent;
    } else {
      transform.parent = World.StructureParent;
    }

    // Colony defense starts with full energy and frame health here.
    if (MainMenu.CurrentGameMode == GameMode.ONLINE_COLONYDEFENSE) {
      backupEnergy = maxBackupEnergy;
      frameHealth = maxFrameHealth;
    }

    // Pressure state is worked out from the fragments' current health.
    InitializeAirlockStatus();
  }

  public void ConnectToNearestInteriorTrigger(Furniture furniture) {
    var interiorTriggers = GetComponentsInChildren<InteriorBuildTrigger>();
    InteriorBuildTrigger nearestTrigger = null;

    float prevDist = 0f, currDist;
    foreach (var interiorTrigger in interiorTriggers) {
      // Squared distance orders triggers the same as real distance without a square root; it is
      // measured from each trigger's first child.
      currDist = (interiorTrigger.transform.GetChild(0).position - furniture.transform.position).sqrMagnitude;
      // The null check lets the first trigger set the starting distance.
      if (nearestTrigger == null || currDist < prevDist) {
        prevDist = currDist;
        nearestTrigger = interiorTrigger;
      }
    }
    nearestTrigger.Connect(furniture);
  }

  /// <summary>
  /// Returns the furniture of the first child trigger whose type matches, or null when none
  /// matches.
  /// </summary>
  public Furniture GetFurnitureObject(string type) {
    var interiorTriggers = GetComponentsInChildren<InteriorBuildTrigger>();
    foreach (var interiorTrigger in interiorTriggers) {
      if (interiorTrigger.furniture != null && interiorTrigger.furniture.type == type) {
        return interiorTrigger.furniture;
      }
    }
    return null;
  }

  public bool ConsumeEnergy(float consumptionAmount) {
    // Energy can only be consumed while the segment is pressurized.
    if (!pressurizedSegment.isPressurized) {
      return false;
    }
    if (solarPanel == null) {
      // With no solar panel, energy drains, clamped to zero and the maximum, and the call succeeds
      // only while some remains, e.g. 5 left and 8 consumed gives 0 and false. With a panel it
      // always succeeds and nothing drains.
      backupEnergy = Mathf.Clamp(backupEnergy - consumptionAmount, 0, maxBackupEnergy);
      return backupEnergy > 0;
    } else {
      return true;
    }
  }

  public void ReplenishEnergy(float replenishAmount) {
    // Clamped to the maximum, e.g. 95 plus 10 with a maximum of 100 gives 100.
    backupEnergy = Mathf.Clamp(backupEnergy + replenishAmount, 0, maxBackupEnergy);
  }

  public void OnEnterStructure() {
    print("On Enter Structure: " + displayName);
    // Only the interior light changes; a structure without one just logs.
    if (interiorLight != null) {
      interiorLight.enabled = true;
    }
  }

  public void OnExitStructure() {
    print("On Exit Structure: " + displayName);
    if (interiorLight != null) {
      interiorLight.enabled = false;
    }
  }

  public void OnActivateHUD() {
    // Every highlighter stays lit in the valid colour, fading in over the shared fade time;
    // OnDeactivateHUD fades them out again.
    if (highlighters != null) {
      foreach (var highlighter in highlighters) {
        highlighter.ConstantOn(FXManager.Me.validColor, FXManager.Me.highlightFadeTime);
      }
    }
  }

  public void OnDeactivateHUD() {
    if (highlighters != null) {
      foreach (var highlighter in highlighters) {
        highlighter.ConstantOff(FXManager.Me.highlightFadeTime);
      }
    }
  }

  /// <summary>
  /// IDs equal array positions, which the range checks in the fragment and door methods rely on.
  /// </summary>
  public void AssignIDs() {
    for (int f = 0; f < structureFragment.Length; f++) {
      structureFragment[f].ID = f;
    }
    for (int d = 0; d < structureDoor.Length; d++) {
      structureDoor[d].ID = d;
    }
  }

  /// <summary>
  /// Hit points per fragment, each followed by a pipe, e.g. "50|0|30|" for three fragments. Saves,
  /// database updates and network sync all read it.
  /// </summary>
  string healthArray = string.Empty;
  /// <summary>
  /// Variant IDs in the same pipe-terminated layout as healthArray.
  /// </summary>
  string variantArray = string.Empty;

  private void InitializeFragments() {
    for (int f = 0; f < structureFragment.Length; f++) {
      if (newStructureState[f].alive) {
        structureFragment[f].SetVariantType(newStructureState[f].variant);
      } else {
        structureFragment[f].Destroy();
      }
    }
  }

  /// <summary>
  /// Every value gets a trailing pipe, so fragments at 40 and 0 give "40|0|". Split then yields
  /// three entries with an empty last one, which is why readers stop at Length - 1. With useMaxHP,
  /// maximum hit points are written instead of current ones.
  /// </summary>
  public void SetHealthAndVariantStrings(ref string health, ref string variant, bool useMaxHP) {
    health = string.Empty;
    variant = string.Empty;
    for (int f = 0; f < structureFragment.Length; f++) {
      if (useMaxHP) {
        health += structureFragment[f].maxHitPoints + "|";
      } else {
        health += structureFragment[f].hitPoints + "|";
      }
      variant += structureFragment[f].variantID + "|";
    }
  }

  public void InitializeNewStructureFromNetwork(float healthPercentage) {
    print("Initialize Structure: " + saveToDatabase);
    InitializeFragments();
    // Utility and destroy-on-last-fragment structures scale each fragment's hit points; others
    // scale frame health. Rounding can give zero, so the result is raised to 1, e.g. 50 max at
    // 0.004 gives 0.2, rounds to 0 and becomes 1.
    if (isUtilityObject || destroyOnLastFragment) {
      for (int f = 0; f < structureFragment.Length; f++) {
        structureFragment[f].hitPoints = Mathf.Max(
          Mathf.RoundToInt(structureFragment[f].maxHitPoints * healthPercentage), 1);
      }
    } else {
      frameHealth = Mathf.Max(
        Mathf.RoundToInt(maxFrameHealth * healthPercentage), 1);
    }

    backupEnergy = maxBackupEnergy;
    // The strings must be built before SaveNewObject, which sends them.
    SetHealthAndVariantStrings(ref healthArray, ref variantArray, false);
    // When saving, airlock setup happens in the save path, after the local save returns an ID or
    // after the online reply arrives.
    if (saveToDatabase) {
      SaveNewObject();
    } else {
      InitializeAirlockStatus();
    }
  }

  public void InitializeLoadedStructureFromDatabase(float healthPercentage,
    string fragmentHealth, string variantIDs, string timeStamp) {
    // The saved strings are stored first because AssignFragmentHealth reads the fields; passing
    // true initializes the airlock instead of reacting to a change.
    healthArray = fragmentHealth;
    variantArray = variantIDs;
    // Same scaling as for network structures, with a minimum of 1.
    frameHealth = Mathf.Max(
      Mathf.RoundToInt(maxFrameHealth * healthPercentage), 1);
    backupEnergy = maxBackupEnergy;
    AssignFragmentHealth(true);
    InventoryNetworkManager inventoryNetworkManager = GetComponent<InventoryNetworkManager>();
    if (inventoryNetworkManager != null) {
      inventoryNetworkManager.SetInventory(this.inventory);
    }
  }

  private void SaveNewObject() {
    switch (MainMenu.CurrentGameMode) {
      case GameMode.ONLINE_CAMPAIGN: {
        StartCoroutine(SaveNewObjectToDatabase());
        break;
      }
      case GameMode.ONLINE_COLONYDEFENSE: {
        break;
      }
      case GameMode.LOCAL_SINGLEPLAYER: {
        // Colon-separated record: type, position x|y|z, rotation x|y|z|w, health string, variant
        // string, three zero fields, avatar, colony, owner, faction as an integer, then inventory.
        // The local store returns the new record's ID.
        string data = type
                      + ":" + transform.position.x + "|" + transform.position.y + "|" + transform.position.z
                      + ":" + transform.rotation.x + "|" + transform.rotation.y + "|" + transform.rotation.z + "|" +
                      transform.rotation.w
                      + ":" + healthArray + ":" + variantArray
                      + ":0" + ":0" + ":0"
                      + ":" + avatarID + ":" + colonyID + ":" + ownerName + ":" + ((int) faction)
                      + ":" + inventory;
        if (isUtilityObject) {
          ID = LocalSaveLoadUtility.AddNewUtility(data, true);
        } else {
          ID = LocalSaveLoadUtility.AddNewStructure(data, true);
        }
        InitializeAirlockStatus();
        break;
      }
      case GameMode.ONLINE_PRIVATEUNIVERSE: {
        StartCoroutine(SaveNewObjectToDatabase());
        break;
      }
    }
  }

  public IEnumerator SaveNewObjectToDatabase() {
    print("New structure has " + structureFragment.Length + " fragments");
    string info = null;
    WWW info_get = null;
    // Sends the structure as query parameters of a GET request; floats use the invariant culture
    // so decimals are written with dots in any locale.
    string url = Config.PHP.PostStructureObject +
                 "?isUtility=" + (isUtilityObject ? "1" : "0") +
                 "&type=" + type +
                 "&location=" + WWW.EscapeURL(MultiplayerController.SaveRoomName) +
                 "&position=" + transform.position.x.ToString(CultureInfo.InvariantCulture) + "|" + transform.position.y.ToString(CultureInfo.InvariantCulture) + "|" + transform.position.z.ToString(CultureInfo.InvariantCulture) +
                 "&rotation=" + transform.rotation.x.ToString(CultureInfo.InvariantCulture) + "|" + transform.rotation.y.ToString(CultureInfo.InvariantCulture) + "|" + transform.rotation.z.ToString(CultureInfo.InvariantCulture) + "|" + transform.rotation.w.ToString(CultureInfo.InvariantCulture) +
                 "&health=" + healthArray +
                 "&variantID=" + variantArray +
                 "&avatarID=" + avatarID +
                 "&colonyID=" + colonyID +
                 "&inventory=" + inventory;
    print(url);
    info_get = new WWW(url);
    yield return info_get;
    if (info_get.error != null) {
      print("There was an error: " + info_get.error);
    } else {
      info = info_get.text;
      info = info.Trim();
      // The trimmed reply must be the new numeric ID; if it is not, an error is logged and
      // TryParse leaves ID at 0.
      if (!ulong.TryParse(info, out ID)) {
        Debug.LogError("Post Structure did not return an ID");
      }
    }
    // The airlock is set up whether or not the request succeeded.
    InitializeAirlockStatus();
  }

  public void SaveInventoryToDatabase() {
    if (saveToDatabase) {
      FullUpdateSavedStructure();
    }
  }

  /// <summary>
  /// Saves after the base class changes ownership so the stored colony matches.
  /// </summary>
  public override void ConvertToColony(uint colonyID, string colonyName) {
    base.ConvertToColony(colonyID, colonyName);
    if (saveToDatabase) {
      FullUpdateSavedStructure();
    }
  }

  /// <summary>
  /// Set when a hit changes the strings and cleared by any save that runs, so a delayed save
  /// scheduled earlier does nothing if a save has already gone out.
  /// </summary>
  bool hasQueuedSave { get; set; }

  private void FullUpdateSavedStructure() {
    hasQueuedSave = false;
    // The strings and the inventory are refreshed from the live fragments and the inventory
    // manager before any save path reads them.
    SetHealthAndVariantStrings(ref healthArray, ref variantArray, false);
    InventoryNetworkManager inventoryNetworkManager = GetComponent<InventoryNetworkManager>();
    if (inventoryNetworkManager != null) {
      inventory = inventoryNetworkManager.GetInventory();
    }

    switch (MainMenu.CurrentGameMode) {
      case GameMode.ONLINE_CAMPAIGN: {
        StartCoroutine(UpdateStructureObjectToDatabase());
        break;
      }
      case GameMode.ONLINE_COLONYDEFENSE: {
        break;
      }
      case GameMode.LOCAL_SINGLEPLAYER: {
        // Same record layout as SaveNewObject, but it overwrites the existing record by ID.
        string data = type
                      + ":" + transform.position.x + "|" + transform.position.y + "|" + transform.position.z
                      + ":" + transform.rotation.x + "|" + transform.rotation.y + "|" + transform.rotation.z + "|" +
                      transform.rotation.w
                      + ":" + healthArray + ":" + variantArray
                      + ":0" + ":0" + ":0"
                      + ":" + avatarID + ":" + colonyID + ":" + ownerName + ":" + ((int) faction)
                      + ":" + inventory;
        if (isUtilityObject) {
          LocalSaveLoadUtility.UpdateUtility(ID, data);
        } else {
          LocalSaveLoadUtility.UpdateStructure(ID, data);
        }
        break;
      }
      case GameMode.ONLINE_PRIVATEUNIVERSE: {
        StartCoroutine(UpdateStructureObjectToDatabase());
        break;
      }
    }
  }

  IEnumerator UpdateStructureObjectToDatabase() {
    // Same parameters as creation plus the record ID; the reply is only logged.
    string url = Config.PHP.PostStructureObjectUpdate +
                 "?isUtility=" + (isUtilityObject ? "1" : "0") +
                 "&ID=" + ID +
                 "&type=" + type +
                 "&location=" + WWW.EscapeURL(MultiplayerController.SaveRoomName) +
                 "&position=" + transform.position.x.ToString(CultureInfo.InvariantCulture) + "|" + transform.position.y.ToString(CultureInfo.InvariantCulture) + "|" + transform.position.z.ToString(CultureInfo.InvariantCulture) +
                 "&rotation=" + transform.rotation.x.ToString(CultureInfo.InvariantCulture) + "|" + transform.rotation.y.ToString(CultureInfo.InvariantCulture) + "|" + transform.rotation.z.ToString(CultureInfo.InvariantCulture) + "|" + transform.rotation.w.ToString(CultureInfo.InvariantCulture) +
                 "&health=" + healthArray +
                 "&variantID=" + variantArray +
                 "&avatarID=" + avatarID +
                 "&colonyID=" + colonyID +
                 "&inventory=" + inventory;
    Debug.Log(url);
    WWW info_get = new WWW(url);

    yield return info_get;
    if (!string.IsNullOrEmpty(info_get.error)) {
      Debug.Log("There was an error: " + info_get.error);
    } else {
      Debug.Log(info_get.text);
    }
  }

  public void DestroyStructure() {
    // Colony defense keeps nothing in storage and only notifies the referee; other modes remove
    // the saved record when saving is enabled.
    switch (MainMenu.CurrentGameMode) {
      case GameMode.ONLINE_CAMPAIGN: {
        if (saveToDatabase) {
          StartCoroutine(RemoveStructureObjectFromDatabase());
        }
        break;
      }
      case GameMode.ONLINE_COLONYDEFENSE: {
        ColonyDefenseReferee.Me.StructureDestroyed();
        break;
      }
      case GameMode.LOCAL_SINGLEPLAYER: {
        if (saveToDatabase) {
          if (isUtilityObject) {
            LocalSaveLoadUtility.RemoveUtility(ID);
          } else {
            LocalSaveLoadUtility.RemoveStructure(ID);
          }
        }
        break;
      }
      case GameMode.ONLINE_PRIVATEUNIVERSE: {
        if (saveToDatabase) {
          StartCoroutine(RemoveStructureObjectFromDatabase());
        }
        break;
      }
    }
    // Removes the networked object for every client.
    PhotonNetwork.Destroy(gameObject);
  }

  public void AssignFragmentHealth(bool init = false) {
    string[] majorPartition = healthArray.Split('|');
    string[] variantPartition = variantArray.Split('|');
    // The Length - 1 bound skips the empty entry after the trailing pipe, e.g. "50|0|" splits to
    // "50", "0" and "" and sets two fragments. Fragments beyond the string keep their state.
    for (int f = 0; f < structureFragment.Length && f < majorPartition.Length - 1; f++) {
      // Variants are applied only when a variant string exists and has an entry for this index.
      if (!string.IsNullOrEmpty(variantArray) && (f < variantPartition.Length)) {
        structureFragment[f].SetVariantType(int.Parse(variantPartition[f]));
      }
      structureFragment[f].hitPoints = int.Parse(majorPartition[f]);
      // A fragment at zero hit points is deactivated, and any other fragment is reactivated.
      if (structureFragment[f].hitPoints == 0) {
        structureFragment[f].SetActive(false);
      } else {
        structureFragment[f].SetActive(true);
      }
    }
    // Initialization sets pressure outright; otherwise only transitions are handled, which can
    // also report mission completion.
    if (init) {
      InitializeAirlockStatus();
    } else {
      UpdateAirlockStatus();
    }
  }

  /// <summary>
  /// Applies hit points from the given string only, leaving the stored strings, variants and
  /// airlock untouched; the parameter hides the field of the same name.
  /// </summary>
  public void AssignFragmentHealth(string healthArray) {
    string[] majorPartition = healthArray.Split('|');
    for (int f = 0; f < structureFragment.Length && f < majorPartition.Length - 1; f++) {
      structureFragment[f].hitPoints = int.Parse(majorPartition[f]);
      if (structureFragment[f].hitPoints == 0) {
        structureFragment[f].SetActive(false);
      } else {
        structureFragment[f].SetActive(true);
      }
    }
  }

  public void DestroyStructureFragment(StructureFragment currentFragment) {
    // first check if last fragment
    int numDestroyedFragments = GetNumDestroyedFragments();
    // For utility and destroy-on-last-fragment structures, once every fragment has no health the
    // whole structure is destroyed and the save below is skipped.
    if (isUtilityObject || destroyOnLastFragment) {
      if (numDestroyedFragments >= structureFragment.Length) {
        DestroyStructure();
        return;
      }
    }
    switch (MainMenu.CurrentGameMode) {
      case GameMode.ONLINE_CAMPAIGN: {
        if (saveToDatabase) {
          // Coroutines are started by name here; the same mode switch appears in
          // RepairStructureFragment and RunQueuedSaved.
          StartCoroutine("UpdateFragmentHealthInDatabase");
        }
        break;
      }
      case GameMode.ONLINE_COLONYDEFENSE: {
        break;
      }
      case GameMode.LOCAL_SINGLEPLAYER: {
        if (saveToDatabase) {
          FullUpdateSavedStructure();
        }
        break;
      }
      case GameMode.ONLINE_PRIVATEUNIVERSE: {
        if (saveToDatabase) {
          StartCoroutine("UpdateFragmentHealthInDatabase");
        }
        break;
      }
    }
    UpdateAirlockStatus();
  }

  /// <summary>
  /// Same saving path as destruction, without the last-fragment check; the airlock update can
  /// repressurize and complete a mission.
  /// </summary>
  public void RepairStructureFragment(StructureFragment currentFragment) {
    print("Fragment Repaired! " + currentFragment.name);
    switch (MainMenu.CurrentGameMode) {
      case GameMode.ONLINE_CAMPAIGN: {
        if (saveToDatabase) {
          StartCoroutine("UpdateFragmentHealthInDatabase");
        }
        break;
      }
      case GameMode.ONLINE_COLONYDEFENSE: {
        break;
      }
      case GameMode.LOCAL_SINGLEPLAYER: {
        if (saveToDatabase) {
          FullUpdateSavedStructure();
        }
        break;
      }
      case GameMode.ONLINE_PRIVATEUNIVERSE: {
        if (saveToDatabase) {
          StartCoroutine("UpdateFragmentHealthInDatabase");
        }
        break;
      }
    }
    UpdateAirlockStatus();
  }

  private void InitializeAirlockStatus() {
    // Pressure is set from the current fragments whatever the previous state was.
    if (pressurized) {
      if (HasDestroyedPressurizedSegments(pressurizedSegment)) {
        pressurizedSegment.Depressurize(flashColor);
      } else {
        pressurizedSegment.Repressurize(normalColor);
      }
      // The flash repeats every second after a 1-second delay only while breached; the IsInvoking
      // checks stop duplicate repeats from stacking.
      if (!pressurizedSegment.isPressurized && !IsInvoking("UpdateAirlockBreach")) {
        InvokeRepeating("UpdateAirlockBreach", 1f, 1f);
      } else if (pressurizedSegment.isPressurized && IsInvoking("UpdateAirlockBreach")) {
        CancelInvoke("UpdateAirlockBreach");
      }
    }
  }

  /// <summary>
  /// Acts only on changes: a sealed segment with a destroyed fragment is breached, and a breached
  /// one with none left is sealed again.
  /// </summary>
  private void UpdateAirlockStatus() {
    if (pressurized) {
      if (pressurizedSegment.isPressurized) {
        if (HasDestroyedPressurizedSegments(pressurizedSegment)) {
          pressurizedSegment.Depressurize(flashColor);
        }
      } else {
        if (!HasDestroyedPressurizedSegments(pressurizedSegment)) {
          pressurizedSegment.Repressurize(normalColor);
          // Resealing reports the mission named "Complete" followed by this structure's type, but
          // only when a mission system is active and the local avatar or colony owns the
          // structure.
          if (MissionSystem.Me != null && MissionSystem.Me.isActive) {
            if (IsOwnedByAvatar(UserStats.AvatarID) || IsOwnedByColony(UserStats.ColonyID)) {
              MissionSystem.Me.OnCompleteMission("Complete" + this.type);
            }
          }
        }
      }
      if (!pressurizedSegment.isPressurized && !IsInvoking("UpdateAirlockBreach")) {
        InvokeRepeating("UpdateAirlockBreach", 1f, 1f);
      } else if (pressurizedSegment.isPressurized && IsInvoking("UpdateAirlockBreach")) {
        CancelInvoke("UpdateAirlockBreach");
      }
    }
  }

  private bool HasDestroyedPressurizedSegments(PressurizedSegment segment) {
    // With useAllFragments, any fragment with no health counts; otherwise any listed pressurized
    // fragment at zero or below.
    if (segment.useAllFragments) {
      return GetFirstDestroyedFragment() != null;
    } else {
      for (int f = 0; f < segment.pressurizedFragments.Length; f++) {
        if (segment.pressurizedFragments[f].hitPoints <= 0) {
          return true;
        }
      }
      return false;
    }
  }

  private void UpdateAirlockBreach() {
    // A repeat that fires just after resealing does nothing.
    if (!pressurizedSegment.isPressurized) {
      pressurizedSegment.ToggleFlash(normalColor, flashColor);
    }
  }

  public StructureFragment GetFirstDamagedFragment() {
    // Returns the first match in array order, or null; the next method works the same way.
    for (int f = 0; f < structureFragment.Length; f++) {
      if (structureFragment[f].isDamaged) {
        return structureFragment[f];
      }
    }
    return null;
  }

  public StructureFragment GetFirstDestroyedFragment() {
    for (int f = 0; f < structureFragment.Length; f++) {
      if (structureFragment[f].hasNoHealth) {
        return structureFragment[f];
      }
    }
    return null;
  }

  private int GetNumDestroyedFragments() {
    int numDestroyedFragments = 0;
    for (int f = 0; f < structureFragment.Length; f++) {
      if (structureFragment[f].hasNoHealth) {
        numDestroyedFragments++;
      }
    }
    return numDestroyedFragments;
  }

  private bool HasRemainingFragments() {
    // True while at least one fragment has health; false for an empty array.
    return (GetNumDestroyedFragments() < structureFragment.Length);
  }

  // Frame Destruction
  public void TakeFrameDamage(int damage) {
    // Frame damage is ignored for utility objects and while any fragment has health. The master
    // applies it directly; other clients send the negated amount to all clients, and only the
    // master's handler applies it, so it counts once.
    if (isUtilityObject || HasRemainingFragments()) {
      return;
    }
    if (PhotonNetwork.isMasterClient) {
      PerformFrameUpdateHealth(-damage);
    } else {
      photonView.RPC("SendPerformFrameUpdateHealth", PhotonTargets.All, -damage);
    }
  }

  public void DestroyFrame() {
    if (PhotonNetwork.isMasterClient) {
      // Subtracting the full maximum clamps frame health to zero and destroys the structure,
      // without the fragment and utility checks of TakeFrameDamage.
      PerformFrameUpdateHealth(-maxFrameHealth);
    } else {
      photonView.RPC("SendPerformFrameUpdateHealth", PhotonTargets.All, -maxFrameHealth);
    }
  }

  public void RepairFrame(int amount) {
    if (isUtilityObject) {
      return;
    }
    if (PhotonNetwork.isMasterClient) {
      PerformFrameUpdateHealth(amount);
    } else {
      photonView.RPC("SendPerformFrameUpdateHealth", PhotonTargets.All, amount);
    }
  }

  private void PerformFrameUpdateHealth(int amount) {
    // Clamped to zero and the maximum, e.g. 30 - 50 gives 0 and destroys the structure, while 190
    // + 20 with a maximum of 200 gives 200.
    frameHealth = Mathf.Clamp(frameHealth + amount, 0, maxFrameHealth);
    if (frameHealth <= 0) {
      DestroyStructure();
    }
  }

  // Fragment Health Updates
  public void UpdateFragmentHealth(int fragmentID, int amount) {
    // Routed to the master the same way as frame damage.
    if (PhotonNetwork.isMasterClient) {
      PerformFragmentHealthUpdate(fragmentID, amount);
    } else {
      photonView.RPC("SendUpdateFragmentHealth", PhotonTargets.All, fragmentID, amount);
    }
  }

  private void PerformFragmentHealthUpdate(int fragmentID, int amount) {
    if (fragmentID < 0 || fragmentID >= structureFragment.Length) {
      return;
    }
    // The strings are rebuilt at once so the next serialize sends the new values.
    structureFragment[fragmentID].UpdateHealth(amount);
    SetHealthAndVariantStrings(ref healthArray, ref variantArray, false);
    hasQueuedSave = true;
    // The save is debounced: each hit restarts a 2-second timer, so a burst of hits leads to one
    // save 2 seconds after the last one.
    CancelInvoke("RunQueuedSaved");
    Invoke("RunQueuedSaved", 2);
  }

  private void RunQueuedSaved() {
    if (hasQueuedSave) {
      switch (MainMenu.CurrentGameMode) {
        case GameMode.ONLINE_CAMPAIGN: {
          if (saveToDatabase) {
            StartCoroutine("UpdateFragmentHealthInDatabase");
          }
          break;
        }
        case GameMode.ONLINE_COLONYDEFENSE: {
          break;
        }
        case GameMode.LOCAL_SINGLEPLAYER: {
          if (saveToDatabase) {
            FullUpdateSavedStructure();
          }
          break;
        }
        case GameMode.ONLINE_PRIVATEUNIVERSE: {
          if (saveToDatabase) {
            StartCoroutine("UpdateFragmentHealthInDatabase");
          }
          break;
        }
      }
    }
  }

  // Fragment Rebuild
  public void RebuildStructureFragment(int fragmentID, int variantID, float percentage) {
    // Routed to the master like health updates; rebuilds are not saved here.
    if (PhotonNetwork.isMasterClient) {
      PerformFragmentRebuild(fragmentID, variantID, percentage);
    } else {
      photonView.RPC("SendRebuildStructureFragment", PhotonTargets.All, fragmentID, variantID, percentage);
    }
  }

  private void PerformFragmentRebuild(int fragmentID, int variantID, float percentage) {
    if (fragmentID < 0 || fragmentID >= structureFragment.Length) {
      return;
    }
    structureFragment[fragmentID].SetRebuild(variantID, percentage);
  }

  // Database Updates (Hit related)
  public IEnumerator UpdateFragmentHealthInDatabase() {
    // The queued flag is cleared first so a pending RunQueuedSaved skips. Only the ID, health and
    // variants are sent.
    hasQueuedSave = false;
    print(healthArray);
    SetHealthAndVariantStrings(ref healthArray, ref variantArray, false);
    WWW info_get = null;
    string url = Config.PHP.PostStructureFragmentInfo +
                 "?isUtility=" + (isUtilityObject ? "1" : "0") +
                 "&ID=" + ID +
                 "&health=" + healthArray +
                 "&variantID=" + variantArray;
    print(url);
    info_get = new WWW(url);

    yield return info_get;
    if (info_get.error != null) {
      print("There was an error: " + info_get.error);
    } else {
      print(info_get.text);
    }
  }

  public IEnumerator RemoveStructureObjectFromDatabase() {
    WWW info_get = null;
    // Removes the saved record by ID and kind; the reply is only logged.
    string url = Config.PHP.PostStructureObjectRemove +
                 "?isUtility=" + (isUtilityObject ? "1" : "0") +
                 "&ID=" + ID;
    print(url);
    info_get = new WWW(url);

    yield return info_get;
    if (info_get.error != null) {
      print("There was an error: " + info_get.error);
    } else {
      print(info_get.text);
    }
  }

  // Door Operations
  public void OpenDoor(int doorID) {
    if (doorID < 0 || doorID >= structureDoor.Length) {
      return;
    }
    // Sent to all clients, including this one, so every client opens the door; unlike health
    // changes, no master check applies.
    photonView.RPC("SendDoorEvent", PhotonTargets.All, doorID, true);
  }

  public void CloseDoor(int doorID) {
    if (doorID < 0 || doorID >= structureDoor.Length) {
      return;
    }
    photonView.RPC("SendDoorEvent", PhotonTargets.All, doorID, false);
  }

  #region Photon RPCs

  public override void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info) {
    // Values are read in the same order they are written after the base data: health, variants,
    // frame health, energy.
    base.OnPhotonSerializeView(stream, info);
    if (stream.isWriting) {
      //sending
      stream.SendNext(healthArray);
      stream.SendNext(variantArray);
      stream.SendNext(frameHealth);
      stream.SendNext(backupEnergy);
    } else {
      //receiving
      string tempHealthArray = (string)stream.ReceiveNext();
      string tempVariantArray = (string)stream.ReceiveNext();
      // Fragments and airlock are only reapplied when either string changed, so unchanged updates
      // do not rerun them on every sync.
      if (string.Compare(healthArray, tempHealthArray) != 0 || string.Compare(variantArray, tempVariantArray) != 0) {
        healthArray = tempHealthArray;
        variantArray = tempVariantArray;
        AssignFragmentHealth(false);
      }
      frameHealth = (int)stream.ReceiveNext();
      backupEnergy = (float)stream.ReceiveNext();
    }
  }

  /// <summary>
  /// Every client receives this RPC, but only the master applies it; the next two handlers work the
  /// same way.
  /// </summary>
  [PunRPC]
  public void SendPerformFrameUpdateHealth(int amount) {
    if (PhotonNetwork.isMasterClient) {
      PerformFrameUpdateHealth(amount);
    }
  }

  [PunRPC]
  public void SendUpdateFragmentHealth(int fragmentID, int amount) {
    if (PhotonNetwork.isMasterClient) {
      PerformFragmentHealthUpdate(fragmentID, amount);
    }
  }

  [PunRPC]
  public void SendRebuildStructureFragment(int fragmentID, int variantID, float percentage) {
    if (PhotonNetwork.isMasterClient) {
      PerformFragmentRebuild(fragmentID, variantID, percentage);
    }
  }

  /// <summary>
  /// Runs on every client: true opens the door and false closes it.
  /// </summary>
  [PunRPC]
  public void SendDoorEvent(int doorID, bool status) {
    if (doorID < 0 || doorID >= structureDoor.Length) {
      return;
    }
    if (status) {
      structureDoor[doorID].PerformOpenDoor();
    } else {
      structureDoor[doorID].PerformCloseDoor();
    }
  }

  #endregion

}
