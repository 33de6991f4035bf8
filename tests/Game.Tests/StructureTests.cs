using System.Linq;
using UnityEngine;
using Xunit;

// Structures take damage panel by panel and then at the frame, owners do not hurt their own,
// repair, customisation, packing up the dome, making a structure public to the colony, and the
// local save of each change.
public class StructureTests
{
	static AvatarSettings ColonyMember()
	{
		var avatar = new AvatarSettings(1, "Ana");
		avatar.colonyID = 7;
		avatar.colonyName = "Seven Hills";
		return avatar;
	}

	// A new habitat with its wall panels built, as the tool's rebuild builds them.
	static StructureObject Habitat()
	{
		StructureObject habitat = BuildWorld.SpawnStructure("Habitat", BuildWorld.Ahead(0f, 30f));
		foreach (StructureFragment panel in habitat.structureFragment) panel.Rebuild(0, 1f);
		return habitat;
	}

	[Fact]
	public void DamageBreaksThePanelsThenTheFrameAndTheHabitatFallsWithIt()
	{
		TestWorld.Reset();
		BuildWorld.Play(ColonyMember());
		StructureObject habitat = Habitat();
		StructureFragment panel = habitat.structureFragment[0];
		StructureFrame frame = habitat.GetComponentInChildren<StructureFrame>();
		Assert.True(habitat.pressurizedSegment.isPressurized);

		Assert.False(panel.TakeDamage(BuildWorld.Hit(panel.gameObject, 4, 1)));
		Assert.False(panel.TakeDamage(BuildWorld.Hit(panel.gameObject, 4, 2, 7)));
		Assert.Equal(10, panel.hitPoints);

		// A hit from 2 takes 4 of the panel's 10 points, leaving 6. The 0.8 matches the two
		// panels' 16 of 20 points.
		Assert.True(panel.TakeDamage(BuildWorld.Hit(panel.gameObject, 4, 2)));
		Assert.Equal(6, panel.hitPoints);
		Assert.Equal(0.8f, habitat.overallHealthPercentage, 3);
		StandIn.Run(2.5f);
		// The record lists the panels' points in order, 6 then 10.
		Assert.Contains(":6|10|:", BuildWorld.Saved("Structures"));

		// The hit is accepted, yet frameHealth stays 100 while panels stand.
		Assert.True(frame.TakeDamage(BuildWorld.Hit(frame.gameObject, 50, 2)));
		Assert.Equal(100, habitat.frameHealth);

		// Ten points empty the panel: it is hidden, moved to NoCollisionTrigger, and the habitat
		// loses pressure.
		panel.TakeDamage(BuildWorld.Hit(panel.gameObject, 10, 2));
		Assert.Equal(0, panel.hitPoints);
		Assert.False(panel.renderer.enabled);
		Assert.Equal(LayerMask.NameToLayer("NoCollisionTrigger"), panel.gameObject.layer);
		Assert.False(habitat.pressurizedSegment.isPressurized);
		StructureFragment other = habitat.structureFragment[1];
		other.TakeDamage(BuildWorld.Hit(other.gameObject, 10, 2));
		// Only indexes 0 and 1 have been broken when every fragment counts as missing.
		Assert.True(habitat.isMissingAllFragments);

		// With no panels left, the owner's hit on the frame still returns false. A 50 hit from 2
		// then halves the frame to 50.
		Assert.False(frame.TakeDamage(BuildWorld.Hit(frame.gameObject, 50, 1)));
		frame.TakeDamage(BuildWorld.Hit(frame.gameObject, 50, 2));
		Assert.Equal(50, habitat.frameHealth);
		// 60 more exceeds the remaining 50. The destroyed habitat compares equal to null only
		// after the next frame step, and its record leaves the save.
		frame.TakeDamage(BuildWorld.Hit(frame.gameObject, 60, 2));
		StandIn.Step(StandIn.FrameTime);
		Assert.True(habitat == null);
		Assert.DoesNotContain("Habitat", BuildWorld.Saved("Structures"));
	}

	// What the held "Repair" option does each frame while it is held.
	static void HoldRepair(IInteractable target, float seconds)
	{
		// The loop sends one RequestRepair per frame step until the held time is spent.
		for (float t = 0f; t < seconds; t += StandIn.FrameTime)
		{
			target.messageObject.SendMessage("RequestRepair");
			StandIn.Step(StandIn.FrameTime);
		}
	}

	[Fact]
	public void HoldingRepairWithTheRepairToolRestoresAPanelAndTheFrameUpToTheirMaximum()
	{
		TestWorld.Reset();
		BuildWorld.Play();
		// The repair tool that a new avatar carries in equip slot 1.
		InventoryWorld.Wield(1);
		StructureObject habitat = Habitat();
		StructureFragment panel = habitat.structureFragment[0];
		StructureFrame frame = habitat.GetComponentInChildren<StructureFrame>();
		// The int overload takes 7 without a hit source, leaving 3. Half a second of holding
		// brings the panel back to 10.
		panel.TakeDamage(7);
		Assert.Equal(panel, habitat.GetFirstDamagedFragment());

		Assert.Contains("Repair", BuildWorld.Options(panel));
		HoldRepair(panel, 0.5f);
		Assert.Equal(10, panel.hitPoints);
		Assert.Null(habitat.GetFirstDamagedFragment());

		// Panels are emptied first, and then the frame is hit for 30 down to 70. This is the state
		// in which the frame is hit directly here and "Repair Frame" is offered.
		foreach (StructureFragment f in habitat.structureFragment) f.TakeDamage(10);
		habitat.TakeFrameDamage(30);
		Assert.Contains("Repair Frame", BuildWorld.Options(frame));
		HoldRepair(frame, 1.5f);
		// 1.5 s of repair lifts 70 into 80-90. Three more seconds end at exactly 100, so repair
		// stops at the maximum.
		Assert.InRange(habitat.frameHealth, 80, 90);
		HoldRepair(frame, 3f);
		Assert.Equal(100, habitat.frameHealth);
	}

	[Fact]
	public void TheRepairToolShowsAMissingPanelsBuildTreeAndRebuildsItForItsCost()
	{
		TestWorld.Reset();
		BuildWorld.Play();
		BuildWorld.Give("Iron", 3);
		InventoryWorld.Wield(1);
		// No rebuild here, so panel 1 is still missing. The habitat is spawned 6.8 m ahead so that
		// the player, looking at it, gets the build tree within the half second that follows.
		StructureObject habitat = BuildWorld.SpawnStructure("Habitat", BuildWorld.Ahead(0f, 6.8f));
		StructureFragment panel = habitat.structureFragment[1];
		StandIn.Run(0.5f);

		Assert.True(BuildTreePanel.Me.isShowing);
		BuildTreeManager tree = BuildTreePanel.Me.buildTrees[0];
		Assert.Equal("Wall Panel", tree.buildObjectName.text);
		Assert.Equal("Iron", tree.items[0].textName.text);
		// Held against needed: 3 Iron held, 2 needed.
		Assert.Equal("3/2", tree.items[0].textAmount.text);
		Assert.True(MissionSystem.Me.missions.Single(m => m.key == "InspectHabitatFragment").completed);

		BuildWorld.Press("Fire");
		Assert.True(MiniGameController.IsActive);
		Assert.Equal("Build Wall Panel", MiniGameController.Me.textTitle.text);
		// The 2 Iron are taken when Fire starts the mini-game, before it is played: 3 - 2 = 1.
		Assert.Equal(1, BuildWorld.Count("Iron"));
		BuildWorld.PlayMiniGame(0.3f);
		Assert.Equal(10, panel.hitPoints);
		Assert.True(panel.renderer.enabled);
		// Panel 0 is still missing, so the rebuilt panel alone does not restore pressure.
		Assert.False(habitat.pressurizedSegment.isPressurized);
		Assert.False(BuildTreePanel.Me.isShowing);
	}

	[Fact]
	public void CustomizingAPanelChangesItsColours()
	{
		TestWorld.Reset();
		BuildWorld.Play();
		StructureFragment panel = Habitat().structureFragment[1];

		BuildWorld.Choose(panel, "Customize");
		Assert.True(PlayerGUI.Me.customizationMenu.activeSelf);
		Assert.True(PlayerGUI.IsInMenu);
		var swatches = PlayerGUI.Me.customizationMenu.GetComponentInChildren<UIColorSwatchGrid>(true);
		// The swatch grid is used only after a frame step has passed since the menu opened.
		StandIn.Step(StandIn.FrameTime);

		swatches.Activate(PlayerGUI.Me.primarySwatchButton);
		// Index 3 goes to the active primary button and 5 to the detail button. The expected
		// colours come from AvatarColors for the player's faction.
		swatches.SetColor(3);
		swatches.Activate(PlayerGUI.Me.detailSwatchButton);
		swatches.SetColor(5);
		Color primary = AvatarColors.GetPrimary(UserStats.Faction, 3);
		Assert.Equal(3, panel.primaryColor);
		Assert.Equal(5, panel.detailColor);
		Assert.Equal(primary, panel.renderer.materials[0].GetColor("_Primary"));
		Assert.Equal(AvatarColors.GetDetail(UserStats.Faction, 5), panel.renderer.materials[0].GetColor("_DetailColor"));
		Assert.Equal(primary, PlayerGUI.Me.primarySwatchButton.GetComponent<UnityEngine.UI.Image>().color);

		PlayerGUI.Me.ResumeGame();
		Assert.False(PlayerGUI.Me.customizationMenu.activeSelf);
	}

	[Fact]
	public void ANewHabitatShowsItsNameAndDescriptionAndItsRampReachesTheGround()
	{
		TestWorld.Reset();
		BuildWorld.Play();
		Transform habitat = Habitat().transform;
		StandIn.Step(StandIn.FrameTime);

		Assert.Equal("Habitat", habitat.Find("InfoCanvas/Name").GetComponent<UnityEngine.UI.Text>().text);
		Assert.Equal("A frame that takes wall panels, with an airlock and room for furniture.", habitat.Find("InfoCanvas/Description").GetComponent<UnityEngine.UI.Text>().text);
		Transform ramp = habitat.Find("Ramp");
		// Mask 256 selects layer 8 only. The ramp's forward ray must meet it within 5 m.
		Assert.True(Physics.Raycast(ramp.position, ramp.forward, 5f, 256));
	}

	[Fact]
	public void PackingUpTheDomeGivesBackItsKit()
	{
		TestWorld.Reset();
		BuildWorld.Play();
		Vector3 at = BuildWorld.Ahead(0f, 20f);
		StructureObject dome = BuildWorld.SpawnStructure("InflatableDome", at);
		StructureFragment membrane = dome.structureFragment[0];
		Assert.Contains("Pack up", BuildWorld.Options(membrane));
		// The dome's membrane offers "Pack up" in place of "Destroy".
		Assert.DoesNotContain("Destroy", BuildWorld.Options(membrane));

		// Pickups are listed before packing up, so Except isolates the one new kit.
		var before = World.PickupParent.GetComponentsInChildren<InventoryPickup>().ToList();
		BuildWorld.Choose(membrane, "Pack up");
		Assert.Equal("Are you sure you want to destroy this Inflatable Dome?", PlayerGUI.Me.confirmBoxManager.textMessage.text);
		PlayerGUI.Me.confirmBoxManager.OnSelectConfirm();
		StandIn.Run(1f);

		Assert.True(dome == null);
		Assert.DoesNotContain("InflatableDome", BuildWorld.Saved("Structures"));
		InventoryPickup kit = World.PickupParent.GetComponentsInChildren<InventoryPickup>().Except(before).Single();
		Assert.Equal("InflatableDomeKit", kit.info.type);
		// The kit must land within 10 m of where the dome stood.
		Assert.InRange(Vector3.Distance(kit.transform.position, at), 0f, 10f);
		Assert.False(PlayerGUI.IsInMenu);
	}

	[Fact]
	public void DecliningToPackUpTheDomeKeepsItAndGivesNoKit()
	{
		TestWorld.Reset();
		BuildWorld.Play();
		StructureObject dome = BuildWorld.SpawnStructure("InflatableDome", BuildWorld.Ahead(0f, 20f));
		StructureFragment membrane = dome.structureFragment[0];

		var before = World.PickupParent.GetComponentsInChildren<InventoryPickup>().ToList();
		BuildWorld.Choose(membrane, "Pack up");
		// Cancelling the same confirm box leaves the dome, its save record and the pickups
		// unchanged.
		PlayerGUI.Me.confirmBoxManager.OnSelectCancel();
		StandIn.Run(1f);

		Assert.True(dome != null);
		Assert.Contains("InflatableDome", BuildWorld.Saved("Structures"));
		Assert.Empty(World.PickupParent.GetComponentsInChildren<InventoryPickup>().Except(before));
		Assert.False(PlayerGUI.IsInMenu);
	}

	[Fact]
	public void SteppingIntoTheDomeThroughItsDoorSavesWhereThePlayerIs()
	{
		TestWorld.Reset();
		BuildWorld.Play();
		StructureObject dome = BuildWorld.SpawnStructure("InflatableDome", BuildWorld.Ahead(0f, 20f));
		StructureDoor door = dome.structureDoor[0];

		BuildWorld.Walk(dome.transform.position + new Vector3(4.2f, 0f, 0f));
		// At 4.2 m from the centre the door stands at state 1.
		Assert.Equal(1, door.state);
		BuildWorld.Walk(dome.transform.position + new Vector3(2.6f, 0.2f, 0f));
		Assert.Contains("Progress Saved.", BuildWorld.Popups());
		string[] saved;
		LocalSaveLoadUtility.LoadAllLocalPlayers(out saved);
		// Precision 1 compares the saved avatar position with the player's to one decimal place.
		Assert.Equal(0f, Vector3.Distance(Player.Transform.position, AvatarSettings.StringToAvatar(saved[0]).position), 1);

		BuildWorld.Walk(dome.transform.position + new Vector3(0f, 0.2f, 0f));
		// At the centre the door is back at state 0 and the player counts as inside the
		// pressurized dome.
		Assert.Equal(0, door.state);
		Assert.True(Player.IsInPressurizedStructure);
		Assert.Equal(dome.gameObject, Player.Structure);
	}

	[Fact]
	public void MakingTheDomePublicGivesItToTheColonyAndThatComesBackOnReload()
	{
		TestWorld.Reset();
		BuildWorld.Play(ColonyMember());
		StructureObject dome = BuildWorld.SpawnStructure("InflatableDome", BuildWorld.Ahead(0f, 20f));
		StructureFragment membrane = dome.structureFragment[0];
		Assert.Equal("Owned by Me", membrane.hudOwnerName);
		membrane.TakeDamage(3);

		BuildWorld.Choose(membrane, "Make Public to Colony");
		PlayerGUI.Me.confirmBoxManager.OnSelectConfirm();
		StandIn.Run(2.5f);
		Assert.Equal("Owned by Seven Hills", membrane.hudOwnerName);
		Assert.DoesNotContain("Make Public to Colony", BuildWorld.Options(membrane));
		// After the confirmed change and the 2.5 s wait, the save carries these colony and avatar
		// fields.
		Assert.Contains(":7|:0|:0:0:0:1:7:Ana:", BuildWorld.Saved("Structures"));

		Vector3 at = dome.transform.position;
		// Restart resets the engine and statics but keeps the data folder, so play loads the saved
		// dome.
		TestWorld.Restart();
		BuildWorld.Play(ColonyMember());
		StructureObject again = World.StructureParent.GetComponentsInChildren<StructureObject>().Single();
		Assert.Equal("InflatableDome", again.type);
		Assert.Equal(at, again.transform.position);
		Assert.Equal(7, again.structureFragment[0].hitPoints);
		Assert.True(again.IsOwnedByColony(7));
		// Reloaded, the owner line shows the colony number rather than the name shown before the
		// restart.
		Assert.Equal("Owned by Colony 7", again.structureFragment[0].hudOwnerName);
	}

	[Fact]
	public void OnlineTheBackendKeepsEachChangeAndGivesItBackOnReturn()
	{
		MenuWorld.Reset();
		using (var server = new MenuWorld.Server("0.976"))
		{
			PersistenceWorld.StartNewGame(MenuWorld.Load(), "OnlineCampaign");
			string records = "GetStructureObjects.php?location=" + LevelWorld.Universe + "_Proteus2";
			StructureObject habitat = BuildWorld.SpawnStructure("Habitat", BuildWorld.Ahead(0f, 30f));
			StructureObject dome = BuildWorld.SpawnStructure("InflatableDome", BuildWorld.Ahead(-30f, 30f));
			// Both structures get nonzero IDs once the backend has created their records, and only
			// then are the records polled.
			MenuWorld.Until(() => habitat.ID != 0 && dome.ID != 0, "the records");
			Assert.Contains(":0|0|:", server.Get(records));
			// One panel after the other, as a player builds them: each save lands before the next.
			habitat.structureFragment[0].Rebuild(0, 1f);
			MenuWorld.Until(() => server.Get(records).Contains(":10|0|:"), "the first panel");
			habitat.structureFragment[1].Rebuild(0, 1f);
			MenuWorld.Until(() => server.Get(records).Contains(":10|10|:"), "the built panels");

			StructureFragment panel = habitat.structureFragment[0];
			// Damage from 2 leaves 6 points. The server record is polled until it reads 6 and 10.
			panel.TakeDamage(BuildWorld.Hit(panel.gameObject, 4, 2));
			StandIn.Run(2.5f);
			MenuWorld.Until(() => server.Get(records).Contains(":6|10|:"), "the panel's damage");

			BuildWorld.Choose(dome.structureFragment[0], "Pack up");
			PlayerGUI.Me.confirmBoxManager.OnSelectConfirm();
			// Confirming the pack up must remove the dome's record from the server.
			MenuWorld.Until(() => !server.Get(records).Contains("InflatableDome"), "the dome's removal");

			PersistenceWorld.QuitToMainMenu();
			// Continuing the campaign reloads from the server. Only the habitat returns, still
			// pressurized, with both panels present and panel 0 at 6.
			PersistenceWorld.ContinueGame("OnlineCampaign");
			MenuWorld.Until(() => World.StructureParent.GetComponentInChildren<StructureObject>() != null, "the structures");
			StructureObject again = World.StructureParent.GetComponentsInChildren<StructureObject>().Single();
			Assert.Equal("Habitat", again.type);
			Assert.Equal(6, again.structureFragment[0].hitPoints);
			Assert.True(again.pressurizedSegment.isPressurized);
		}
	}
}
