using System.Linq;
using UnityEngine;
using Xunit;
using static InventoryWorld;

// The tools in hand: the shovel digs sand from the ground, the glass container fills at a
// puddle and the barrel at a geyser (the contents' "Drink" passes through, "Empty Out" empties),
// the map cycles the compass targets.
public class ToolTests
{
	static Vector3 Spot(string name)
	{
		return GameObject.Find(name).transform.position;
	}

	static PlayerTool Tool { get { return (PlayerTool)PlayerWeaponController.Me.currentWeapon; } }

	[Fact]
	public void TheShovelDigsSandFromTheGroundInFrontAndWearsDown()
	{
		TestWorld.Reset();
		string log = LevelWorld.Log(() =>
		{
			Play();
			PlayerInventory.Me.AddInventory("Shovel", 1);
			Item("Shovel").EquipItem();
			Wield(3);
			Assert.Equal(PlayerTool.Type.SHOVEL, Tool.type);

			// Looking ahead there is no ground within reach.
			Hold("Fire", 0.3f);
			Assert.Equal(0, PlayerInventory.Me.GetInventoryItemCount("Sand"));

			StandIn.SetAxis("Mouse Look Vertical", -30f);
			StandIn.Run(0.5f);
			StandIn.SetAxis("Mouse Look Vertical", 0f);
			Hold("Fire", 1.2f);
		});
		Assert.Equal("Added +5 Sand to backpack", LastPopup());
		Assert.Equal(15, PlayerInventory.Me.GetInventoryItemCount("Sand"));
		Assert.Equal(0.85f, Item("Shovel").durability, 3);
		Assert.DoesNotContain("Exception", log);
	}

	[Fact]
	public void ContainersFillAtAPuddleOrGeyserAndPassDrinkAndEmptyOutToTheirContents()
	{
		TestWorld.Reset();
		Play();
		PlayerInventory.Me.AddInventory("GlassContainer", 0);
		TakeAllFromCrate();
		Item("GlassContainer").EquipItem();
		Item("Barrel").EquipItem();
		Wield(3);
		Assert.True(Tool.storageHudContainer.activeSelf);
		Assert.False(Tool.textStorageDetected.gameObject.activeSelf);
		Hold("Fire", 0.5f);
		Assert.Equal(0, Item("GlassContainer").info.amount);

		MoveTo(Spot("Puddle"));
		Assert.Equal("Water", Tool.textStorageDetected.text);
		Hold("Fire", 1f);
		InventoryItem glass = Item("GlassContainer");
		Assert.InRange(glass.info.amount, 20, 30);
		Assert.Equal("Water", Tool.textStorageName.text);
		Assert.Equal(glass.info.amount.ToString(), Tool.textStorageAmount.text);
		Assert.Equal("100", Tool.textStorageCapacity.text);

		// Away from the puddle nothing more comes in.
		int filled = glass.info.amount;
		MoveTo(Spot("Puddle") + new Vector3(0f, 0f, 20f));
		Assert.False(Tool.textStorageDetected.gameObject.activeSelf);
		Hold("Fire", 0.5f);
		Assert.Equal(filled, glass.info.amount);

		Assert.Equal("Drink", glass.info.primaryUseAction);
		PlayerHealth.Me.currentThirst = PlayerHealth.Me.maxThirst - 10f;
		glass.PrimaryUse();
		Assert.Equal("Replenished 10 thirst", LastPopup());
		Assert.Equal(filled - 5, glass.info.amount);
		Assert.Equal("Glass Container w/Water", glass.nameText.text);
		Assert.Equal("Empty Out", glass.info.secondaryUseAction);
		glass.SecondaryUse();
		Assert.Equal("Emptied out Water contents", LastPopup());
		Assert.Equal("Glass Container", glass.nameText.text);
		Assert.Equal(0, glass.info.amount);

		// The barrel (from the supply crate) takes gas at the geyser, and no liquid at the puddle.
		Wield(4);
		Assert.Equal(PlayerTool.Type.BARREL, Tool.type);
		MoveTo(Spot("Puddle"));
		Hold("Fire", 0.5f);
		Assert.Equal(0, Item("Barrel").info.amount);
		MoveTo(Spot("Geyser"));
		Assert.Equal("Oxygen", Tool.textStorageDetected.text);
		Hold("Fire", 0.5f);
		Assert.InRange(Item("Barrel").info.amount, 10, 20);
		Assert.Equal("Oxygen", Item("Barrel").storageType);
		Assert.False(Item("Barrel").info.hasPrimaryUseAction);
	}

	[Fact]
	public void TheMapCyclesTheCompassOnFireAndShowsItsHintWhileInHand()
	{
		TestWorld.Reset();
		Play();
		// A new avatar carries the map in equip slot 2.
		Wield(2);
		Assert.Equal("Spawn Position <color=white>[LMB]</color>", PlayerGUI.Me.targetName.text);
		PlayerControl.HasLastDiedPosition = true;
		PlayerControl.LastDiedPosition = Player.Transform.position + new Vector3(0f, 0f, 50f);
		Hold("Fire", 0.1f);
		Assert.Equal("Dead Body <color=white>[LMB]</color>", PlayerGUI.Me.targetName.text);

		// Put away, the compass no longer shows the map's hint.
		Wield(0);
		Assert.Equal("Dead Body", PlayerGUI.Me.targetName.text);
	}
}
