/*
 * A held tool whose behaviour is chosen by its Type field: the update, fire-start, fire-hold,
 * activate and deactivate hooks each switch on it. The repair tool recharges every frame and casts
 * a ray from the screen centre for a zero-health structure fragment owned by the player's avatar
 * or colony, then shows its build panel. Firing spends the build materials and starts a mini game,
 * whose callback rebuilds the fragment. The shovel digs sand on a timer, the map cycles the
 * compass target, and the container and barrel draw from whatever puddle or geyser the Activate
 * and Deactivate methods have set. lastUseTime and useDelay are shared by recharging and digging.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerTool : PlayerWeapon {

	public Type type = Type.REPAIR;
	public LayerMask interactMask;
	public Image imageCurrentCharge;
	public AudioClip successBuildFragmentAudioClip;
	public AudioClip failBuildFragmentAudioClip;
	// Repair Object
	public ParticleSystem toolFX;
	public Rotate[] toolRotate;
	public float firstPersonDetectDistance = 2f;
	public float thirdPersonDetectDistance = 15f;
	/// <summary>
	/// Runs from 0 to 1. Only a full charge of 1 lets RepairObject run and turns the charge image
	/// valid-coloured.
	/// </summary>
	private float currentCharge { get;set; }
	private float lastUseTime { get;set; }
	public uint proficiencyXPOnFragmentBuild = 10;
	public uint proficiencyXPOnUse = 2;
	// Container
	public GameObject storageHudContainer;
	public Text textStorageName;
	public Text textStorageAmount;
	public Text textStorageCapacity;
	public Text textStorageDetected;
	public float extractRate = 0.2f;
	public int extractAmount = 5;

	private GameObject m_currentRebuildObject = null;
	private StructureFragment m_tempFragment = null;

	public int useAmount = 0;
	public float useDelay = 0f;
	public AudioClip useTool;
	public Vector3 useStartPosition;
	public Vector3 useStartRotation;
	public Vector3 usePositionSoftForce;
	public Vector3 useRotationSoftForce;
	public int useSoftForceFrames;
	public float useDuration;

	// Container
	Puddle m_currentPuddle = null;
	Geyser m_currentGeyser = null;
	float m_nextExtractTime = 0f;

	public override bool isRepairTool { get { return type == Type.REPAIR; } }
	public override bool isMap { get { return type == Type.MAP; } }
	public override bool isZoomable { get { return true; } }

	/// <summary>
	/// The ray's reach depends on the camera mode. With the default values it is 2 units in first
	/// person and 15 in third person.
	/// </summary>
	private float detectDistance{
		get {
			return (Player.ControlType == ControlType.FirstPerson ? firstPersonDetectDistance : thirdPersonDetectDistance);
		}		
	}

	protected override void WeaponUpdate()
	{
		switch(type)
		{
			case Type.REPAIR:
				UpdateRecharge();
				FindInteractObject();
				break;
			case Type.SHOVEL:
				break;
			case Type.MAP:
				break;
			case Type.CONTAINER:
				break;
			case Type.BARREL:
				break;
		}
	}

	public override void OnFireWeaponStart()
	{
		switch(type)
		{
			case Type.REPAIR:
				RebuildObject();
				break;
			case Type.SHOVEL:
				break;
			case Type.MAP:
				PlayerGUI.Me.CycleCompassTarget();
				break;
			case Type.CONTAINER:
				break;
			case Type.BARREL:
				break;
		}
	}

	public override void OnFireWeaponHold()
	{
		switch(type)
		{
			case Type.REPAIR:
				break;
			case Type.SHOVEL:
				Dig();
				break;
			case Type.MAP:
				break;
			case Type.CONTAINER:
				ExtractLiquid();
				break;
			case Type.BARREL:
				ExtractGas();
				break;
		}
	}

	public override void OnReloadWeapon()
	{
	}

	protected override void OnActivateWeapon()
	{
		// The storage HUD is refreshed when the tool is equipped. The detected label starts hidden
		// and is shown again only by ActivatePuddle or ActivateGeyser.
		if(type == Type.CONTAINER || type == Type.BARREL )
		{
			storageHudContainer.SetActive(true);
			UpdateStorageVisuals();

			if(textStorageDetected != null)
			{
				textStorageDetected.gameObject.SetActive(false);
			}
		}
		else if(type == Type.REPAIR)
		{
			currentCharge = 1f;
			// Backdating the last use by useDelay makes the next UpdateRecharge compute
			// useDelay/useDelay = 1, so the tool is ready at once after equipping.
			lastUseTime = Time.time - useDelay;
			UpdateChargeUI();
		}
	}

	protected override void OnDeactivateWeapon()
	{
		switch(type)
		{
			case Type.REPAIR:
				// The cached fragment and the build panel are cleared only while the player GUI
				// instance exists.
				if(PlayerGUI.Me != null)
				{
					m_currentRebuildObject = null;
					m_tempFragment = null;
					BuildTreePanel.Me.HideBuild();
				}
				break;
			case Type.SHOVEL:
				break;
			case Type.MAP:
				break;
			case Type.CONTAINER:
				if(storageHudContainer != null)
				{
					storageHudContainer.SetActive(false);
				}
				break;
			case Type.BARREL:
				if(storageHudContainer != null)
				{
					storageHudContainer.SetActive(false);
				}
				break;
		}
	}

	// Repair Object
	private void UpdateRecharge()
	{
		// Lerp clamps its factor to 0..1. For example, with useDelay 2, one second after a use
		// gives 0.5, and any time past two seconds stays at 1.
		currentCharge = Mathf.Lerp(0f, 1f, (Time.time - lastUseTime) / useDelay);
		UpdateChargeUI();
	}

	private void UpdateChargeUI()
	{
		imageCurrentCharge.fillAmount = currentCharge;
		if(currentCharge >= 1f)
		{
			imageCurrentCharge.color = FXManager.Me.validColor;
		}
		else
		{
			imageCurrentCharge.color = FXManager.Me.invalidColor;
		}
	}

	void FindInteractObject() {
		// While a menu or chat is open, the highlighted fragment is dropped. During an active mini
		// game only the build UI is hidden, so the build in progress is kept.
		if(PlayerGUI.IsInMenu || ChatPanel.IsChatActive)
		{
			if (m_currentRebuildObject != null)
			{
				if(MiniGameController.IsActive)
				{
					//hide the ui not the whole thing
					BuildTreePanel.Me.HideBuildUI();
				}
				else
				{
					BuildTreePanel.Me.HideBuild();
				}
				m_currentRebuildObject = null; //cache
			}
			return;
		}

		RaycastHit hit;
		// (0.5, 0.5) in viewport space is the screen centre, so this samples whatever the
		// crosshair points at.
		Ray ray = Player.Camera.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0));
		if (Physics.Raycast(ray, out hit, detectDistance, (int)interactMask))
		{
			// The panel is rebuilt only when the ray hits a different object from the cached one.
			// A non-owned or intact fragment never becomes the cached object, so it is re-checked
			// on every frame it stays hit.
			if (m_currentRebuildObject != hit.collider.gameObject)
			{
				BuildTreePanel.Me.HideBuild();
				m_currentRebuildObject = null; //cache

				// This is set for every new hit, and becomes null when the collider has no
				// StructureFragment. RebuildObject later relies on it together with hitPoints and
				// the panel being visible.
				m_tempFragment = hit.collider.gameObject.GetComponent<StructureFragment>(); //cache
				if(m_tempFragment != null)
				{
					// Rebuild my object only if it has no health
					if(m_tempFragment.structureObject.IsOwnedByAvatar(UserStats.AvatarID) || m_tempFragment.structureObject.IsOwnedByColony(UserStats.ColonyID))
					{
						if(m_tempFragment.hasNoHealth)
						{
							m_currentRebuildObject = m_tempFragment.gameObject;
							BuildTreePanel.Me.ShowBuild(m_tempFragment.GetBuildInfo());

							// Mission trigger
							if(MissionSystem.Me != null && MissionSystem.Me.isActive && m_tempFragment.structureObject.type == "Habitat")
							{
								MissionSystem.Me.OnCompleteMission("InspectHabitatFragment");
							}
						}
						// Fragment is intact, leave it alone
						else {
							return;
						}
					}
				}
			}
		}
		else if (m_currentRebuildObject != null)
		{
			// The ray hit nothing in the mask, so the panel and the highlighted object are
			// cleared.
			BuildTreePanel.Me.HideBuild();
			m_currentRebuildObject = null; //cache
		}
	}

	void RebuildObject() {
		if(PlayerGUI.Me == null)
			return;

		// A rebuild needs a fragment with hitPoints at or below zero and the build panel currently
		// showing.
		if(m_tempFragment != null && m_tempFragment.hitPoints <= 0 && BuildTreePanel.Me.isShowing) //cache
		{
			// The selected build ID indexes both the cost copy and fragmentVariations, so it must
			// be a valid variation index for this fragment.
			int buildToID = BuildTreePanel.Me.selectedBuildID;
			ItemPair[] consumptionArray = m_tempFragment.GetBuildCopy(buildToID);
			// The mini game starts only when this inventory call returns true. Otherwise just the
			// fail sound plays.
			if(PlayerInventory.Me.RemoveBuildCostFromInventory(consumptionArray, true, true, "You do not have all the build materials"))
			{
				base.GetComponent<AudioSource>().PlayOneShot(successBuildFragmentAudioClip);
				// The mini game is handed this game object and the method name, so
				// OnCompleteRebuildObject must stay public and keep its name.
				MiniGameController.Me.Play("Build " + m_tempFragment.fragmentVariations[buildToID].name, this.gameObject, "OnCompleteRebuildObject");
			}
			else{
				base.GetComponent<AudioSource>().PlayOneShot(failBuildFragmentAudioClip);
			}
		}
	}

	/// <summary>
	/// The build ID is read again at completion, not when the game started. hitPoints is checked
	/// again so an already rebuilt fragment is not rebuilt twice.
	/// </summary>
	public void OnCompleteRebuildObject(float percentage)
	{
		if(m_tempFragment != null && m_tempFragment.hitPoints <= 0)
		{
			int buildToID = BuildTreePanel.Me.selectedBuildID;
			m_tempFragment.Rebuild(buildToID,percentage);
			PlayerLevel.Me.AddProficiency(ProficiencyType.TOOL, proficiencyXPOnFragmentBuild);
			PlayerInventory.Me.ConsumeDurability();
		}
	}

	public void RepairObject(GameObject repairObject)
	{
		// A successful repair drops the charge to 0 and restarts the recharge clock, so the next
		// repair waits a full useDelay.
		if(repairObject != null && currentCharge >= 1f)
		{
			// Recharge
			currentCharge = 0f;
			lastUseTime = Time.time;
			UpdateChargeUI();

			// Use
			switch(Player.ControlType)
			{
				case ControlType.FirstPerson:
					// In first person the tool jumps to its use pose and springs back under soft
					// force. UseToolComplete restores the default pose after useDuration. Third
					// person has no pose change.
					positionOffset = useStartPosition;
					rotationOffset = useStartRotation;

					SnapSprings();
					SnapPivot();
					
					Refresh();
			
					AddSoftForce(usePositionSoftForce,useRotationSoftForce,useSoftForceFrames);

					Invoke("UseToolComplete",useDuration);
					break;
				case ControlType.ThirdPerson:
					break;
			}

			// Run FX
			repairObject.SendMessage("Repair",useAmount);

			// Play Sound
			base.GetComponent<AudioSource>().PlayOneShot(useTool);

			// Run Particles
			toolFX.Emit(10);

			// Run Renderer FX
			for(int i = 0; i < toolRotate.Length; i++)
			{
				// Each rotating part spins for half of useDelay, so the spin ends before the tool
				// is recharged.
				toolRotate[i].StartTimedRotate(300f, useDelay / 2f);
			}

			// Proficiency and durability are charged once per successful repair.
			PlayerLevel.Me.AddProficiency(ProficiencyType.TOOL, proficiencyXPOnUse);
			PlayerInventory.Me.ConsumeDurability();
		}
	}

	private void UseToolComplete()
	{
		positionOffset = defaultPosition;
		rotationOffset = defaultRotation;

		Refresh();
	}

	// Dig Ingredients
	private void Dig()
	{
		// Holding fire digs at most once per useDelay. The timer and the pose animation run even
		// when the ray does not hit ground.
		if(Time.time > lastUseTime + useDelay)
		{
			lastUseTime = Time.time;

			TestForSand();

			switch(Player.ControlType)
			{
				case ControlType.FirstPerson:
					positionOffset = useStartPosition;
					rotationOffset = useStartRotation;

					SnapSprings();
					SnapPivot();
					
					Refresh();
		
					AddSoftForce(usePositionSoftForce,useRotationSoftForce,useSoftForceFrames);

					Invoke("UseToolComplete",useDuration);
					break;
				case ControlType.ThirdPerson:
					break;
			}	
		}
	}

	private void TestForSand()
	{
		RaycastHit hit;
		Ray ray = Player.Camera.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0));
		// Only a hit on the layer named "Ground" yields sand. Other objects in the interact mask
		// give nothing.
		if (Physics.Raycast(ray, out hit, detectDistance, (int)interactMask) && hit.collider.gameObject.layer == LayerMask.NameToLayer("Ground"))
		{
			PlayerInventory.Me.AddInventory("Sand", useAmount, true);
			PlayerLevel.Me.AddProficiency(ProficiencyType.TOOL, proficiencyXPOnUse);
			PlayerInventory.Me.ConsumeDurability();
			base.GetComponent<AudioSource>().PlayOneShot(useTool);
		}
	}

	// Storage Containers
	private void ExtractLiquid()
	{
		// Extraction needs a current puddle and runs at most once per extractRate. With the
		// defaults that is 5 units every 0.2 s, about 25 per second while held.
		if(m_currentPuddle != null && Time.time > m_nextExtractTime)
		{
			print("Extract Liquid");

			m_nextExtractTime = Time.time + extractRate;

			PlayerInventory.Me.AddStorageToEquippedItem(m_currentPuddle.liquidType, extractAmount);
			UpdateStorageVisuals();
		}
	}

	private void ExtractGas()
	{
		if(m_currentGeyser != null && Time.time > m_nextExtractTime)
		{
			print("Extract Gas");

			m_nextExtractTime = Time.time + extractRate;

			PlayerInventory.Me.AddStorageToEquippedItem(m_currentGeyser.gasType, extractAmount);
			UpdateStorageVisuals();
		}
	}

	// Storage Containers
	private void UpdateStorageVisuals()
	{
		// The HUD is written only when all three text fields are assigned. The values come from
		// the currently equipped inventory item.
		if(textStorageName != null && textStorageAmount != null && textStorageCapacity != null)
		{
			// Get equipped item storage
			InventoryItem item = PlayerInventory.Me.GetEquippedItem();

			// Update text
			textStorageName.text = item.storageType;
			textStorageAmount.text = item.info.amount.ToString();
			textStorageCapacity.text = item.info.maxAmount.ToString();
		}
	}

	/// <summary>
	/// The label changes only if it is hidden, so a second source entered while one is shown keeps
	/// showing the first name.
	/// </summary>
	public void ActivatePuddle(Puddle newPuddle)
	{
		print("Activate Geyser: " + newPuddle.liquidType);

		m_currentPuddle = newPuddle;

		// Update UI
		if(!textStorageDetected.gameObject.activeSelf)
		{
			textStorageDetected.text = m_currentPuddle.liquidType;
			textStorageDetected.gameObject.SetActive(true);
		}
	}

	public void DeactivatePuddle(Puddle puddle)
	{
		print("Deactivate Geyser: " + puddle.liquidType);

		// Clears state only for the puddle that is current, so leaving some other puddle does not
		// clear the active one.
		if(m_currentPuddle != null && m_currentPuddle == puddle)
		{
			textStorageDetected.gameObject.SetActive(false);
			textStorageDetected.text = string.Empty;

			m_currentPuddle = null;

		}
	}

	/// <summary>
	/// Works like ActivatePuddle, but for gas sources used by the barrel type.
	/// </summary>
	public void ActivateGeyser(Geyser newGeyser)
	{
		print("Activate Geyser: " + newGeyser.gasType);

		m_currentGeyser = newGeyser;

		// Update UI
		if(!textStorageDetected.gameObject.activeSelf)
		{
			textStorageDetected.text = m_currentGeyser.gasType;
			textStorageDetected.gameObject.SetActive(true);
		}
	}

	public void DeactivateGeyser(Geyser geyser)
	{
		print("Deactivate Geyser: " + geyser.gasType);

		// Only the geyser that is current clears the label and the reference.
		if(m_currentGeyser != null && m_currentGeyser == geyser)
		{
			textStorageDetected.gameObject.SetActive(false);
			textStorageDetected.text = string.Empty;

			m_currentGeyser = null;

		}
	}

	/// <summary>
	/// Selects which branch each weapon hook runs. Values are declared in the order the switches
	/// list them.
	/// </summary>
	public enum Type
	{
		REPAIR,
		SHOVEL,
		MAP,
		CONTAINER,
		BARREL
	}

}
