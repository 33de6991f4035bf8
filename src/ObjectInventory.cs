/*
 * External inventory the player can open, filled by stacking. Adding a type first tops up partly
 * filled slots of that type, then takes empty slots, each capped at the item's maxCount, until the
 * amount is placed or no slot is left. The list overload returns how much of each type actually
 * went in, then calls UpdateInventoryString. Interacting with it also completes the survival kit
 * or ammo box mission while a mission is active.
 */
using System.Collections.Generic;
using UnityEngine;
using ExitGames.Client.Photon;
using OsirisNewDawn.Core;

public class ObjectInventory : InventoryNetworkManager, IInteractable {
	
	static Dictionary<string,int> itemCounts;

	protected override void OnActivateOpenInventory() {
		PlayerInventory.Me.ActivateExternalInventory(this, false);
	}
	
	private int GetAvailableInventorySlot( string type, int maxCapacityPerSlot ) {
		//first check all slots of same type because they have not hit the limit
		for( int i = 0; i < items.Length; ++i ) {
			if( items[i].type == type && items[i].amount < maxCapacityPerSlot ) {
				return i;
			}
		}
		//now check for empty slots
		for( int i = 0; i < items.Length; ++i ) {
			if( items[i].isEmpty ) {
				return i;
			}
		}
		//full, return negative
		return -1;
	}
	
	private int AddItemsToSlot( string type, int amount, int slot, int maxCapacityPerSlot ) {
		//sanity
		if( slot < 0 || slot >= capacity ) return amount;
		
		// The leftover that does not fit: a slot holding 7 with a limit of 10, given 5 more,
		// leaves 2. A slot holding another type returns the whole amount.
		int amountLeft = Mathf.Max( ( items[slot].amount + amount) - maxCapacityPerSlot, 0 );
		
		if( items[slot].isEmpty ) {
			items[slot].type = type;
			items[slot].amount = Mathf.Min( amount, maxCapacityPerSlot );
		} else if ( items[slot].type == type ) {
			items[slot].amount = Mathf.Min( items[slot].amount + amount, maxCapacityPerSlot );
		} else {
			return amount;
		}
		return amountLeft;
	}
	
	private int AddInventory( string type, int nItemAmount ) {
		if( nItemAmount <= 0 ) return 0;
		// Returns how many were placed. For example, 25 items with maxCount 10 and three empty
		// slots fill 10, 10 and 5 and return 25; with one empty slot the result is 10.
		int startAmount = nItemAmount;
		ItemInfo info = Item.Get( type );
		int slot = GetAvailableInventorySlot( type, info.maxCount );
		while( slot != -1 ) {
			nItemAmount = AddItemsToSlot( type, nItemAmount, slot, info.maxCount );
			if( nItemAmount <= 0 ) {
				break;
			}
			slot = GetAvailableInventorySlot( type, info.maxCount );
		}
		return startAmount - nItemAmount;
	}
	
	public Dictionary<string, int> AddInventory( List<ItemPair> newInventory ) {
		Dictionary<string, int> addedIntoInventory = new Dictionary<string, int>();
		int amount = 0;
		foreach( ItemPair pair in newInventory ) {
			amount = AddInventory(pair.type, pair.amount);
			// A type that adds nothing is left out, unless an earlier pair of the same type
			// already added some.
			if(addedIntoInventory.ContainsKey(pair.type)) {
				addedIntoInventory[pair.type] += amount;
			} else if( amount > 0 ){
				addedIntoInventory[pair.type] = amount;
			}
		}
		UpdateInventoryString(true);
		return addedIntoInventory;
	}
	
	public override void OnActivateInteraction() {
		base.OnActivateInteraction();
        if (MissionSystem.Me != null && MissionSystem.Me.isActive)
        {
            switch (objectName)
            {
                case "Survival Kit":
                    MissionSystem.Me.OnCompleteMission("FindSurvivalKit");
                    break;
                case "Ammo Box":
                    MissionSystem.Me.OnCompleteMission("FindAmmoBox");
                    break;
            }
        }
    }
}
