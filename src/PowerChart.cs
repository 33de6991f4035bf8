/*
 * Fills two rows of slots for a SolarPanel, one with nearby structures and one with currently
 * powered structures. It creates a StructureItem for an empty slot when needed and destroys the
 * items in slots past the end of each list. Lists longer than the slot arrays are cut off at the
 * slot count. On deactivation it gathers the structures in the active slots, in slot order, and
 * gives that list to the panel as its new powered set before hiding the chart.
 */
using System.Collections.Generic;
using UnityEngine;

public class PowerChart : MonoBehaviour
{
	public StructureItemSlot[] nearbySlots;
	public StructureItemSlot[] activeSlots;
	public StructureItem structureItemPrefab;
	public SolarPanel currentSolarPanel;
	
	public void PreparePowerChart( SolarPanel solarPanel )
	{
		currentSolarPanel = solarPanel;
		
		List<StructureObject> nearby = currentSolarPanel.GetNearbyStructures();
		print( "Found " + nearby.Count + " nearby structures" );
		
		for( int i=0; i<nearbySlots.Length; i++ )
		{
			if( i < nearby.Count )
			{
				if( nearbySlots[i].item == null )
				{
					StructureItem newItem = Instantiate( structureItemPrefab, Vector3.zero, Quaternion.identity ) as StructureItem;
					nearbySlots[i].AssignItem( newItem );
				}
				
				// An item already in the slot is reused, and only its info is refreshed.
				nearbySlots[i].item.SetInfo( nearby[i] );
			}
			else
			{
				nearbySlots[i].DestroyItem();
			}
		}
		
		for( int i=0; i<activeSlots.Length; i++ )
		{
			if( i < currentSolarPanel.poweredStructures.Count )
			{
				if( activeSlots[i].item == null )
				{
					StructureItem newItem = Instantiate( structureItemPrefab, Vector3.zero, Quaternion.identity ) as StructureItem;
					activeSlots[i].AssignItem( newItem );
				}
				
				activeSlots[i].item.SetInfo( currentSolarPanel.poweredStructures[i] );
			}
			else
			{
				activeSlots[i].DestroyItem();
			}
		}
	}

	public void OnActivatePowerChart()
	{
		gameObject.SetActive( true );
	}
	
	public void OnDeactivatePowerChart()
	{
		// Without a panel from PreparePowerChart, the method returns and the chart stays visible.
		if( currentSolarPanel == null )
			return;
		
		List<StructureObject> newPoweredStructures = new List<StructureObject>();
		for( int i=0; i<activeSlots.Length; i++ )
		{
			// Empty slots are skipped, so the new list holds no null entries.
			if( activeSlots[i].item != null )
				newPoweredStructures.Add( activeSlots[i].item.structureObject );
		}
		
		currentSolarPanel.ActivateNewPoweredList( newPoweredStructures );
		
		gameObject.SetActive( false );
	}
}
