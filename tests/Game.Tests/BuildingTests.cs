/*
 * Plays a local game through BuildWorld and checks the build tabs of the character menu, the cost
 * hints, the refusal reasons for placement and capacity, the build mini-game and what a finished
 * build leaves behind. A finished build leaves the spawned structure, its line in the local save,
 * the completed mission and the HUD back in player control. Each test starts with TestWorld.Reset
 * and BuildWorld.Play, so it begins in a fresh world where the player owns no structures. Tests
 * that give materials or kits check afterwards how many are left, so what a step took is visible
 * in the inventory count.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

// The build menu in the character menu, build mode with the buildable's icon, the placement
// rules, the build mini-game, the cost taken and the structure spawned.
public class BuildingTests
{
	/// <summary>
	/// Names in the order the tab lists its buttons.
	/// </summary>
	static string[] Names(System.Collections.Generic.List<UIBuildHint> hints)
	{
		return hints.Select(h => h.textName.text).ToArray();
	}

	// The cost shown in the hint panel while the pointer is over a build button.
	static BuildTreeManager.Item Hover(UIBuildHint hint)
	{
		// Entering the pointer fills the shared hint display. Item 0 is the first cost row, which
		// for the Habitat is its Iron.
		hint.OnPointerEnter(new PointerEventData(EventSystem.current));
		return UIHintDisplay.Me.buildTreeManager.items[0];
	}

	[Fact]
	public void TheBuildMenuListsEachCategoryInPriorityOrderWithItsCostInGreenOrRed()
	{
		TestWorld.Reset();
		BuildWorld.Play();

		var structures = BuildWorld.OpenBuildTab("StructuresTab");
		Assert.Equal(new[] { "Inflatable Dome", "Habitat" }, Names(structures));
		Assert.Equal("Owned Structures: 0 / 10\nPlanet Structures: 0 / 40", PlayerGUI.Me.structureDetailCount.text);
		Assert.Equal(new[] { "Solar Panel", "Depository", "Laboratory", "Beacon" }, Names(BuildWorld.OpenBuildTab("UtilitiesTab")));
		Assert.Equal(new[] { "Oxygenator" }, Names(BuildWorld.OpenBuildTab("FurnitureTab")));
		Assert.False(PlayerGUI.Me.characterMenu.transform.Find("Structures").gameObject.activeSelf);

		BuildTreeManager.Item cost = Hover(structures[1]);
		Assert.Equal("Habitat", UIHintDisplay.Me.title.text);
		Assert.Equal("Iron", cost.textName.text);
		// The amount reads as owned/needed, here 0 of 4, and is coloured invalid while short.
		// After five Iron are given it reads 5/4 and turns valid, so owning more than needed
		// counts as enough.
		Assert.Equal("0/4", cost.textAmount.text);
		Assert.Equal(FXManager.Me.invalidColor, cost.textAmount.color);

		BuildWorld.Give("Iron", 5);
		cost = Hover(structures[1]);
		Assert.Equal("5/4", cost.textAmount.text);
		Assert.Equal(FXManager.Me.validColor, cost.textAmount.color);
	}

	[Fact]
	public void PlacingTheDomeTakesTheKitPlaysTheMiniGameSpawnsItAndCompletesItsMission()
	{
		TestWorld.Reset();
		BuildWorld.Play();
		BuildWorld.Give("InflatableDomeKit", 1);

		BuildWorld.OpenBuildTab("StructuresTab")[0].ActivateBuildObject();
		StandIn.Run(1f);
		Assert.Equal(InputState.BUILD_OBJECT, Player.InputState);
		Assert.False(PlayerGUI.IsInMenu);
		Assert.True(PlayerGUI.Me.BuildHelperPanel.activeSelf);
		BuildIcon icon = PlayerBuildManager.Me.currentBuildIcon;
		Assert.StartsWith("InflatableDome", icon.name);
		Vector3 at = icon.finalPosition;
		Assert.InRange(Vector3.Distance(at, Player.Transform.position), 5f, 30f);

		// The kit leaves the inventory as soon as placement starts the mini-game, before the
		// mini-game is played.
		BuildWorld.Press("Activate");
		Assert.True(MiniGameController.IsActive);
		Assert.Equal("Build InflatableDome", MiniGameController.Me.textTitle.text);
		Assert.Equal(0, BuildWorld.Count("InflatableDomeKit"));
		BuildWorld.PlayMiniGame(0.1f);

		string built = MiniGameController.Me.GetComponentInChildren<PopupMessage>(true).text.text;
		Assert.StartsWith("Object built at ", built);
		// "Object built at " is 16 characters long, so Substring(16) leaves a text such as "45%",
		// which gives 0.45.
		float percentage = int.Parse(built.Substring(16).TrimEnd('%')) / 100f;
		Assert.InRange(percentage, 0.2f, 0.9f);
		StructureObject dome = World.StructureParent.GetComponentInChildren<StructureObject>();
		Assert.Equal("InflatableDome", dome.type);
		Assert.Equal(at, dome.transform.position);
		Assert.True(dome.IsOwnedByAvatar(1));
		// For example, 10 × 0.45 = 4.5, which Mathf.RoundToInt rounds to 4, so 3 to 5 hit points
		// are accepted.
		Assert.InRange(dome.structureFragment[0].hitPoints, Mathf.RoundToInt(10 * percentage) - 1, Mathf.RoundToInt(10 * percentage) + 1);
		// The save line starts with the type, then the position's x, y and z joined by '|'.
		Assert.StartsWith("InflatableDome:" + at.x + "|" + at.y + "|" + at.z, BuildWorld.Saved("Structures"));

		Assert.Contains("Mission Complete", BuildWorld.Popups());
		Assert.Contains("Build the inflatable dome", BuildWorld.Popups());
		Assert.True(MissionSystem.Me.missions.Single(m => m.key == "BuildInflatableDome").completed);
		Assert.Equal(InputState.InPlayerControl, Player.InputState);
		Assert.False(PlayerGUI.Me.BuildHelperPanel.activeSelf);
		// Unity's == treats a destroyed object as null, which a plain Assert.Null would not.
		Assert.True(PlayerBuildManager.Me.currentObject == null);
	}

	[Fact]
	public void PlacementIsRefusedWithItsReasonAndCancelLeavesBuildMode()
	{
		TestWorld.Reset();
		BuildWorld.Play();
		BuildWorld.Give("InflatableDomeKit", 1);
		BuildWorld.OpenBuildTab("StructuresTab")[0].ActivateBuildObject();
		StandIn.Run(1f);
		Vector3 at = PlayerBuildManager.Me.currentBuildIcon.finalPosition;

		System.Action<string> refused = reason =>
		{
			// The half second lets the placement check see the new obstacle before Activate is
			// pressed. A refusal must show its reason, start no mini-game and keep the kit.
			StandIn.Run(0.5f);
			BuildWorld.Press("Activate");
			Assert.Contains("You cannot build at this location -- " + reason, BuildWorld.Popups());
			Assert.False(MiniGameController.IsActive);
			Assert.Equal(1, BuildWorld.Count("InflatableDomeKit"));
		};

		StructureObject other = BuildWorld.SpawnStructure("InflatableDome", at + new Vector3(15f, 0f, 0f));
		refused("Too close to existing InflatableDome");
		// Each obstacle is removed before the next is placed, so only one reason applies at a
		// time.
		Object.Destroy(other.gameObject);

		StructureObject habitat = BuildWorld.SpawnStructure("Habitat", at + new Vector3(6f, 0f, 0f));
		refused("Is overlapping another object");
		Object.Destroy(habitat.gameObject);

		var rock = new GameObject("Rock");
		// A 2×6×2 box on the ground layer, centred 3 up, stands on the ground next to the spot and
		// makes it uneven.
		rock.layer = LevelScenes.GroundLayer;
		rock.AddComponent<BoxCollider>().size = new Vector3(2f, 6f, 2f);
		rock.transform.position = at + new Vector3(3f, 3f, 3f);
		refused("The ground is too uneven");

		// Crouch leaves build mode. The icon is destroyed at the end of that frame, hence the
		// extra step before looking for it.
		BuildWorld.Press("Crouch");
		Assert.Equal(InputState.InPlayerControl, Player.InputState);
		Assert.False(PlayerGUI.Me.BuildHelperPanel.activeSelf);
		StandIn.Step(StandIn.FrameTime);
		Assert.Null(Object.FindObjectOfType<BuildIcon>());
		Assert.Equal(0, World.StructureParent.childCount);
		Assert.Equal(1, BuildWorld.Count("InflatableDomeKit"));
	}

	[Fact]
	public void WithoutRoomOrMaterialsTheBuildIsRefusedAndNothingIsTaken()
	{
		TestWorld.Reset();
		BuildWorld.Play();
		BuildWorld.Give("Iron", 3);
		UIBuildHint habitat = BuildWorld.OpenBuildTab("StructuresTab")[1];

		// With the cap lowered to 1, the dome spawned 30 units away already fills it. The cap is
		// then restored and the dome removed, so the next checks are about materials only.
		World.CurrentWorld.playerStructureMaxCount = 1;
		StructureObject dome = BuildWorld.SpawnStructure("InflatableDome", BuildWorld.Ahead(30f, 0f));
		habitat.ActivateBuildObject();
		Assert.Equal("You have already reached your Structure capacity on this planet", BuildWorld.Popups().Last());
		Assert.Equal("Owned Structures: 1 / 1\nPlanet Structures: 1 / 40", PlayerGUI.Me.structureDetailCount.text);
		World.CurrentWorld.playerStructureMaxCount = 10;
		Object.Destroy(dome.gameObject);
		StandIn.Step(StandIn.FrameTime);

		habitat.ActivateBuildObject();
		// Three Iron are fewer than the Habitat's four, so build mode is not entered and nothing
		// is taken.
		Assert.Contains("Not enough minerals", BuildWorld.Popups());
		Assert.NotEqual(InputState.BUILD_OBJECT, Player.InputState);
		Assert.Equal(3, BuildWorld.Count("Iron"));

		// The materials leave the backpack between choosing and placing.
		BuildWorld.Give("Iron", 1);
		habitat.ActivateBuildObject();
		StandIn.Run(1f);
		Assert.Equal(InputState.BUILD_OBJECT, Player.InputState);
		PlayerInventory.Me.RemoveBuildCostFromInventory(new[] { new ItemPair("Iron", 2) }, false);
		StandIn.Run(2f);
		// The cost is checked again on placing, and a refused placement takes nothing from the
		// Iron that is left.
		BuildWorld.Press("Activate");
		Assert.Equal("Not enough minerals", BuildWorld.Popups().Last());
		Assert.False(MiniGameController.IsActive);
		Assert.Equal(2, BuildWorld.Count("Iron"));
		Assert.Equal(0, World.StructureParent.childCount);
	}

	[Fact]
	public void ABeaconBuiltFromTheUtilitiesTabIsTheMapCompassNextTarget()
	{
		TestWorld.Reset();
		BuildWorld.Play();
		BuildWorld.Give("Iron", 1);
		BuildWorld.BuildUtility("Beacon");
		StructureObject beacon = World.GetOwnedUtilities("Beacon").Single();
		// The Beacon's cost was the one Iron given.
		Assert.Equal(0, BuildWorld.Count("Iron"));

		InventoryWorld.Wield(2);
		BuildWorld.Press("Fire");
		StandIn.Run(0.2f);
		// Firing with slot 2 wielded makes the HUD target name begin with the new beacon's world
		// name.
		Assert.StartsWith(beacon.worldName, PlayerGUI.Me.targetName.text);
	}
}
