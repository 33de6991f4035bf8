using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

// Helpers for the inventory, container, pickup, crafting, tool and gathering jobs: a local game
// with the player spawned, the slots and popups the player sees, and the held buttons.
public static class InventoryWorld
{
	// A new local game: the menu's launch, the level, the player standing at the crash site.
	public static void Play(AvatarSettings avatar = null)
	{
		LevelWorld.LaunchLocal(avatar ?? new AvatarSettings(0, "Ana"));
		Assert.True(LevelWorld.RunUntil(() => Player.Transform != null && PlayerGUI.Me != null, 30f));
		StandIn.Run(2f);
	}

	// An avatar that has played the planet before: it comes back where it stood (a few metres from
	// the crash site's markers), and the crash site scatters nothing.
	public static AvatarSettings Returning()
	{
		var avatar = new AvatarSettings(0, "Ana");
		avatar.SetLastPlayedLocation(LevelWorld.Universe + "_Proteus2", new Vector3(-1590f, 0f, 2910f), Quaternion.identity, true);
		return avatar;
	}

	public static InventoryItemSlot[] Backpack { get { return Slots(PlayerInventory.Me.backpack); } }

	public static InventoryItemSlot[] Equip { get { return Slots(PlayerInventory.Me.quickSelect); } }

	public static InventoryItemSlot[] Slots(GameObject container)
	{
		return container.GetComponentsInChildren<InventoryItemSlot>();
	}

	// The slots' contents as the player reads them: "Iron 20, Iron 5, -, Shovel 1" (empty slots as
	// "-", trailing empty ones left out).
	public static string Show(InventoryItemSlot[] slots)
	{
		var shown = slots.Select(s => s.item == null ? "-" : s.item.nameText.text + " " + s.item.info.amount).ToList();
		while (shown.Count > 0 && shown[shown.Count - 1] == "-") shown.RemoveAt(shown.Count - 1);
		return string.Join(", ", shown);
	}

	public static InventoryItem Item(string type)
	{
		return Backpack.Concat(Equip).Select(s => s.item).First(i => i != null && i.info.type == type);
	}

	public static ObjectInventory Crate()
	{
		return Object.FindObjectsOfType<ObjectInventory>().Single(c => c.objectName == "Supply Crate");
	}

	// Opens the supply crate beside the crash site, takes all it holds into the backpack, closes it.
	public static void TakeAllFromCrate()
	{
		OpenMenu(Crate().OpenInventory);
		ExternalInventoryManager.Me.TakeAll();
		CloseMenu();
	}

	// A drag with the left button from the item's slot onto another slot.
	public static void Drag(InventoryItem item, InventoryItemSlot onto)
	{
		var drag = new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left, dragging = true };
		item.OnBeginDrag(drag);
		onto.OnDrop(drag);
		item.OnEndDrag(drag);
	}

	// The popup messages on the HUD, oldest first.
	public static List<string> Popups()
	{
		return PlayerGUI.Me.popupContainer.GetComponentsInChildren<PopupMessage>().Select(p => p.text.text).ToList();
	}

	public static string LastPopup()
	{
		List<string> popups = Popups();
		return popups.Count > 0 ? popups[popups.Count - 1] : null;
	}

	// Holds a button of the input map for that long, then lets it go.
	public static void Hold(string button, float seconds)
	{
		StandIn.SetButton(button, true);
		StandIn.Run(seconds);
		StandIn.SetButton(button, false);
		StandIn.Step(StandIn.FrameTime);
	}

	// Presses a number key to take that equip slot in hand, and waits until it is raised.
	public static void Wield(int slot)
	{
		StandIn.SetKey(KeyCode.Alpha0 + slot, true);
		StandIn.Step(StandIn.FrameTime);
		StandIn.Step(StandIn.FrameTime);
		StandIn.SetKey(KeyCode.Alpha0 + slot, false);
		StandIn.Run(1f);
	}

	// Opens the character menu through the given action and waits until it shows.
	public static void OpenMenu(System.Action open)
	{
		open();
		Assert.True(LevelWorld.RunUntil(() => PlayerGUI.Me.characterMenu.activeSelf, 3f));
	}

	public static void CloseMenu()
	{
		PlayerGUI.Me.ResumeGame();
		StandIn.Run(1f);
	}

	public static void MoveTo(Vector3 position)
	{
		Player.Transform.position = position;
		StandIn.Run(0.5f);
	}
}
