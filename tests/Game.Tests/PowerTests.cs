/*
 * Plays a built world and checks what the player sees and what the habitat's parts report: doors,
 * airlock, interior furniture slots, the solar panel's power chart and the biodome bin. Every test
 * starts with TestWorld.Reset and then BuildWorld.Play, and moves the game on by walking, pressing
 * and running simulated time, so each assertion reads the state after a known amount of time.
 * Habitat gives a player-owned habitat whose panels are already rebuilt, which is what makes it
 * pressurised. Door picks one of that habitat's doors by name.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// Doors and their owners, the airlock and the habitat's pressure, furniture in the interior
// slots, the solar panel's power chart and the structures' energy, the biodome bin.
public class PowerTests
{
	// A new habitat of this player with its wall panels built, as the tool's rebuild builds them.
	static StructureObject Habitat(Vector3 at)
	{
		StructureObject habitat = BuildWorld.SpawnStructure("Habitat", at);
		// Rebuilding every fragment is what turns pressurisation on: the airlock test spawns a
		// habitat without this loop, finds pressurizedSegment false, and gets true only after
		// running the same loop.
		foreach (StructureFragment panel in habitat.structureFragment) panel.Rebuild(0, 1f);
		return habitat;
	}

	static StructureDoor Door(StructureObject structure, string name)
	{
		// Single throws when no door, or more than one door, carries the name, so a renamed or
		// duplicated door in the prefab fails the test here.
		return structure.structureDoor.Single(d => d.name == name);
	}

	[Fact]
	public void ADoorOpensForItsOwnerAndTellsOthersWhyNot()
	{
		TestWorld.Reset();
		BuildWorld.Play();
		Vector3 mine = BuildWorld.Ahead(0f, 30f), theirs = BuildWorld.Ahead(40f, 30f);
		StructureObject habitat = Habitat(mine);
		// The second habitat is created through the persistence call with another owner name and
		// faction, so it does not belong to the player, and its panels are left unbuilt.
		God.Me.InstantiatePersistantStructure(0, "Habitat", theirs, Quaternion.identity, 1f, "", "", "", 2, 0, "Bo", AvatarFaction.UNE, "", true);
		// One frame lets the new structure appear under StructureParent; the lookup below expects
		// exactly two structures there and takes the one that is not the player's.
		StandIn.Step(StandIn.FrameTime);
		StructureObject other = World.StructureParent.GetComponentsInChildren<StructureObject>().Single(s => s != habitat);

		// 9.2 m along x from a habitat is the approach to its outer door, the same offset used for
		// the player's own habitat below.
		BuildWorld.Walk(theirs + new Vector3(9.2f, 0f, 0f));
		Assert.Equal("You do not own this structure", BuildWorld.Popups().Last());
		Assert.Equal(0, Door(other, "OuterDoor").state);

		StructureDoor outer = Door(habitat, "OuterDoor");
		BuildWorld.Walk(mine + new Vector3(9.2f, 0f, 0f));
		// An open door has state 1, its animation running and its collider off so the player can
		// pass; closing reverses the state and the collider.
		Assert.Equal(1, outer.state);
		Assert.True(outer.door.isPlaying);
		Assert.False(outer.door.GetComponent<Collider>().enabled);

		// At 5.6 m the player is past the outer door, which shuts behind, and up against the inner
		// door, which stays locked because the airlock has not been cycled.
		BuildWorld.Walk(mine + new Vector3(5.6f, 0f, 0f));
		Assert.Equal(0, outer.state);
		Assert.True(outer.door.GetComponent<Collider>().enabled);
		Assert.Equal("Door is Locked", BuildWorld.Popups().Last());
		Assert.Equal(0, Door(habitat, "InnerDoor").state);
		Assert.Equal("Locked", Door(habitat, "InnerDoor").text_locked.text);
	}

	[Fact]
	public void TheAirlockCyclesOnceTheHabitatHoldsAirWhichCompletesItsMission()
	{
		TestWorld.Reset();
		BuildWorld.Play();
		// Spawned without rebuilding its panels, this habitat starts unpressurised.
		StructureObject habitat = BuildWorld.SpawnStructure("Habitat", BuildWorld.Ahead(0f, 30f));
		Airlock airlock = habitat.GetComponentInChildren<Airlock>();
		StructureDoor outer = Door(habitat, "OuterDoor"), inner = Door(habitat, "InnerDoor");
		Assert.False(habitat.pressurizedSegment.isPressurized);
		Material beacon = habitat.transform.Find("Beacon").GetComponent<Renderer>().materials[0];
		var flashes = new System.Collections.Generic.HashSet<Color>();
		// Four samples half a second apart; while unpressurised the beacon must show both
		// flashColor and normalColor and no other colour.
		for (int i = 0; i < 4; i++)
		{
			StandIn.Run(0.5f);
			flashes.Add(beacon.GetColor("_EmissionColor"));
		}
		Assert.Equal(new[] { habitat.flashColor, habitat.normalColor }.ToHashSet(), flashes);

		// Cycling while unpressurised leaves the outer door unlocked after 3 s and the inner door
		// shut.
		airlock.ActivateAirlock();
		StandIn.Run(3f);
		Assert.Equal("Unlocked", outer.text_locked.text);
		Assert.Equal(0, inner.state);

		foreach (StructureFragment panel in habitat.structureFragment) panel.Rebuild(0, 1f);
		Assert.True(habitat.pressurizedSegment.isPressurized);
		Assert.Equal(habitat.normalColor, beacon.GetColor("_EmissionColor"));
		Assert.Contains("Complete the habitat", BuildWorld.Popups());
		Assert.True(MissionSystem.Me.missions.Single(m => m.key == "CompleteHabitat").completed);

		// A cycle locks the outer door and hides the trigger at once; after 1 s the inner door is
		// still shut and the beacon strobes, and by 2.5 s the inner door is unlocked and open and
		// the beacon is steady again.
		airlock.ActivateAirlock();
		Assert.Equal("Locked", outer.text_locked.text);
		Assert.False(airlock.airlockTrigger.gameObject.activeSelf);
		StandIn.Run(1f);
		Assert.Equal(0, inner.state);
		Assert.Contains(beacon.GetColor("_EmissionColor"), airlock.strobeColors);
		StandIn.Run(1.5f);
		Assert.Equal("Unlocked", inner.text_locked.text);
		Assert.Equal(1, inner.state);
		Assert.Equal(habitat.normalColor, beacon.GetColor("_EmissionColor"));

		// ResetAirlock returns the doors to the state a player outside needs: outer unlocked,
		// inner locked.
		airlock.ResetAirlock();
		Assert.Equal("Unlocked", outer.text_locked.text);
		Assert.Equal("Locked", inner.text_locked.text);
	}

	[Fact]
	public void FurnitureSnapsOnlyIntoAFreeSlotOfAPressurisedHabitat()
	{
		TestWorld.Reset();
		BuildWorld.Play();
		// Two iron, so the count at the end shows exactly one was spent on the oxygenator.
		BuildWorld.Give("Iron", 2);
		Vector3 at = BuildWorld.Ahead(0f, 30f);
		StructureObject habitat = Habitat(at);
		StructureObject dome = BuildWorld.SpawnStructure("InflatableDome", BuildWorld.Ahead(-30f, 30f));
		// Opens the furniture tab and picks its first entry, which the refusal messages show is
		// the oxygenator, then waits half a second for the popup or build mode to settle.
		System.Action choose = () =>
		{
			BuildWorld.OpenBuildTab("FurnitureTab")[0].ActivateBuildObject();
			StandIn.Run(0.5f);
		};

		choose();
		Assert.Equal("You need to be in a pressurized structure to build furniture", BuildWorld.Popups().Last());
		// Each refusal leaves a popup open; ResumeGame clears it before the player moves.
		PlayerGUI.Me.ResumeGame();
		// The dome is pressurised, so the first check passes, but furniture also needs a habitat.
		BuildWorld.Walk(dome.transform.position + new Vector3(0f, 0.2f, 0f), 1f);
		Assert.True(Player.IsInPressurizedStructure);
		choose();
		Assert.Equal("You need a Habitat to build a Oxygenator", BuildWorld.Popups().Last());
		PlayerGUI.Me.ResumeGame();

		BuildWorld.Walk(at + new Vector3(0f, 0.2f, 0f), 1f);
		Assert.Equal(habitat.gameObject, Player.Structure);
		choose();
		Assert.Equal(InputState.BUILD_OBJECT, Player.InputState);
		// Area0 and Wall0 are interior slots of different kinds; only the one that fits the chosen
		// piece has its collider on, and the ghost snaps to Area0's first child.
		InteriorBuildTrigger area = habitat.GetComponentsInChildren<InteriorBuildTrigger>().Single(t => t.name == "Area0");
		InteriorBuildTrigger wall = habitat.GetComponentsInChildren<InteriorBuildTrigger>().Single(t => t.name == "Wall0");
		Assert.Equal(area.transform.GetChild(0).position, PlayerBuildManager.Me.currentObject.position);
		Assert.True(area.GetComponent<Collider>().enabled);
		Assert.False(wall.GetComponent<Collider>().enabled);

		BuildWorld.Press("Activate");
		BuildWorld.PlayMiniGame(0.2f);
		Furniture oxygenator = World.FurnitureParent.GetComponentInChildren<Furniture>();
		Assert.Equal("Oxygenator", oxygenator.type);
		Assert.Equal(area.transform.GetChild(0).position, oxygenator.transform.position);
		Assert.Equal(oxygenator, area.furniture);
		Assert.False(area.isFree);
		Assert.Equal(oxygenator, habitat.GetFurnitureObject("Oxygenator"));
		Assert.StartsWith("Oxygenator:", BuildWorld.Saved("Furniture"));
		Assert.Equal(1, BuildWorld.Count("Iron"));

		// The slot is now taken, so the same choice finds no free location and is refused without
		// entering build mode.
		choose();
		Assert.Equal("There are no available locations to build this furniture here", BuildWorld.Popups().Last());
		Assert.NotEqual(InputState.BUILD_OBJECT, Player.InputState);
	}

	[Fact]
	public void TheSolarPanelsChartMovesAStructureBetweenPoweredAndUnpowered()
	{
		TestWorld.Reset();
		BuildWorld.Play();
		Vector3 at = BuildWorld.Ahead(0f, 30f);
		StructureObject habitat = Habitat(at);
		Transform slot = habitat.GetComponentsInChildren<InteriorBuildTrigger>().Single(t => t.name == "Area0").transform.GetChild(0);
		// Places the oxygenator straight into the slot, with no iron or mini-game, so that the
		// habitat has something to power.
		God.Me.SpawnNewPersistantFurnitureObject("Oxygenator", slot.position, slot.rotation, 1f);
		SolarPanel solar = BuildWorld.SpawnStructure("SolarPanel", at + new Vector3(15f, 0f, 0f), 1f, true).GetComponent<SolarPanel>();
		StandIn.Run(5f);
		// Without a panel backupEnergy falls about one unit a second, the rate the 3 s windows
		// below show, so 5 s lands in 94 to 96.
		float drained = habitat.backupEnergy;
		Assert.InRange(drained, 94f, 96f);

		PowerChart chart = PlayerGUI.Me.powerChart;
		solar.ActivateSolarPanelReconfigure();
		StandIn.Run(1f);
		Assert.True(chart.gameObject.activeSelf);
		Assert.Equal("Habitat", chart.nearbySlots[0].item.nameText.text);
		Assert.Null(chart.nearbySlots[1].item);
		Assert.All(chart.activeSlots, s => Assert.Null(s.item));
		// Dragging the habitat into an active slot and resuming closes the chart and links both
		// ways: habitat.solarPanel and solar.poweredStructures.
		chart.activeSlots[0].DropItemIntoSlot(chart.nearbySlots[0].item);
		PlayerGUI.Me.ResumeGame();
		Assert.False(chart.gameObject.activeSelf);
		Assert.Equal(solar, habitat.solarPanel);
		Assert.Equal(new[] { habitat }, solar.poweredStructures);
		float unpowered = habitat.backupEnergy;
		StandIn.Run(3f);
		// Powered, the reserve rises about a unit a second: 3 s add 2.5 to 3.5.
		Assert.InRange(habitat.backupEnergy, unpowered + 2.5f, unpowered + 3.5f);

		solar.ActivateSolarPanelReconfigure();
		StandIn.Run(1f);
		Assert.Null(chart.nearbySlots[0].item);
		Assert.Equal("Habitat", chart.activeSlots[0].item.nameText.text);
		// Dragging it back to the nearby list unlinks it, and the reserve falls at the same rate
		// again.
		chart.nearbySlots[0].DropItemIntoSlot(chart.activeSlots[0].item);
		PlayerGUI.Me.ResumeGame();
		Assert.Null(habitat.solarPanel);
		float powered = habitat.backupEnergy;
		StandIn.Run(3f);
		Assert.InRange(habitat.backupEnergy, powered - 3.5f, powered - 2.5f);
	}

	[Fact]
	public void TheBiodomeBinTakesSoilThenASeed()
	{
		TestWorld.Reset();
		BuildWorld.Play();
		BioDomeBin bin = Habitat(BuildWorld.Ahead(0f, 30f)).GetComponentInChildren<BioDomeBin>();
		// The soil mesh stays hidden until the player stands at the bin, where it shows together
		// with the prompt.
		Assert.False(bin.soil.enabled);

		BuildWorld.Walk(bin.transform.position + new Vector3(0f, 0f, -1.2f));
		Assert.Equal("[F] Add Soil", PlayerGUI.Me.actionMessage.text);
		Assert.True(bin.soil.enabled);
		BuildWorld.Press("Activate");
		Assert.True(bin.hasSoil);
		Assert.Equal(bin.soilMaterial.name, bin.soil.sharedMaterial.name);

		// Half a second after soil goes in the prompt moves on to planting.
		StandIn.Run(0.5f);
		Assert.Equal("[F] Plant Seed", PlayerGUI.Me.actionMessage.text);
		BuildWorld.Press("Activate");
		Assert.True(bin.hasPlant);
		Assert.True(bin.plant.enabled);
		StandIn.Run(0.5f);
		// With soil and a plant the bin offers nothing further, so no action trigger stays active.
		Assert.Null(ActionTrigger.ActiveActionTrigger);
	}

	[Fact]
	public void TheAirlockCyclesInOnActivateAndResetsOnceThePlayerPassesTheInnerDoor()
	{
		TestWorld.Reset();
		BuildWorld.Play();
		Vector3 at = BuildWorld.Ahead(0f, 30f);
		StructureObject habitat = Habitat(at);
		StructureDoor outer = Door(habitat, "OuterDoor"), inner = Door(habitat, "InnerDoor");
		// Moves the player along the habitat's x axis, facing -90, and gives the triggers half a
		// second to react.
		System.Action<float> walk = x =>
		{
			MachineWorld.MovePlayer(at + new Vector3(x, 0f, 0f), -90f);
			StandIn.Run(0.5f);
		};
		System.Action cycleIn = () =>
		{
			// 9.2 m opens the outer door, 6.6 m stands in the airlock where the cycle prompt
			// shows, and 5 then 2 m pass the inner door, which shuts behind.
			walk(9.2f);
			walk(6.6f);
			Assert.Equal("[F] Cycle Airlock", PlayerGUI.Me.actionMessage.text);
			BuildWorld.Press("Activate");
			Assert.Equal("Locked", outer.text_locked.text);
			StandIn.Run(2.5f);
			Assert.Equal(1, inner.state);
			walk(5f);
			walk(2f);
			Assert.Equal(0, inner.state);
		};

		cycleIn();
		// Back out through the inner door, the airlock is ready again and the outer door opens.
		walk(4.5f);
		Assert.Equal("Unlocked", outer.text_locked.text);
		Assert.Equal("Locked", inner.text_locked.text);
		walk(6.6f);
		walk(9.2f);
		Assert.Equal(1, outer.state);
		// Going out to 11 m and cycling in again shows the airlock works more than once.
		walk(11f);
		cycleIn();
	}

	[Fact]
	public void TheSolarPanelWalkedUpToOpensItsChartOnActivate()
	{
		TestWorld.Reset();
		BuildWorld.Play();
		SolarPanel solar = BuildWorld.SpawnStructure("SolarPanel", BuildWorld.Ahead(0f, 10f), 1f, true).GetComponent<SolarPanel>();
		// 1.5 m in front of the panel is within its action trigger, which offers reconfiguring.
		BuildWorld.Walk(solar.transform.position + new Vector3(0f, 0f, -1.5f));
		Assert.Equal("[F] Reconfigure", PlayerGUI.Me.actionMessage.text);

		BuildWorld.Press("Activate");
		StandIn.Run(1f);
		Assert.True(PlayerGUI.Me.powerChart.gameObject.activeSelf);
	}
}
