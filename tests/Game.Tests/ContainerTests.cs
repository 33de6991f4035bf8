using System.Linq;
using UnityEngine;
using Xunit;
using static InventoryWorld;

// A container in the level (an ObjectInventory): opening it shows its slots beside the
// backpack, items move in and out, Take All, its contents string, and the busy flag while another
// player has it open.
public class ContainerTests
{
	static InventoryItemSlot[] Shown { get { return Slots(ExternalInventoryManager.Me.slotContainer); } }

	[Fact]
	public void OpeningAContainerShowsItsSlotsAndItsContentsFollowWhatIsMovedInAndOut()
	{
		TestWorld.Reset();
		string log = LevelWorld.Log(() =>
		{
			Play();
			ObjectInventory crate = Crate();
			crate.SetInventory("0|Iron|10|1|;2|Apple|3|1|;");
			PlayerInventory.Me.AddInventory("Gold", 4);

			OpenMenu(crate.OpenInventory);
			Assert.True(PlayerGUI.Me.isInteractingWithExternalStorage);
			Assert.Equal("Supply Crate", ExternalInventoryManager.Me.objectName.text);
			Assert.Equal(6, Shown.Length);
			Assert.Equal("Iron 10, -, Apple 3", Show(Shown));
			Assert.True(crate.isBusy);

			Shown[0].item.BackpackItem();
			Item("Gold").StoreItem();
			StandIn.Run(0.1f);
			Assert.Equal("Gold 4, -, Apple 3", Show(Shown));
			Assert.Equal("-, Iron 10", Show(Backpack));
			CloseMenu();
		});
		ObjectInventory crate = Crate();
		Assert.False(PlayerGUI.Me.characterMenu.activeSelf);
		Assert.False(crate.isBusy);
		Assert.Equal("0|Gold|4|1|;2|Apple|3|1|;", crate.GetInventory());

		// Opened again, it shows what was left in it.
		OpenMenu(crate.OpenInventory);
		Assert.Equal("Gold 4, -, Apple 3", Show(Shown));
		Assert.DoesNotContain("Exception", log);
	}

	[Fact]
	public void TakeAllMovesEverythingThatFitsAndSaysWhenTheBackpackIsFull()
	{
		TestWorld.Reset();
		Play();
		ObjectInventory crate = Crate();
		crate.SetInventory("0|Iron|10|1|;1|Shovel|1|0.5|;3|Apple|3|1|;");
		OpenMenu(crate.OpenInventory);
		ExternalInventoryManager.Me.TakeAll();
		Assert.Equal("", Show(Shown));
		Assert.Equal("Iron 10, Shovel 1, Apple 3", Show(Backpack));
		Assert.Equal(0.5f, Item("Shovel").durability);
		CloseMenu();
		Assert.Equal("", crate.GetInventory());

		// With two backpack slots left, the third item stays in the crate.
		crate.SetInventory("0|Gold|2|1|;1|Lead|2|1|;2|Copper|2|1|;");
		for (int i = 0; i < 11; i++) PlayerInventory.Me.AddInventory("Map", 1);
		OpenMenu(crate.OpenInventory);
		ExternalInventoryManager.Me.TakeAll();
		Assert.Equal("No more room for remaining items", LastPopup());
		Assert.Equal("-, -, Copper 2", Show(Shown));
		Assert.EndsWith("Gold 2, Lead 2", Show(Backpack));
	}

	[Fact]
	public void AContainerInUseByAnotherPlayerCannotBeOpened()
	{
		TestWorld.Reset();
		Play();
		ObjectInventory crate = Crate();
		// Another player opening the crate tells its owner (this client) so. A local game's room is
		// offline, with no one else in it: the message is delivered as it comes from a client of an
		// online room.
		crate.SendBusy(true);
		crate.OpenInventory();
		StandIn.Run(1f);
		Assert.Equal("Cannot open while other player is using", LastPopup());
		Assert.False(PlayerGUI.Me.characterMenu.activeSelf);

		crate.SendBusy(false);
		OpenMenu(crate.OpenInventory);
		Assert.True(ExternalInventoryManager.Me.gameObject.activeInHierarchy);
	}
}
