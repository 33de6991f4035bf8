/*
 * Base class for placeable objects: build cost and settings, a display name, and ownership by an
 * avatar or a colony. A zero ID means no owner of that kind, and colony ownership takes precedence
 * over avatar ownership in control checks and in the ownership text. InitializeBuildable sets the
 * identity and owner data. The ID, owner name and faction fields travel through Photon
 * serialization, and colony conversion travels through an RPC.
 */
using System;
using UnityEngine;
using System.Text.RegularExpressions;

public abstract class BuildableObject : MonoBehaviour
{
  [Header("Info")]
  public string type;
  public bool showIDNumber;
  public Sprite icon;
  [Header("Build Settings")]
  public bool isBuildable;
  [TextArea]
  public string description = string.Empty;
  public float proficiencyBonus = 5f;
  [Tooltip("Order to add to the list displayed to the player. Anything zero or less will default to the end of the list")]
  public int buildPriority;
  public bool defaultToPrivateOwnership;
  public float interactThreshold = 4f;
  public ItemPair[] build;
  public int proficiencyLevelRequirement;
  public bool dontSaveToDatabase;
  [Header("Build References")]
  public BuildableObjectSoundController soundController;
  [Tooltip("If specialName is set, then it will override the default naming logic of formatting \'type\' into a display string.")]
  public string specialName = string.Empty;
  [Header("Realtime Info")]
  public ulong ID;
  public ulong avatarID;
  public uint colonyID;
  public string ownerName = string.Empty;
  public string colonyName = string.Empty;
  public AvatarFaction faction;
  public string inventory = string.Empty;
  protected PhotonView photonView;

  public string displayName
  {
    get
    {
      if (!string.IsNullOrEmpty(this.specialName))
        return this.specialName;
      // Puts a space before each capital letter and trims the result, so "SolarPanel" becomes
      // "Solar Panel".
      return Regex.Replace(this.type, "[A-Z]", " $0").Trim();
    }
  }

  public string worldName
  {
    get
    {
      if (this.showIDNumber)
        return this.displayName + " " + this.ID;
      return this.displayName;
    }
  }

  public bool saveToDatabase
  {
    get
    {
      // Even objects without the opt-out are saved only when God.Me.loadPersistantObjects is on.
      if (!this.dontSaveToDatabase)
        return God.Me.loadPersistantObjects;
      return false;
    }
  }

  public bool isOwned
  {
    get
    {
      // An avatarID of zero means there is no avatar owner; likewise a colonyID of zero means
      // there is no colony owner.
      return (long) this.avatarID != 0L;
    }
  }

  public bool hasColonyOwner
  {
    get
    {
      return (int) this.colonyID != 0;
    }
  }

  public string colonyDisplayString
  {
    get
    {
      if (!string.IsNullOrEmpty(this.colonyName))
        return this.colonyName;
      return "Colony " + this.colonyID;
    }
  }

  public bool canControl
  {
    get
    {
      // A colony-owned object is controlled by colony membership alone, whoever its avatar owner
      // is.
      if (this.hasColonyOwner)
        return this.IsOwnedByColony(UserStats.ColonyID);
      return this.IsOwnedByAvatar(UserStats.AvatarID);
    }
  }

  public string ownershipString
  {
    get
    {
      // The checks run in priority order: colony owner, no owner, the local avatar, then the
      // owner's name, falling back to the raw avatar ID.
      if (this.hasColonyOwner)
        return "Owned by " + this.colonyDisplayString;
      if (!this.isOwned)
        return "Unowned";
      if (this.IsOwnedByAvatar(UserStats.AvatarID))
        return "Owned by Me";
      string ownership;
      if (!string.IsNullOrEmpty(this.ownerName))
        ownership = "Owned by " + this.ownerName;
      else
        ownership = "Owned by Avatar " + this.avatarID;
      return ownership;
    }
  }

  protected virtual void Awake()
  {
    this.photonView = this.GetComponent<PhotonView>();
  }

  public void InitializeBuildable(bool isNewObject, ulong ID, ulong avatarID, uint colonyID, string ownerName, AvatarFaction faction, string inventory)
  {
    this.ID = ID;
    this.avatarID = avatarID;
    // A new object marked private starts without a colony, whatever colonyID was passed in.
    if (isNewObject && this.defaultToPrivateOwnership)
      this.colonyID = 0U;
    else
      this.colonyID = colonyID;
    this.ownerName = ownerName;
    this.faction = faction;
    this.inventory = inventory;
  }

  public virtual void ConvertToColony(uint colonyID, string colonyName)
  {
    // PhotonTargets.All also runs the RPC on the sender, so every client, the local one included,
    // updates through SendConvertToColony.
    this.photonView.RPC("SendConvertToColony", PhotonTargets.All, colonyID, colonyName);
  }

  public bool IsOwnedByAvatar(ulong avatarID)
  {
    if (this.isOwned)
      return (long) this.avatarID == (long) avatarID;
    return false;
  }

  public bool IsOwnedByColony(uint colonyID)
  {
    if (this.hasColonyOwner)
      return (int) this.colonyID == (int) colonyID;
    return false;
  }

  public bool IsInFaction(AvatarFaction faction)
  {
    return this.faction == faction;
  }

  public void OnBuild()
  {
    if (!(this.soundController != null))
      return;
    this.soundController.OnBuild();
  }

  [PunRPC]
  public void SendConvertToColony(uint colonyID, string colonyName)
  {
    this.colonyID = colonyID;
    this.colonyName = colonyName;
  }

  public virtual void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
  {
    if (stream.isWriting)
    {
      // Unsigned IDs are sent as signed values of the same width and cast back on receipt; the
      // bits survive the round trip, so even large ulong values come back intact.
      stream.SendNext((long) this.ID);
      stream.SendNext((long) this.avatarID);
      stream.SendNext((int) this.colonyID);
      stream.SendNext(this.ownerName);
      stream.SendNext((int) this.faction);
    }
    else
    {
      this.ID = (ulong) (long) stream.ReceiveNext();
      this.avatarID = (ulong) (long) stream.ReceiveNext();
      this.colonyID = (uint) (int) stream.ReceiveNext();
      this.ownerName = (string) stream.ReceiveNext();
      this.faction = (AvatarFaction) (int) stream.ReceiveNext();
    }
  }
}
