/*
 * Lets the player choose a build at a structure and pay for it. When the linked structure's
 * pressurized segment is pressurized, the interaction menu offers Activate. Activate fills the
 * build panel with every entry of builds and makes this instance the static ActiveLaboratory, and
 * picking an option shows the matching preview mesh. ConsumeAction_Activate routes the player's
 * confirm to OnMakeSelection, which takes the cost from the inventory and starts a mini-game; on
 * completion the UnityEvent at the same index fires, and the public Build methods spawn objects at
 * the ground below buildTarget. A once-per-second position check closes the panel if the player
 * dies or walks away.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using OsirisNewDawn.Core;

public class Laboratory : MonoBehaviour, IHUDable, IInteractable {
	/// <summary>
	/// Set while this laboratory's panel is open and cleared by OnHide, CheckPlayerPosition or a
	/// paid selection; one static slot means only one laboratory can hold it at a time.
	/// </summary>
	public static Laboratory ActiveLaboratory;
	public HighlightingSystem.Highlighter highlighter;

	[Header("Builds")]
	public BuildOption[] builds;
	/// <summary>
	/// Indexed by the same build index as builds; OnCompleteBuildObject invokes the entry at the
	/// chosen index.
	/// </summary>
	public UnityEvent[] action;
	/// <summary>
	/// One preview per build, indexed directly by the panel's option id in OnChangeOption.
	/// </summary>
	public GameObject[] meshes;

	[Header("Build Location")]
	public Transform buildTarget;
	public LayerMask buildGroundMask;

	[Header("Structure")]
	public StructureObject structureObject;

	[Header("Display")]
	public string displayName = "Creation Center";
	public float interactThreshold = 5.0f;

	/// <summary>
	/// Returns false when no laboratory panel is open, leaving the action unconsumed; otherwise
	/// returns what the open panel's OnMakeSelection reports.
	/// </summary>
	public static bool ConsumeAction_Activate() {
		if(ActiveLaboratory == null) return false;
		return ActiveLaboratory.OnMakeSelection();
	}

	private int buildID {get; set;}

	/// <summary>
	/// Player distance when the panel opened; the player may move at most 0.2 units farther before
	/// the panel closes.
	/// </summary>
	private float startInteractDistance {get; set;}

	/// <summary>
	/// Throttles the unpressurized reminder popup to once every 3 seconds.
	/// </summary>
	private float lastReminderTime {get; set;}

	#region IHUDable          ------------------------------------------------
	public bool hudIsValid {get{return this != null;}}
	public string hudName {get{return displayName;}}
	public string hudSubtitle {get{return string.Empty;}}
	public string hudOwnerName {get{return string.Empty;} }
	public bool hudShowHealth {get{return false;}}
	public float hudHealthAmount {get{return 0.0f;}}
	public Relationship hudRelationship {get{return Relationship.NEUTRAL;} }
	public bool hudHasSecondary {get{return false;}}
	public Color hudSecondaryColor {get{return Color.white;}}
	public float hudSecondaryAmount {get{return 0.0f;}}
	public IInteractable interactableComponent {get {
		// No interaction while the structure can't be controlled or the HUD is in tool mode;
		// refreshOnToolModeChange returning true lets the HUD query this again when tool mode
		// flips.
		if(structureObject == null || !structureObject.canControl || PlayerTargetHUDDisplay.Me.toolMode )
			return null;

		return this;
	}}
	
	public bool refreshOnToolModeChange {get{return true;}}
	public void OnActivateHUD() {
		if(highlighter != null)
			highlighter.ConstantOn(FXManager.Me.validColor, FXManager.Me.highlightFadeTime);
	}
	public void OnDeactivateHUD() {
		if(highlighter != null)
			highlighter.ConstantOff(FXManager.Me.highlightFadeTime);
	}
	#endregion                      --------------------------------------------
	
	#region IInteractable     --------------------------------------------
	public GameObject messageObject{get{return gameObject;}}
	public List<MenuOption> interactOptions { 
		get {
			// Offers the single Activate option only when pressurized; otherwise returns null with
			// a reminder at most every 3 seconds, e.g. reads at 10.0 and 11.5 show one popup, and
			// a read at 13.1 shows another.
			if(structureObject.pressurizedSegment.isPressurized) {
				List<MenuOption> options = new List<MenuOption>();
				options.Add(new MenuOption("Build Vehicle", "Activate"));
				return options;
			}
			if(Time.time > (lastReminderTime + 3.0f)) {
				lastReminderTime = Time.time;
				PlayerGUI.Me.SpawnPopupMessage("Fix all laboratory panels to interface with " + displayName, FXManager.Me.invalidColor);
			}
			return null;
		} 
	}
	
	public float interactDistance { get { return interactThreshold; } }
	public bool hudHideOnInteract {get {return false;} }
	public void OnActivateInteraction() {}
	public void OnDeactivateInteraction() {}
	#endregion                      --------------------------------------------
	
	/// <summary>
	/// Builds a new array of new ItemPair copies for build id, so the inventory works on copies and
	/// not on the stored definition; returns null for an index outside builds.
	/// </summary>
	ItemPair[] GetBuildCopy(int id) {
		if(id < 0 || id >= builds.Length) return null;
		ItemPair[] build = new ItemPair[builds[id].build.Length];
		for(int i = 0; i < build.Length; i++) {
			build[i] = new ItemPair(builds[id].build[i]);
		}
		return build;
	}

	public void Activate() {
		List<BuildOption> options = new List<BuildOption>();
		for(int i = 0; i < builds.Length; i++) {
			// Option ids are array indexes, so the panel's selectedBuildID maps straight back into
			// builds, meshes and action.
			options.Add(new BuildOption(i, builds[i].name, builds[i].build));
		}
		// The callback method names go in as strings, so renaming OnChangeOption or OnHide breaks
		// the panel's callbacks.
		BuildTreePanel.Me.ShowBuild(new BuildInfo(gameObject, "OnChangeOption", "OnHide", options));
		ActiveLaboratory = this;
		startInteractDistance = Vector3.Distance(transform.position, PlayerHealth.Me.transform.position);
		// Checks every second, first after 1 second, until cancelled by a hide or a purchase.
		InvokeRepeating("CheckPlayerPosition", 1.0f, 1.0f);
	}

	public void OnChangeOption(BuildState buildState) {
		foreach(GameObject go in meshes) go.SetActive(false);
		meshes[buildState.id].SetActive(true);
	}

	public void OnHide() {
		foreach(GameObject go in meshes) go.SetActive(false);
		CancelInvoke("CheckPlayerPosition");
		if(ActiveLaboratory == this) ActiveLaboratory = null;
	}

	void CheckPlayerPosition() {
		// Closes when the player is missing, dead, or more than 0.2 units farther than at opening;
		// e.g. opened at 3.0 units, it closes at 3.3 but not at 3.1.
		if(PlayerHealth.Me == null || PlayerHealth.Me.isDead || Vector3.Distance(transform.position, PlayerHealth.Me.transform.position) > (startInteractDistance + 0.2f)) {
			BuildTreePanel.Me.HideBuild();
			ActiveLaboratory = null;
			CancelInvoke("CheckPlayerPosition");
		}
	}

	private bool OnMakeSelection() {
		if(BuildTreePanel.Me.isShowing) {
			// Kept in a field because OnCompleteBuildObject runs later, after the mini-game, and
			// needs the same index.
			buildID = BuildTreePanel.Me.selectedBuildID;
			ItemPair[] build = GetBuildCopy(buildID);
			if(build==null) {
				print("BUILD NULL");
			} else {
				foreach(ItemPair pair in build) {
					print(pair);
				}
			}
			// If the inventory call fails, the panel stays open with its message shown; the method
			// still returns true, so the confirm counts as consumed either way.
			if(PlayerInventory.Me.RemoveBuildCostFromInventory(build,true,true,"You do not have all the build materials")) {
				// The completion callback is named as a string and targets this gameObject.
				MiniGameController.Me.Play("Build " + builds[buildID].name, gameObject, "OnCompleteBuildObject");
				BuildTreePanel.Me.HideBuild();
				ActiveLaboratory = null;
				CancelInvoke("CheckPlayerPosition");
			}
			return true;
		}
		return false;
	}

	public void OnCompleteBuildObject() {
		if(action[buildID] != null) {
			action[buildID].Invoke();
		}
	}

	public void BuildDroid_Repair() {
		God.Me.SpawnNewDroidSceneObject("RepairDroid", GetSpawnPos(), Quaternion.identity);
	}

	public void BuildVehicle_Hovercraft() {
		God.Me.SpawnNewVehicleSceneObject("Hovercraft", GetSpawnPos(), Quaternion.identity);
	}
	
	public void BuildVehicle_GAV() {
		God.Me.SpawnNewVehicleSceneObject("GAV", GetSpawnPos(), Quaternion.identity);
	}

	public void BuildVehicle_Rover() {
		God.Me.SpawnNewVehicleSceneObject("Rover", GetSpawnPos(), Quaternion.identity);
	}

	/// <summary>
	/// Shows a popup instead of spawning anything.
	/// </summary>
	public void BuildVehicle_Mech() {
		PlayerGUI.Me.SpawnPopupMessage("Coming Soon", FXManager.Me.invalidColor);
	}

	public void BuildSpaceship_Spaceship() {
		God.Me.SpawnNewVehicleSceneObject("SpaceShip", GetSpawnPos(), Quaternion.identity);
	}

	Vector3 GetSpawnPos() {
		RaycastHit hit;
		// Casts 10 units straight down against buildGroundMask; with no hit, the spawn falls back
		// to buildTarget's own position.
		if(Physics.Raycast(buildTarget.position, -Vector3.up, out hit, 10, buildGroundMask)) {
			return hit.point;
		}
		return buildTarget.position;
	}
}
