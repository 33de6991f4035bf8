/*
 * Opening it passes this table, with its craft options, to the player inventory for crafting.
 */
using UnityEngine;

public class CraftingTable : InventoryNetworkManager
{
    [Header("Crafting")]
    public PlayerCraft.CraftOption[] craftOptions;   

    protected override void OnActivateOpenInventory()
    {
        PlayerInventory.Me.ActivateExternalCraftingTable(this, false);
   }
}
