/*
 * Drives the local player's character each frame and keeps the copies on other clients in step
 * over Photon. Awake makes the instance this client owns the static Me and disables the component
 * on copies owned by others, so Update, input reading and movement run only for the local player;
 * remote copies change through RPCs and OnPhotonSerializeView. Each frame Update routes input by
 * Player.InputState and passes the resulting flags to PlayerMovement. It also saves the grounded
 * position once the player has drifted far enough. Vehicle entry and exit, camera switches, death
 * and ragdoll, menu-transition callbacks and colony invites all read and write the static Player
 * state and call the Me singletons of the other player components.
 */
using UnityEngine;
using UnityEngine.VR;
using System.Collections;
using System.Collections.Generic;

public class PlayerControl : MonoBehaviour, IInteractable
{
	/// <summary>
	/// Set in Awake only on the instance this client owns, so it always points at the local player;
	/// copies owned by others never assign it.
	/// </summary>
	public static PlayerControl Me;

    /// <summary>
    /// EnterMenuMode and ExitMenuMode assign this delegate rather than add to it, so the event
    /// holds only the callback passed last.
    /// </summary>
    public delegate void OnCompleteMenuTransition();
	public event OnCompleteMenuTransition onCompleteMenuTransition;

	public AvatarSettings avatarSettings;
    /// <summary>
    /// Captured from the transform in Awake for the owned instance only; on remote copies it stays
    /// at zero.
    /// </summary>
    public Vector3 lastSpawnPoint = Vector3.zero;

	[Header("Death")]
	public PlayerRagdoll ragdollManager;
	public ObjectInventory objectInventory;
	public Rigidbody ragdollRoot;

	[Header("Replicated FX")]
	public ParticleSystem rightFootGlow;
	public ParticleSystem leftFootGlow;
	public ParticleSystem rightHandGlow;
	public ParticleSystem leftHandGlow;
	public ParticleSystem dustParticle;
    
    private PlayerFlashlight playerFlashlight;
	
	/// <summary>
	/// Static, so the values outlive this component after death disables it; ActivateDeathSequence
	/// sets both for the owned player, and nothing in this class clears them.
	/// </summary>
	public static bool HasLastDiedPosition = false;
	public static Vector3 LastDiedPosition = Vector3.zero;
	
    /// <summary>
    /// The last serialized settings that were sent or received; OnPhotonSerializeView compares
    /// incoming text against it so that settings are rebuilt only when the string changes.
    /// </summary>
    private string avatarSettingsString = string.Empty;
	
    /// <summary>
    /// Raw button states written by GetMovementInput; IsFlying, IsSprinting, IsWalking and
    /// IsCrouching combine them with other state before movement uses them.
    /// </summary>
    private bool fly;
    private bool sprint;
    private bool crouch;
	private bool isMoving;
	
	public PhotonView photonView { get; private set; }
	public bool aim { get; private set; }
	/// <summary>
	/// When true, the non-VR camera toggle in GetCameraSwitchInput returns without switching.
	/// </summary>
	private bool isForcedFPSMode;
	
    /// <summary>
    /// Guards Start so its setup runs once, even when StartOnFoot or StartInVehicle call it before
    /// Unity does.
    /// </summary>
    private bool init;
	/// <summary>
	/// Set on the first remote settings update, so the child material manager is initialized once
	/// per remote copy and not again on later changes.
	/// </summary>
	private bool remoteInitMaterialManager { get; set; }
	/// <summary>
	/// Flipped by the AutoWalkToggle button; while it is true, DoPlayerMovement forces full forward
	/// input. Entering a vehicle clears it.
	/// </summary>
	private bool autoWalk { get; set; }
	
	private PlayerHealth m_playerHealth;
	/// <summary>
	/// Looks up PlayerHealth on first access and caches it; because of the null check, a missing
	/// component is looked up again on each access.
	/// </summary>
	public PlayerHealth playerHealth { get { if (m_playerHealth == null) { m_playerHealth = GetComponent<PlayerHealth>(); } return m_playerHealth; } }
	
	[Header("Save Status")]
	public float sqrDistanceTilNextSave = 10000f;
	
	// Colony Invites
	private float lastInviteSendTime { get; set; }
	/// <summary>
	/// Set when an invite RPC reaches the owned instance and cleared by RespondToColonyInvite; the
	/// fields below hold only the latest invite, so a newer one overwrites an older one.
	/// </summary>
	public bool hasColonyInvite { get; private set; }
	private int inviteSenderId { get; set; }
	private string inviteAvatarName { get; set; }
	private uint inviteColonyId { get; set; }
	private string inviteColonyName { get; set; }

	#region REFERENCED PROPERTY INTERFACE

    /// <summary>
    /// Gives the interaction system this player's own GameObject.
    /// </summary>
    public GameObject messageObject  {    
    	get { return this.gameObject; }
    }
    
    #endregion
	
    #region INTERACTION PROPERTY INTERFACE
    
    /// <summary>
    /// Returns null for 5 seconds after an invite from this instance, so the menu offers nothing to
    /// pick. Example: an invite sent at time 12 hides the option until time 17.
    /// </summary>
    public List<MenuOption> interactOptions
    {
    	get 
    	{
    		if (Time.time < lastInviteSendTime + 5f)
    		{
    			// allow colony invites on a 5 second period
    			return null;
    		}
    		
    		List<MenuOption> options = new List<MenuOption>();
    		
    		options.Add(new MenuOption("Invite to Colony", "InviteToColony"));
    	   	
    		return options;
    	}
    }
    
    /// <summary>
    /// Fixed interaction range for this player.
    /// </summary>
    public float interactDistance
    {
    	get { return 2.0f; }
    }
    
    public bool hudHideOnInteract
	{
		get { return false; }
	}
    
	#endregion
	
    #region INTERACTION CALLBACK FUNCTIONS
    
    /// <summary>
    /// Required by IInteractable; targeting this player needs no setup or teardown here.
    /// </summary>
    public void OnActivateInteraction()
    {
    }
	
    public void OnDeactivateInteraction()
    {
    }
    
    #endregion
    
    #region PUBLIC ACCESSORS

	/// <summary>
	/// True when looking down sights, or when Zoom is held in any vehicle state other than on foot;
	/// GetWeaponFireInput updates aim.
	/// </summary>
	public bool isCameraZoom {
		get { return PlayerWeaponController.IsLookingDownSights || (Player.VehicleState != VehicleState.ON_FOOT && aim); }
	}
	
	public bool isAutoWalking {
		get { return autoWalk; }
	}
	
    /// <summary>
    /// Holding Jump counts as flying only while the jetpack value is above zero.
    /// </summary>
    public bool IsFlying()
	{
		return (fly && (PlayerHealth.Me.jetPack > 0f));
    }

    /// <summary>
    /// Sprinting needs the sprint button, no sights, no flight, no suffering and stamina above
    /// zero. It also needs a stick input with squared magnitude above 0.8, or autowalk. Example: a
    /// stick of (0.6, 0.6) gives 0.72, so there is no sprint unless autowalk is on.
    /// </summary>
    public bool IsSprinting()
	{
        return (sprint && !PlayerWeaponController.IsLookingDownSights && !fly && !PlayerHealth.Me.IsSuffering() && PlayerHealth.Me.stamina > 0f && (PlayerInput.InputMove().sqrMagnitude > 0.8f || autoWalk));
    }

    /// <summary>
    /// Uses a lower squared threshold of 0.2, so (0.6, 0.6) counts as walking. Holding sprint
    /// blocks walking even when IsSprinting is false for another reason.
    /// </summary>
    public bool IsWalking()
	{
        return (!sprint && !fly && (PlayerInput.InputMove().sqrMagnitude > 0.2f));
    }

    public bool IsCrouching()
	{
        return (crouch && !fly);
    }
	
	/// <summary>
	/// An ID of zero means no avatar, so an unset ID never matches, even when the query is zero.
	/// </summary>
	public bool IsAvatarID(ulong avatarID)
	{
		return (avatarSettings.ID > 0 && avatarSettings.ID == avatarID);
	}
	
	public bool IsInColony(uint colonyID)
	{
		// A colony ID of zero never matches, even against a query of zero.
		return (avatarSettings.colonyID > 0 && avatarSettings.colonyID == colonyID);
	}
	
	public bool IsInFaction(AvatarFaction faction)
	{
		return (avatarSettings.faction == faction);
	}
	
	public bool HasWeaponEquiped()
	{
		return PlayerWeaponController.Me.hasEquippedWeapon;
	}
	
	public bool GetForcedFPSMode()
	{
		return isForcedFPSMode;
	}
    
    #endregion
    
	/// <summary>
	/// Runs on every copy of the player, owned or remote, and caches the PhotonView and the child
	/// flashlight used throughout the class.
	/// </summary>
	private void Awake()
    {
		photonView = GetComponent<PhotonView>();
		playerFlashlight = GetComponentInChildren<PlayerFlashlight>();

        // Only the owner's copy becomes Me. Other copies disable the component, so local input and
        // movement never drive a remote player.
        if (photonView.isMine)
		{	
			Me = this;
            lastSpawnPoint = transform.position;
        }
        else
		{
            enabled = false;
        }
    }
    
    // AUXILIARY INITS
    
    private void Start()
    {
        // Called by Unity and possibly earlier by StartOnFoot or StartInVehicle; the flag makes
        // the second call return at once.
        if (init)
            return;
        
        init = true;

        // Only the owned player with a loaded avatar applies local settings here; remote copies
        // receive theirs through UpdateAvatarSettings.
        if (photonView.isMine && UserStats.PlayerAvatar != null)
		{

            avatarSettings = UserStats.PlayerAvatar;

            PlayerMaterialManager.Me.InitializeClass(true, avatarSettings);

			// In colony defense the Photon player ID becomes the avatar ID, the colony follows the
			// team and the referee is told. In other modes a day survived is counted on each
			// sunrise instead.
			if (MainMenu.CurrentGameMode == GameMode.ONLINE_COLONYDEFENSE)
			{
				UserStats.PlayerAvatar.ID = (ulong)PhotonNetwork.player.ID;
				UserStats.PlayerAvatar.SetColonyIDToTeam();

				ColonyDefenseReferee.Me.PlayerJoined(playerHealth);
			}
			else
			{
				TOD_Time.OnSunrise += OnSunrise;
			}
        }

		// Applied after the owned-player setup, whether or not an avatar was loaded.
		transform.parent = World.PlayerParent;
    }

	private void OnDestroy()
	{
		// Uses the same game-mode test as Start's subscription; removing a handler that was never
		// added is a no-op for C# events.
		if (MainMenu.CurrentGameMode != GameMode.ONLINE_COLONYDEFENSE)
			TOD_Time.OnSunrise -= OnSunrise;
	}

	private void OnSunrise()
	{
		// A day is counted only for a living player, and the profile is then pushed through
		// PlayerInventory.
		if (!playerHealth.isDead)
		{
			avatarSettings.profile.daysSurvived++;
			PlayerInventory.Me.UpdateProfileOnChange();
		}
	}

    // END INIT BLOCK

    // BEGIN PLAYER START BLOCK

    public void StartOnFoot()
    {
        // Runs Start early if Unity has not yet done so, so the avatar settings are in place
        // before InitializeLocalPlayer.
        if (!init)
			Start();

		InitializeLocalPlayer();

        // The camera type is applied before the vehicle state is set to on foot.
        SetControlType(Player.DesiredControlType);
        SetVehicleState(null, VehicleState.ON_FOOT);
    
    }
    
    /// <summary>
    /// The vehicle must carry a VehicleManager, whose vehicleState decides how the player is
    /// seated.
    /// </summary>
    public void StartInVehicle(GameObject vehicle)
    {

        if (!init)
			Start();

        InitializeLocalPlayer();
        
        EnterVehicle(vehicle, vehicle.GetComponent<VehicleManager>().vehicleState);
    }

    public void InitializeLocalPlayer()
    {
        // A crash-site entry or colony defense forces first person. Otherwise the stored
        // preference is read, with 1 as the default when none was saved.
        Player.DesiredControlType = God.Me.enterAtCrashSite || MainMenu.CurrentGameMode == GameMode.ONLINE_COLONYDEFENSE ? ControlType.FirstPerson : (ControlType)PlayerPrefs.GetInt("Preference:ControlType", 1);
		
        Player.Initialize(transform, World.CurrentWorld.locationType, GetComponent<PhotonView>().ownerId);
        
        Player.SpaceSystem = World.CurrentWorld.localSpaceSystem;
        Player.VehicleState = VehicleState.ON_FOOT;
		
		// VR overrides ControlType afterward but leaves DesiredControlType as it was chosen, so
		// exiting a vehicle still uses the stored choice.
		if (VRSettings.enabled)
		{
			Player.ControlType = ControlType.VR;
		}
    }

    /// <summary>
    /// Called from OnPhotonSerializeView on remote copies when the serialized settings text
    /// changes; the settings object is rebuilt from the whole string each time.
    /// </summary>
    private void UpdateAvatarSettings(string newAvatarSettings)
    {
        avatarSettingsString = newAvatarSettings;
        avatarSettings = AvatarSettings.BuildFromSerializedString(avatarSettingsString);

        if (!remoteInitMaterialManager)
        {
            remoteInitMaterialManager = true;

            GetComponentInChildren<PlayerMaterialManager>().InitializeClass(false, avatarSettings);
        }

		// In colony defense every settings change reports the player to the referee again, not
		// only the first one.
		if (MainMenu.CurrentGameMode == GameMode.ONLINE_COLONYDEFENSE)
		{
			ColonyDefenseReferee.Me.PlayerJoined(playerHealth);
		}
    }
    
    // END PLAYER START BLOCK
	
    private void Update()
    {
		// Nothing is read or moved while the player is dead.
		if (Player.IsDead) { return; }
        
		// While the referee blocks movement, input is zeroed each frame and the rest of the
		// update, location saves included, is skipped.
		if (MainMenu.CurrentGameMode == GameMode.ONLINE_COLONYDEFENSE && !ColonyDefenseReferee.Me.canMove)
		{
			SetZeroMovement();
			return;
		}
		
		// In cheat mode, holding right Shift or right Control replaces normal input, so regular
		// controls are ignored while either key is down.
		if (God.Cheat && (Input.GetKey(KeyCode.RightShift) || Input.GetKey(KeyCode.RightControl)))
			DebugInput();
		else
        	GetInput();
		
		UpdatePlayerMovement();

		// Saves are skipped in caves and on the avatar's first play in the room. Otherwise a save
		// fires once the squared gap between the last grounded position and the stored position
		// passes sqrDistanceTilNextSave.
		if (!Player.IsInCave)
		{
			if (!UserStats.PlayerAvatar.IsFirstPlay(MultiplayerController.Me.roomToJoin))
			{
				if ((Player.LastGroundedPosition - UserStats.PlayerAvatar.position).sqrMagnitude > sqrDistanceTilNextSave)
					God.Me.SavePlayerLocation(Player.LastGroundedPosition, Player.Transform.rotation, false);
			}
		}
    }
    
    public void GetInput()
    {
		// Menus and chat take all input: only the GUI reads it, and the camera and flashlight
		// checks are skipped as well.
		if (PlayerGUI.IsInMenu || ChatPanel.IsChatActive)
		{
			PlayerGUI.Me.GetInput();
		}
		else
		{
	        // The current InputState picks one handler. The GUI also reads input in player control
	        // and dynamic menu control, but not in build or droid control.
	        switch (Player.InputState)
	        {
	            case InputState.InPlayerControl:
					PlayerGUI.Me.GetInput();
	                GetPlayerInput();
	                break;
	                
	            case InputState.BUILD_OBJECT:
	                GetBuildInput();
	                break;
	                
	            case InputState.InDynamicMenuControl:
					PlayerGUI.Me.GetInput();
	                GetInteractMenuInput();
	                break;
					
				case InputState.InDroidControl:
					GetDroidCommandInput();
					break;
	        }
		
			GetCameraSwitchInput();
			GetFlashlightInput();
		}
    
    }
	
    private void GetPlayerInput()
    {
        // Activate is read before movement and weapon input in the same frame.
        GetActivateInput();
		GetDroidInput();
        GetMovementInput();
        GetWeaponSwapInput();
		GetWeaponFireInput();
    }
    
    private void GetCameraSwitchInput()
    {
		// Camera changes apply only on foot.
		if (Player.VehicleState != VehicleState.ON_FOOT)
			return;
		
		// A Camera press recenters tracking in VR, or toggles first and third person and stores
		// the choice in PlayerPrefs. Without a press, entering a pressurized structure forces
		// first person, and leaving it restores a desired third person, without changing the
		// stored preference.
		if (PlayerInput.RewiredPlayer.GetButtonDown("Camera") && !Player.IsInPressurizedStructure)
		{
			// toggle camera
			
			if (Player.ControlType == ControlType.VR)
			{
				InputTracking.Recenter();
			}
			else
			{			
				if (isForcedFPSMode)
					return;
				
		        if (Player.ControlType == ControlType.FirstPerson)
				{
					Player.DesiredControlType = ControlType.ThirdPerson;
					PlayerPrefs.SetInt("Preference:ControlType", (int)Player.DesiredControlType);
                	SetControlType(ControlType.ThirdPerson);
				}
				else
				{
					Player.DesiredControlType = ControlType.FirstPerson;
					PlayerPrefs.SetInt("Preference:ControlType", (int)Player.DesiredControlType);
		            SetControlType(ControlType.FirstPerson);
				}
				
				// The toggle completes a tutorial mission step when a mission system is active.
				if (MissionSystem.Me != null && MissionSystem.Me.isActive)
					MissionSystem.Me.OnCompleteMission("ToggleView");
			}
		}
		else if (Player.IsInPressurizedStructure)
		{
			// request first person in base
            if (Player.ControlType == ControlType.ThirdPerson)
                SetControlType(ControlType.FirstPerson);
		}
		else if (Player.DesiredControlType == ControlType.ThirdPerson && Player.ControlType == ControlType.FirstPerson)
		{
			// request third person outside base
            SetControlType(ControlType.ThirdPerson);
		}
    }
    
    private void GetFlashlightInput()
    {
		if (PlayerInput.RewiredPlayer.GetButtonDown("Light"))
		{
			// The flashlight is used on foot or at a mounted gun. In any other vehicle state
			// ToggleHeadlights goes to the vehicle object, and Unity's SendMessage logs an error
			// if no component there handles it.
			if (Player.VehicleState == VehicleState.ON_FOOT || Player.VehicleState == VehicleState.MountedGun)
			{
				playerFlashlight.ToggleFlashlight();
			}
			else
			{
				Player.Vehicle.gameObject.SendMessage("ToggleHeadlights");
			}
		}
    }
	
    private void GetActivateInput()
    {
        if (Player.VehicleState == VehicleState.ON_FOOT)
        {
            // An Activate press is offered to ActionTrigger first and then to Laboratory, with
            // short-circuit evaluation, so Laboratory is asked only if ActionTrigger did not
            // consume it. The reload below runs only when neither consumed it, Activate Joystick
            // was also pressed this frame, and the player is grounded on a planet.
            if (PlayerInput.RewiredPlayer.GetButtonDown("Activate") && !ActionTrigger.ConsumeAction_Activate() && !Laboratory.ConsumeAction_Activate())
			{
                if (PlayerInput.RewiredPlayer.GetButtonDown("Activate Joystick") && Player.LocationType == LocationType.Planet && Player.IsGrounded)
                {
                    PlayerWeaponController.Me.ReloadWeapon();
                }
			}
        }
        else
        {
            if (PlayerInput.RewiredPlayer.GetButtonDown("Activate"))
            {
				// A spaceship on a planet lets the player out only when it is grounded, and in
				// space it lets them out at once. Any other vehicle always lets them out.
				if (Player.Vehicle.tag == "SpaceShip")
				{
					if (Player.LocationType == LocationType.Planet)
					{
						if (Player.Vehicle.GetComponent<SpaceshipControl>().IsGrounded())
						{
							ExitVehicle();
						}
					}
					else if (Player.LocationType == LocationType.Space)
					{

						print ("ExitVehicle");
						
						ExitVehicle();
					}
				}
				else
				{
                    ExitVehicle();
				}
            }
        }
    }

	private void GetDroidInput()
	{
		if (PlayerInput.RewiredPlayer.GetButtonDown("Droid"))
			RepairDroidController.ReturnFlankingDroids();
	}
	
    private void GetMovementInput()
    {
        // Movement flags change only on foot; in a vehicle they keep their last values.
        if (Player.VehicleState != VehicleState.ON_FOOT)
            return;
		
		// On a planet Crouch toggles and the GUI is told; elsewhere crouch follows the held
		// button.
		if (Player.LocationType == LocationType.Planet)
		{
			if (PlayerInput.RewiredPlayer.GetButtonDown("Crouch"))
			{
	            crouch = !crouch;
	            PlayerGUI.Me.ToggleCrouch(crouch);
			}
		}
		else
		{
			crouch = PlayerInput.RewiredPlayer.GetButton("Crouch");
		}
		
        fly = PlayerInput.RewiredPlayer.GetButton("Jump");
        sprint = PlayerInput.RewiredPlayer.GetButton("Sprint");
    }
    
    private void GetWeaponSwapInput()
    {
		// There is no swapping in a vehicle, while immobilized or severely encumbered, or while
		// airborne on a planet.
		if (Player.VehicleState != VehicleState.ON_FOOT || PlayerInventory.Me.isImmobilized || PlayerInventory.Me.isSeverelyEncumbered)
			return;
		
		if ((Player.VehicleState == VehicleState.ON_FOOT || Player.VehicleState == VehicleState.MountedGun) && Player.IsGrounded == false && Player.LocationType == LocationType.Planet)
			return;
		
		// SwapUp and SwapDown go to the build carousel first, and the inventory swaps only when
		// the carousel method returns false. At most one of these three actions runs per frame.
		if (PlayerInput.RewiredPlayer.GetButtonDown("SwapUp") && !BuildTreePanel.Me.RotateCarouselBackward())
		{
       		PlayerInventory.Me.SwapUp();
		}
        else if (PlayerInput.RewiredPlayer.GetButtonDown("SwapDown") && !BuildTreePanel.Me.RotateCarouselForward())
		{
	        PlayerInventory.Me.SwapDown();
		}
        else if (PlayerInput.RewiredPlayer.GetButtonDown("RightShoulder"))
        {
            PlayerInventory.Me.ToggleEquippedWeapon();
        }
		
		// Slot keys are checked after the swap buttons, whichever of those fired.
		GetEquipSlotHitKeys();
    }

    private void GetEquipSlotHitKeys()
    {
		// Digit keys 0 to 8, on the top row or the keypad, select a slot. The first match in this
		// chain wins when several are pressed, and 9 has no slot.
		if (Input.GetKeyDown(KeyCode.Alpha0) || Input.GetKeyDown(KeyCode.Keypad0))
        {
            PlayerInventory.Me.SwapToEquipSlot(0);
        }
        else if (Input.GetKeyDown(KeyCode.Alpha1) || Input.GetKeyDown(KeyCode.Keypad1))
        {
            PlayerInventory.Me.SwapToEquipSlot(1);
        }
        else if (Input.GetKeyDown(KeyCode.Alpha2) || Input.GetKeyDown(KeyCode.Keypad2))
        {
            PlayerInventory.Me.SwapToEquipSlot(2);
        }
        else if (Input.GetKeyDown(KeyCode.Alpha3) || Input.GetKeyDown(KeyCode.Keypad3))
        {
            PlayerInventory.Me.SwapToEquipSlot(3);
        }
        else if (Input.GetKeyDown(KeyCode.Alpha4) || Input.GetKeyDown(KeyCode.Keypad4))
        {
            PlayerInventory.Me.SwapToEquipSlot(4);
        }
        else if (Input.GetKeyDown(KeyCode.Alpha5) || Input.GetKeyDown(KeyCode.Keypad5))
        {
            PlayerInventory.Me.SwapToEquipSlot(5);
        }
        else if (Input.GetKeyDown(KeyCode.Alpha6) || Input.GetKeyDown(KeyCode.Keypad6))
        {
            PlayerInventory.Me.SwapToEquipSlot(6);
        }
        else if (Input.GetKeyDown(KeyCode.Alpha7) || Input.GetKeyDown(KeyCode.Keypad7))
        {
            PlayerInventory.Me.SwapToEquipSlot(7);
        }
        else if (Input.GetKeyDown(KeyCode.Alpha8) || Input.GetKeyDown(KeyCode.Keypad8))
        {
            PlayerInventory.Me.SwapToEquipSlot(8);
        }
		
    }

    public void GetWeaponFireInput()
    {
        // aim follows Zoom whenever a weapon is equipped or the player is in a vehicle; in a
        // vehicle that is all this method handles.
        if (PlayerWeaponController.Me.hasEquippedWeapon || Player.VehicleState != VehicleState.ON_FOOT)
        {
            aim = PlayerInput.RewiredPlayer.GetButton("Zoom");
			
            if (Player.VehicleState != VehicleState.ON_FOOT)
            	return;
			
            if (PlayerInput.RewiredPlayer.GetButtonDown("Fire"))
            {
                // A press starts a melee attack only in third person; in first person a melee
                // weapon goes through FireWeaponStart like a ranged one.
                if (PlayerWeaponController.Me.isMelee && Player.ControlType == ControlType.ThirdPerson)
                {
                    PlayerMovement.Me.StartMeleeAttack();
                }
                else
                {
                    PlayerWeaponController.Me.FireWeaponStart();
                }
            }
            
            // Melee weapons ignore hold-to-fire and reload.
            if (PlayerWeaponController.Me.isMelee)
            	return;
			  
            if (PlayerInput.RewiredPlayer.GetButton("Fire"))
            {
                PlayerWeaponController.Me.FireWeaponHold();
            }
            
            if (PlayerInput.RewiredPlayer.GetButtonDown("Reload"))
            {	
				// Reload is blocked while the player is airborne on a planet.
				if (Player.LocationType == LocationType.Planet && !Player.IsGrounded)
					return;
					
                PlayerWeaponController.Me.ReloadWeapon();
            }
        }
        else
        {
            aim = false;
        }
    }
    
    private void DebugInput()
    {    
        // Gives debug ammo on F1, but only when a weapon is equipped.
        if (Input.GetKeyDown(KeyCode.F1) && PlayerWeaponController.Me.hasEquippedWeapon)
        {
			PlayerWeaponController.Me.DebugGetAmmo();
        }
    }

    private void GetBuildInput()
    {
        // Each button is checked on its own, in this order, so cancel and build can both run in
        // the same frame. Zoom and Fire rotate the placed object instead of aiming and firing.
        if (PlayerInput.RewiredPlayer.GetButtonDown("Pause") || PlayerInput.RewiredPlayer.GetButtonDown("Crouch") || Input.GetKeyDown(KeyCode.C))
        {
            PlayerBuildManager.Me.CancelBuildCurrentObject();
        }

        if (PlayerInput.RewiredPlayer.GetButtonDown("Activate"))
        {
            PlayerBuildManager.Me.BuildCurrentObject();
        }

        if (PlayerInput.RewiredPlayer.GetButtonDown("Zoom"))
        {
            PlayerBuildManager.Me.RotateRight();
        }

        if (PlayerInput.RewiredPlayer.GetButtonDown("Fire"))
        {
            PlayerBuildManager.Me.RotateLeft();
        }
    }

    private void GetInteractMenuInput()
    {
        // Movement stays live while the interaction menu is open.
        GetMovementInput();

        if (PlayerInput.RewiredPlayer.GetButtonDown("SwapUp"))
        {
            PlayerTargetHUDDisplay.Me.SwapUp();
        }
        else if (PlayerInput.RewiredPlayer.GetButtonDown("SwapDown"))
        {
            PlayerTargetHUDDisplay.Me.SwapDown();
        }
        else if (PlayerInput.RewiredPlayer.GetButton("Fire"))
        {
            PlayerTargetHUDDisplay.Me.ActivateCurrentOption(PlayerInput.RewiredPlayer.GetButtonDown("Fire"));
        }
        else if (Input.GetKey(KeyCode.F))
        {
            PlayerTargetHUDDisplay.Me.ActivateOption(Input.GetKeyDown(KeyCode.F), 0);
        }
        else if (Input.GetKey(KeyCode.E))
        {
            PlayerTargetHUDDisplay.Me.ActivateOption(Input.GetKeyDown(KeyCode.E), 1);
        }
        else if (Input.GetKey(KeyCode.G))
        {
            PlayerTargetHUDDisplay.Me.ActivateOption(Input.GetKeyDown(KeyCode.G), 2);
        }
        else if (Input.GetKey(KeyCode.R))
        {
            PlayerTargetHUDDisplay.Me.ActivateOption(Input.GetKeyDown(KeyCode.R), 3);
        }
        else if (Input.GetKey(KeyCode.T))
        {
            PlayerTargetHUDDisplay.Me.ActivateOption(Input.GetKeyDown(KeyCode.T), 4);
        }
        else if (Input.GetKey(KeyCode.H))
		{
            PlayerTargetHUDDisplay.Me.ActivateOption(Input.GetKeyDown(KeyCode.H), 5);
		}
		
		GetEquipSlotHitKeys();
    }
	
	private void GetDroidCommandInput()
	{
        // Activate sends the droid to the target and Crouch or C cancels it. SwapUp and SwapDown
        // then change the target range in the same frame.
        if (PlayerInput.RewiredPlayer.GetButtonDown("Activate"))
        {
			CommandDroidToVisitTarget();
        }

        if (PlayerInput.RewiredPlayer.GetButtonDown("Crouch") || Input.GetKeyDown(KeyCode.C))
        {
			CommandDroidCancelTarget();
        }

        if (PlayerInput.RewiredPlayer.GetButtonDown("SwapUp"))
        {
			PlayerBuildManager.Me.IncreaseDroidTargetRange();
        }
        else if (PlayerInput.RewiredPlayer.GetButtonDown("SwapDown"))
        {
			PlayerBuildManager.Me.DecreaseDroidTargetRange();
        }
	}
	
    public bool CommandDroidToWaitForTarget()
    {
        // Droid control can be entered only from dynamic menu control, so from any other state
        // this returns false and shows no target.
        if (!RequestInputControl(InputState.InDroidControl))
            return false;

		PlayerBuildManager.Me.ActivateDroidTarget();

		return true;
    }
	
	public void CommandDroidToVisitTarget()
	{
        // Returns to player control only if droid control is still current. Position and radius
        // are read before the target marker is deactivated, and a droid must be waiting for a
        // target.
        RequestInputControl(InputState.InPlayerControl, true, InputState.InDroidControl);

		var position = PlayerBuildManager.Me.GetDroidTargetPosition();
		var radius = PlayerBuildManager.Me.GetDroidTargetRadius();

		PlayerBuildManager.Me.DeactivateDroidTarget();
		RepairDroidController.DroidWaitingForTarget.CommandVisitTarget(position, radius);
	}
	
	public void CommandDroidCancelTarget()
	{
        // The waiting droid is told to cancel before the target marker is deactivated.
        RequestInputControl(InputState.InPlayerControl, true, InputState.InDroidControl);
		RepairDroidController.DroidWaitingForTarget.CommandCancelWaitForTarget();
		
		PlayerBuildManager.Me.DeactivateDroidTarget();
	}
	
	private void KillDroids()
	{
        // Destroys, through Photon, only the droids this client owns under World.DroidParent, and
        // does nothing when that parent is missing.
        Transform droidParent = World.DroidParent;
        if (droidParent == null)
            return;

        RepairDroidController[] droids = droidParent.GetComponentsInChildren<RepairDroidController>();
        for (int i = 0; i < droids.Length; i++)
        {
            if (droids[i].photonView.isMine)
            {
                PhotonNetwork.Destroy(droids[i].gameObject);
            }
        }
	}
    
    // END REPETITIVE TASKS
    // BEGIN MOVEMENT UPDATES
    
    public void UpdatePlayerMovement()
    {
        // Menus and chat zero movement. In a vehicle the on-foot movement is zeroed too, since
        // DoPlayerInVehicleMovement only clears it.
        if (PlayerGUI.IsInMenu || ChatPanel.IsChatActive)
        {
            SetZeroMovement();
        }
        else
        {
            if (Player.VehicleState == VehicleState.ON_FOOT)
            {
                DoPlayerMovement();
            }
            else
            {
                DoPlayerInVehicleMovement();
            }
        }
    }
    
    public void DoPlayerMovement()
    {
		// The toggle is read before the stick, so turning autowalk on while pulling back leaves it
		// off in the same frame.
		if (PlayerInput.RewiredPlayer.GetButtonDown("AutoWalkToggle"))
		{
			autoWalk = !autoWalk;
		}
		
		Vector2 move = PlayerInput.InputMove();
		
		// Any backward input cancels autowalk. While it is on, forward is forced to 1 and sideways
		// stays from the stick: (0.3, 0) becomes (0.3, 1).
		if (move.y < 0)
			autoWalk = false;
		if (autoWalk)
			move.y = 1f;
		
		PlayerMovement.Me.CleanInput(move, IsCrouching(), IsFlying(), IsSprinting());
    }
    
    public  void DoPlayerInVehicleMovement()
    {
        SetZeroMovement();
    }
    
    public void SetZeroMovement()
    {
        PlayerMovement.Me.CleanInput(Vector3.zero, false, false, false);
    }
    
    // END MOVEMENT UPDATES
    // BEGIN INPUT CONTROL BLOCK
	
	public void SetControlType(ControlType controlType)
	{
        // Only the cameras differ between first and third person. VR sets Player.ControlType and
        // touches no camera.
        switch (controlType)
        {
            case ControlType.FirstPerson:
                {
                    FirstPersonCamera.Me.Activate();
                    ThirdPersonCamera.Me.Deactivate();
                    break;
                }

            case ControlType.ThirdPerson:
                {
                    FirstPersonCamera.Me.Deactivate();
                    ThirdPersonCamera.Me.Activate();
                    break;
                }

			case ControlType.VR:
				{
					Player.ControlType = ControlType.VR;
					break;
				}
        }

        // Every dependent component is then told to refresh from the new control type, whichever
        // type was chosen.
        playerFlashlight.SetControlType();
        PlayerGUI.Me.SetControlType();

        PlayerMovement.Me.SetControlType();
        PlayerWeaponController.Me.SetControlType();
        PlayerSoundController.Me.SetControlType();

        PlayerIKManager.Me.SetControlType();
        PlayerMaterialManager.Me.SetControlType();
        
	}
	
    /// <summary>
    /// Build and dynamic menu control can be entered only from player control, and droid control
    /// only from dynamic menu control. Player control can be entered from any state unless
    /// usePrereq requires prereq to be current. Returns whether the state changed; any other
    /// requested state returns false.
    /// </summary>
    public static bool RequestInputControl(InputState requestedState, bool usePrereq = false, InputState prereq = InputState.InPlayerControl)
    {
        switch (requestedState)
        {
            case InputState.InPlayerControl:
                if (!usePrereq || Player.InputState == prereq)
                {
                    Player.InputState = requestedState;
                    return true;
                }
                break;

            case InputState.BUILD_OBJECT:
                if (Player.InputState == InputState.InPlayerControl)
                {
                    Player.InputState = requestedState;
                    return true;
                }
                break;

            case InputState.InDynamicMenuControl:
                if (Player.InputState == InputState.InPlayerControl)
                {
                    Player.InputState = requestedState;
                    return true;
                }
                break;

            case InputState.InDroidControl:
                if (Player.InputState == InputState.InDynamicMenuControl)
                {
                    Player.InputState = requestedState;
                    return true;
                }
                break;
        }

        return false;
    }
    
    // END INPUT CONTROL BLOCK
    // BEGIN TRANSPORT BLOCK
    
    public void EnterVehicle(GameObject vehicleObject, VehicleState vehicleState)
    {
		// Clears autowalk, sets the vehicle state before switching to third person, puts the
		// inventory on slot 0, and only then tells the vehicle through SendMessage.
		autoWalk = false;
        SetVehicleState(vehicleObject, vehicleState);
        SetControlType(ControlType.ThirdPerson);
        PlayerInventory.Me.SwapToEquipSlot(0);
        PlayerSoundController.Me.EnterVehicle();
        vehicleObject.SendMessage("EnterVehicle");
    }
    
    public void SetVehicleState(GameObject vehicleObject, VehicleState vehicleState)
    {
        // The static Player state is written first, so the camera, IK, movement, world and GUI
        // components read the new state when they are notified.
        Player.VehicleState = vehicleState;
        // vehicleObject is read only for states other than on foot, so it may be null for ON_FOOT
        // and must not be null otherwise.
        if (Player.VehicleState == VehicleState.ON_FOOT)
        {
            Player.Vehicle = null;
            playerFlashlight.SetFlashLight();
        }
        else
        {
            Player.Vehicle = vehicleObject.transform;
            playerFlashlight.ForceOff();
        }

        CameraCompositor.Me.SetVehicleState();

        PlayerIKManager.Me.SetVehicleState();
        PlayerMovement.Me.SetVehicleState();
        World.CurrentWorld.SetVehicleState();
        PlayerGUI.Me.SetVehicleState();
    }
    
    public void ExitVehicle()
    {
		// The vehicle is messaged before SetVehicleState clears Player.Vehicle, because the
		// reference is gone afterward. The camera then returns to the desired type.
		Player.Vehicle.SendMessage("ExitVehicle");
        SetVehicleState(null, VehicleState.ON_FOOT);
        SetControlType(Player.DesiredControlType);
    }
    
    [PunRPC]
    private void SendTeleport(Vector3 position, Quaternion rotation, int newParentViewId, PhotonMessageInfo info)
    {
        // Runs on every client. -1 selects the shared player parent. Any other view ID must exist,
        // and its transform becomes the parent, or its mount transform when it carries a
        // LandCreatureBrain.
        if (newParentViewId == -1)
        {
            transform.parent = World.PlayerParent;
        }
        else
        {
			Transform newParent = PhotonView.Find(newParentViewId).transform;
			
			LandCreatureBrain creatureBrain = newParent.gameObject.GetComponent<LandCreatureBrain>();
			if (creatureBrain == null)
			{
				transform.parent = PhotonView.Find(newParentViewId).transform;
			}
			else
			{
				transform.parent = creatureBrain.mountTransform;
			}
        }
		
        // Parenting happens first, and then the transform view is forced to the new position and
        // rotation.
        GetComponent<PhotonTransformView>().ForceNewLocation(position, rotation);
    }
	
	public void TeleportToPosition(Vector3 position, Quaternion rotation, int parentViewId = -1)
	{
        // Sent to all clients, this one included, so the caller is also moved through
        // SendTeleport.
        photonView.RPC("SendTeleport", PhotonTargets.All, position, rotation, parentViewId);
	}
	
    // END TRANSPORT BLOCK
	
	public void ActivateDeathSequence()
	{
		// Runs on owned and remote copies. Only the owner exits its vehicle, records where it
		// died, saves the avatar's safe position as its location and starts the death cinematics.
		if (photonView.isMine && Player.VehicleState != VehicleState.ON_FOOT)
		{
			ExitVehicle();
		}
		
		// save location for respawn
		
		if (photonView.isMine)
		{
			HasLastDiedPosition = true;
			LastDiedPosition = transform.position;
			
			God.Me.SavePlayerLocation(avatarSettings.safePosition, avatarSettings.safeRotation);
		}
		
		// Every copy plays the material death effect and the ragdoll, and then disables this
		// component.
		GetComponentInChildren<PlayerMaterialManager>().ActivateDeathSequence();
		
		if (photonView.isMine)
		{
			CinemaController.Me.StartDeathSequences();
		}
		
		CleanUpDeadPlayer();
		
		enabled = false;
	}
	
	public void ActivateRagdoll()
	{
		// The root and each joint body become non-kinematic, have their colliders enabled and are
		// added to the observed list before Activate. Each joint's GameObject needs a Rigidbody
		// and a Collider.
		ragdollManager.observedRigidbodies.Add(ragdollRoot);
	
		// Only the owner moves its inventory into objectInventory.
		if (photonView.isMine)
		{
			PlayerInventory.Me.TransferInventory(objectInventory);
		}
		
		ragdollRoot.isKinematic = false;
		ragdollRoot.GetComponent<Collider>().enabled = true;
		
		Joint[] joints = ragdollRoot.gameObject.GetComponentsInChildren<Joint>();
		foreach (Joint joint in joints)
		{	
			// Joints without a connected body are attached to the ragdoll root.
			if (joint.connectedBody == null)
			{
				joint.connectedBody = ragdollRoot;
			}
		
			joint.GetComponent<Rigidbody>().isKinematic = false;
			joint.GetComponent<Collider>().enabled = true;
					
			ragdollManager.observedRigidbodies.Add(joint.GetComponent<Rigidbody>());
		}
		
		ragdollManager.Activate();
	}
	
    public void CleanUpDeadPlayer()
    {
		ActivateRagdoll();

		// Moves the body to the Default layer after the ragdoll is live.
		gameObject.layer = LayerMask.NameToLayer("Default");
    }
	
	public void EnterMenuMode(OnCompleteMenuTransition callback)
	{
		// Replaces any earlier callback; it runs when the transition reports completion.
		onCompleteMenuTransition = callback;
		
		PlayerInventory.Me.HideCurrentEquippedItem();
	}
	
	public void OnCompleteTransitionToMenuMode()
	{
		// Both completion hooks invoke whatever was stored last, so a callback set by
		// EnterMenuMode also runs on the from-menu transition if ExitMenuMode has not replaced it.
		if (onCompleteMenuTransition != null)
		{
			onCompleteMenuTransition();
		}
	}
	public void OnCompleteTransitionFromMenuMode()
	{
		if (onCompleteMenuTransition != null)
		{
			onCompleteMenuTransition();
		}
	}
	public void ExitMenuMode(OnCompleteMenuTransition callback)
	{
		onCompleteMenuTransition = callback;
		
		PlayerInventory.Me.ShowCurrentEquippedItem();
	}
	
    // END CHARACTER ARCHETYPE UI BLOCK
    
    // BEGIN AVATAR SAVE DATA

    public void SaveNewPlayerColony()
    {
		// Skipped in quick level tests. Only the online campaign and private universe modes save;
		// other modes do nothing.
		if (God.Me.quickLevelTest) return;
		
        switch (MainMenu.CurrentGameMode)
        {
            case GameMode.ONLINE_CAMPAIGN:
			    StartCoroutine("SaveAvatarColonyToDatabase");
				break;
			
			case GameMode.ONLINE_PRIVATEUNIVERSE:
			    StartCoroutine("SaveAvatarColonyToDatabase");
				break;
        }
    }
    
    private IEnumerator SaveAvatarColonyToDatabase()
    {
		// Builds a GET URL with the avatar and colony IDs as query parameters, waits for the
		// request and only logs the outcome; a failure does not undo the local colony change.
		string url = Config.PHP.PostAvatarUpdateColony + "?ID=" + UserStats.AvatarID + "&colonyID=" + UserStats.ColonyID;

        Debug.Log(url);

        PlayerGUI.Me.SpawnPopupMessage("Saving new Colony");

        WWW info_get = new WWW(url);
        yield return info_get;

        if (!string.IsNullOrEmpty(info_get.error))
            Debug.Log("There was an error: " + info_get.error);
        else
            Debug.Log(info_get.text);
    }
    
    // END AVATAR SAVE DATA
    
    // BEGIN MULTIPLAYER INVITE BLOCK
    
    public void ActivateRespondToInviteDialog()
    {
        PlayerGUI.Me.ActivateFriendInviteDialog(inviteAvatarName, inviteColonyName);
    }
	
	public void InviteToColony()
	{
		PlayerGUI.Me.SpawnPopupMessage("Colony Invite Sent", FXManager.Me.validColor);
		lastInviteSendTime = Time.time;
		
		photonView.RPC("SendColonyInvite", PhotonTargets.Others, UserStats.Name, UserStats.ColonyID, UserStats.PlayerAvatar.colonyName);
	}
    
    public void RespondToColonyInvite(bool response)
    {
        // Accepting adopts and saves the colony. Either way the reply goes to all other clients
        // with the sender's ID, and hasColonyInvite is cleared after sending.
        if (response)
        {
            UserStats.PlayerAvatar.SetNewColony(inviteColonyId, inviteColonyName);
			SaveNewPlayerColony();
        }
		
        photonView.RPC("SendColonyInviteResponse", PhotonTargets.Others, inviteSenderId, UserStats.Name, response);
        hasColonyInvite = false;
    }
    
    // END MULTIPLAYER INVITE BLOCK
    // BEGIN NET UPDATE BLOCK
    
    [PunRPC]
    private void SendColonyInvite(string avatarName, uint colonyID, string colonyName, PhotonMessageInfo info)
    {
        // Only the owner of the invited player stores the invite and shows the popup.
        if (photonView.isMine)
        {
            hasColonyInvite = true;
            inviteSenderId = info.sender.ID;
            inviteAvatarName = avatarName;
            inviteColonyId = colonyID;
            inviteColonyName = colonyName;

            PlayerGUI.Me.SpawnPopupMessage("You received an invite from " + inviteAvatarName + " to join " + inviteColonyName + "! Go to Character Menu to respond.");
        }
    }

    [PunRPC]
    private void SendColonyInviteResponse(int id, string avatarName, bool response, PhotonMessageInfo info)
    {
        // Every other client receives the reply, but only the client whose Photon player ID
        // matches the original sender shows it.
        if (PhotonNetwork.player.ID == id)
        {
            PlayerGUI.Me.SpawnPopupMessage(avatarName + (response ? " accepted " : " declined ") + " your colony invite");
        }
    }
    
    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        // Writes and reads must keep the same order and count: the settings string, the
        // flashlight, four glows, then the dust's playing state, position and emission rate, nine
        // values in all. Missing components send false, a zero vector or 0, so the count never
        // changes.
        if (stream.isWriting)
        {
            avatarSettingsString = avatarSettings.GetSerializedString();
            stream.SendNext(avatarSettingsString);
            
			stream.SendNext(playerFlashlight != null ? playerFlashlight.lightOn : false);

            stream.SendNext(rightFootGlow != null ? rightFootGlow.isPlaying : false);
            stream.SendNext(leftFootGlow != null ? leftFootGlow.isPlaying : false);
            stream.SendNext(rightHandGlow != null ? rightHandGlow.isPlaying : false);
            stream.SendNext(leftHandGlow != null ? leftHandGlow.isPlaying : false);

			stream.SendNext(dustParticle != null ? dustParticle.isPlaying : false);
			stream.SendNext(dustParticle != null ? dustParticle.transform.position : Vector3.zero);
			stream.SendNext(dustParticle != null ? dustParticle.GetEmissionRate() : 0.0f);
        }
        else
        {
            string newData = (string)stream.ReceiveNext();
			bool lightOn = (bool)stream.ReceiveNext();
			
			if (playerFlashlight != null)
				playerFlashlight.lightOn = lightOn;

            bool isPlayingRightFootGlow = (bool)stream.ReceiveNext();
            bool isPlayingLeftFootGlow = (bool)stream.ReceiveNext();
            bool isPlayingRightHandGlow = (bool)stream.ReceiveNext();
            bool isPlayingLeftHandGlow = (bool)stream.ReceiveNext();

			bool isPlayingDustParticle = (bool)stream.ReceiveNext();
			Vector3 dustPosition = (Vector3)stream.ReceiveNext();
			float dustEmissionRate = (float)stream.ReceiveNext();
			
            // Settings are rebuilt only for non-empty strings that differ from the last ones,
            // while the effects below update on every packet.
            if (!string.IsNullOrEmpty(newData) && string.Compare(avatarSettingsString, newData) != 0)
            {
                UpdateAvatarSettings(newData);
            }

			RemoteUpdateHoverFX(isPlayingRightFootGlow, isPlayingLeftFootGlow, isPlayingRightHandGlow, isPlayingLeftHandGlow, isPlayingDustParticle, dustPosition, dustEmissionRate);
        }
    }
	
	private void RemoteUpdateHoverFX(bool isPlayingRightFootGlow, bool isPlayingLeftFootGlow, bool isPlayingRightHandGlow, bool isPlayingLeftHandGlow, bool isPlayingDustParticle, Vector3 dustPosition, float dustEmissionRate)
	{
		if (rightFootGlow != null)
		{
			// Each system plays only when stopped and stops only when playing, so a running system
			// is not restarted on every packet.
			if (isPlayingRightFootGlow && rightFootGlow.isStopped)
				rightFootGlow.Play();
			else if (!isPlayingRightFootGlow && rightFootGlow.isPlaying)
				rightFootGlow.Stop();
		}

		if (leftFootGlow != null)
		{
			if (isPlayingLeftFootGlow && leftFootGlow.isStopped)
				leftFootGlow.Play();
			else if (!isPlayingLeftFootGlow && leftFootGlow.isPlaying)
				leftFootGlow.Stop();
		}

		if (rightHandGlow != null)
		{
			if (isPlayingRightHandGlow && rightHandGlow.isStopped)
				rightHandGlow.Play();
			else if (!isPlayingRightHandGlow && rightHandGlow.isPlaying)
				rightHandGlow.Stop();
		}

		if (leftHandGlow != null)
		{
			if (isPlayingLeftHandGlow && leftHandGlow.isStopped)
				leftHandGlow.Play();
			else if (!isPlayingLeftHandGlow && leftHandGlow.isPlaying)
				leftHandGlow.Stop();
		}

		if (dustParticle != null)
		{
			// Dust position and emission rate are applied on every packet, even while the dust is
			// not playing.
			dustParticle.transform.position = dustPosition;
			dustParticle.SetEmissionRate(dustEmissionRate);

			if (isPlayingDustParticle && dustParticle.isStopped)
			{
				dustParticle.Play();
			}
			else if (!isPlayingDustParticle && dustParticle.isPlaying)
			{
				dustParticle.Stop();
			}
		}
	}
    
    // END PHOTON SERIALIZE
}
