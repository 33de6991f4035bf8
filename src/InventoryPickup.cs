/*
 * A dropped item lying in the world that the player can highlight, inspect and pick up. The owner,
 * or a copy with no PhotonView, runs physics and the lifetime timeout. Other clients hold it
 * kinematic and ease it toward the position and rotation streamed in OnPhotonSerializeView.
 * Picking up adds the item to the player's inventory, then SendDestroyPickup fires onPickup,
 * removes the saved record and destroys the object. Persistent items are saved on drop and removed
 * on pickup, through a web request or a local save depending on the game mode. Start can be run
 * early by the HUD callbacks and guards against running twice.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using HighlightingSystem;

[RequireComponent(typeof (Rigidbody))]
public class InventoryPickup : MonoBehaviour, IHUDable, IInteractable
{
	public delegate void OnPickup (InventoryPickup pickup);
	public event OnPickup onPickup;

    /// <summary>
    /// Zero means no saved record yet. The id comes back from LocalSaveLoadUtility or from the web
    /// response once the pickup is saved.
    /// </summary>
    public ulong ID;

    public float interactThreshold = 2.0f;
    /// <summary>
    /// Each Vector2 here is a min and max range for Random.Range. For example, a toss impulse falls
    /// between 10 and 12.
    /// </summary>
    public Vector2 tossForce = new Vector2(10, 12);
    public Vector2 throwForce = new Vector2(5, 10);
    public Vector2 throwTorque = new Vector2(10, 20);
    public LayerMask groundMask;
    /// <summary>
    /// Each axis is scaled independently, so a mesh can end up, for example, 0.9 wide and 1.1 tall.
    /// </summary>
    public Vector2 scaleVariation = new Vector2 (0.9f, 1.1f);
    /// <summary>
    /// Converted to seconds when checked: 20 minutes gives 1200 seconds after Start.
    /// </summary>
    public float lifetimeInMinutes = 20;
    public Transform meshTransform;
    public PickupCanvas canvasPrefab;

    /// <summary>
    /// When set, saveToDatabase returns false and the pickup is neither saved nor removed from
    /// storage.
    /// </summary>
    public bool dontSaveToDatabase; // this will save the pickup to the database
	/// <summary>
	/// Chooses between snapping the item to the ground and throwing it. On the owner it also sets
	/// the rigidbody's kinematic state each frame.
	/// </summary>
	public bool isKinematic;
	
	// Deadreckoning
	public float repPositionSmooth = 8;
	public float repRotationSmooth = 8;
	
    private bool m_isDead;
    private bool m_init;
	private PickupCanvas pickupCanvas { get; set; }
	private Rigidbody m_rigidbody;
	private PhotonView m_photonView;
	private Highlighter m_highlighter;

    private ItemInfo m_info;
	public ItemInfo info
    {
        get
        {
            if (m_info == null)
            {
                // Cached on first access from the Item component, which must sit on the same
                // object.
                m_info = GetComponent<Item>().itemInfo;
            }
            return m_info;
        }
    }
	
	public bool saveToDatabase
    {
        get
        {
            return (!dontSaveToDatabase && God.Me.loadPersistantObjects);
        }
    }
    private float startTime { get; set; }

    public Rigidbody rigidbody
    {
        get
        {
            if (m_rigidbody == null)
            {
                m_rigidbody = GetComponent<Rigidbody>();
            }
            return m_rigidbody;
        }
    }
	
    /// <summary>
    /// Set by the loader and streamed to other clients. When true, non-owners also simulate physics
    /// instead of easing toward the streamed pose.
    /// </summary>
    private bool runLocalPhysics { get; set; }
	
	private Vector3 desiredPosition { get; set; }
	private Quaternion desiredRotation { get; set; }

    #region HUD

    public bool hudIsValid
    {
        get
        {
            // Unity's overloaded equality makes this false once the pickup has been destroyed.
            return this != null;
        }
    }

    public string hudName
    {
        get
        {
            return info.displayName;
        }
    }

    public string hudSubtitle
    {
        get
        {
            return string.Empty;
        }
    }
    
    public string hudOwnerName
    {
        get
        {
            return string.Empty;
        }
    }

    public bool hudShowHealth
    {
        get
        {
            return false;
        }
    }

    public float hudHealthAmount
    {
        get
        {
            return 0.0f;
        }
    }
    
    public Relationship hudRelationship
    {
        get
        {
            return Relationship.NEUTRAL;
        }
    }
    
    public bool hudHasSecondary
    {
        get
        {
            return false;
        }
    }
    
    public Color hudSecondaryColor
    {
        get
        {
            return Color.white;
        }
    }

    public float hudSecondaryAmount
    {
        get
        {
            return 0.0f;
        }
    }

    public bool refreshOnToolModeChange
    {
        get
        {
            return false;
        }
    }

    public IInteractable interactableComponent
    {
        get
        {
            return this;
        }
    }

    #endregion

    #region IInteractable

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

            list.Add(new MenuOption("Pickup", "PickUp"));
                
            return list;
        }
    }
    
    public float interactDistance
    {
        get
        {
            return interactThreshold;
        }
    }

    public bool hudHideOnInteract
    {
        get
        {
            return true;
        }
    }

    #endregion
	
	void Awake()
	{
	}
	
	// Use this for initialization
	void Start ()
	{
	    // OnActivateHUD and OnActivateInteraction call Start directly, so this guard keeps the
	    // setup from running twice.
	    if (m_init)
	    {
	        return;
	    }
	    m_init = true;

	    startTime = Time.time;
		
        // Moves every pickup under one shared world parent.
        transform.parent = World.PickupParent;
		
		m_photonView = GetComponent<PhotonView>();
		m_highlighter = GetComponent<Highlighter>();

        if (meshTransform != null)
            meshTransform.localScale = new Vector3(Random.Range(scaleVariation.x, scaleVariation.y), 
                Random.Range(scaleVariation.x, scaleVariation.y), Random.Range(scaleVariation.x, scaleVariation.y));

	    if (canvasPrefab != null)
	    {
	        // The info canvas is created as a child and kept hidden until SetUIDisplay shows it
	        // during interaction.
	        pickupCanvas = Instantiate(canvasPrefab, transform.position, transform.rotation) as PickupCanvas;
            pickupCanvas.transform.SetParent(transform);
	        pickupCanvas.name = canvasPrefab.name;
	        pickupCanvas.target = transform;
            pickupCanvas.gameObject.SetActive(false);
	    }

	    // Seeding the targets with the current pose keeps non-owners from sliding toward the
	    // origin before the first stream update arrives.
	    desiredPosition = transform.position;
	    desiredRotation = transform.rotation;
	}

	// Update is called once per frame
	void Update ()
	{
		// clean inventory item count
        if (info.count <= 0)
        {
            info.count = 1;
        }

		// Deadreckoning
		if(m_photonView == null || m_photonView.isMine || runLocalPhysics == true)
		{
			// The owner, an unnetworked copy, or a copy running local physics keeps the configured
			// kinematic state. Any other copy is held kinematic and follows the streamed pose.
			rigidbody.isKinematic = isKinematic; // only apply kinematic on masters and runLocal
		}
		else
		{
			rigidbody.isKinematic = true;
			
			transform.position = Vector3.Slerp(transform.position, desiredPosition, Time.deltaTime * repPositionSmooth);
			transform.rotation = Quaternion.Slerp(transform.rotation, desiredRotation, Time.deltaTime * repRotationSmooth);
		}
		
        // lifetime
        if (!info.persistant)
        {
            // Only non-persistent items expire, and only the owner or an unnetworked copy times
            // them out.
            if (m_photonView == null || m_photonView.isMine)
            {
		        if (Time.time > startTime + lifetimeInMinutes * 60)
		        {
		            if (m_photonView == null)
		            {
                        // destroy on all
                        SendDestroyPickup();
		            }
		            else
		            {
                        // An RPC to All runs SendDestroyPickup on every client, so each marks the
                        // pickup dead.
                        m_photonView.RPC("SendDestroyPickup", PhotonTargets.All);
		            }
		        }
            }
        }
	}

    public void InitializeLoadedPickUpFromDatabase(ulong ID, int amount, float durability, string storageItem, string timeStamp, bool tossUp, bool runLocalPhysics)
    {
        this.ID = ID;
        this.runLocalPhysics = runLocalPhysics;

        info.Set(amount, durability, storageItem);

        // An id of zero means the item is new, so it is dropped, which also saves it and obtains
        // an id. A stored id means it was already placed, so only its colliders are enabled.
        if (ID == 0)
        {
            Drop(tossUp);
        }
        else
        {
            ActivateColliders();
        }
    }

    private void UpdateLocalPickup()
    {
        var durability = 1.0f;
        var storageType = string.Empty;

        if (info is ToolInfo)
            durability = (info as ToolInfo).durability;
        if (info is StorageInfo)
            storageType = (info as StorageInfo).storageType;

        // The local record is colon-separated: type, position x|y|z, rotation x|y|z|w, amount,
        // durability, storage type, then three fixed zero fields.
        string data = "";
        data += info.type;
        data += ":";
        data += transform.position.x + "|" + transform.position.y + "|" + transform.position.z;
        data += ":";
        data += transform.rotation.x + "|" + transform.rotation.y + "|" + transform.rotation.z;
        data += "|" + transform.rotation.w;
        data += ":" + info.amount;
        data += ":" + durability;
        data += ":" + storageType;
        data += ":0:0:0"; // destroyable/fireRate:ujSkinID1:ujSkinID2:ujSkinID3 (depends on type)

        // The returned id replaces the current one, so a new item keeps the id it was assigned
        // here.
        ID = LocalSaveLoadUtility.DynamicUpdateItem(ID, data);
    }

    public IEnumerator UpdatePickUpInDatabase()
    {
        var durability = 1.0f;
        var storageType = string.Empty;

        if (info is ToolInfo)
            durability = (info as ToolInfo).durability;
        if (info is StorageInfo)
            storageType = (info as StorageInfo).storageType;

        WWW info_get = null;
		// Floats are formatted with the invariant culture, so the decimal separator is a dot
		// whatever the machine's locale.
		string url =
            Config.PHP.PostPickupObjectUpdate
		    + "?ID=" + ID
            + "&type=" + info.type
		    + "&location=" + WWW.EscapeURL(MultiplayerController.SaveRoomName)
            + "&position=" + transform.position.x.ToString(CultureInfo.InvariantCulture) + "|" + transform.position.y.ToString(CultureInfo.InvariantCulture) + "|" + transform.position.z.ToString(CultureInfo.InvariantCulture)
            + "&rotation=" + transform.rotation.x.ToString(CultureInfo.InvariantCulture) + "|" + transform.rotation.y.ToString(CultureInfo.InvariantCulture) + "|" + transform.rotation.z.ToString(CultureInfo.InvariantCulture) + "|" + transform.rotation.w.ToString(CultureInfo.InvariantCulture)
            + "&amount=" + info.amount
	        + "&durability=" + durability.ToString(CultureInfo.InvariantCulture)
	        + "&storageType=" + storageType;

        print(url);

        info_get = new WWW(url);
        // The URL is built before this first yield. Because StartCoroutine runs the body up to
        // here at once, the saved pose is the pose at the moment of the call.
        yield return info_get;

        if (info_get.error != null)
        {
            print("There was an error: " + info_get.error);
        }
        else
        {
            print(info_get.text); // this shows the raw php result in your Unity console window
            // Parsing fails with an exception if the response text is not a plain number.
            ID = ulong.Parse(info_get.text);
        }
    }

    private void DestroyLocalPickup()
    {
        LocalSaveLoadUtility.RemoveItem(ID);

        Destroy(gameObject);
    }

    public IEnumerator DestroyPickUpObjectInDatabase()
    {
        WWW info_get = null;
        string url = Config.PHP.PostPickupObjectDestroy + "?ID=" + ID;

        print(url);

        info_get = new WWW(url);
        yield return info_get;

        if (info_get.error != null)
        {
            print("There was an error: " + info_get.error);
        }
        else
        {
            print(info_get.text); // this shows the raw php result in your Unity console window
            // The object is destroyed only after a successful request; on an error it stays in the
            // scene.
            Destroy(gameObject);
        }
    }
	
	void SetUIDisplay()
	{
		if(pickupCanvas == null)
				return;
        
		pickupCanvas.SetInfo(info);
		pickupCanvas.gameObject.SetActive(true);
	}
	
	void HideUIDisplay()
	{
		if(pickupCanvas == null)
				return;
			
		pickupCanvas.gameObject.SetActive(false);
	}

	void PlaceOnGround()
	{
		RaycastHit hit;
		
		// Casts straight down with no distance limit against groundMask. On a miss the item stays
		// where it is, and its colliders are enabled either way.
		if(Physics.Raycast(transform.position, -Vector3.up, out hit, Mathf.Infinity, groundMask))
		{
			transform.position = hit.point;
		}
		
		ActivateColliders();
    }
	
    void Throw(bool tossUp)
    {
        if (rigidbody == null)
        {
            return;
        }

        rigidbody.isKinematic = false;

        if (tossUp)
        {
            // toss
            SetActiveColliders(false);
            Invoke("ActivateColliders", 0.25f);
            // Tilts up toward forward by a random angle of up to 30 degrees. A negative angle
            // makes RotateTowards turn away from forward instead.
            var throwDirection = Vector3.RotateTowards(Vector3.up, transform.forward, Random.Range((Mathf.PI / 6.0f) * -1, Mathf.PI / 6.0f), 0f);
            rigidbody.AddForce(throwDirection * Random.Range(tossForce.x, tossForce.y), ForceMode.Impulse);
        }
        else
        {
            // throw
            var throwDirection = (Vector3.RotateTowards(transform.forward, -transform.forward, 
                Random.Range((Mathf.PI / 4.0f) * -1, Mathf.PI / 4.0f), 0f)).NoHeight();
            throwDirection.Normalize();
            rigidbody.AddForce(throwDirection * Random.Range(throwForce.x, throwForce.y), ForceMode.Impulse);
        }

        // Adds a random spin to either kind of drop.
        rigidbody.AddTorque(Random.onUnitSphere * Random.Range(throwTorque.x, throwTorque.y), ForceMode.Impulse);
    }
	
	void ActivateColliders()
	{
		SetActiveColliders(true);
	}
	
	void SetActiveColliders(bool value)
	{
        print("Set Colliders: " + value);
		var colliders = 
			GetComponentsInChildren<Collider>();
		foreach(var col in colliders)
		{
		    // Only solid colliders are switched; trigger colliders keep their current state.
		    if (!col.isTrigger)
		    {
		        col.enabled = value;
		    }
		}
	}
	
	void RemovePickupFromDatabase()
	{
        // Only persistent items that are allowed to save are removed. Colony defense mode leaves
        // storage alone.
        if (info.persistant && saveToDatabase)
	    {
	        switch (MainMenu.CurrentGameMode)
	        {
                case GameMode.ONLINE_CAMPAIGN:
                    StartCoroutine("DestroyPickUpObjectInDatabase");
	                break;
                case GameMode.ONLINE_COLONYDEFENSE:
	                break;
                case GameMode.LOCAL_SINGLEPLAYER:
                    DestroyLocalPickup();
	                break;
                case GameMode.ONLINE_PRIVATEUNIVERSE:
                    StartCoroutine("DestroyPickUpObjectInDatabase");
	                break;
	        }
	    }
	}

    public void PickUp()
    {
		// The sound plays even when the guard below then rejects the pickup.
		PlayerSoundController.Me.PlaySound(SoundType.PICK_UP);

        // Once a destroy has been requested the pickup is dead, so a repeated call cannot add the
        // item twice.
        if (m_isDead)
        {
            return;
        }

        // If the inventory refuses the item, the pickup stays in the world.
        if (PlayerInventory.Me.AddInventory(info, true))
        {
            if (m_photonView == null)
            {
                SendDestroyPickup();
            }
            else
            {
                m_photonView.RPC("SendDestroyPickup", PhotonTargets.All);
            }
        }
    }

	public void Drop(bool tossUp)
	{
		// apply physics on master
		if(isKinematic)
		{
			PlaceOnGround();
    	}
    	else
    	{
    	    Throw(tossUp);
    	}

	    // Runs after the throw is applied, but the saved position is still the pose at the moment
	    // of the drop, because both save paths read it right away.
	    if (info.persistant && saveToDatabase)
	    {
	        switch (MainMenu.CurrentGameMode)
	        {
                case GameMode.ONLINE_CAMPAIGN:
                    StartCoroutine("UpdatePickUpInDatabase");
	                break;
                case GameMode.ONLINE_COLONYDEFENSE:
	                break;
                case GameMode.LOCAL_SINGLEPLAYER:
                    UpdateLocalPickup();
	                break;
                case GameMode.ONLINE_PRIVATEUNIVERSE:
                    StartCoroutine("UpdatePickUpInDatabase");
	                break;
	        }
	    }
	}

    public void OnActivateHUD()
    {
        // The HUD can target a pickup before Unity has run its Start, so the setup runs here
        // first.
        if (!m_init) // not initialized
        {
            Start();
        }

        if (m_highlighter != null)
        {
            m_highlighter.ConstantOn(FXManager.Me.validColor, FXManager.Me.highlightFadeTime);
        }
    }
    
    public void OnDeactivateHUD()
    {
        if (m_highlighter != null)
        {
            m_highlighter.ConstantOff(FXManager.Me.highlightFadeTime);
        }
    }

    public void OnActivateInteraction()
    {
        if (!m_init) // not initialized
        {
            Start();
        }

        SetUIDisplay();

        if (MissionSystem.Me != null && MissionSystem.Me.isActive)
        {
            // Picking this item type up while a mission is active completes the matching mission.
            switch(info.type)
            {
                case "InflatableDomeKit":
                    MissionSystem.Me.OnCompleteMission("FindInflatableDomeKit");
                    break;
            }
        }
    }

    public void OnDeactivateInteraction()
    {
        HideUIDisplay();
    }

    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo photonMessageInfo)
	{
        // The reading branch must read these seven values in this same order.
        if (stream.isWriting)
        {
            // Send things
            stream.SendNext(ID);
            stream.SendNext(info.amount);
            stream.SendNext(info is ToolInfo ? (info as ToolInfo).durability : 1f);
            // This one string carries the storage type for storage items and the magazine type for
            // weapons; other items send an empty string.
            stream.SendNext(info is StorageInfo ? (info as StorageInfo).storageType : info is WeaponInfo ? (info as WeaponInfo).magazineType : string.Empty);
			stream.SendNext(runLocalPhysics);
			stream.SendNext(transform.position);
			stream.SendNext(transform.rotation);
        }
        else
        {
            // Read things in the same order you send them.
            // Write+Read = two buffers. If you have extra data in one, it will stay there!
            ID = (ulong) stream.ReceiveNext();

            var amount = (int)stream.ReceiveNext();
            var durability = (float)stream.ReceiveNext();
            var storageType = (string)stream.ReceiveNext();
            var runLocal = (bool) stream.ReceiveNext();

            // Runs the drop physics once, on the first update where runLocal turns true, rather
            // than on every stream tick.
            if (runLocal && runLocalPhysics == false) // only apply physics once
			{
				if(isKinematic) // no physics just place
				{
					PlaceOnGround();
            	}
            	else
            	{
            	    Throw(true);
            	}
			}
			
			runLocalPhysics = runLocal;
			
			// The streamed pose is stored as the target that Update eases toward on non-owners.
			desiredPosition = (Vector3)stream.ReceiveNext();
			desiredRotation = (Quaternion)stream.ReceiveNext();

            info.Set(amount, durability, storageType);
        }
    }

    [PunRPC]
    public void SendDestroyPickup()
    {
        // Set on every client that receives the call, so none of them accepts a further PickUp.
        m_isDead = true;

		// Only the owner, or an unnetworked copy, fires the event, removes the saved record and
		// destroys the object. PhotonNetwork.Destroy removes the object on all clients.
		if(m_photonView == null || m_photonView.isMine)
		{
            if (onPickup != null)
            {
                onPickup(this);
            }

            if (info.persistant)
            {
                RemovePickupFromDatabase();
            }

            // network destroy
            if (m_photonView == null)
            {
                Destroy(gameObject);
            }
            else
            {
                PhotonNetwork.Destroy(gameObject);
            }
        }
    }
}
