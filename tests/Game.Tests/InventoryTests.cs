/*
 * Drives a local game through the InventoryWorld helpers and checks the backpack and equip slots
 * as the player would read them: Show turns the slots into a comma list, and LastPopup gives the
 * newest HUD message. Each test starts with TestWorld.Reset and Play, so the player spawns with
 * the repair tool and map already in the first two equip slots, and the slot indices below count
 * from that start. Items are added by type through PlayerInventory.Me and then moved with Item,
 * Drag, EquipItem and BackpackItem, which act on the live slot objects.
 */
using UnityEngine;
using Xunit;
using static InventoryWorld;

// The player's backpack and equip slots in the level: stacks, splits, swaps, equipping,
// weight and encumbrance, consumables, and the inventory saved with the avatar.
public class InventoryTests
{
	[Fact]
	public void ItemsStackToTheirLimitSpillIntoTheNextSlotAndAreRefusedWhenFull()
	{
		TestWorld.Reset();
		string log = LevelWorld.Log(() =>
		{
			Play();
			Assert.True(PlayerInventory.Me.AddInventory("Iron", 15));
			// With a stack limit of 20, adding 15 and then 10 Iron tops the first stack up to 20
			// and opens a new stack of 5, yet the popup still reports all 10 as added.
			Assert.True(PlayerInventory.Me.AddInventory("Iron", 10));
			Assert.Equal("Iron 20, Iron 5", Show(Backpack));
			Assert.Equal("Added +10 Iron to backpack", LastPopup());

			// Fills the free backpack slots with single shovels, which do not merge with each
			// other, so only the Iron 5 stack has room left.
			for (int i = 0; i < 14; i++) PlayerInventory.Me.AddInventory("Shovel", 1);
			// The last stack takes what fits; the rest is not placed.
			Assert.True(PlayerInventory.Me.AddInventory("Iron", 20));
			// Of the 20 Iron offered, only 15 fit into the Iron 5 stack; AddInventory still
			// returns true, and the popup counts only what was placed.
			Assert.Equal("Added +15 Iron to backpack", LastPopup());
			Assert.False(PlayerInventory.Me.AddInventory("Gold", 1));
			Assert.Equal("No room for Gold", LastPopup());
		});
		// Counted after Log returns, so the total covers every add: 20 + 20 Iron, with the refused
		// Gold not counted at all.
		Assert.Equal(40, PlayerInventory.Me.GetInventoryItemCount("Iron"));
		Assert.Equal(0, PlayerInventory.Me.GetInventoryItemCount("Gold"));
		Assert.StartsWith("Iron 20, Iron 20, Shovel 1,", Show(Backpack));
		// Log captures the console, so an exception logged during any add still fails the test.
		Assert.DoesNotContain("Exception", log);
	}

	[Fact]
	public void StacksSplitSwapMergeAndMoveBetweenBackpackAndEquipSlots()
	{
		TestWorld.Reset();
		Play();
		PlayerInventory.Me.AddInventory("Iron", 9);
		PlayerInventory.Me.AddInventory("Shovel", 1);
		PlayerInventory.Me.AddInventory("Apple", 2);

		// Splitting Iron 9 keeps 5 in place and puts 4 in the first empty slot, which here is the
		// fourth.
		Item("Iron").SplitItem();
		Assert.Equal("Iron 5, Shovel 1, Apple 2, Iron 4", Show(Backpack));
		// Dropping onto a slot that holds a different item swaps the two.
		Drag(Backpack[1].item, Backpack[0]);
		Assert.Equal("Shovel 1, Iron 5, Apple 2, Iron 4", Show(Backpack));
		// With the same type, the 4 merge into the 5 to make 9, and the emptied fourth slot drops
		// out of Show's trimmed list.
		Drag(Backpack[3].item, Backpack[1]);
		Assert.Equal("Shovel 1, Iron 9, Apple 2", Show(Backpack));

		// Equipping takes the next free equip slot after the tool and map; Iron is refused with a
		// popup and stays in the backpack.
		Item("Shovel").EquipItem();
		Item("Iron").EquipItem();
		Assert.Equal("Cannot equip this item", LastPopup());
		Item("Apple").EquipItem();
		Assert.Equal("Repair Tool 1, Map 1, Shovel 1, Apple 2", Show(Equip));
		// The HUD's equipSlots mirror must match the quickSelect slots after every change.
		Assert.Equal("Repair Tool 1, Map 1, Shovel 1, Apple 2", Show(Slots(PlayerGUI.Me.equipSlots)));
		Assert.Equal("-, Iron 9", Show(Backpack));

		// BackpackItem puts the shovel back in the first empty backpack slot, slot 0, and leaves
		// its equip slot empty instead of shifting the apple down.
		Equip[2].item.BackpackItem();
		Assert.Equal("Repair Tool 1, Map 1, -, Apple 2", Show(Equip));
		Assert.Equal("Repair Tool 1, Map 1, -, Apple 2", Show(Slots(PlayerGUI.Me.equipSlots)));
		Assert.Equal("Shovel 1, Iron 9", Show(Backpack));
		// What the avatar's profile holds: equip slots from 100, then the backpack.
		Assert.Equal("100|RepairTool|1|1|;101|Map|1|1|;103|Apple|2|1|;0|Shovel|1|1|;1|Iron|9|1|;", UserStats.PlayerAvatar.profile.inventory);
	}

	// A stack dropped on a HUD mirror of an equip slot holding the same item stays where it was.
	[Fact]
	public void AStackDroppedOnTheHudMirrorOfAnEquipSlotStaysInTheBackpack()
	{
		TestWorld.Reset();
		Play();
		PlayerInventory.Me.AddInventory("Apple", 2);
		Item("Apple").EquipItem();
		PlayerInventory.Me.AddInventory("Apple", 3);
		Assert.Equal("Apple 3", Show(Backpack));
		// Index 2 is the HUD copy of the slot the first two apples went into; the drop neither
		// merges nor moves the 3 backpack apples.
		Drag(Backpack[0].item, Slots(PlayerGUI.Me.equipSlots)[2]);
		Assert.Equal("Apple 3", Show(Backpack));
		Assert.Equal("Repair Tool 1, Map 1, Apple 2", Show(Slots(PlayerGUI.Me.equipSlots)));
	}

	/// <summary>
	/// Holds forward for one second and reads the Animator's Forward parameter while moving, then
	/// releases the axis and runs half a second more so the next step starts with nothing held.
	/// </summary>
	static float Forward()
	{
		StandIn.SetAxis("Move Vertical", 1f);
		StandIn.Run(1f);
		float forward = Player.Transform.GetComponent<Animator>().GetFloat("Forward");
		StandIn.SetAxis("Move Vertical", 0f);
		StandIn.Run(0.5f);
		return forward;
	}

	[Fact]
	public void TheWeightReadoutSumsTheItemsAndOverweightSlowsThenStopsThePlayer()
	{
		TestWorld.Reset();
		Play();
		GameObject frame = PlayerGUI.Me.toolModePanel.gameObject;
		PlayerInventory.Me.AddInventory("Iron", 20);
		// 84.4% is 21.10 / 25.00; while the load is under capacity, the tool-mode frame stays
		// hidden.
		Assert.Equal("21.10 / 25.00 kgs\n84.4% Weight Capacity", PlayerInventory.Me.backpackCurrentWeightText.text);
		StandIn.Run(0.1f);
		Assert.False(frame.activeSelf);

		// 31.1 kg: encumbered.
		PlayerInventory.Me.AddInventory("Lead", 4);
		// Four Lead add 10.00 to the readout, 2.5 each, which takes the load past the 25.00
		// capacity.
		Assert.Equal("31.10 / 25.00 kgs\n124.4% Weight Capacity", PlayerInventory.Me.backpackCurrentWeightText.text);
		StandIn.Run(0.1f);
		Assert.True(frame.activeSelf);
		Assert.Equal(PlayerGUI.Me.encumberedFrameColor, PlayerGUI.Me.toolModePanel.color);

		// 53.1 kg: severely encumbered, half speed, the tool in hand is put away.
		PlayerInventory.Me.AddInventory("Shovel", 1);
		Item("Shovel").EquipItem();
		// A tool must be in hand so the later assert can see it put away.
		Wield(3);
		Assert.NotNull(PlayerWeaponController.Me.currentWeapon);
		PlayerInventory.Me.AddInventory("Lead", 8);
		// Compared to one decimal place.
		Assert.Equal(0.5f, Forward(), 1);
		Assert.Null(PlayerWeaponController.Me.currentWeapon);
		Assert.Equal(PlayerGUI.Me.severelyEncumberedFrameColor, PlayerGUI.Me.toolModePanel.color);

		// 65.6 kg: immobilised.
		PlayerInventory.Me.AddInventory("Lead", 5);
		// Five more Lead add 12.5, at 2.5 each as above.
		Assert.True(PlayerInventory.Me.isImmobilized);
		Assert.Equal(0f, Forward());
		Assert.Equal(PlayerGUI.Me.immobilizedFrameColor, PlayerGUI.Me.toolModePanel.color);
	}

	static void FullVitals()
	{
		// Vitals at their maximums leave a consumable nothing to restore, which the first use in
		// the next test relies on.
		PlayerHealth.Me.hitPoints = PlayerHealth.Me.maxHitPoints;
		PlayerHealth.Me.currentThirst = PlayerHealth.Me.maxThirst;
		PlayerHealth.Me.currentHunger = PlayerHealth.Me.maxHunger;
	}

	[Fact]
	public void ConsumingRestoresVitalsFromTheMenuOrTheHandOrSaysTheyAreStable()
	{
		TestWorld.Reset();
		Play();
		PlayerInventory.Me.AddInventory("Apple", 3);
		FullVitals();
		Item("Apple").PrimaryUse();
		Assert.Equal("Your vitals are already stable", LastPopup());
		// A refused use keeps the stack at 3.
		Assert.Equal(3, Item("Apple").count);

		// Hurt and thirsty: the apple gives what is missing, up to its bonus.
		PlayerHealth.Me.hitPoints -= 1;
		PlayerHealth.Me.currentThirst -= 10f;
		Item("Apple").PrimaryUse();
		// The single missing hit point is restored in full, but only 2 of the 10 missing thirst
		// come back.
		Assert.Equal("+1 health, +2 thirst", LastPopup());
		Assert.Equal(2, Item("Apple").count);
		Assert.Equal(PlayerHealth.Me.maxHitPoints, PlayerHealth.Me.hitPoints);

		// Equipped and eaten with Fire.
		Item("Apple").EquipItem();
		Wield(3);
		FullVitals();
		PlayerHealth.Me.currentHunger -= 20f;
		// Fire with the apple wielded eats one from the equip slot, so its 2 become 1.
		Hold("Fire", 0.1f);
		Assert.Equal("+5 nutrition", LastPopup());
		Assert.Equal("Repair Tool 1, Map 1, Apple 1", Show(Equip));
	}

	[Fact]
	public void TheInventorySavedWithTheAvatarComesBackInTheSameSlots()
	{
		TestWorld.Reset();
		Play();
		PlayerInventory.Me.AddInventory("Iron", 12);
		PlayerInventory.Me.AddInventory("Shovel", 1);
		PlayerInventory.Me.AddInventory("Apple", 2);
		// Equipping the shovel leaves backpack slot 1 empty, and the saved layout must keep that
		// gap.
		Item("Shovel").EquipItem();
		// The Menu button opens the character menu; closing it saves the avatar.
		OpenMenu(() => Hold("Menu", 0.1f));
		Hold("Menu", 0.1f);
		// Pressing Menu again closes the menu, which is the point where the avatar is saved.
		Assert.False(PlayerGUI.Me.characterMenu.activeSelf);
		string backpack = Show(Backpack), equip = Show(Equip);
		Assert.Equal("Iron 12, -, Apple 2", backpack);

		// A later session: the saved avatar comes back where it stood, not at the crash site.
		TestWorld.Restart();
		string[] saved;
		// saved[0] is read after Restart, so the avatar saved when the menu closed must outlast
		// it.
		LocalSaveLoadUtility.LoadAllLocalPlayers(out saved);
		AvatarSettings avatar = AvatarSettings.StringToAvatar(saved[0]);
		avatar.SetLastPlayedLocation(LevelWorld.Universe + "_Proteus2", new Vector3(-1590f, 0f, 2910f), Quaternion.identity, true);
		Play(avatar);
		Assert.False(God.Me.enterAtCrashSite);
		Assert.Equal(backpack, Show(Backpack));
		Assert.Equal(equip, Show(Equip));
		// Durability comes back at 1 after the reload.
		Assert.Equal(1f, Item("Shovel").durability);
	}
}
