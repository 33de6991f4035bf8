using UnityEngine;
using System.Collections.Generic;
using HighlightingSystem;

/// <summary>
/// Interaction entry point for a vehicle: builds the menu, runs boarding and leaving for the local
/// player, and hands network state to sync.
/// </summary>
public class VehicleManager : MonoBehaviour, IInteractable
{
	[Header( "Details" )]
	public string vehicleName = "Vehicle";
	public VehicleState vehicleState;
	public Sprite icon;
	public bool isBoarded = false;

	public float interactThreshold = 8.0f;

	[Space( 10 )]
	[Header( "Settings" )]
	public ThirdPersonCamera.CameraSettings vehicleCameraSettings;
	public Color powerColor;

	[Header( "References" )]
	public VehicleGUI vehicleGUI;
	public VehicleHeadlight vehicleHeadlight;
	public VehicleModule vehicleModule;

	public SyncVehicle sync;

	public Transform vehicleInteractTarget;
	public Highlighter[] highlighters;
    private DatabaseVehicle databaseVehicle;

    [Header("Seating")]
	public VehicleSeating vehicleSeating;

	public Collider enterTrigger;
	public Collider collisionObject;

	#region IMessageInteractive
	public GameObject messageObject { get { return this.gameObject; } }

    public List<MenuOption> interactOptions
    {
        get
        {
            // Reads the networked flag, not the local isBoarded, so a vehicle someone else drives
            // offers no menu at all.
            if (sync.isBoarded)
            {
                return null;
            }

            // Initialize our list of options for the player to perform
            List<MenuOption> menuOptions = new List<MenuOption>();
            menuOptions.Add(new MenuOption("Board Vehicle", "BoardVehicle"));
            if ((vehicleModule != null) && (vehicleModule.objectInventory != null))
            {
                menuOptions.Add(new MenuOption("Open Inventory", "OpenInventory"));

            }
            // Flip is offered only while the craft is upside down.
            if (isUpsideDown)
            {
                menuOptions.Add(new MenuOption("Flip", "FlipVehicle"));
            }
            
            return menuOptions;
        }
    }
	public float interactDistance
    {
		get { return interactThreshold; }
	}

    public bool hudHideOnInteract
    {
        get { return false; }
    }
	#endregion

	#region Public Accesor
	/// <summary>
	/// Must be set before Start runs, because Start reads it once to decide whether to board
	/// automatically.
	/// </summary>
	public bool autoDriveMode
    {
        get;
        set;
    }

    private float startTime
    {
        get; set;
    }
    public bool isUpsideDown
    {
        // A negative dot means the vehicle's up axis is tilted more than 90 degrees from world up.
        get { return Vector3.Dot(transform.up, Vector3.up) < 0f; }
    }
	#endregion

    #region Implementation
    private void Awake()
    {
        databaseVehicle = GetComponent<DatabaseVehicle>();
    }

    /// <summary>
    /// Standard Unity function, called to initialize component
    /// </summary>
    public void Start()
    {
        startTime = Time.time;

        // Without auto drive, SetIsBoarded(false) goes to every component on this object so they
        // start unboarded.
        if (autoDriveMode)
        {
            AutoDriveEnterVehicle();
        }
        else
        {
            this.gameObject.SendMessage("SetIsBoarded", false, SendMessageOptions.DontRequireReceiver);
        }
    }

    public void OnActivateHUD()
    {
        if (highlighters != null)
        {
            foreach (Highlighter h in highlighters)
            {
                h.ConstantOn(FXManager.Me.validColor, FXManager.Me.highlightFadeTime);
            }
        }
    }

    public void OnDeactivateHUD()
    {
        if (highlighters != null)
        {
            foreach (Highlighter h in highlighters)
            {
                h.ConstantOff(FXManager.Me.highlightFadeTime);
            }
        }
    }

    public void OnActivateInteraction()
    {
    }

    public void OnDeactivateInteraction()
    {
    }

	public void DebugDestroyObject() {
		SendMessage( "DestroyVehicle", SendMessageOptions.DontRequireReceiver );
	}

	public void BoardVehicle () {
		// Uses the networked flag, so a vehicle another player already holds cannot be boarded.
		if ( !sync.isBoarded ) {
			PlayerControl.Me.EnterVehicle( this.gameObject, vehicleState );
		}
	}

    public void OpenInventory()
    {
        if ((vehicleModule != null) && (vehicleModule.objectInventory != null))
        {
            // The name is rebuilt on every open, so any other text in objectName is replaced here.
            vehicleModule.objectInventory.objectName = vehicleName + " Inventory\n<size=8><color=red>Warning: vehicle inventory saving coming soon</color></size>";
            vehicleModule.objectInventory.OpenInventory();

        }
    }
    /// <summary>
    /// Skips seating, GUI, camera and network sync; only the module and the SetIsBoarded receivers
    /// see this boarding.
    /// </summary>
    public void AutoDriveEnterVehicle()
    {
        isBoarded = true;

        vehicleModule.EnterVehicle();

        this.gameObject.SendMessage("SetIsBoarded", true, SendMessageOptions.DontRequireReceiver);
    }
    /// <summary>
    /// Main callback delegate from PlayerControl.EnterVehicle
    /// </summary>
    public void EnterVehicle() {
		enterTrigger.enabled = false;
		
		isBoarded = true;

		// Have to ignore the collision between Player.gameObject and this.gameObject
		Collider playerobj = PlayerControl.Me.GetComponent<Collider>( );
		// Otherwise the seated player's collider would collide with the hull. Pairs are ignored
		// only while the player collider is enabled, and ExitVehicle restores them under the same
		// checks.
		if ( playerobj.enabled ) {

			if ( collisionObject.enabled ) {
				Physics.IgnoreCollision( playerobj, collisionObject );
			}

			// Only manage collision if the collider is enabled
			VehicleCollision vc = GetComponent<VehicleCollision>();
			vc.IgnoreCollision( playerobj, true );
		}
		
		// Activate the GUI, Seating and AbilityManager
		vehicleGUI.EnterVehicle();
		// Teleports the local player into the pilot seat and sets cockpit IK, so the pilot seat
		// targets must be assigned.
		vehicleSeating.EnterVehicle();
		vehicleModule.EnterVehicle();
        vehicleHeadlight.EnterVehicle();
		
		// Activate the ThirdPersonCamera's Vehicle Settings
		ThirdPersonCamera.Me.EnterVehicle( vehicleCameraSettings );

		// let everyone know that the player has entered this vehicle
		sync.PlayerEnterVehicle( Player.PhotonOwnerId );

        // Tell our database vehicle that we are boarded
        gameObject.SendMessage("SetIsBoarded", true, SendMessageOptions.DontRequireReceiver);
    }

	/// <summary>
	/// Main callback delegate from PlayerControl.ExitVehicle
	/// </summary>
	public void ExitVehicle() {
		enterTrigger.enabled = true;

        // Set our status so that we do not have multiple people boarding a vehicle
        isBoarded = false;

        // Have to UNignore the collision between Player.gameObject and this.gameObject
        Collider playerobj = PlayerControl.Me.GetComponent<Collider>( );
		if ( playerobj.enabled ) {
			if ( collisionObject.enabled ) {
				// Only manage collision if the collider is enabled
				Physics.IgnoreCollision( playerobj, collisionObject, false );
			}
			GetComponent<VehicleCollision>().IgnoreCollision( playerobj, false );
		}

		// Deactivate the GUI, Seating and AbilityManager
		vehicleGUI.ExitVehicle();
		// Collisions are restored before seating moves the player to the exit target beside the
		// hull.
		vehicleSeating.ExitVehicle();
		vehicleHeadlight.ExitVehicle();
		vehicleModule.ExitVehicle();

		// let everyone know that the player has exited this vehicle
		sync.PlayerExitVehicle( Player.PhotonOwnerId );

        // Tell our database vehicle that we are no longer boarded
        gameObject.SendMessage("SetIsBoarded", false, SendMessageOptions.DontRequireReceiver);

    }
    #endregion

    #region Event Handlers
    public void OnFinishDeactivateVehicle ()
    {
        // Database writes are skipped for 7 seconds after Start. For example, a vehicle started at
        // 10 s saves from 17 s onward.
        if ((Time.time > (startTime + 7.0f)) && (databaseVehicle != null))
        {
            databaseVehicle.UpdateDatabaseVehicle();
        }
    }
    #endregion

    #region Commands
    public void ToggleHeadlights ()
	{
		vehicleHeadlight.ToggleHeadlights ();
	}

    /// <summary>
    /// Have the vehicle flip upright
    /// </summary>
	public void FlipVehicle ()
	{
        sync.FlipVehicle();
    }
	#endregion
}
