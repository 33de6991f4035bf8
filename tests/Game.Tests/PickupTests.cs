using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static InventoryWorld;

// Items in the world: dropped from the backpack, picked up, tossed, expiring, saved when
// persistent, scattered at the crash site; the gem that vanishes at a touch.
public class PickupTests
{
	static List<InventoryPickup> Pickups(string type)
	{
		return Object.FindObjectsOfType<InventoryPickup>().Where(p => p.info.type == type).ToList();
	}

	static float Flat(Vector3 a, Vector3 b) { return Vector3.Distance(new Vector3(a.x, 0f, a.z), new Vector3(b.x, 0f, b.z)); }

	[Fact]
	public void ADroppedItemLandsAheadOfThePlayerAndIsPickedUpAgain()
	{
		TestWorld.Reset();
		string log = LevelWorld.Log(() =>
		{
			Play();
			PlayerInventory.Me.AddInventory("Iron", 5);
			Item("Iron").Discard();
			Assert.Equal("Dropped 5 Iron", LastPopup());
			Assert.Equal("", Show(Backpack));
			StandIn.Run(3f);
		});
		InventoryPickup iron = Pickups("Iron").Single();
		Assert.Equal(5, iron.info.amount);
		Assert.InRange(Flat(iron.transform.position, Player.Transform.position), 2f, 8f);
		Assert.InRange(iron.transform.position.y, 0.15f, 0.4f);
		Assert.InRange(iron.rigidbody.velocity.magnitude, 0f, 0.05f);

		// Looked at, it shows what it is.
		PickupCanvas label = iron.GetComponentInChildren<PickupCanvas>(true);
		Assert.False(label.gameObject.activeSelf);
		iron.OnActivateInteraction();
		Assert.True(label.gameObject.activeSelf);
		Assert.Equal("Iron", label.title.text);
		Assert.Contains("Amount: </color><color=white>5/20", label.description.text);
		iron.OnDeactivateInteraction();
		Assert.False(label.gameObject.activeSelf);

		// With no room it stays where it lies.
		for (int i = 0; i < 16; i++) PlayerInventory.Me.AddInventory("Map", 1);
		iron.PickUp();
		StandIn.Step(StandIn.FrameTime);
		Assert.Equal("No room for Iron", LastPopup());
		Assert.True(iron != null);

		Item("Map").Discard();
		iron.PickUp();
		StandIn.Step(StandIn.FrameTime);
		Assert.True(iron == null);
		Assert.Equal("Added +5 Iron to backpack", LastPopup());
		Assert.Equal(5, PlayerInventory.Me.GetInventoryItemCount("Iron"));
		Assert.DoesNotContain("Exception", log);
	}

	[Fact]
	public void TossedItemsFlyUpAndLandAndOnlyTheNonPersistentOnesExpireAfterTwentyMinutes()
	{
		TestWorld.Reset();
		Play(Returning());
		Vector3 spot = Player.Transform.position + new Vector3(0f, 0f, 5f);
		PlayerInventory.Me.SpawnPickups(spot, new[] { new ItemPair("Apple", 2), new ItemPair("InflatableDomeKit", 1) });
		InventoryPickup apple = Pickups("Apple").Single(), kit = Pickups("InflatableDomeKit").Single();
		float start = apple.transform.position.y, highest = start;
		Assert.True(LevelWorld.RunUntil(() =>
		{
			highest = Mathf.Max(highest, apple.transform.position.y);
			return apple.rigidbody.velocity.magnitude < 0.05f && apple.transform.position.y < 0.4f;
		}, 10f));
		Assert.True(highest > start + 0.5f);
		Assert.Equal(2, apple.info.amount);

		// The kit is persistent: it is kept in the planet's saved items until someone takes it.
		string saved;
		Assert.True(LocalSaveLoadUtility.LoadItems(out saved));
		Assert.StartsWith("InflatableDomeKit:", saved);
		Assert.DoesNotContain("Apple", saved);

		// Twenty minutes of game time, in one-second frames.
		Time.fixedDeltaTime = 1f;
		for (int i = 0; i < 19 * 60; i++) StandIn.Step(1f);
		Assert.True(apple != null);
		for (int i = 0; i < 65; i++) StandIn.Step(1f);
		Assert.True(apple == null);
		Assert.True(kit != null);

		// Left standing that long, the player has died of thirst: the one respawned takes the kit.
		Narator.Me.RespawnPlayer();
		StandIn.Run(2f);
		kit.PickUp();
		StandIn.Step(1f);
		Assert.True(kit == null);
		LocalSaveLoadUtility.LoadItems(out saved);
		Assert.Equal("", saved);
		Assert.Equal(1, PlayerInventory.Me.GetInventoryItemCount("InflatableDomeKit"));
	}

	[Fact]
	public void TheCrashSiteScattersItsItemsAroundTheLandingOnFirstPlayOnly()
	{
		TestWorld.Reset();
		Play();
		StandIn.Run(5f);
		List<InventoryPickup> items = World.PickupParent.GetComponentsInChildren<InventoryPickup>().ToList();
		Assert.Equal(new[] { "Apple", "Apple", "Chisel", "InflatableDomeKit", "Pistol" }, items.Select(p => p.info.type).OrderBy(t => t));
		Transform[] markers = World.CurrentWorld.playerUNESpawnPoint.Concat(World.CurrentWorld.playerOutlanderSpawnPoint).ToArray();
		foreach (InventoryPickup item in items)
		{
			Assert.Contains(markers, m => Flat(m.position, item.transform.position) < 40f);
			Assert.InRange(item.transform.position.y, 0.15f, 0.4f);
		}

		// A returning avatar lands where it stood: nothing is scattered.
		TestWorld.Reset();
		Play(Returning());
		Assert.Empty(Pickups("Apple"));
	}

	[Fact]
	public void AGemVanishesWhenThePlayerWalksIntoIt()
	{
		TestWorld.Reset();
		Play();
		GameObject gem = Object.FindObjectOfType<GemPickUp>().gameObject;
		MoveTo(gem.transform.position + new Vector3(0f, 0f, 5f));
		Assert.True(gem != null);
		MoveTo(gem.transform.position - new Vector3(0f, 0.5f, 0f));
		Assert.True(gem == null);
	}
}
