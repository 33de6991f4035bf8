/*
 * Keeps a networked vehicle's ownership, part states and transform in step with a persistent store
 * chosen by game mode. InitializeOwner sets the ownership fields, and the ownership properties
 * compare them with the current user's IDs. A new vehicle is saved once, through
 * InitializeNewVehicleFromNetwork, either to a local save utility or by a web request whose reply
 * becomes ID; later updates and removals reuse that ID. FormatInfoArrays must run before a save or
 * update so that the slot string is current. Removal also tells other clients over Photon to drop
 * their copies.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using OsirisNewDawn.Core;

[RequireComponent(typeof(PhotonView))]
public class DatabaseVehicle : MonoBehaviour
{
    /// <summary>
    /// Ownership fields; a zero avatarID or colonyID means there is no owner of that kind.
    /// </summary>
    [Header("Realtime Info")]
    public ulong ID;
    public ulong avatarID;
    public uint colonyID;
    public AvatarFaction faction;
    public string ownerName = string.Empty;
    public string colonyName = string.Empty;
    public string room;

    public string type;

    public DatabaseVehicleWheel[] databaseVehicleWheel;
    public DatabaseVehicleDoor[] databaseVehicleDoor;
    public DatabaseVehicleSlot[] databaseVehicleSlot;

    public bool levelDesignObject;

    private PhotonView photonView;

    private string fragmentArray = string.Empty;
    private string wheelArray = string.Empty;
    private string doorArray = string.Empty;

    private string slotArray = string.Empty;

    public bool isOwned { get { return avatarID != 0; } }
    public bool hasColonyOwner { get { return colonyID != 0; } }

    /// <summary>
    /// Falls back to a generated label when the name is empty, so colonyID 5 with an empty
    /// colonyName gives "Colony 5".
    /// </summary>
    public string colonyDisplayString
    {
        get
        {
            return string.IsNullOrEmpty(colonyName) ? "Colony " + colonyID : colonyName;
        }
    }
    /// <summary>
    /// A colony owner takes precedence: when colonyID is set, only the current user's colony is
    /// checked, even if avatarID is also set.
    /// </summary>
    public bool canControl
    {
        get
        {
            if (hasColonyOwner)
                return IsOwnedByColony(UserStats.ColonyID);
            else
                return IsOwnedByAvatar(UserStats.AvatarID);
        }
    }
    /// <summary>
    /// Uses the same precedence as canControl. An avatar owner that matches the current user reads
    /// as owned by me; otherwise the owner name is used, or the avatar ID when that name is empty.
    /// </summary>
    public string ownershipString
    {
        get
        {
            if (hasColonyOwner)
                return "Owned by ".Concat(colonyDisplayString);
            else if (isOwned)
                return IsOwnedByAvatar(UserStats.AvatarID) ? "Owned by Me" : "Owned by ".Concat(string.IsNullOrEmpty(ownerName) ? "Avatar ".Concat(avatarID) : ownerName);
            else
                return "Unowned";
        }
    }

    /// <summary>
    /// Caches the PhotonView, which RequireComponent keeps on the object; the ownership check in
    /// UpdateDatabaseVehicle and the destroy RPC depend on it.
    /// </summary>
    void OnEnable()
    {
        if (photonView == null)
        {
            photonView = GetComponent<PhotonView>();
        }
    }

    void Start()
    {
        // Objects placed for level design are removed at start, so only spawned vehicles remain.
        // Other vehicles are reparented under the shared vehicle parent, or end up at the scene
        // root when it is null.
        if (levelDesignObject)
            Destroy(gameObject);
        else
        {
            if (World.VehicleParent == null)
                print("Vehicle Parent is NULL");
            else
                print("Vehicle Parent is " + World.VehicleParent.name);

            transform.parent = World.VehicleParent;
        }
    }

    /// <summary>
    /// Copies only these values; colonyName and room are left untouched.
    /// </summary>
    public void InitializeOwner(ulong ID, ulong avatarID, uint colonyID, string ownerName, AvatarFaction faction)
    {
        this.ID = ID;
        this.avatarID = avatarID;
        this.colonyID = colonyID;
        this.ownerName = ownerName;
        this.faction = faction;
    }

    public bool IsOwnedByAvatar(ulong avatarID)
    {
        return isOwned && this.avatarID == avatarID;
    }

    public bool IsOwnedByColony(uint colonyID)
    {
        return hasColonyOwner && this.colonyID == colonyID;
    }

    public bool IsInFaction(AvatarFaction faction)
    {
        return this.faction == faction;
    }

    /// <summary>
    /// Saves only when persistent objects are enabled, and colony defense mode never saves. Online
    /// saves finish asynchronously, so ID stays unset until the reply arrives.
    /// </summary>
    public void InitializeNewVehicleFromNetwork()
    {
        if (God.Me.loadPersistantObjects)
        {
            switch (MainMenu.CurrentGameMode)
            {
                case GameMode.ONLINE_CAMPAIGN:
                    StartCoroutine(SaveNewVehicleToDatabase());
                    break;
                case GameMode.ONLINE_COLONYDEFENSE:
                    break;
                case GameMode.LOCAL_SINGLEPLAYER:
                    SaveNewLocalVehicle();
                    break;
                case GameMode.ONLINE_PRIVATEUNIVERSE:
                    StartCoroutine(SaveNewVehicleToDatabase());
                    break;
            }
        }
    }

    public void InitializeLoadedVehicleFromDatabase()
    {
        slotArray = string.Empty;
    }

    /// <summary>
    /// Rebuilds the part strings with a "|" after every entry, so slot states 0,1,0 give "0|1|0|";
    /// a null or empty array gives an empty string.
    /// </summary>
    private void FormatInfoArrays(bool useMaxHP = true)
    {
        fragmentArray = string.Empty;
        wheelArray = string.Empty;
        doorArray = string.Empty;
        slotArray = string.Empty;

        int i;

        if (databaseVehicleWheel != null)
        {
            for (i = 0; i < databaseVehicleWheel.Length; i++)
            {
                wheelArray += databaseVehicleWheel[i].hitPoints + "|";
            }
        }

        if (databaseVehicleDoor != null)
        {
            for (i = 0; i < databaseVehicleDoor.Length; i++)
            {
                doorArray += databaseVehicleDoor[i].hitPoints + "|";
            }
        }

        if (databaseVehicleSlot != null)
        {
            for (i = 0; i < databaseVehicleSlot.Length; i++)
            {
                slotArray += databaseVehicleSlot[i].state + "|";
            }
        }
    }

    /// <summary>
    /// Joins record fields with ":" and vector components with "|", in the order type, position,
    /// rotation, slots, avatar, colony, owner name, faction number; the value returned by the save
    /// utility becomes ID.
    /// </summary>
    void SaveNewLocalVehicle()
    {
        FormatInfoArrays();
        string info = type + ":" +
            transform.position.x + "|" + transform.position.y + "|" + transform.position.z + ":" +
            transform.rotation.x + "|" + transform.rotation.y + "|" + transform.rotation.z + "|" + transform.rotation.w + ":" +
            slotArray + ":" +
            avatarID + ":" +
            colonyID + ":" +
            ownerName + ":" +
            (int)faction;
        ID = LocalSaveLoadUtility.AddNewVehicle(info, true);
    }

    /// <summary>
    /// The reply body, once trimmed, must be a plain number, and it becomes ID; a non-numeric reply
    /// makes UInt64.Parse throw. On a request error ID is left unchanged.
    /// </summary>
    public IEnumerator SaveNewVehicleToDatabase()
    {
        FormatInfoArrays();

        // Floats are written with the invariant culture, so a decimal point is sent whatever the
        // client's locale.
        string url = Config.PHP.PostVehicle + "?location=" + WWW.EscapeURL(MultiplayerController.SaveRoomName) + "&type=" + type +
            "&position=" + transform.position.x.ToString(CultureInfo.InvariantCulture) + "|" + transform.position.y.ToString(CultureInfo.InvariantCulture) + "|" + transform.position.z.ToString(CultureInfo.InvariantCulture) +
            "&rotation=" + transform.rotation.x.ToString(CultureInfo.InvariantCulture) + "|" + transform.rotation.y.ToString(CultureInfo.InvariantCulture) + "|" + transform.rotation.z.ToString(CultureInfo.InvariantCulture) + "|" + transform.rotation.w.ToString(CultureInfo.InvariantCulture) +
            "&slots=" + slotArray + "&avatarID=" + avatarID + "&colonyID=" + colonyID;

        Debug.Log(url);

        WWW info_get = new WWW(url);
        yield return info_get;
        if (!string.IsNullOrEmpty(info_get.error))
        {
            // there was an error
            Debug.Log("There was an error: " + info_get.error);
        }
        else
        {
            Debug.Log(info_get.text);
            string info = info_get.text;
            info = info.Trim();
            ID = UInt64.Parse(info);
        }
    }

    /// <summary>
    /// Only the Photon owner of this view writes, so a single client updates the record for each
    /// vehicle. Formatting happens here because UpdateLocalVehicle and the online update read
    /// slotArray without rebuilding it.
    /// </summary>
    public void UpdateDatabaseVehicle()
    {
        if (!photonView.isMine)
            return;

        if (God.Me.loadPersistantObjects)
        {
            FormatInfoArrays(false);

            switch (MainMenu.CurrentGameMode)
            {
                case GameMode.ONLINE_CAMPAIGN:
                    StartCoroutine(UpdateVehicleInfoInDatabase());
                    break;
                case GameMode.ONLINE_COLONYDEFENSE:
                    break;
                case GameMode.LOCAL_SINGLEPLAYER:
                    UpdateLocalVehicle();
                    break;
                case GameMode.ONLINE_PRIVATEUNIVERSE:
                    StartCoroutine(UpdateVehicleInfoInDatabase());
                    break;
            }
        }
    }

    /// <summary>
    /// Uses the same field order as SaveNewLocalVehicle and relies on the caller having already
    /// formatted slotArray.
    /// </summary>
    private void UpdateLocalVehicle()
    {
        string info = type + ":" +
            transform.position.x + "|" + transform.position.y + "|" + transform.position.z + ":" +
            transform.rotation.x + "|" + transform.rotation.y + "|" + transform.rotation.z + "|" + transform.rotation.w + ":" +
            slotArray + ":" +
            avatarID + ":" +
            colonyID + ":" +
            ownerName + ":" +
            (int)faction;
        LocalSaveLoadUtility.UpdateVehicle(ID, info);
    }

    /// <summary>
    /// Sends position, rotation and slots for an existing record, so it needs the ID from an
    /// earlier save.
    /// </summary>
    public IEnumerator UpdateVehicleInfoInDatabase()
    {
        WWW info_get = null;

        string url = Config.PHP.PostVehicleUpdate + "?ID=" + ID +
            "&location=" + WWW.EscapeURL(MultiplayerController.SaveRoomName) +
            "&position=" + transform.position.x.ToString(CultureInfo.InvariantCulture) + "|" + transform.position.y.ToString(CultureInfo.InvariantCulture) + "|" + transform.position.z.ToString(CultureInfo.InvariantCulture) +
            "&rotation=" + transform.rotation.x.ToString(CultureInfo.InvariantCulture) + "|" + transform.rotation.y.ToString(CultureInfo.InvariantCulture) + "|" + transform.rotation.z.ToString(CultureInfo.InvariantCulture) + "|" + transform.rotation.w.ToString(CultureInfo.InvariantCulture) +
            "&slots=" + slotArray;

        print(url);

        info_get = new WWW(url);
        yield return info_get;
        if (info_get.error != null)
        {
            // there was an error
            print("There was an error: " + info_get.error);
        }
        else
        {
            print(info_get.text);
        }
    }

    public void AssignFragmentHealth(string fragmentHealth)
    {

    }

    /// <summary>
    /// When persistent objects are off, or in colony defense mode, the object is destroyed at once
    /// and the store is not changed.
    /// </summary>
    public void DestroyVehicle()
    {
        if (God.Me.loadPersistantObjects)
        {
            switch (MainMenu.CurrentGameMode)
            {
                case GameMode.ONLINE_CAMPAIGN:
                    StartCoroutine(RemoveVehicleObjectFromDatabase());
                    break;
                case GameMode.ONLINE_COLONYDEFENSE:
                    Destroy(gameObject);
                    break;
                case GameMode.LOCAL_SINGLEPLAYER:
                    DestroyLocalVehicle();
                    break;
                case GameMode.ONLINE_PRIVATEUNIVERSE:
                    StartCoroutine(RemoveVehicleObjectFromDatabase());
                    break;
            }
        }
        else
            Destroy(gameObject);
    }

    private void DestroyLocalVehicle()
    {
        LocalSaveLoadUtility.RemoveVehicle(ID);
        Destroy(gameObject);
    }

    /// <summary>
    /// Other clients are told to destroy their copies before the request is sent. The local object
    /// is destroyed only after a successful reply, so on an error it stays in the scene.
    /// </summary>
    public IEnumerator RemoveVehicleObjectFromDatabase()
    {
        photonView.RPC("SendDestroyVehicle", PhotonTargets.Others);

        WWW info_get = null;

        string url = Config.PHP.PostVehicleRemove + "?ID=" + ID;

        print(url);

        info_get = new WWW(url);
        yield return info_get;
        if (info_get.error != null) // there was an error
        {
            print("There was an error: " + info_get.error);
        }
        else
        {
            print(info_get.text);
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// The trailing "|" leaves an empty last element, which the loop skips. For example, "10|0|"
    /// gives two entries, and the second wheel gets 0 hit points and is hidden. Each part must
    /// parse as an int, and the wheel array must be at least that long.
    /// </summary>
    public void AssignWheelHealth(string wheelsHealth)
    {
        string[] wheels = wheelsHealth.Split(new char[] { '|' });

        for (int i = 0; i < wheels.Length - 1; i++)
        {
            databaseVehicleWheel[i].hitPoints = int.Parse(wheels[i]);
            if (databaseVehicleWheel[i].hitPoints == 0)
            {
                databaseVehicleWheel[i].gameObject.SetActive(false);
            }
            else
            {
                databaseVehicleWheel[i].gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Reads the same trailing-separator format as the wheel string; it sets door states without
    /// changing whether the doors are active.
    /// </summary>
    public void AssignDoorStates(string doorStates)
    {
        string[] doors = doorStates.Split(new char[] { '|' });

        for (int i = 0; i < doors.Length - 1; i++)
        {
            databaseVehicleDoor[i].state = int.Parse(doors[i]);
        }
    }

    /// <summary>
    /// Runs on other clients when RemoveVehicleObjectFromDatabase sends it.
    /// </summary>
    [PunRPC]
    public void SendDestroyVehicle()
    {
        Destroy(gameObject);
    }
}
