using HighlightingSystem;
using OsirisNewDawn.Core;
using System.Collections.Generic;
using Rewired;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

using UnityEngine.UI;


public class PlayerGUI : MonoBehaviour {
	//! Singleton instance.
	public static PlayerGUI Me;

	//! Whether or not is in player menu.
	public bool isInPlayerMenu { get; set; }
	//! Whether or not is in character menu.
	public bool isInCharacterMenu { get; set; }
	//! Whether or not is interacting with external storage.
	public bool isInteractingWithExternalStorage { get; set; }
	//! Whether or not is in customization menu.
	public bool isInCustomizationMenu { get; set; }
	//! Whether or not is setting nickname.
	public bool isInNicknameMenu { get; set; }
	//! Whether or not is inspecting power chart.
	public bool isInPowerChartMenu { get; set; }

	//! Whether or not player is in any menu.
    public static bool IsInMenu
    {
        get
        {
            if (Me == null) return false;
            return (Me.isInPlayerMenu || Me.isInCharacterMenu || Me.isInCustomizationMenu || Me.isInNicknameMenu || Me.isInPowerChartMenu || MiniGameController.IsActive);
        }
    }

	//! Targeting reticle of the local player.
	public static PlayerRedicleController Redicle
	{
		get
		{
			return Me != null ? Me.redicle : null;
		}
	}

	[Header("References")]

	//! First person helmet.
	public GameObject firstPersonHelmet;

	//! Curved UI manager.
	public CurvedUIManager curvedUIManager;

	//! Array of game objects to activate on start.
	public GameObject[] activateObjectsOnStart;

	[Header("Canvases")]

	//! Low-level player hud reference.
	public Canvas HUDLowerCanvas;

	//! Foreground player hud reference.
	public Canvas HUDUpperCanvas;

	//! Canvas for stationary UI such as health bars attached to structures and NPCs.
	public Canvas StationaryCanvas;

	//! Primary player vitals.
	public GameObject Vitals;

	[Header("Menus")]

	//! Canvas for in-game player menu.
	public GameObject playerMenu;

	//! First element to become active in player menu.
	public GameObject playerMenuFirstActiveElement;

	//! Character menu container.
	public GameObject characterMenu;

	//! First element to become active in character menu.
	public GameObject characterMenuFirstActiveElement;

	//! Options menu.
	public OptionsMenu optionsMenu;

	//! First element to become active in options menu.
	public GameObject optionsMenuFirstActiveElement;

	//! Instance of in-game confirm box.
	public ConfirmBoxManager confirmBoxManager;

	//! Backpack tab instance.
	public BuildTab backpackTab;

	//! Equipped item slots.
	public GameObject equipSlots;

	[Header("UI Panels")]

	public GameObject HUDPanelVR;

	//! UI image plate that covers the screen.
	public Image fadePanel;

	//! Canvas for in-game build handling.
	public GameObject BuildHelperPanel;

	//! Primary FPS HUD.
	public GameObject HUDLowerPanel;

	//! Secondary FPS HUD.
	public GameObject HUDUpperPanel;

	//! Targeting reticle.
	public PlayerRedicleController redicle;

	//! Droid targeting instructions.
	public GameObject droidTargetInstructions;

	//! Return flanking droid instructions.
	public GameObject returnFlankingDroids;

	//! Flashlight toggle hint.
	public PulseColor hintToggleFlashlight;

	//! Compass icon for pointing to interest points
	public Image compass;

	//! Standing player hint.
	public GameObject hintStandingIcon;

	//! Crouching player hint.
	public GameObject hintCrouchingIcon;

	[Header("Compass")]
	//! Current compass text.
	public Text targetName;

	//! Distance of compass target icon from player.
	public Text targetDistance;

	//! Hud text field for describing structure counts.
	public Text structureDetailCount;

	//! Hud text field for describing utility counts.
	public Text utilityDetailCount;

	//! Hud text field for describing furniture counts.
	public Text furnitureDetailCount;

	//! The beacons that belong to the player.
	private List<StructureObject> ownedBeacons = new List<StructureObject>();

	[Header("Vital Warnings")]
	//! Vital warning messages components.
	public VitalWarning[] vitalWarnings;

	[Header("Old Build Warning")]
	//! Message text for when build version is outdated.
	public Text oldBuildWarning;

	//! The time at which the next planet details check can occur.
	private float nextPlanetDetailsCheck { get; set; }

	//! How often (in seconds) to update planet details
	[Header("Planet Details")]
	public float planetDetailsUpdateRate = 1.0f;

    [Header("Special Mode Frame")]
    //! UI frame to glow in certain special modes.
    public Image toolModePanel;

    //! Alert displayed with special mode frame rendered.
    public GameObject toolModeText;

    //! Color of tool mode frame.
    public Color toolModeFrameColor;

    //! Color of immobilized frame.
    public Color immobilizedFrameColor;

    //! Color of severely encumbered frame.
    public Color severelyEncumberedFrameColor;

    //! Color of encumbered frame.
    public Color encumberedFrameColor;

	[Header("UI Tool Menu")]
    //! Color of selected menu items.
    public Color activeMenuColor = Color.green;

    //! Color of unselected menu items.
    public Color inactiveMenuColor = Color.white;

	[Header("Customization Menu")]
	//! Avatar customization menu container.
	public GameObject customizationMenu;

	//! Primary color swatch button.
	public UIColorSwatchButton primarySwatchButton;

	//! Secondary color swatch button.
	public UIColorSwatchButton secondarySwatchButton;

	//! Detail color swatch button.
	public UIColorSwatchButton detailSwatchButton;

	//! Nickname menu container.
	public GameObject nicknameMenu;

	//! Nickname input field object.
	public InputField nicknameInputField;

	//! Nickname game object bound to input field.
	private GameObject nicknameObj { get; set; }

	[Header("UI Popup")]
    //! Transform which contains the popup messages.
    public Transform popupContainer;

    //! Prefab for displaying a popup message.
    public PopupMessage popupMessagePrefab;

    //! Prefab for displaying a popup message.
    public PopupMessage popupMessagePrefabLarge;

    //! Prefab for displaying the damage dealt by a shot.
    public DamageUI damageUIPrefab;

    //! Aduio clip played for raid status.
    public AudioClip raidAudioClip;

    //! Audio clip played for simple error sent.
    public AudioClip errorAudioClip;

	//! Maximum number of popup messages to stack at any given time.
	public int maxPopupMessages = 3;

	//! Starting height of messages stack.
    public float popupMessageStartHeight = 250.0f;

	//! Height difference between each successive message in the stack.
    public float popupMessageLineHeight = 20.0f;

	//! Large popup height.
    public float largePopupHeight = -180.0f;

	//! List of current displayed popup messages.
    private List<PopupMessage> m_currentPopupMessages = new List<PopupMessage>();

	//! Main audio source component.
	private AudioSource m_audioSource;

	//! Main audio source component, fetched on first use.
	public AudioSource audioSource
	{
		get
		{
			if(m_audioSource == null) {
				m_audioSource = GetComponent<AudioSource>();
			}

			return m_audioSource;
		}
	}

	//! Structure chart reference.
	public PowerChart powerChart;

	[Header("VR and Joystick")]
	//! Currently selected interactive object on menu.
	private GameObject menuFirstActiveElement;

	//! UI cancas rendering reference.
	public Canvas UICanvas;

	//! UI canvas scaler component.
	public CanvasScaler UICanvasScaler;

	//! VR cursor prefab.
	public GameObject VRCursor;

    [Header("Text")]
    public Text Text_Repair, Text_Chat;

	//! Text value for Primary Hint (Left).
	public Text actionMessage;

	//! Text value for Primary Hint (Right).
	public Text statusMessage;

	//! Text background for statusMessage.
	public Image statusBG;

    public void Awake() {
		// Only the locally owned player's copy becomes the singleton; every other player's copy is
		// destroyed, so Me always refers to the local HUD.
		if(GetComponentInParent<PhotonView>().isMine) {
			Me = this;

			foreach(GameObject obj in activateObjectsOnStart) {
				obj.SetActive(true);
			}
		} else {
			Destroy(gameObject);
		}
    }

	public void ActivateFadePanel() {
		fadePanel.gameObject.SetActive(true);
		// A duration of zero makes the panel fully opaque at once.
		fadePanel.CrossFadeAlpha(1.0f, 0.0f, true);
	}

	private void FadeOutPanel() {
		fadePanel.CrossFadeAlpha(0.0f, 5.0f, true);
		// The fade takes 5 seconds, and the panel is switched off one second later so the fade
		// finishes before it is deactivated.
		Invoke("TurnOffFadePanel", 6.0f);
	}

	void TurnOffFadePanel() {
		fadePanel.gameObject.SetActive(false);
	}

	public void Start() {
		//Setup vital warning systems
		InitializeVitalWarnings();

		//Initialize sound settings in OptioMenu
		optionsMenu.InitializeSound();

		transform.parent = World.PlayerParent;
		transform.localPosition = Vector3.zero;
		transform.localEulerAngles = Vector3.zero;

		statusMessage.text = string.Empty;

		playerMenu.SetActive(false);
		isInPlayerMenu = false;

		characterMenu.SetActive(false);
		isInCharacterMenu = false;

		customizationMenu.SetActive(false);
		isInCustomizationMenu = false;

		nicknameMenu.SetActive(false);
		isInNicknameMenu = false;

		powerChart.gameObject.SetActive(false);
		isInPowerChartMenu = false;

		// In the editor the cursor is left free so the editor stays usable.
		if(!Application.isEditor) {
			Cursor.lockState = CursorLockMode.Locked;
			Cursor.visible = false;
		}

		HUDPanelVR.SetActive(false);
		TurnOnHUD();

		//Turn on HUD for Vr
		if(Player.ControlType == ControlType.VR) {
			HUDPanelVR.SetActive(true);
		}
		
		DismissActionMessage();

		// Starting on the dead-body target means the compass points at the last death position
		// right after a respawn.
		if (PlayerControl.HasLastDiedPosition) currentCompassSelection = -1;

		//Listen to messenger
		if(Messenger.use != null) {
			Messenger.use.Listen("gameplay", this);
		}
	}

    public void SetControlType()
    {
        if (Player.ControlType == ControlType.FirstPerson)
        {
            firstPersonHelmet.SetActive(true);
        }
        else
        {
            firstPersonHelmet.SetActive(false);
        }

        curvedUIManager.SetCurvedUI();
    }

    public void SetVehicleState()
    {
        switch (Player.VehicleState)
        {
            case VehicleState.ON_FOOT:
                equipSlots.SetActive(true);
                break;

            case VehicleState.Hovering:
                equipSlots.SetActive(true);
                break;

            case VehicleState.LIM_P:
                equipSlots.SetActive(false);
                break;

            case VehicleState.RealTimeColonyView:
                equipSlots.SetActive(false);
                break;

            case VehicleState.Turret:
                equipSlots.SetActive(false);
                break;

            case VehicleState.EvacBoardRequest:
                equipSlots.SetActive(false);
                break;

            case VehicleState.StationaryCamera:
                equipSlots.SetActive(false);
                break;

            case VehicleState.WalkerFrame:
                equipSlots.SetActive(true);
                break;
        }
    }

	void OnApplicationFocus(bool focusStatus) {
		// When focus returns, the cursor lock is restored to match the current menu state. Losing
		// focus changes nothing.
		if(focusStatus && !Application.isEditor) {
			if(IsInMenu) {
				Cursor.lockState = CursorLockMode.None;
				Cursor.visible = true;
			} else {
				Cursor.lockState = CursorLockMode.Locked;
				Cursor.visible = false;
			}
		}
	}
    
    void _EnterDarkness(MessageEnterDarkness msg)
    {
        hintToggleFlashlight.PulseThenFade(3.0f, 1.0f);
    }

    public void ToggleCrouch(bool isCrouching)
    {
        // Any running iTween fades are stopped first, so a previous crouch or stand fade cannot
        // fight with the new one.
        iTween.Stop();
        if (isCrouching)
        {
            hintStandingIcon.SetActive(false);
            hintCrouchingIcon.SetActive(true);
            hintCrouchingIcon.GetComponent<Image>().SetAlpha(0.0f);
            iTween.FadeTo(hintCrouchingIcon, 1.0f, 0.1f);

        }
        else
        {
            hintCrouchingIcon.SetActive(false);
            hintStandingIcon.SetActive(true);
            hintStandingIcon.GetComponent<Image>().SetAlpha(0.0f);
            iTween.FadeTo(hintStandingIcon, 1.0f, 0.1f);
            // The standing hint fades in and then fades out after a delay of one second. The
            // crouching hint stays visible.
            iTween.FadeTo(hintStandingIcon, iTween.Hash("delay", 1.0f, "time", 1.0f, "alpha", 0.0f));
        }
    }

    void UpdateChat(List<string> messages)
    {
        Text_Chat.text = string.Empty;

        // Messages are written newest-last in reverse list order, so the list's first entry ends
        // up at the bottom of the text.
        for (int i = messages.Count - 1; i >= 0; i--)
            Text_Chat.text += "\n" + messages[i];
    }

    public void Update() {
		if(God.Cheat) {
			DebugInput();
		}

		UpdateModeOverlayUI();
		UpdateDroidInteractUI();

		if(IsInMenu) {
			PauseInput();

			//Refresh planet details periodically while in character menu
			if(isInCharacterMenu && Time.time > nextPlanetDetailsCheck) {
				nextPlanetDetailsCheck = Time.time + planetDetailsUpdateRate;
				UpdatePlanetDetails();
			}
		} else {
			UpdateCompass();
			ActivateOldBuildUI();
		}
	}

	public void GetInput() {
		if(PlayerInput.RewiredPlayer.GetButtonDown("Pause")) {
			//Exit menu if we are using vehicle
			if(Player.VehicleState != VehicleState.ON_FOOT) {
				SpawnPopupMessage("Cannot access menu while in vehicle", FXManager.Me.invalidColor);
			} else if(Input.GetKey(KeyCode.LeftShift)) {
				//Special input to auto-quit the application
				Application.Quit();
			} else {
				if(!IsInMenu) {
					PlayerMenu();
				} else {
					// Inside the player menu, Pause closes the whole menu from the top page. From
					// the options sub-page it goes back to the player menu, cancelling any option
					// changes.
					if(isInPlayerMenu) {
						if(playerMenu.activeSelf) {
							ResumeGame();
						} else if(optionsMenu.gameObject.activeSelf) {
							DismissOptionsMenu(true);
						}						
					} else {
						ResumeGame();
					}
				}
			}
		}

		if (PlayerInput.RewiredPlayer.GetButtonDown("Menu"))
        {
			//Exit menu if we are using vehicle
			if(Player.VehicleState != VehicleState.ON_FOOT) {
				SpawnPopupMessage("Cannot access menu while in vehicle", FXManager.Me.invalidColor);
				return;
			}

            if (!IsInMenu)
                CharacterMenu();            //We aren't in a menu, open character menu
            else if (isInCharacterMenu)     //We are in a character menu and trying to exit
                ResumeGame();
        }
	}

	private void DebugInput() {
		if(Input.GetKey(KeyCode.RightControl)) {
			if(Input.GetKeyDown(KeyCode.PageUp)) {
				//Enable/Disable Hud
				if(HUDLowerCanvas.enabled) {
					HUDLowerCanvas.enabled = false;
					HUDUpperCanvas.enabled = false;
				} else {
					HUDLowerCanvas.enabled = true;
					HUDUpperCanvas.enabled = true;
				}
			}

			if(Input.GetKeyDown(KeyCode.PageDown)) {
				//Enable/Disable Stationary UI
				if(StationaryCanvas.enabled) {
					StationaryCanvas.enabled = false;
				} else {
					StationaryCanvas.enabled = true;
				}
			}

			if(Input.GetKeyDown(KeyCode.LeftArrow)) {
				VehicleGUI.DebugHide = !VehicleGUI.DebugHide;
			}

			if(Input.GetKeyDown(KeyCode.RightArrow)) {
				HighlightingRenderer highlight = Player.Camera.GetComponent<HighlightingRenderer>();
				highlight.enabled = !highlight.enabled;
			}
		}

		//Toggle cursor lock
		if(Input.GetKeyDown("y")) {
			if(Cursor.visible) {
				Cursor.lockState = CursorLockMode.Locked;
				Cursor.visible = false;
			} else {
				Cursor.lockState = CursorLockMode.None;
				Cursor.visible = true;
			}
		}
	}

	public void PauseInput() {
		//Check if we have any input active
		if(Mathf.Abs(PlayerInput.RewiredPlayer.GetAxis("Move Horizontal")) > 0.1f) {
			// Gamepad navigation only picks the menu's first element when nothing is selected, so
			// a selection the user has already made is kept.
			if(EventSystem.current.currentSelectedGameObject == null) {
				EventSystem.current.SetSelectedGameObject(menuFirstActiveElement);
			}
		}

		if(Mathf.Abs(PlayerInput.RewiredPlayer.GetAxis("Move Vertical")) > 0.1f) {
			if(EventSystem.current.currentSelectedGameObject == null) {
				EventSystem.current.SetSelectedGameObject(menuFirstActiveElement);
			}
		}
	}

    private void UpdateModeOverlayUI()
	{
		// The conditions are checked in priority order: immobilized, then severely encumbered,
		// then tool mode, then encumbered. Only the first match sets the frame colour, and the
		// "Overweight" warning is added or removed on every frame.
		if(PlayerInventory.Me.isImmobilized) {
			if(!toolModePanel.gameObject.activeSelf) {
				toolModePanel.gameObject.SetActive(true);
			}

			toolModePanel.color = immobilizedFrameColor;

			if(toolModeText.activeSelf) {
				toolModeText.SetActive(false);
			}

			AddVitalWarning("Overweight", "Immobilized: Backpack at " + PlayerInventory.Me.currentWeightCapacity.ToDisplayPercentage() + " Capacity", immobilizedFrameColor.SetAlpha(1.0f));
        } else if(PlayerInventory.Me.isSeverelyEncumbered) {
			if(!toolModePanel.gameObject.activeSelf) {
				toolModePanel.gameObject.SetActive(true);
			}

			toolModePanel.color = severelyEncumberedFrameColor;

			if(toolModeText.activeSelf) {
				toolModeText.SetActive(false);
			}

			AddVitalWarning("Overweight", "Severely Encumbered: Backpack at " + PlayerInventory.Me.currentWeightCapacity.ToDisplayPercentage() + " Capacity", severelyEncumberedFrameColor.SetAlpha(1.0f));
		} else if(PlayerWeaponController.Me.isInToolMode) {
			//If we're okay though, then show tool mode
			if(!toolModePanel.gameObject.activeSelf) {
				toolModePanel.gameObject.SetActive(true);
			}

			toolModePanel.color = toolModeFrameColor;

			if(!toolModeText.activeSelf) {
				toolModeText.SetActive(true);
			}

			//Check if backpack is also overweight
			if(PlayerInventory.Me.isEncumbered) {
				AddVitalWarning("Overweight", "Encumbered: Backpack at " + PlayerInventory.Me.currentWeightCapacity.ToDisplayPercentage() + " Capacity", encumberedFrameColor.SetAlpha(1.0f));
			} else {
				RemoveVitalWarning("Overweight");
			}
        } else if(PlayerInventory.Me.isEncumbered) {
			if(!toolModePanel.gameObject.activeSelf) {
				toolModePanel.gameObject.SetActive(true);
			}

			toolModePanel.color = encumberedFrameColor;

			if(toolModeText.activeSelf) {
				toolModeText.SetActive(false);
			}

			AddVitalWarning("Overweight", "Encumbered: Backpack at " + PlayerInventory.Me.currentWeightCapacity.ToDisplayPercentage() + " Capacity", encumberedFrameColor.SetAlpha(1.0f));
		} else  {
			if(toolModePanel.gameObject.activeSelf) {
				toolModePanel.gameObject.SetActive(false);
			}

			RemoveVitalWarning("Overweight");
        }        
    }

    private void UpdateDroidInteractUI()
	{
		// The return hint shows whenever either flanking droid exists, even while a menu is open.
		returnFlankingDroids.SetActive(RepairDroidController.LeftFlankingDroid != null || RepairDroidController.RightFlankingDroid != null);

		//Disable specialized interaction helpers
		if(IsInMenu || Player.VehicleState != VehicleState.ON_FOOT) {
			if(droidTargetInstructions.activeSelf) {
				droidTargetInstructions.SetActive(false);
			}
		} else if(Player.InputState == InputState.InDroidControl) {
			//Enable droid targeting instructions
			if(!droidTargetInstructions.activeSelf) {
				droidTargetInstructions.SetActive(true);
			}
        } else if(droidTargetInstructions.activeSelf) {
			droidTargetInstructions.SetActive(false);
		}
    }

	public void UpdatePlanetDetails() {
		UpdatePlanetDetails(0);
	}

	/// <summary>
	/// The HUD count texts are refreshed on every call. An index of 1, 2 or 3 also checks
	/// structure, utility or furniture capacity and returns an error message; any other index, or a
	/// passing check, returns null.
	/// </summary>
	private string UpdatePlanetDetails(int testConditionIdx) {
        int structureCount = World.CurrentStructureCount;
        int maxStructureCount = World.CurrentWorld.structureMaxCount;
        int playerStructureCount = World.CurrentPlayerStructureCount;
        int maxPlayerStructureCount = World.CurrentWorld.playerStructureMaxCount;
        int utilityCount = World.CurrentUtilityCount;
        int maxUtilityCount = World.CurrentWorld.utilityMaxCount;
        int playerUtilityCount = World.CurrentPlayerUtilityCount;
        int maxPlayerUtilityCount = World.CurrentWorld.playerUtilityMaxCount;
        int furnitureCount = World.CurrentFurnitureCount;
        int maxFurnitureCount = World.CurrentWorld.furnitureMaxCount;
        int playerFurnitureCount = World.CurrentPlayerFurnitureCount;
        int maxPlayerFurnitureCount = World.CurrentWorld.playerFurnitureMaxCount;

        // A player maximum of zero or less means there is no per-player cap, so no "/ max" is
        // shown and the per-player check below is skipped.
        structureDetailCount.text = "Owned Structures: " + playerStructureCount + (maxPlayerStructureCount > 0 ? ("" + " / " + maxPlayerStructureCount) : string.Empty) + "\nPlanet Structures: " + structureCount + " / " + maxStructureCount;
        utilityDetailCount.text = "Owned Utilities: " + playerUtilityCount + (maxPlayerUtilityCount > 0 ? ("" + " / " + maxPlayerUtilityCount) : string.Empty) + "\nPlanet Utilities: " + utilityCount + " / " + maxUtilityCount;
        furnitureDetailCount.text = "Owned Furniture: " + playerFurnitureCount + (maxPlayerFurnitureCount > 0 ? ("" + " / " + maxPlayerFurnitureCount) : string.Empty) + "\nPlanet Furniture: " + furnitureCount + " / " + maxFurnitureCount;

		switch(testConditionIdx) {
			case 1:
				// The planet-wide cap is always enforced, even when it is zero.
				if(structureCount >= maxStructureCount) {
					return "This planet has already reached Structure capacity";
				} else if(maxPlayerStructureCount > 0 && playerStructureCount >= maxPlayerStructureCount) {
					return "You have already reached your Structure capacity on this planet";
				}

				break;
			case 2:
				if(utilityCount >= maxUtilityCount) {
					return "This planet has already reached Utility capacity";
				} else if(maxPlayerUtilityCount > 0 && playerUtilityCount >= maxPlayerUtilityCount) {
                    return "You have already reached your Utility capacity on this planet";
                }

				break;
			case 3:
				if(furnitureCount >= maxFurnitureCount) {
					return "This planet has already reached Furniture capacity";
				} else if(maxPlayerFurnitureCount > 0 && playerFurnitureCount >= maxPlayerFurnitureCount) {
                    return "You have already reached your Furniture capacity on this planet";
                }
                break;
		}

		return null;
    }

	//The index of the currently displayed target info on the Compass, where -1 is the last death position and 0 is spawn
	int currentCompassSelection;

	//Gets the name and position of the target indexed by currentCompassSelection, where -1 is the last death position and 0 is spawn
	void GetTarget(out string name, out Vector3 target)
	{
		//Spawn position
		if(currentCompassSelection == 0) {
			name = "Spawn Position";
			target = PlayerControl.Me.lastSpawnPoint;
		} else if(currentCompassSelection == -1) {
			name = "Dead Body";
			target = PlayerControl.LastDiedPosition;
		} else if(ownedBeacons[currentCompassSelection - 1] == null) {
			currentCompassSelection = 0; //Sets the current target selection back to Spawn if the target has been destroyed
			name = "Spawn Position";
			target = PlayerControl.Me.lastSpawnPoint;
			PlayerGUI.Me.SpawnPopupMessage("Current Beacon target has been destroyed", FXManager.Me.invalidColor);
		} else {			
			name = ownedBeacons[currentCompassSelection - 1].worldName;
			target = ownedBeacons[currentCompassSelection - 1].transform.position;
		}
	}

	public void CycleCompassTarget()
	{
		//Spawn -> Beacons -> Dead Body -> Spawn
		if(currentCompassSelection == 0) { //Was Spawn
			// The beacon list is only refreshed when cycling, so GetTarget reads a snapshot that
			// may contain destroyed entries.
			ownedBeacons = World.GetOwnedUtilities("Beacon"); //Refreshes owned beacons
			if(ownedBeacons.Count > 0) {
				currentCompassSelection = 1; //Set target to first beacon
				return;
			} else if(PlayerControl.HasLastDiedPosition) {
				currentCompassSelection = -1;
            } else
            {
				PlayerGUI.Me.SpawnPopupMessage("Build Beacons to add more interest points", FXManager.Me.invalidColor);
				return;
			}
		} else if(currentCompassSelection == -1) { //Was Dead Body
			currentCompassSelection = 0;
			return;
		} else {//Must be a beacon
			ownedBeacons = World.GetOwnedUtilities("Beacon"); //Refreshes owned beacons
			// The selection runs from 1 to Count, so a value of Count means the last beacon was
			// showing. After that it moves to the dead body if there is one, and otherwise back to
			// spawn.
			if(currentCompassSelection >= ownedBeacons.Count) {
				if(PlayerControl.HasLastDiedPosition) { //Set target to last died position if there is one
					currentCompassSelection = -1;
				} else {
					currentCompassSelection = 0; //Roll back around to spawn position
				}				
			} else {
				currentCompassSelection++; //Else, increment current selection
			}
		}


	}

	void UpdateCompass()
    {
		//Get name and position of current target
		string name;
		Vector3 target;
		GetTarget(out name, out target);

		//Add extra information if in map mode.
		if(PlayerWeaponController.Me.isInMapMode)
			name += " <color=white>[LMB]</color>";

		// Both axes and the target vector are flattened before measuring, so height differences
		// affect neither the angle nor the distance.
		Vector3 forward = Player.Camera.transform.forward.NoHeight().normalized;
		Vector3 right = Player.Camera.transform.right.NoHeight().normalized;

		Vector3 toTarget = (target - Player.Camera.transform.position).NoHeight();
		// The distance is taken before normalizing, because after normalization the magnitude is
		// always 1.
		int distance = Mathf.RoundToInt(toTarget.magnitude);
		toTarget.Normalize();

		float angle = Vector3.Angle(forward, toTarget);
		// Vector3.Angle returns a value from 0 to 180 with no sign. The sign is taken from the
		// right axis, and it is negated because a positive Z rotation on the UI turns
		// counter-clockwise. For example, a target 90° to the right gives a rotation of -90.
		float dir = Vector3.Dot(right, toTarget) > 0 ? -1.0f : 1.0f;

		if(targetName.text != name) {
			targetName.text = name;
		}

		compass.transform.localEulerAngles = new Vector3(0.0f, 0.0f, angle * dir);
        targetDistance.text = distance + " m";
    }

    public void ActivateOldBuildUI() {
		if (World.IsPlayingOldBuild && !oldBuildWarning.gameObject.activeSelf) {
			oldBuildWarning.text = "New version available. Update to version " + World.LatestVersionNumber.ToString("F3") + " to continue interacting with persistent objects.";
			oldBuildWarning.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Menu state is handed to PlayerControl together with a callback. The menu panel itself is
	/// only shown when that callback runs, not inside this method.
	/// </summary>
	private void ActivateMenu(PlayerControl.OnCompleteMenuTransition callback) {
		if(Player.LocationType == LocationType.Space) {
            PlayerInput.RewiredPlayer.controllers.maps.SetMapsEnabled(false, "SpaceWalk");
		}

        PlayerInput.RewiredPlayer.controllers.maps.SetMapsEnabled(true, "GUI");

		if(Player.ControlType == ControlType.VR) {
			VRCursor.SetActive(true);
		} else {
			Cursor.lockState = CursorLockMode.None;
			Cursor.visible = true;
		}

		PlayerControl.Me.EnterMenuMode(callback);
		PlayerControl.Me.SetZeroMovement();
		TurnOffHUD();
	}

	public void TurnOffHUD() {
		HUDLowerCanvas.enabled = false;
		HUDUpperCanvas.enabled = false;
		SetGUIGlow(false);
		
		if(MissionSystem.Me != null && MissionSystem.Me.isActive) {
			MissionSystem.Me.DeactivateDetails();
		}
	}

	public void TurnOnHUD() {
		HUDLowerCanvas.enabled = true;
		HUDUpperCanvas.enabled = true;
		Vitals.BroadcastMessage("SetupSegments", SendMessageOptions.DontRequireReceiver);
		SetGUIGlow(true);
		
		if(MissionSystem.Me != null && MissionSystem.Me.isActive) {
			MissionSystem.Me.ReactivateDetails();
		}
	}

	public void SetGUIGlow(bool state) {
		if(state) {
			GUIGlow.Me.ActivateGlow();
		} else {
			GUIGlow.Me.RemoveGlow();
		}
	}

	public void PlayerMenu() {
		isInPlayerMenu = true;
		ActivateMenu(OnPlayerMenuReady);

        PlayerSoundController.Me.EnterPlayerMenu();
	}

	public void OnPlayerMenuReady() {
		playerMenu.SetActive(true);
		menuFirstActiveElement = playerMenuFirstActiveElement;
	}

	public void CharacterMenu() {
		isInCharacterMenu = true;
		PlayerInventory.Me.OnActivatePersonalInventory();
		ActivateMenu(OnCharacterMenuReady);

		PlayerSoundController.Me.EnterPlayerMenu();
	}

	public void OnCharacterMenuReady() {
		characterMenu.SetActive(true);
		menuFirstActiveElement = characterMenuFirstActiveElement;
		backpackTab.Activate();
	}
	
	public void ResumeGame() {
        TurnOnHUD();

        playerMenu.SetActive(false);
		isInPlayerMenu = false;

		// The flag must be checked before it is cleared below, so that the profile is saved only
		// when closing a character menu.
		if(isInCharacterMenu) {
			//Save the avatar here
			PlayerInventory.Me.UpdateProfileOnChange(null);
		}

		characterMenu.SetActive(false);
		isInCharacterMenu = false;

		isInteractingWithExternalStorage = false;

		customizationMenu.SetActive(false);
		isInCustomizationMenu = false;

		nicknameMenu.SetActive(false);
		isInNicknameMenu = false;

		// The power chart is deactivated only if it was open; the flag is then cleared either way.
		if(isInPowerChartMenu) {
			powerChart.OnDeactivatePowerChart();
		}
		isInPowerChartMenu = false;

		//Do this after we save and close the inventory
		MessageButtonPress msg = new MessageButtonPress();

        PlayerControl.Me.ExitMenuMode(null);

        PlayerSoundController.Me.ExitPlayerMenu();

		// This mirrors ActivateMenu: the SpaceWalk map comes back only in space, and the GUI map
		// is always turned off.
		if(Player.LocationType == LocationType.Space) {
            PlayerInput.RewiredPlayer.controllers.maps.SetMapsEnabled(true, "SpaceWalk");
		}

        PlayerInput.RewiredPlayer.controllers.maps.SetMapsEnabled(false, "GUI");

		if(Player.ControlType == ControlType.VR) {
			VRCursor.SetActive(false);
		} else {
			Cursor.lockState = CursorLockMode.Locked;
			Cursor.visible = false;
		}
	}

	public void BringInExternalInventory() {
		if(World.IsPlayingOldBuild) {
			confirmBoxManager.Activate(gameObject, "ConfirmQuitApplication", string.Empty, "Your build is out of date. Update to version " + World.LatestVersionNumber.ToString("F3") + " to continue interacting with inventory containers. Exit Application?", "Yes", "No");
			return;
		} else if(IsInMenu) {
			return;
		}

		MessageButtonPress msg = new MessageButtonPress();

		//Set state
		isInCharacterMenu = true;
		isInteractingWithExternalStorage = true;

		//Need to let the player control HUD get turned off
		ActivateMenu(OnBringInExternalInventoryReady);
	}

	public void OnBringInExternalInventoryReady() {
		OnCharacterMenuReady();
		PlayerInventory.Me.OnActivateExternalInventory();
	}

	public void BringInExternalCraftingTable() {
		if(World.IsPlayingOldBuild) {
			confirmBoxManager.Activate(gameObject, "ConfirmQuitApplication", string.Empty, "Your build is out of date. Update to version " + World.LatestVersionNumber.ToString("F3") + " to continue interacting with crafting tables. Exit Application?", "Yes", "No");
			return;
		} else if(IsInMenu) {
			return;
		}

		MessageButtonPress msg = new MessageButtonPress();

        isInCharacterMenu = true;
        isInteractingWithExternalStorage = true;

		//Need to let the player control HUD get turned off
		ActivateMenu(OnBringInExternalCraftingTableReady);
    }

	public void OnBringInExternalCraftingTableReady() {
		OnCharacterMenuReady();
		PlayerInventory.Me.OnActivateExternalCraftingTable();
	}

	public void ActivatePowerChart(SolarPanel solarPanel) {
		if(IsInMenu) return;

		MessageButtonPress msg = new MessageButtonPress();

		isInPowerChartMenu = true;
		powerChart.PreparePowerChart(solarPanel);
		// PowerChart is prepared before the menu opens, because its own OnActivatePowerChart acts
		// as the ready callback.
		ActivateMenu(powerChart.OnActivatePowerChart); //The OnReady function for the PowerChart menu is on PowerChart, not PlayerGUI
	}

    public void SetBuildItem(ItemInfo info, ItemPair[] buildCost) {
        if(!PlayerInventory.Me.HasBuildRequirement(buildCost, true, "Not enough minerals")) return;

		// Build materials are deducted only after the item fits in the crafting container. When
		// the container is full, nothing is taken.
		if(PlayerInventory.Me.externalCraftingContainer.AddInventory(info)) {
			// A copy of the cost array is passed, so the removal cannot change the buildCost the
			// caller holds.
			PlayerInventory.Me.RemoveBuildCostFromInventory(ItemPair.CopyArray(buildCost), true, false, "Not enough minerals");
        } else {
            SpawnPopupMessage("No room in crafting inventory", FXManager.Me.invalidColor);
        }
    }

    public void SetBuildStructure(string structure, ItemPair[] buildCost)
    {
		if(World.IsPlayingOldBuild) {
			confirmBoxManager.Activate(gameObject, "ConfirmQuitApplication", string.Empty, "Your build is out of date. Update to version " + World.LatestVersionNumber.ToString("F3") + " to continue building Structures. Exit Application?", "Yes", "No");
			return;
		}

		if(Player.IsInCave) {
			SpawnPopupMessage("Cannot build inside cave", FXManager.Me.invalidColor);
			return;
		}

		// The order of the gates is old build, then cave, then capacity, then materials. Each one
		// shows its own message and stops, so only the first failing reason is reported.
		string errorMessage = UpdatePlanetDetails(1);
		if(!string.IsNullOrEmpty(errorMessage)) {
			SpawnPopupMessage(errorMessage, FXManager.Me.invalidColor);
			return;
        }

        if (!PlayerInventory.Me.HasBuildRequirement(buildCost, true, "Not enough minerals")) return;

		PlayerBuildManager.Me.buildObject = structure;	//buildObject is a string, ie name of object to build (prefab)
		PlayerBuildManager.Me.buildCost = buildCost;	//buildCost is an array of item requirements to build
		PlayerBuildManager.Me.buildType = BuildType.Structure;	//Sets to structure mode, utility mode, or furniture mode
		SetBuildObject();
	}

    public void SetBuildUtility(string utility, ItemPair[] buildCost)
    {
		if(World.IsPlayingOldBuild) {
			confirmBoxManager.Activate(gameObject, "ConfirmQuitApplication", string.Empty, "Your build is out of date. Update to version " + World.LatestVersionNumber.ToString("F3") + " to continue building Utilities. Exit Application?", "Yes", "No");
			return;
        }

        if (Player.IsInCave)
        {
            SpawnPopupMessage("Cannot build inside cave", FXManager.Me.invalidColor);
            return;
        }
        
        string errorMessage = UpdatePlanetDetails(2);
        if (!string.IsNullOrEmpty(errorMessage))
        {
            SpawnPopupMessage(errorMessage, FXManager.Me.invalidColor);
            return;
        }

        if (!PlayerInventory.Me.HasBuildRequirement(buildCost, true, "Not enough minerals")) return;

        PlayerBuildManager.Me.buildObject = utility;
        PlayerBuildManager.Me.buildCost = buildCost;
        PlayerBuildManager.Me.buildType = BuildType.Utility;
        SetBuildObject();
    }

    public void SetBuildFurniture(Furniture furniture, ItemPair[] buildCost)
    {
		if(World.IsPlayingOldBuild) {
			confirmBoxManager.Activate(gameObject, "ConfirmQuitApplication", string.Empty, "Your build is out of date. Update to version " + World.LatestVersionNumber.ToString("F3") + " to continue building Furniture. Exit Application?", "Yes", "No");
			return;
		}

        if (Player.IsInCave)
        {
            SpawnPopupMessage("Cannot build inside cave", FXManager.Me.invalidColor);
            return;
        }
        
        string errorMessage = UpdatePlanetDetails(3);
        if (!string.IsNullOrEmpty(errorMessage))
        {
            SpawnPopupMessage(errorMessage, FXManager.Me.invalidColor);
            return;
        }

		if(furniture == null) {
			Me.SpawnPopupMessage("Unable to load Furniture Object", FXManager.Me.invalidColor);
			return;
		}
		
        if (!PlayerInventory.Me.HasBuildRequirement(buildCost, true, "Not enough minerals")) return;

        PlayerBuildManager.Me.buildObject = furniture.type;
        PlayerBuildManager.Me.buildCost = buildCost;
        PlayerBuildManager.Me.buildType = BuildType.Furniture;
		PlayerBuildManager.Me.furnitureObject = furniture;
        SetBuildObject();
    }

	private void SetBuildObject()
	{
		// Build mode needs exclusive input control, which is granted only from the InPlayerControl state.
		// On failure the pending build object is cleared so no stale target is left behind.
		if(!PlayerControl.RequestInputControl(InputState.BUILD_OBJECT, false, InputState.InPlayerControl)) {
			print("Failed to gain build input control");
			PlayerBuildManager.Me.ResetBuildObject();
			return;
		}

		//Do final checks on build object
		if(PlayerBuildManager.Me.SetCurrentObject()) {
			EventSystem.current.SetSelectedGameObject(null);
			CompleteSetBuildObject();

			//Switch to Build Mode
            PlayerInventory.Me.ToggleEquippedWeapon();
		} else {
            // When the final object check fails, input control is handed back from BUILD_OBJECT to
            // InPlayerControl so the player is not left stuck in build input.
            PlayerControl.RequestInputControl(InputState.InPlayerControl, true, InputState.BUILD_OBJECT);
            PlayerBuildManager.Me.ResetBuildObject();
		}
	}

	/// <summary>
	/// ResumeGame closes every menu and relocks the cursor, so that build placement starts in
	/// gameplay mode.
	/// </summary>
	public void CompleteSetBuildObject() {
		BuildHelperPanel.SetActive(true);
		ResumeGame();
	}

	//Provides the swatch buttons with the customizable object, the faction and the current swatch color
	public void ActivateCustomizationMenu(ICustomizable customizableObj)
	{
		primarySwatchButton.Initialize(customizableObj, UserStats.Faction, customizableObj.primaryColor);
		secondarySwatchButton.Initialize(customizableObj, UserStats.Faction, customizableObj.secondaryColor);
		detailSwatchButton.Initialize(customizableObj, UserStats.Faction, customizableObj.detailColor);

		isInCustomizationMenu = true;
		customizationMenu.SetActive(true);
		ActivateMenu(null);
	}

	public void ActivateNicknameMenu(GameObject nicknameObj, string currentName) {
		this.nicknameObj = nicknameObj; //Store option to respond to later.

		isInNicknameMenu = true;
		nicknameMenu.SetActive(true);

		nicknameInputField.text = currentName; //Prepopulate with current name.
		nicknameInputField.ActivateInputField(); //Activate input field so it gets focus.
		ActivateMenu(null);
	}

	//Called when nickname menu "OK" button pressed.
	public void OnChangeNickname(string newNickname) {
		// This assumes ActivateNicknameMenu was called first. The target is cleared after the
		// reply so it cannot be sent twice.
		nicknameObj.SendMessage("OnChangeNickname", newNickname);
		nicknameObj = null;
		ResumeGame();
	}

	public void DismissBuildPanel() {
		BuildHelperPanel.SetActive(false);
	}

	public void BringInOptionsMenu() {
		playerMenu.SetActive(false);

		// menuFirstActiveElement is switched here so gamepad input lands inside the options page.
		optionsMenu.gameObject.SetActive(true);
		menuFirstActiveElement = optionsMenuFirstActiveElement;
	}

	public void DismissOptionsMenu(bool cancel) {
		if(cancel) {
			optionsMenu.CancelOptions();
		}

		optionsMenu.gameObject.SetActive(false);
		
		// Closing the options page always returns to the player menu's first element.
		OnPlayerMenuReady();
	}

    public void KillAvatar()
    {
		// The damage is far above any normal hit so that the kill is guaranteed.
		PlayerHealth.Me.TakeDamage(100000);
    }

	//Asks for confirmation before saving and returning to the main menu
    public void QuitToMainMenu()
    {
		playerMenu.SetActive(false);

		confirmBoxManager.Activate(gameObject, "ConfirmQuitToMainMenu", "DismissConfirmBox", "Are you sure you want to quit to main menu?" + (Player.IsInCave ? " Your current position will not be saved unless you exit the hive." : " Your current position and profile will be saved."), "Yes", "No");
    }

	public void QuitGame() {
		playerMenu.SetActive(false);
		confirmBoxManager.Activate(gameObject, "ConfirmQuitApplication", "DismissConfirmBox", "Are you sure you want to quit the game? " + (Player.IsInCave ? "Your current position will not be saved unless you exit the hive." : "Your current position and profile will be saved."), "Yes", "No");
	}

	public void ConfirmQuitApplication() {
		//Save the avatar here
		God.Me.SavePlayerLocation(Player.LastGroundedPosition, Player.Transform.rotation, false, false);
		// The player's location is saved first. The exit runs only as the profile-update callback,
		// so the game quits after the profile save instead of racing it.
		PlayerInventory.Me.UpdateProfileOnChange(ExitApplication);
	}

	private void ExitApplication() {
		//Exit game
		Application.Quit();
	}

	public void ConfirmQuitToMainMenu()
	{
		//Save the avatar here
		God.Me.SavePlayerLocation(Player.LastGroundedPosition, Player.Transform.rotation, false, false); 
		PlayerInventory.Me.UpdateProfileOnChange(ExitToMainMenu);
	}

	private void ExitToMainMenu() {
		//Reload main menu
		MultiplayerController.Me.ReturnToMainMenu();
    }

    public void DismissConfirmBox()
    {
        OnPlayerMenuReady();
    }

   	//! GameObject which is requesting confirm box action.
    GameObject confirmBoxCaller { get; set; }

	//! Name of GameObject function to call when validation received.
    string confirmBoxPositiveResponse { get; set; }

	//! Name of GameObject function to call when declined received.
    string confirmBoxNegativeResponse { get; set; }

	//! Whether or not to exit menu when response is received.
	bool resumeOnDismissConfirmBox { get; set; }

	//Called from another GameObject via SendMessage to initiate a confirm box. If not already in a menu, enters menu mode and resumes the game once answered.
    public void ActivateConfirmBox(GameObject caller, string positiveResponseMsg, string negativeResponseMsg, string message, string positiveDisplay = "Yes", string negativeDisplay = "No")
	{
        confirmBoxCaller = caller;
        confirmBoxPositiveResponse = positiveResponseMsg;
        confirmBoxNegativeResponse = negativeResponseMsg;

        confirmBoxManager.Activate(gameObject, "OnAcceptConfirmBox", "OnDeclineConfirmBox", message, positiveDisplay, negativeDisplay);

		//If not already in menu. exit current action.
		if(!IsInMenu) {
			resumeOnDismissConfirmBox = true;

			// Opening the box outside a menu counts as the player menu, so IsInMenu is true while
			// it is shown and the game is resumed once the box is answered.
			isInPlayerMenu = true;
			ActivateMenu(null);
		} else {
			resumeOnDismissConfirmBox = false;
		}
    }

    public void OnAcceptConfirmBox()
	{
        // A null or empty response name means the caller wants no callback for that answer.
        if(!string.IsNullOrEmpty(confirmBoxPositiveResponse)) {
            confirmBoxCaller.SendMessage(confirmBoxPositiveResponse);
        }

		if(resumeOnDismissConfirmBox) {
			ResumeGame();
		}
    }

    public void OnDeclineConfirmBox()
	{
        if (!string.IsNullOrEmpty(confirmBoxNegativeResponse)) {
            confirmBoxCaller.SendMessage(confirmBoxNegativeResponse);
        }

		if(resumeOnDismissConfirmBox) {
			ResumeGame();
		}
    }

	//Initiates a colony invitation dialog, answers are forwarded to PlayerControl
	public void ActivateFriendInviteDialog(string name, string colony) {
		confirmBoxManager.Activate(gameObject, "AcceptInvitation", "DeclineInvitation", name + " is inviting you to their colony" + (!string.IsNullOrEmpty(colony) ? " " + colony : string.Empty), "Accept", "Decline");
	}

	public void AcceptInvitation() {
		PlayerControl.Me.RespondToColonyInvite(true);
		ResumeGame();
	}

	public void DeclineInvitation() {
		PlayerControl.Me.RespondToColonyInvite(false);
		ResumeGame();
	}

    public void SetStatusMessage(string message, float duration)
    {
        if (statusBG == null || statusMessage == null)
            return;

        statusBG.CrossFadeAlpha(1.0f, 0.5f, true);
        statusMessage.GetComponent < TypeText > ().StartType(message, duration, 0.07f);

        // The backdrop fade starts one second after the status duration, which leaves the fully
        // typed text visible briefly.
        Invoke("RemoveStatusMessage", duration + 1.0f);
    }

    public void RemoveStatusMessage()
    {
        if (statusBG == null)
            return;

        statusBG.CrossFadeAlpha(0.0f, 2.0f, true);
    }

    //Use this to print temporary statements about the UI or action, ie. Can't Doodad during combat situation etc.
    public void SpawnPopupMessage(string message) {
        PopupMessage tempPopupMessage = MakePopupMessage(message);

        // Passing false keeps the prefab's local layout instead of its world position under the
        // container.
        tempPopupMessage.transform.SetParent(popupContainer, false);
        UpdateDisplayedPopupMessages(tempPopupMessage);
    }

    //UI method to spawn popups to the player, with overloads for setting the text color.
    public void SpawnPopupMessage(string message, Color newFontColor) {
        PopupMessage tempPopupMessage = MakePopupMessage(message, newFontColor);

        tempPopupMessage.transform.SetParent(popupContainer, false);
        UpdateDisplayedPopupMessages(tempPopupMessage);
    }

    public void SpawnCenterMessage(string messageMain, string messageDetail) {
        PopupMessage tempPopupMessage = MakePopupMessage(messageMain, messageDetail);

        tempPopupMessage.transform.SetParent(popupContainer, false);
        // Centre messages skip the stacking list, so they neither count toward maxPopupMessages
        // nor move with the stack.
        tempPopupMessage.GetComponent<RectTransform>().anchoredPosition = Vector3.up * largePopupHeight;
    }

    //Update displayed messages
    void UpdateDisplayedPopupMessages(PopupMessage newMsg) {
        //First, remove any expired messages.
        for(int i = 0; i < m_currentPopupMessages.Count; i++) {
            // Popups can destroy themselves, which leaves null entries in the list; these are
            // pruned before the count is compared against the limit.
            if(m_currentPopupMessages[i] == null) {
                m_currentPopupMessages.RemoveAt(i);
                // Step back one place so the element that shifted into slot i is checked as well.
                i--;
            }
        }

        //Next, kill enough messages to condense to max display count
        if(m_currentPopupMessages.Count >= maxPopupMessages) {
            int diff = m_currentPopupMessages.Count - maxPopupMessages + 1;
            for(int i = 0; i < diff; i++) {
                // Oldest messages sit at the front of the list, so trimming from index 0 drops the
                // oldest first. With the default max of 3 and 3 live messages, diff is 1, which
                // leaves room for the new one.
                m_currentPopupMessages[0].Kill();
                m_currentPopupMessages.RemoveAt(0);
            }
        }

        m_currentPopupMessages.Add(newMsg);

        //Now change size and color appropriately for each message
        for(int i = 0; i < m_currentPopupMessages.Count; i++) {
            //Latest message should be large
            if(i == m_currentPopupMessages.Count - 1) {
                m_currentPopupMessages[i].SetSize(1.1f);
            }

            //Second to latest message should be small
            if(i == m_currentPopupMessages.Count - 2) {
                m_currentPopupMessages[i].SetSize(0.95f);
                m_currentPopupMessages[i].Dim();
            }

            //All poppup messages should be translated according to position
            m_currentPopupMessages[i].GetComponent<RectTransform>().anchoredPosition = new Vector3(0.0f,
                                                popupMessageStartHeight -
                                                (popupMessageLineHeight * (m_currentPopupMessages.Count - (i + 1))), 0.0f);
        }
    }

    public PopupMessage MakePopupMessage(string message) {
        PopupMessage tempPopupMessage = Instantiate(popupMessagePrefab, Vector3.zero, Quaternion.identity) as PopupMessage;

        tempPopupMessage.popupMessage = message;

        return tempPopupMessage;
    }

    public PopupMessage MakePopupMessage(string message1, string message2) {
        PopupMessage tempPopupMessage = Instantiate(popupMessagePrefabLarge, Vector3.zero, Quaternion.identity) as PopupMessage;

        tempPopupMessage.popupMessage = message1;
        tempPopupMessage.popupMessageDetail = message2;

        return tempPopupMessage;
    }

    public PopupMessage MakePopupMessage(string message, Color newFontColor) {
        PopupMessage tempPopupMessage = Instantiate(popupMessagePrefab, Vector3.zero, Quaternion.identity) as PopupMessage;

        tempPopupMessage.popupMessage = message;
        tempPopupMessage.fontColor = newFontColor;

        return tempPopupMessage;
    }

    //UI method to print the text that helps the player interact with the object they're looking at.
    public void ShowActionMessage(string msg)
    {
        actionMessage.gameObject.SetActive(true);
		actionMessage.CrossFadeAlpha(1.0f, 0.3f, true);
		actionMessage.text = "[F] " + msg;
    }

    //UI method to dismiss the object floaty popup message
    public void DismissActionMessage()
    {
		actionMessage.CrossFadeAlpha(0.0f, 0.5f, true);
    }

    //Turn off GameObject newObject
    public void TurnOffObject(GameObject newObject) {
        newObject.SetActive(false);
    }

    public static void SpawnDamageUI(DamagePacket pkt) {
		SpawnDamageUI(pkt, Color.white);
	}

	public static void SpawnDamageUI(DamagePacket pkt, Color color) {
		if(Me == null) return;
		// Damage numbers live on the stationary canvas, so none are spawned while it is toggled
		// off.
		if(!Me.StationaryCanvas.enabled) return;
		// The number is offset 1.2 units back along the hit heading. When there is bonus damage, a
		// "Critical Hit" label is placed 1 unit back so the two do not overlap.
		SpawnDamageUI(pkt.position - pkt.heading * 1.2f, pkt.damage.ToString(), color);
		if(pkt.bonusDamage > 0) SpawnDamageUI(pkt.position - pkt.heading * 1f, "Critical Hit", Color.red, 1.2f, 0.35f);
	}

	public static void SpawnDamageUI(Vector3 position, string msg, Color color, float speedMod = 1.0f, float gravityMod = 1.0f) {
		if(Me == null) return;
		
		if(!Me.StationaryCanvas.enabled) return;

		if(Me.damageUIPrefab != null) {
            DamageUI tempDamageUI = Instantiate(	original: Me.damageUIPrefab,
													position: position,
													rotation: Quaternion.identity) as DamageUI;
			tempDamageUI.Initialize(msg, color, speedMod, gravityMod);
        }
    }

	public void LoopAudio(AudioClip clip) {
		if(clip == null) return;

		// Looping uses the source's own clip and replaces whatever is playing. PlayAudio uses
		// PlayOneShot instead, so one-shot sounds layer over the loop without stopping it.
		audioSource.loop = true;
		audioSource.clip = clip;
		audioSource.Play();
	}

    public void PlayAudio(AudioClip clip) {
		if(clip == null) return;

		audioSource.loop = false;
		audioSource.PlayOneShot(clip);
    }

    public void PlayRaidAudio() {
        PlayAudio(raidAudioClip);
    }

    public void PlayErrorAudio() {
        PlayAudio(errorAudioClip);
    }

	public void InitializeVitalWarnings() {
		foreach(VitalWarning vw in vitalWarnings) {
			vw.Init();
		}
	}

	public void AddVitalWarning(string key, string message, Color color) {
		//If there's already a warning owned by this key, then activate it and return
		foreach(VitalWarning vw in vitalWarnings) {
			if(vw.IsOwned(key)) {
				vw.Activate(key, message, color);
				return;
			}
		}

		//Else, find the first empty one
		foreach(VitalWarning vw in vitalWarnings) {
			// When every slot is busy, a new key is dropped silently.
			if(!vw.isBusy) {
				vw.Activate(key, message, color);
				return;
			}
		}

		//The UI is full, so we're just gonna ignore the rest of these.
	}

	public void RemoveVitalWarning(string key) {
		foreach(VitalWarning vw in vitalWarnings) {
			// Deactivate reports whether this slot held the key, so only the first matching slot
			// is cleared.
			if(vw.Deactivate(key)) {
				//If we removed one, then we should sort the warnings to fill in the blank space
				ReorganizeWarnings();
				return;
			}
		}

		//If it wasn't found, then do nothing
	}

	private void ReorganizeWarnings() {
		// This is a single forward pass, so each empty slot pulls only from its immediate
		// neighbour. The last slot is never a target, because it has no neighbour after it.
		for(int i = 0; i < vitalWarnings.Length - 1; i++) {
			if(!vitalWarnings[i].isBusy) { //If current one is empty, then get the one after it
				vitalWarnings[i].TransferFrom(vitalWarnings[i + 1]);
			}
		}
	}
}
