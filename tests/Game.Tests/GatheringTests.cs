using System;
using Object = UnityEngine.Object;
using System.Linq;
using UnityEngine;
using Xunit;
using static InventoryWorld;

// The mineral deposits of the level's nature group: a hit breaks a fragment and the pieces
// above it collapse; the player gets the reward the universe's resource setting gives, and the
// pieces drop as pickups; the deposit grows back after its timer.
public class GatheringTests
{
	static NatureObject Deposit(string name)
	{
		return GameObject.Find(name).GetComponent<NatureObject>();
	}

	// A melee blow, as a swing that reaches the fragment deals it.
	static void Hit(NatureFragment fragment, int damage)
	{
		fragment.TakeDamage(new DamagePacket(false, fragment.gameObject, Player.Transform.gameObject, damage, fragment.transform.position, Vector3.back, Vector3.forward));
		StandIn.Run(0.2f);
	}

	static string States(NatureObject deposit)
	{
		return string.Join(" ", deposit.natureFragment.Select(f => f.gameObject.activeSelf ? f.hitPoints.ToString() : "x"));
	}

	[Fact]
	public void BreakingAFragmentCollapsesThePiecesAboveAndGivesTheirMinerals()
	{
		TestWorld.Reset();
		UniverseOptionsManager.ResourceModifier = 4;
		string log = LevelWorld.Log(() =>
		{
			Play();
			NatureObject iron = Deposit("IronDeposit");
			Assert.Equal("10 10 10", States(iron));

			Hit(iron.natureFragment[1], 4);
			Assert.Equal("10 6 10", States(iron));
			Assert.Equal(0, PlayerInventory.Me.GetInventoryItemCount("Iron"));

			Hit(iron.natureFragment[1], 6);
		});
		NatureObject deposit = Deposit("IronDeposit");
		Assert.Equal("10 x x", States(deposit));
		Assert.Equal(1f / 3f, deposit.overallHealthPercentage, 3);
		// The blow's reward goes to the backpack; each broken piece drops its minerals nearby.
		Assert.Equal(5, PlayerInventory.Me.GetInventoryItemCount("Iron"));
		Assert.Equal("Added +5 Iron to backpack", LastPopup());
		var drops = Object.FindObjectsOfType<InventoryPickup>().Where(p => p.info.type == "Iron").ToList();
		Assert.Equal(2, drops.Count);
		Assert.All(drops, p => Assert.Equal(5, p.info.amount));
		Assert.All(drops, p => Assert.InRange(Vector3.Distance(p.transform.position, deposit.transform.position), 0f, 15f));

		// A broken fragment takes no more hits.
		Assert.False(deposit.natureFragment[2].TakeDamage(new DamagePacket(false, null, null, 5, Vector3.zero, Vector3.up, Vector3.up)));
		Assert.DoesNotContain("Exception", log);
	}

	[Theory]
	[InlineData(0, 2)]
	[InlineData(4, 5)]
	public void TheRewardFollowsTheUniverseResourceSetting(int resourceModifier, int reward)
	{
		TestWorld.Reset();
		UniverseOptionsManager.ResourceModifier = resourceModifier;
		Play();
		Hit(Deposit("CopperDeposit").natureFragment[0], 10);
		Assert.Equal(reward, PlayerInventory.Me.GetInventoryItemCount("Copper"));
		Assert.Equal(reward, Object.FindObjectsOfType<InventoryPickup>().Single(p => p.info.type == "Copper").info.amount);
	}

	[Fact]
	public void ABrokenDepositGrowsBackAfterItsTimerScaledByTheUniverseRecharge()
	{
		TestWorld.Reset();
		UniverseOptionsManager.ResourceRecharge = 0;
		Play();
		NatureObject iron = Deposit("IronDeposit");
		Hit(iron.natureFragment[0], 10);
		Assert.Equal("x x x", States(iron));

		// Twenty-one minutes after the break: the default twenty would have passed, but the slow
		// recharge setting doubles it.
		iron.lastDestructionTime = DateTime.Now.AddMinutes(-21);
		StandIn.Run(11f);
		Assert.Equal("x x x", States(iron));

		iron.lastDestructionTime = DateTime.Now.AddMinutes(-41);
		StandIn.Run(11f);
		Assert.Equal("10 10 10", States(iron));
	}
}
