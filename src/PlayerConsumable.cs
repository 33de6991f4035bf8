/*
 * Weapon slot for consumable items. Firing uses the equipped inventory item, and hold and reload
 * do nothing.
 */
using UnityEngine;

public class PlayerConsumable : PlayerWeapon {
	public override bool isZoomable
	{
		get { return true; }
	}

	public override void OnFireWeaponStart () 
	{
		PlayerInventory.Me.UseEquippedItem ();
	}

	public override void OnFireWeaponHold () { }
	public override void OnReloadWeapon () { }
	
	public Transform handSocket;

	/// <summary>
	/// Loads a model by item type from Resources, puts it on the Weapon layer and attaches it to
	/// handSocket with a zero local pose. If no prefab is found for the type, nothing is spawned.
	/// </summary>
	protected override void OnActivateWeapon () 
	{
		var item = PlayerInventory.Me.GetEquippedItem();

		var weaponGO = Resources.Load<GameObject> ("Weapons/CONSUMABLE/" + item.info.type);

		if (weaponGO != null) {
			var newGO = Instantiate (weaponGO, transform.position, transform.rotation) as GameObject;

			newGO.transform.SetLayerRecursively (LayerMask.NameToLayer ("Weapon"));

			newGO.transform.parent = handSocket;
			newGO.transform.localPosition = Vector3.zero;
			newGO.transform.localRotation = Quaternion.identity;
		}
	}
}
