using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The player's HUD and its menus: what the player looks at and what it offers, the pause
// menu with its confirm box, popups, the compass and tooltips.
public class HudTests
{
	const string Loadout = "100|AssaultRifle|30|1|RifleMagazine;0|RifleMagazine|2|1|;";

	static string[] Shown(PlayerTargetHUDDisplay display)
	{
		return display.options.Where(o => o.container.gameObject.activeInHierarchy).Select(o => o.name.text).ToArray();
	}

	[Fact]
	public void LookingAtADroidShowsWhatItIsAndItsCommandsAndAChoiceReachesIt()
	{
		TestWorld.Reset();
		string log = CombatWorld.Launch(Loadout);
		log += LevelWorld.Log(() =>
		{
			PlayerTargetHUDDisplay display = PlayerTargetHUDDisplay.Me;
			Assert.False(display.hudContainer.activeSelf);

			// Another avatar's droid: its name, distance, owner and health, and no commands; shot,
			// its health bar drops.
			CombatWorld.Wield(KeyCode.Alpha1);
			DroidHealth stranger = CombatWorld.DroidAhead(10f);
			CombatWorld.AimAt(stranger.GetComponent<Collider>());
			StandIn.Run(0.5f);
			Assert.True(display.hudContainer.activeSelf);
			Assert.Equal("Droid", display.textName.text);
			Assert.Equal("10m", display.textDistance.text);
			Assert.Equal("Owned by Vega", display.ownerName.text);
			Assert.Equal(1f, display.sliderHealth.value);
			Assert.Empty(Shown(display));
			CombatWorld.Press("Fire");
			StandIn.Run(0.6f);
			Assert.Equal(0.8f, display.sliderHealth.value, 3);
			Object.Destroy(stranger.gameObject);

			// The player's own droid offers its commands; E picks the second, which the droid
			// receives.
			RepairDroidController own = CombatWorld.DroidAhead(3f, UserStats.AvatarID, "Rook").GetComponent<RepairDroidController>();
			CombatWorld.AimAt(own.GetComponent<Collider>());
			StandIn.Run(0.6f);
			Assert.Equal("Owned by Me", display.ownerName.text);
			Assert.Equal(new[] { "Stay", "Follow", "Flank Left", "Flank Right", "Patrol & Repair" }, Shown(display));
			Assert.Equal(InputState.InDynamicMenuControl, Player.InputState);
			Assert.Equal(RepairDroidController.EBehaviourState.IDLE, own.eBehaviourState);
			CombatWorld.Press(KeyCode.E);
			Assert.Equal(RepairDroidController.EBehaviourState.FOLLOW_PLAYER, own.eBehaviourState);
			Assert.Contains("Droid Received Command Follow", CombatWorld.Popups());

			// Looking up at the sky lets the display fade away and gives the controls back.
			StandIn.SetAxis("Mouse Look Vertical", 1f);
			StandIn.Run(0.5f);
			StandIn.SetAxis("Mouse Look Vertical", 0f);
			StandIn.Run(1f);
			Assert.False(display.hudContainer.activeSelf);
			Assert.Equal(InputState.InPlayerControl, Player.InputState);
		});
		Assert.DoesNotContain("Exception", log);
	}

	[Fact]
	public void PauseOpensTheMenuWithTheMenuDeviceInHandAndClosesBackToTheWeapon()
	{
		TestWorld.Reset();
		string log = CombatWorld.Launch(Loadout);
		log += LevelWorld.Log(() =>
		{
			PlayerGUI gui = PlayerGUI.Me;
			CombatWorld.Wield(KeyCode.Alpha1);
			CombatWorld.Press("Pause");
			Assert.True(PlayerGUI.IsInMenu);
			Assert.False(gui.HUDLowerCanvas.enabled);
			Assert.False(gui.playerMenu.activeSelf);

			// The panel shows once the weapon is put away and the menu device is in hand.
			StandIn.Run(1f);
			Assert.True(PlayerWeaponController.Me.isMenuMode);
			Assert.True(gui.playerMenu.activeSelf);

			CombatWorld.Press("Pause");
			Assert.False(PlayerGUI.IsInMenu);
			Assert.False(gui.playerMenu.activeSelf);
			Assert.True(gui.HUDLowerCanvas.enabled);
			StandIn.Run(1f);
			Assert.True(PlayerWeaponController.Me.isRifle);
		});
		Assert.DoesNotContain("Exception", log);
	}

	// The pause menu's labelled buttons, each clicked; the options page is hidden in play.
	[Fact]
	public void ThePauseMenusFourButtonsAreLabelledAndEachDoesItsPart()
	{
		TestWorld.Reset();
		string log = CombatWorld.Launch(Loadout);
		log += LevelWorld.Log(() =>
		{
			PlayerGUI gui = PlayerGUI.Me;
			Assert.False(gui.optionsMenu.gameObject.activeInHierarchy);
			CombatWorld.Press("Pause");
			StandIn.Run(1f);
			Button[] buttons = gui.playerMenu.GetComponentsInChildren<Button>();
			Assert.Equal(new[] { "Resume", "Options", "Quit to Main Menu", "Quit Game" }, buttons.Select(b => b.GetComponentInChildren<Text>().text));
			Assert.Same(buttons[0].gameObject, gui.playerMenuFirstActiveElement);

			buttons[1].OnSubmit(null);
			Assert.True(gui.optionsMenu.gameObject.activeInHierarchy);
			CombatWorld.Press("Pause");
			buttons[2].OnSubmit(null);
			Assert.StartsWith("Are you sure you want to quit to main menu?", gui.confirmBoxManager.textMessage.text);
			gui.confirmBoxManager.OnSelectCancel();
			buttons[3].OnSubmit(null);
			Assert.StartsWith("Are you sure you want to quit the game?", gui.confirmBoxManager.textMessage.text);
			gui.confirmBoxManager.OnSelectCancel();
			buttons[0].OnSubmit(null);
			Assert.False(PlayerGUI.IsInMenu);
			Assert.False(gui.playerMenu.activeSelf);
		});
		Assert.DoesNotContain("Exception", log);
	}

	[Fact]
	public void QuitToMainMenuAsksFirstAndOnYesSavesAndReturnsToTheMenu()
	{
		TestWorld.Reset();
		string log = CombatWorld.Launch(Loadout);
		log += LevelWorld.Log(() =>
		{
			PlayerGUI gui = PlayerGUI.Me;
			ConfirmBoxManager box = gui.confirmBoxManager;
			CombatWorld.Press("Pause");
			StandIn.Run(1f);

			gui.QuitToMainMenu();
			Assert.True(box.isActive);
			Assert.False(gui.playerMenu.activeSelf);
			Assert.Equal("Are you sure you want to quit to main menu? Your current position and profile will be saved.", box.textMessage.text);
			Assert.Equal("Yes", box.textConfirm.text);
			Assert.Equal("No", box.textCancel.text);

			// No: back to the pause menu, still in the level.
			box.OnSelectCancel();
			Assert.False(box.isActive);
			Assert.True(gui.playerMenu.activeSelf);

			// Yes: the player's place is saved and the main menu loads.
			Player.Transform.position = CombatWorld.Spawn + new Vector3(30f, 0f, 0f);
			StandIn.Run(0.5f);
			gui.QuitToMainMenu();
			box.OnSelectConfirm();
			Assert.True(LevelWorld.RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu", 10f));
			string[] saved;
			LocalSaveLoadUtility.LoadAllLocalPlayers(out saved);
			Assert.Equal(-1560f, AvatarSettings.StringToAvatar(saved[0]).position.x, 1);
		});
		Assert.DoesNotContain("Exception", log);
	}

	[Fact]
	public void PopupsStackUpToThreeNewestLargestAndFadeAway()
	{
		TestWorld.Reset();
		string log = CombatWorld.Launch(Loadout);
		log += LevelWorld.Log(() =>
		{
			foreach (string message in new[] { "one", "two", "three", "four" })
				PlayerGUI.Me.SpawnPopupMessage(message);
			StandIn.Step(StandIn.FrameTime);

			PopupMessage[] shown = Object.FindObjectsOfType<PopupMessage>().OrderByDescending(p => p.GetComponent<RectTransform>().anchoredPosition.y).ToArray();
			Assert.Equal(new[] { "four", "three", "two" }, shown.Select(p => p.text.text));
			Assert.Equal(new[] { 250f, 230f, 210f }, shown.Select(p => p.GetComponent<RectTransform>().anchoredPosition.y));
			Assert.Equal(1.1f, shown[0].transform.localScale.x, 2);
			Assert.Equal(0.95f, shown[1].transform.localScale.x, 2);
			Assert.Equal(1f, shown[0].maxAlpha);
			Assert.Equal(0.8f, shown[1].maxAlpha, 3);

			StandIn.Run(3.5f);
			Assert.Empty(Object.FindObjectsOfType<PopupMessage>());
		});
		Assert.DoesNotContain("Exception", log);
	}

	[Fact]
	public void TheCompassPointsAtTheSpawnAndCyclesThroughBeaconsAndTheDeadBody()
	{
		TestWorld.Reset();
		string log = CombatWorld.Launch(Loadout);
		log += LevelWorld.Log(() =>
		{
			PlayerGUI gui = PlayerGUI.Me;
			string Compass()
			{
				StandIn.Run(0.2f);
				return gui.targetName.text + " " + gui.targetDistance.text + " " + Mathf.RoundToInt(gui.compass.transform.localEulerAngles.z);
			}

			// The spawn point, 30 m behind once the player has moved on.
			Player.Transform.position = CombatWorld.Spawn + new Vector3(0f, 0f, 30f);
			Assert.Equal("Spawn Position 30 m 180", Compass());

			// With nothing else to point at, cycling says how to get more.
			gui.CycleCompassTarget();
			Assert.Equal("Spawn Position 30 m 180", Compass());
			Assert.Contains("Build Beacons to add more interest points", CombatWorld.Popups());

			// An owned beacon 40 m to the right, then the place of the last death, then back.
			var beacon = new GameObject("Beacon").AddComponent<StructureObject>();
			beacon.type = "Beacon";
			beacon.isUtilityObject = true;
			beacon.structureFragment = new StructureFragment[0];
			beacon.structureDoor = new StructureDoor[0];
			beacon.InitializeBuildable(true, 7, UserStats.AvatarID, 0, "Rook", AvatarFaction.UNE, string.Empty);
			beacon.transform.position = Player.Transform.position + new Vector3(40f, 0f, 0f);
			StandIn.Step(StandIn.FrameTime);
			gui.CycleCompassTarget();
			Assert.Equal("Beacon 40 m 270", Compass());

			PlayerControl.HasLastDiedPosition = true;
			PlayerControl.LastDiedPosition = Player.Transform.position + new Vector3(0f, 0f, 50f);
			gui.CycleCompassTarget();
			Assert.Equal("Dead Body 50 m 0", Compass());
			gui.CycleCompassTarget();
			Assert.Equal("Spawn Position 30 m 180", Compass());
		});
		Assert.DoesNotContain("Exception", log);
	}

	[Fact]
	public void AnItemShowsItsTooltipOnHoverAndOffersWhatCanBeDoneWithItOnRightClick()
	{
		TestWorld.Reset();
		string log = CombatWorld.Launch(Loadout);
		log += LevelWorld.Log(() =>
		{
			InventoryItem rifle = PlayerInventory.Me.quickSelect.GetComponentsInChildren<InventoryItem>().First(i => i.info.type == "AssaultRifle");
			UIHintDisplay hint = UIHintDisplay.Me;
			var pointer = new PointerEventData(EventSystem.current);

			rifle.GetComponent<UIHint>().OnPointerEnter(pointer);
			StandIn.Run(0.5f);
			Assert.Equal("Assault Rifle", hint.title.text);
			Assert.Contains("Weapon", hint.description.text);
			Assert.Contains("Remaining Ammo: </color><color=white>30", hint.description.text);
			Assert.Equal(1f, hint.title.canvasRenderer.GetAlpha(), 2);
			rifle.GetComponent<UIHint>().OnPointerExit(pointer);
			StandIn.Run(0.5f);
			Assert.Equal(0f, hint.title.canvasRenderer.GetAlpha(), 2);

			// Right-click on the equipped rifle: unequip or drop; unequipping puts it in the
			// backpack's first free slot.
			pointer.button = PointerEventData.InputButton.Right;
			rifle.OnPointerDown(pointer);
			rifle.OnPointerClick(pointer);
			ContextMenuDisplay menu = ContextMenuDisplay.Me;
			Assert.True(menu.contextMenuGO.activeInHierarchy);
			Assert.Equal(new[] { "Unequip", "Drop" }, menu.buttons.Where(b => b.gameObject.activeSelf).Select(b => b.GetComponentInChildren<Text>().text));
			menu.ActivateMenuOption(0);
			StandIn.Step(StandIn.FrameTime);
			Assert.False(menu.contextMenuGO.activeInHierarchy);
			Assert.Equal(PlayerInventory.Me.backpack.transform, rifle.inventorySlot.transform.parent);
			Assert.Empty(PlayerInventory.Me.quickSelect.GetComponentsInChildren<InventoryItem>());
		});
		Assert.DoesNotContain("Exception", log);
	}

	[Fact]
	public void TheStatusLineTypesTheSuitDiagnosticsAfterSpawning()
	{
		TestWorld.Reset();
		string log = CombatWorld.Launch(Loadout);
		log += LevelWorld.Log(() =>
		{
			// Each message is typed a letter at a time; the second replaces the first while that
			// one is still showing, and is itself typed out in full and seen.
			Text status = PlayerGUI.Me.statusMessage;
			var seen = new System.Collections.Generic.List<string>();
			Assert.True(LevelWorld.RunUntil(() =>
			{
				if (status.gameObject.activeInHierarchy && (seen.Count == 0 || seen[seen.Count - 1] != status.text)) seen.Add(status.text);
				return status.text == "Diagnostics Complete";
			}, 15f));
			Assert.Contains("Perf", seen);
			Assert.Contains("Performing System Diagnostics", seen);
			Assert.Contains("Diag", seen);
			Assert.Equal(1f, status.canvasRenderer.GetAlpha());
			StandIn.Run(2f);
			Assert.Equal("Diagnostics Complete", status.text);
			Assert.True(status.gameObject.activeInHierarchy);

			// It stays for its time, fades and goes.
			StandIn.Run(5f);
			Assert.False(status.gameObject.activeSelf);
		});
		Assert.DoesNotContain("Exception", log);
	}

	[Fact]
	public void TheCrateLookedAtOffersToOpenItAndTheRadarAndNameCardFollowThePlayer()
	{
		TestWorld.Reset();
		string log = CombatWorld.Launch(Loadout);
		log += LevelWorld.Log(() =>
		{
			// The fade panel is off; the radar's labels give the player's latitude and longitude and those of its edges.
			Collider crate = GameObject.Find("World/SupplyCrate").GetComponent<Collider>();
			Player.Transform.position = crate.transform.position - new Vector3(0f, 0.5f, 4f);
			StandIn.Run(0.5f);
			Transform radar = PlayerGUI.Me.transform.Find("Upper/Radar");
			Assert.Equal(new[] { "35.2°", "36.2°", "34.2°", "-20.1°", "-19.1°", "-21.1°" }, radar.GetComponentsInChildren<Text>().Select(t => t.text));
			Assert.False(PlayerGUI.Me.fadePanel.gameObject.activeSelf);

			// Looking at the supply crate names it and offers to open it; F opens it.
			PlayerTargetHUDDisplay display = PlayerTargetHUDDisplay.Me;
			CombatWorld.AimAt(crate);
			StandIn.Run(0.6f);
			Assert.Equal("Supply Crate", display.textName.text);
			Assert.Equal("[F] Open Supply Crate", PlayerGUI.Me.actionMessage.text);
			CombatWorld.Press(KeyCode.F);
			Assert.True(LevelWorld.RunUntil(() => PlayerGUI.Me.characterMenu.activeSelf, 3f));
			Assert.Equal("Supply Crate", ExternalInventoryManager.Me.objectName.text);

			// The player's name card over its head is hidden from its own eyes and shows its name from
			// behind.
			Transform card = Player.Transform.Find("HUDCard");
			Assert.False(card.Find("Panel").gameObject.activeSelf);
			Player.Camera.transform.position = card.position - Player.Transform.forward * 5f;
			Player.Camera.transform.rotation = Player.Transform.rotation;
			StandIn.Step(StandIn.FrameTime);
			Assert.Equal("Rook", card.GetComponentInChildren<Text>().text);
		});
		Assert.DoesNotContain("Exception", log);
	}
}
