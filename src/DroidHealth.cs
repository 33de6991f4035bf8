/*
 * Holds a droid's ownership, health and energy and presents them on the HUD. Ownership comes from
 * InitializeOwner or the Photon stream and decides who can control the droid, what relationship
 * the HUD shows, and whose damage is refused. TakeDamage feeds UpdateHealth, which clamps health,
 * destroys the droid over Photon at zero and, after crossing the low-health threshold, sends a
 * message one second later. Energy drains every frame in Update, and the HUD highlight is
 * delegated to the RepairDroidController on the same object.
 */
using UnityEngine;

public class DroidHealth : MonoBehaviour, IDamageable, IHUDable
{
    #region Variables

    #region Ownership
    /// <summary>
    /// An ID of 0 means no owner of that kind, so IsOwnedByAvatar and IsOwnedByColony never match
    /// it.
    /// </summary>
    [Header("Ownership")]
    public ulong avatarID = 0;             //avatar ID
    public uint colonyID = 0;              //colony ID
    public AvatarFaction faction;          //avatar faction
    #endregion

    #region Stats
    [Header("Stats")]
    public string droidType = "General Purpose Droid"; //the type of droid
    public string droidName = "Droid"; //the name of the droid
    #endregion

    #region Health and Energy
    [Header("Health")]
    public int maxHealth = 50;
    public int currentHealth = 0;
    /// <summary>
    /// Fraction of maxHealth: 0.3 with a max of 50 puts the line at 15 health.
    /// </summary>
    public float lowHealthThreshold = 0.3f;
    [Header("Energy")]
    public float maxEnergy = 100;
    public float currentEnergy = 0;
    /// <summary>
    /// Energy lost per second: 0.15 drains the default 100 in about 667 seconds.
    /// </summary>
    public float normalEnergyDepletionRate = 0.15f;
    #endregion

    public string ownerName = string.Empty;
    #endregion

    #region Functions

    public RepairDroidController controller
    {
        get
        {
            if (m_controller == null)
            {
                m_controller = GetComponent<RepairDroidController>();
            }

            return m_controller;
        }
    }
    private RepairDroidController m_controller;

    public bool isOwned
    {
        get
        {
            return avatarID != 0;
        }
    }
    public bool hasColonyOwner
    {
        get
        {
            return colonyID != 0;
        }
    }
    public bool canControl
    {
        get
        {
            // True for the owning avatar or the owning colony; with both IDs at 0, no one can
            // control the droid.
            return IsOwnedByAvatar(UserStats.AvatarID) || IsOwnedByColony(UserStats.ColonyID);
        }
    }
    public bool hudIsValid
    {
        get
        {
            return this != null;
        }
    }

    public string hudName
    {
        get
        {
            return droidName;
        }
    }
    public string hudSubtitle
    {
        get
        {
            return droidType;
        }
    }

    public string hudOwnerName
    {
        get
        {
            // An unowned droid shows "Unowned" and the local owner sees "Owned by Me". Anyone else
            // sees the owner's name or, when that is empty, "Avatar" followed by the ID, such as
            // "Avatar 42".
            return isOwned ? IsOwnedByAvatar(UserStats.AvatarID) ? "Owned by Me" : "Owned by " + (string.IsNullOrEmpty(ownerName) ? "Avatar " + avatarID : ownerName) : "Unowned";
        }
    }
    public bool hudShowHealth
    {
        get
        {
            return true;
        }
    }

    public float hudHealthAmount
    {
        get
        {
            // The float cast keeps the fraction: 25 of 50 gives 0.5 instead of integer 0.
            return (float)currentHealth / maxHealth;
        }
    }
    public Relationship hudRelationship
    {
        get
        {
            // Control is checked first, then a shared faction gives NEUTRAL; everyone else is
            // ENEMY.
            return canControl ? Relationship.FRIENDLY : IsInFaction(UserStats.Faction) ? Relationship.NEUTRAL : Relationship.ENEMY;
        }
    }
    public bool hudHasSecondary
    {
        get
        {
            return true;
        }
    }
    public Color hudSecondaryColor
    {
        get
        {
            return FXManager.Me.energyColor;
        }
    }
    public float hudSecondaryAmount
    {
        get
        {
            return currentEnergy / maxEnergy;

        }
    }
    public bool refreshOnToolModeChange
    {
        get
        {
            return true;
        }
    }
    public IInteractable interactableComponent
    {
        get
        {
            // Anyone who cannot control the droid gets null, so only the owner or its colony
            // reaches the controller.
            if (canControl)
            {
                return controller;
            }
            else
            {
                return null;
            }
        }
    }

    // Use this for initialization
    void Start()
    {
        //start it up with full hp
        currentHealth = maxHealth;
        currentEnergy = maxEnergy;
    }

    // Update is called once per frame
    void Update()
    {
        UseEnergy();
    }

    /// <summary>
    /// Uses Energy
    /// </summary>
    void UseEnergy ()
    {
        // Clamped at 0, so energy never goes negative; nothing here refills it.
        currentEnergy = Mathf.Clamp(currentEnergy - normalEnergyDepletionRate * Time.deltaTime, 0, maxEnergy);
    }

    /// <summary>
    /// Damage or Healing
    /// </summary>
    /// <param name="amount"></param>
    void UpdateHealth (int amount)
    {
        int oldAmount = currentHealth;

        // Positive amounts heal and negative ones damage; the clamp keeps health within
        // 0..maxHealth.
        currentHealth = Mathf.Clamp(currentHealth + amount, 0, maxHealth);

        if (currentHealth <= 0)
        {
            KillDroid();
        }
        else
        {
            // Fires only on the drop that crosses the threshold: with a max of 50 and 0.3, going
            // from 20 to 12 schedules the message, but going from 14 to 10, or healing, does not.
            if (currentHealth < oldAmount && (float)oldAmount / maxHealth > lowHealthThreshold && (float)currentHealth / maxHealth <= lowHealthThreshold)
            {
                Invoke("EnterLowHealthMode", 1);
            }
        }
    }

    /// <summary>
    /// Send message to enter low health mode
    /// </summary>
    void EnterLowHealthMode ()
    {
        gameObject.SendMessage("DroidEnteredLowHealthMode", SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Kills Droid
    /// </summary>
    void KillDroid ()
    {
        //generate a deathfx
        if (deathFX != null)
        {
            // The effect is a plain local Instantiate, while the droid itself is removed with
            // PhotonNetwork.Destroy.
            Instantiate(deathFX, transform.position, Quaternion.identity);
        }

        //destroy the gameObject
        PhotonNetwork.Destroy(gameObject);
    }

    [Header("Death")]
    public GameObject deathFX;

    /// <summary>
    /// Initializes the owner of this drone
    /// </summary>
    /// <param name="avatarID"></param>
    /// <param name="colonyID"></param>
    public void InitializeOwner(ulong avatarID, uint colonyID, string ownerName, AvatarFaction faction)
    {
        this.avatarID = avatarID;
        this.colonyID = colonyID;
        this.ownerName = ownerName;
        this.faction = faction;
    }

    #region Public Avatar Functions

    /// <summary>
    /// Returns true if drone is owned by avatar
    /// </summary>
    /// <param name="avatarID"></param>
    /// <returns></returns>
    public bool IsOwnedByAvatar (ulong avatarID)
    {
        return isOwned && this.avatarID == avatarID;
    }

    /// <summary>
    /// Returns true if drone is owned by colony
    /// </summary>
    /// <param name="colonyID"></param>
    /// <returns></returns>
    public bool IsOwnedByColony (uint colonyID)
    {
        return hasColonyOwner && this.colonyID == colonyID;
    }

    /// <summary>
    /// Returns true if drone is in the faction
    /// </summary>
    /// <param name="faction"></param>
    /// <returns></returns>
    public bool IsInFaction(AvatarFaction faction)
    {
        return this.faction == faction;
    }

    #endregion

    /// <summary>
    /// Take damage
    /// </summary>
    /// <param name="pkt"></param>
    /// <returns></returns>
    public bool TakeDamage(DamagePacket pkt)
    {
        // Damage from the owning avatar or colony is refused and false is returned. Any other
        // source is applied, including attacker ID 0 against an unowned droid.
        if (!IsOwnedByAvatar(pkt.avatarID) && !IsOwnedByColony(pkt.colonyID))
        {
            // Sent before health changes, so receivers still see the pre-hit health.
            gameObject.SendMessage("DroidTookDamage", SendMessageOptions.DontRequireReceiver);
            UpdateHealth(-pkt.damage);
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Activate HUD
    /// </summary>
    public void OnActivateHUD()
    {
        // Skips the highlight when the controller has no highlighter.
        if (controller.highlighter != null)
        {
            controller.highlighter.ConstantOn(FXManager.Me.validColor, FXManager.Me.highlightFadeTime);
        }
    }

    /// <summary>
    /// Deactivate HUD
    /// </summary>
    public void OnDeactivateHUD()
    {
        if (controller.highlighter != null)
        {
            controller.highlighter.ConstantOff(FXManager.Me.highlightFadeTime);
        }
    }

    #region Network

    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.isWriting)
        {
            // IDs are sent as signed types and cast back on receipt; in an unchecked context the
            // casts keep the bits, so values above long.MaxValue survive. The receive order must
            // match this send order.
            stream.SendNext((long)avatarID);
            stream.SendNext((int)colonyID);
            stream.SendNext(ownerName);
            stream.SendNext((int)faction);
        }
        else
        {
            avatarID = (ulong)(long)stream.ReceiveNext();
            colonyID = (uint)(int)stream.ReceiveNext();
            ownerName = (string)stream.ReceiveNext();
            faction = (AvatarFaction)(int)stream.ReceiveNext();
        }
    }

    #endregion

    #endregion
}
