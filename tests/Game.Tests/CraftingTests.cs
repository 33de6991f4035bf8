/*
 * Drives the crafting table through its open menu. Each test resets the world, starts play and
 * stocks the backpack with AddInventory, then opens the table's inventory and activates recipe
 * hints found by their shown name. Results are read back as slot text through Show, as the last
 * popup and as the table's inventory string, so the assertions depend on the recipes' order and
 * exact wording.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static InventoryWorld;

// At the crafting table the player's recipes list what they make; a recipe whose materials
// the player carries makes the item into the table's slots and takes the cost, one without them
// is refused and takes nothing.
public class CraftingTests
{
	static CraftingTable Table()
	{
		return Object.FindObjectOfType<CraftingTable>();
	}

	static UIBuildHint Recipe(string name)
	{
		// Single throws when no hint or more than one hint carries that name, so a renamed or
		// duplicated recipe fails here.
		return PlayerInventory.Me.externalCraftingContainer.craftOptionsContainer.GetComponentsInChildren<UIBuildHint>().Single(h => h.textName.text == name);
	}

	static InventoryItemSlot[] TableSlots { get { return Slots(PlayerInventory.Me.externalCraftingContainer.slotContainer); } }

	[Fact]
	public void ARecipeWithItsMaterialsMakesTheItemAtTheTableAndTakesTheCost()
	{
		TestWorld.Reset();
		// The body runs inside LevelWorld.Log so the captured log can be searched for exceptions
		// once the body finishes.
		string log = LevelWorld.Log(() =>
		{
			Play();
			PlayerInventory.Me.AddInventory("Iron", 6);
			OpenMenu(Table().OpenInventory);
			Assert.Equal("Crafting Table", PlayerInventory.Me.externalCraftingContainer.objectName.text);
			Assert.Equal(new[] { "Shovel", "Glass Container", "Apple" }, PlayerInventory.Me.externalCraftingContainer.craftOptionsContainer.GetComponentsInChildren<UIBuildHint>().Select(h => h.textName.text));
			// The Apple recipe shows its yield; making one later fills a slot with "Apple 2".
			Assert.Equal("x2", Recipe("Apple").textCount.text);

			Recipe("Shovel").ActivateBuildObject();
			Assert.Equal("Shovel 1", Show(TableSlots));
			// The 6 Iron added minus the shovel's cost of 4 leaves the backpack's "Iron 2".
			Assert.Equal("-4 Iron", LastPopup());
			Assert.Equal("Iron 2", Show(Backpack));

			// Moving the made shovel into the backpack empties the table, which the inventory
			// check after the menu closes relies on.
			TableSlots[0].item.BackpackItem();
			Assert.Equal("Iron 2, Shovel 1", Show(Backpack));
			CloseMenu();
		});
		Assert.Equal("", Table().GetInventory());
		Assert.DoesNotContain("Exception", log);
	}

	[Fact]
	public void WithoutTheMaterialsARecipeIsRefusedAndNothingIsTaken()
	{
		TestWorld.Reset();
		Play();
		PlayerInventory.Me.AddInventory("Iron", 3);
		PlayerInventory.Me.AddInventory("Sand", 5);
		OpenMenu(Table().OpenInventory);
		// 3 Iron is below the shovel's 4, so no slot is filled and the backpack is left as it was.
		Recipe("Shovel").ActivateBuildObject();
		Assert.Equal("Not enough minerals", LastPopup());
		Assert.Equal("", Show(TableSlots));
		Assert.Equal("Iron 3, Sand 5", Show(Backpack));

		// Water counts where it is carried, in a container.
		Recipe("Apple").ActivateBuildObject();
		Assert.Equal("Not enough minerals", LastPopup());
		// The container is added with an amount of 0 and filled with Water on the next line, which
		// is what lets the Apple recipe through.
		PlayerInventory.Me.AddInventory("GlassContainer", 0);
		Item("GlassContainer").AddStorage("Water", 12);
		Recipe("Apple").ActivateBuildObject();
		Recipe("Glass Container").ActivateBuildObject();
		Assert.Equal("Apple 2, Glass Container 0", Show(TableSlots));
		Assert.Equal("Iron 3, -, Glass Container 2", Show(Backpack));
		// The carried container still holds Water after the Apple's cost is taken from it.
		Assert.Equal("Water", Item("GlassContainer").storageType);
		CloseMenu();
		// After CloseMenu the table keeps both made items, listed in slot order in its inventory
		// string.
		Assert.Equal("0|Apple|2|1|;1|GlassContainer|0|1|;", Table().GetInventory());
	}
}
