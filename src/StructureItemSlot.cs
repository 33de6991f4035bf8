/*
 * A selectable slot that holds a StructureItem as a child and accepts dropped items, swapping with
 * the dropped item's old slot when it is already occupied.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class StructureItemSlot : Selectable, IDropHandler {
	public StructureItem item{
		get{
			// The held item is the first StructureItem child found, inactive ones included; the
			// setter stores nothing and only re-parents the value so the getter finds it.
			return transform.GetComponentInChildren<StructureItem>(true);
		}
		private set{
			value.structureSlot = this;
			value.ReturnToParent();
			value.transform.localRotation = Quaternion.identity;
		}
	}

	public void AssignItem(StructureItem newItem){
		item = newItem;

		Resize();
	}

	public void DestroyItem(){
		if(item != null)
			Destroy(item.gameObject);
	}

	public void OnDrop(PointerEventData eventData) {
		if(eventData.button != PointerEventData.InputButton.Left)
			return;
		
		if(StructureItem.DraggingItem == null)
			return;
		
		DropItemIntoSlot(StructureItem.DraggingItem);
	}
	
	public void DropItemIntoSlot(StructureItem newItem){
						
		if(item == null){
			item = newItem;
		}
		else{
			// The current item moves to the dropped item's old slot before the new one is taken,
			// while the getter still returns the old item.
			newItem.structureSlot.item = item;
			item = newItem;
		}

		Resize();
	}

	private void Resize(){
		if(item != null)
			item.transform.localScale = Vector3.one;
	}
}
