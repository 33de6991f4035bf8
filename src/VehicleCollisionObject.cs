/*
 * Attached to one collider of a vehicle and linked to the vehicle subsystem that collider stands
 * for. Impact messages for that collider are rate-limited and passed on as damage to the
 * subsystem. It is also a HUD target and an interaction source. Its answers depend on the HUD's
 * tool mode: in tool mode it reports the subsystem, otherwise the vehicle as a whole. Init must
 * run before Repair, which uses the id and VehicleDamage that Init stores.
 */
using System.Collections.Generic;
using UnityEngine;

public class VehicleCollisionObject : MonoBehaviour, IHUDable, IInteractable
{
    public VehicleSystem damageableSystem;

    public HighlightingSystem.Highlighter highlighter;

    /// <summary>
    /// Interaction range used only in tool mode; outside it the vehicle manager's range applies.
    /// </summary>
    public float interactThreshold = 4f;

    private float impactInterval = 0.3f;

    private float impactIntervalRandom = 0.2f;

    /// <summary>
    /// Compared with the squared speed, so 2.5 means a relative speed of about 1.58 m/s.
    /// </summary>
    private float impactThreshold = 2.5f;

    /// <summary>
    /// Until Time.time passes this value, further hits are ignored.
    /// </summary>
    private float m_NextImpact;

    public int id
    {
        get;
        private set;
    }

    public VehicleDamage vehicleDamage
    {
        get;
        private set;
    }

    /// <summary>
    /// Uses Unity's overloaded equality, so this becomes false once the component is destroyed.
    /// </summary>
    public bool hudIsValid => this != null;

    public string hudName => PlayerTargetHUDDisplay.Me.toolMode ? damageableSystem.displayName : damageableSystem.vehicleManager.vehicleName;

    public string hudSubtitle => PlayerTargetHUDDisplay.Me.toolMode ? damageableSystem.vehicleManager.vehicleName : "Overview";

    public string hudOwnerName
    {
        get
        {
            return damageableSystem.databaseVehicle.ownershipString;
        }
    }

    public bool hudShowHealth => true;

    public float hudHealthAmount => PlayerTargetHUDDisplay.Me.toolMode ? damageableSystem.systemCondition.healthPercentage : damageableSystem.vehicleManager.sync.overallVehicleHealthPercentage;

    /// <summary>
    /// A controllable vehicle is friendly. Otherwise it is neutral if it is in the player's
    /// faction, and an enemy if it is not.
    /// </summary>
    public Relationship hudRelationship => (!damageableSystem.databaseVehicle.canControl) ? ((!damageableSystem.databaseVehicle.IsInFaction(UserStats.Faction)) ? Relationship.ENEMY : Relationship.NEUTRAL) : Relationship.FRIENDLY;

    public bool hudHasSecondary => !PlayerTargetHUDDisplay.Me.toolMode;

    public Color hudSecondaryColor => damageableSystem.vehicleManager.powerColor;

    public float hudSecondaryAmount => (!PlayerTargetHUDDisplay.Me.toolMode) ? damageableSystem.vehicleManager.vehicleModule.powerPercentage : 0f;

    public bool refreshOnToolModeChange => true;

    /// <summary>
    /// For a controllable vehicle this returns itself in tool mode and the vehicle manager outside
    /// it. Without control, it returns the manager only when God.Cheat is set, and null otherwise.
    /// </summary>
    public IInteractable interactableComponent
    {
        get
        {
            if (damageableSystem.databaseVehicle.canControl)
            {
                if (PlayerTargetHUDDisplay.Me.toolMode)
                {
                    return this;
                }
                return damageableSystem.vehicleManager;
            }
            if (God.Cheat)
            {
                return damageableSystem.vehicleManager;
            }
            return null;
        }
    }

    public List<MenuOption> interactOptions
    {
        get
        {
            // A new list is built on each read. The second argument of each option is the name of
            // a public method of this class.
            List<MenuOption> options = new List<MenuOption>();
            options.Add(new HoldMenuOption("Repair", "RequestRepair"));
            options.Add(new MenuOption("Customize", "Customize"));
            return options;
        }
    }

    public GameObject messageObject => base.gameObject;

    public float interactDistance => (!PlayerTargetHUDDisplay.Me.toolMode) ? damageableSystem.vehicleManager.interactThreshold : interactThreshold;

    public bool hudHideOnInteract => false;

    public void Init(int id, VehicleDamage vehicleDamage)
    {
        this.id = id;
        this.vehicleDamage = vehicleDamage;
    }

    public void HandleImpact(Vector3 impactVelocity)
    {
        // Hits are scaled by squared speed: a relative velocity of magnitude 5 gives 25, which
        // passes the 2.5 threshold.
        if (Time.time > m_NextImpact && impactVelocity.sqrMagnitude > impactThreshold)
        {
            // The interval varies by plus or minus 20 percent, so the next hit is accepted after
            // 0.24 to 0.36 s.
            m_NextImpact = Time.time + impactInterval * (1f + UnityEngine.Random.Range(0f - impactIntervalRandom, impactIntervalRandom));
            // That example passes 0.01 × 25 = 0.25 to the subsystem.
            damageableSystem.HandleImpact(0.01f * impactVelocity.sqrMagnitude);
        }
    }

    public void RequestRepair()
    {
        PlayerWeaponController.Me.RequestRepair(base.gameObject);
    }

    /// <summary>
    /// Repairs the subsystem's condition and then the mesh section chosen by the id set in Init.
    /// </summary>
    public void Repair(int repairAmount)
    {
        damageableSystem.ProcessRepair();
        vehicleDamage.ProcessMeshRepair(id);
    }

    public void Customize()
    {
        PlayerGUI.Me.ActivateCustomizationMenu(damageableSystem);
    }

    /// <summary>
    /// Tool mode highlights just this collider; otherwise the whole vehicle's HUD activation is
    /// used.
    /// </summary>
    public void OnActivateHUD()
    {
        if (PlayerTargetHUDDisplay.Me.toolMode)
        {
            if (highlighter != null)
            {
                highlighter.ConstantOn(FXManager.Me.validColor, FXManager.Me.highlightFadeTime);
            }
        }
        else
        {
            damageableSystem.vehicleManager.OnActivateHUD();
        }
    }

    /// <summary>
    /// Mirrors OnActivateHUD, so the same branch must be taken in both to turn the highlight off.
    /// </summary>
    public void OnDeactivateHUD()
    {
        if (PlayerTargetHUDDisplay.Me.toolMode)
        {
            if (highlighter != null)
            {
                highlighter.ConstantOff(FXManager.Me.highlightFadeTime);
            }
        }
        else
        {
            damageableSystem.vehicleManager.OnDeactivateHUD();
        }
    }

    public void OnActivateInteraction()
    {
    }

    public void OnDeactivateInteraction()
    {
    }
}
