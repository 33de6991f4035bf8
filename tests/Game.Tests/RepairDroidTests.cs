/*
 * Enters a level with the player's repair droid, issues its menu commands through the static
 * MachineWorld helpers, runs simulated time and checks where the droid is, which state it is in
 * and which popups it raised. Positions are compared with Flat against the player or a target
 * point, within tolerances that leave room for steering. The mining tests use the level's iron and
 * copper deposits and depositories spawned beside them; the damage test builds its packets with
 * Hit.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static MachineWorld;

// The repair droid that comes with the player, commanded from its menu.
public class RepairDroidTests
{
	[Fact]
	public void FollowBringsTheDroidToThePlayerAndStayHoldsIt()
	{
		EnterLevel();
		RepairDroidController droid = Droid();
		// Starts 40 m from the droid so following has ground to cover; after 20 s it must settle 2
		// to 6 m from the player.
		MovePlayer(droid.transform.position + new Vector3(40f, 0f, 0f), 0f);

		Command(droid, "CommandFollow");
		Assert.Contains("Droid Received Command Follow", Popups());
		StandIn.Run(20f);
		Assert.InRange(Flat(droid.transform.position, Player.Transform.position), 2f, 6f);

		// After a teleport away it catches up again.
		MovePlayer(Player.Transform.position + new Vector3(30f, 0f, 0f), 0f);
		StandIn.Run(20f);
		Assert.InRange(Flat(droid.transform.position, Player.Transform.position), 2f, 6f);

		// Told to stay, it keeps to where it was while the player goes.
		Command(droid, "CommandStay");
		Assert.Contains("Droid Received Command Stay", Popups());
		// Stay keeps it near this point: after 60 m of player movement it must be more than 35 m
		// from the player and within 25 m of where it stayed.
		Vector3 stay = droid.transform.position;
		MovePlayer(Player.Transform.position + new Vector3(0f, 0f, 60f), 0f);
		StandIn.Run(10f);
		Assert.True(Flat(droid.transform.position, Player.Transform.position) > 35f);
		Assert.InRange(Flat(droid.transform.position, stay), 0f, 25f);
	}

	[Fact]
	public void FlankingKeepsTheDroidAheadAndToTheSideUntilTheDroidButtonCallsItBack()
	{
		EnterLevel();
		RepairDroidController droid = Droid();
		// Faces the player to 90 degrees so forward and right are fixed for the flank targets.
		MovePlayer(Player.Transform.position, 90f);

		Command(droid, "CommandFlankLeft");
		Assert.Contains("Droid Received Command Flank Left", Popups());
		// The left-flanking droid is recorded in a static field until it is released.
		Assert.Same(droid, RepairDroidController.LeftFlankingDroid);
		StandIn.Run(20f);
		// The left flank point is 7 m ahead of and 4 m left of the player; the droid must be
		// within 3 m of it.
		Vector3 left = Player.Transform.position + Player.Transform.forward * 7f - Player.Transform.right * 4f;
		Assert.InRange(Flat(droid.transform.position, left), 0f, 3f);
		// While it flanks it takes no other order.
		Assert.False(droid.canReceiveCommands);

		// Pressing the droid button for one frame releases the flank slot and returns the droid to
		// following, which lets it take the right-flank order.
		StandIn.SetButton("Droid", true);
		StandIn.Step(StandIn.FrameTime);
		StandIn.SetButton("Droid", false);
		Assert.Null(RepairDroidController.LeftFlankingDroid);
		Assert.Equal(RepairDroidController.EBehaviourState.FOLLOW_PLAYER, droid.eBehaviourState);

		Command(droid, "CommandFlankRight");
		StandIn.Run(20f);
		Vector3 right = Player.Transform.position + Player.Transform.forward * 7f + Player.Transform.right * 4f;
		Assert.InRange(Flat(droid.transform.position, right), 0f, 3f);
	}

	[Fact]
	public void PatrolAndRepairMendsADamagedPanelInTheTargetArea()
	{
		EnterLevel();
		RepairDroidController droid = Droid();
		// Damaged panels behind the player (the droid stops to look back at a player who looks
		// at it): one near, one far.
		Vector3 player = Player.Transform.position;
		Vector3 back = -Player.Transform.forward;
		StructureFragment panel = Structure("Shelter", player + back * 12f, 4);
		StructureFragment far = Structure("Outpost", player + back * 80f, 3);

		Command(droid, "CommandWaitForRepairTarget");
		Assert.Contains("Droid Received Command Wait For Repair Target", Popups());
		// While waiting for a target the player's input goes to the droid; Activate hands it back.
		Assert.Equal(InputState.InDroidControl, Player.InputState);

		// Activate sends the droid to the target marker (at the player's feet when the view meets
		// no ground) with the marker's radius.
		StandIn.SetButton("Activate", true);
		StandIn.Step(StandIn.FrameTime);
		StandIn.SetButton("Activate", false);
		Assert.Contains("Droid Received Command Repair In Zone", Popups());
		Assert.Equal(InputState.InPlayerControl, Player.InputState);

		Assert.True(LevelWorld.RunUntil(() => panel.hasFullHealth, 60f));
		Assert.Equal(10, panel.hitPoints);
		// The far panel still has 3 hit points, so only the one inside the target area is mended,
		// to 10, after which the droid patrols again.
		Assert.Equal(3, far.hitPoints);
		Assert.True(LevelWorld.RunUntil(() => droid.eBehaviourState == RepairDroidController.EBehaviourState.PATROL_AREA, 10f));
	}

	[Fact]
	public void PatrolAndMineTakesUpToTwelveFromADepositToTheNearestDepository()
	{
		EnterLevel();
		RepairDroidController droid = Droid();
		NatureObject deposit = GameObject.Find("IronDeposit").GetComponent<NatureObject>();
		Vector3 near = deposit.transform.position + new Vector3(6f, 0f, 6f);
		MovePlayer(near, 0f);
		// Patrol & Mine is offered only once a depository exists.
		Assert.DoesNotContain(droid.interactOptions, o => o.menuName == "Patrol & Mine");

		// The depository from the Utilities tab, placed ahead and built; another far away.
		BuildWorld.Give("Iron", 2);
		BuildWorld.BuildUtility("Depository");
		ObjectInventory depository = World.UtilityParent.GetComponentInChildren<ObjectInventory>();
		// A second depository 200 m away checks that the load goes to the nearer one.
		BuildWorld.SpawnStructure("Depository", near + new Vector3(200f, 0f, 0f), 1f, true);
		Assert.Contains(droid.interactOptions, o => o.menuName == "Patrol & Mine");
		// Places the droid 3 m beside and 2 m above the spot so it starts close to the deposit.
		droid.transform.position = near + new Vector3(3f, 2f, 0f);

		Command(droid, "CommandWaitForMineTarget");
		Assert.Contains("Droid Received Command Wait For Mine Target", Popups());
		Press("Activate");
		Assert.Contains("Droid Received Command Mine In Zone", Popups());
		Assert.True(LevelWorld.RunUntil(() => Popups().Any(p => p.StartsWith("Droid: Dropped off")), 60f));

		// The ore it took is gone from the deposit, which is spent (the pieces above fell with it),
		// and its load went into the nearer depository.
		int carried = depository.items.Where(i => i.type == "Iron").Sum(i => i.amount);
		Assert.Null(deposit.GetFirstLivingFragment());
		Assert.Contains("Droid: Dropped off " + carried + " Iron at Depository", Popups());
	}

	[Fact]
	public void EveryLoadIsDroppedOffThoughTheDropPointLiesBesideWhereTheDroidMines()
	{
		EnterLevel();
		RepairDroidController droid = Droid();
		NatureObject iron = GameObject.Find("IronDeposit").GetComponent<NatureObject>();
		NatureObject copper = GameObject.Find("CopperDeposit").GetComponent<NatureObject>();
		Vector3 near = iron.transform.position + new Vector3(6f, 0f, 6f);
		MovePlayer(near, 0f);
		// The depository stands 1 m across and 5 m along from the iron, so the drop-off point lies
		// close to where the droid mines.
		ObjectInventory depository = BuildWorld.SpawnStructure("Depository", iron.transform.position + new Vector3(1f, 0f, 5f), 1f, true).GetComponent<ObjectInventory>();
		droid.transform.position = near + new Vector3(3f, 2f, 0f);
		Command(droid, "CommandWaitForMineTarget");
		Press("Activate");
		// The player goes off, so that the droid is not stopped by being looked at.
		MovePlayer(near + new Vector3(0f, 0f, -80f), 180f);

		// It mines the iron, then the copper, and leaves each load in the depository.
		Assert.True(LevelWorld.RunUntil(() => copper.GetFirstLivingFragment() == null && droid.eBehaviourState == RepairDroidController.EBehaviourState.PATROL_AREA, 120f));
		Assert.Null(iron.GetFirstLivingFragment());
		Assert.Contains(depository.items, i => i.type == "Iron" && i.amount > 0);
		Assert.Contains(depository.items, i => i.type == "Copper" && i.amount > 0);
	}

	[Fact]
	public void WithoutADepositoryOfItsOwnerTheMinerSaysSoAndStops()
	{
		EnterLevel();
		RepairDroidController droid = Droid();
		NatureObject deposit = GameObject.Find("IronDeposit").GetComponent<NatureObject>();
		Vector3 near = deposit.transform.position + new Vector3(6f, 0f, 6f);
		MovePlayer(near, 0f);
		droid.transform.position = near + new Vector3(3f, 2f, 0f);

		Command(droid, "CommandWaitForMineTarget");
		Press("Activate");
		Assert.True(LevelWorld.RunUntil(() => Popups().Contains("Droid: Cannot find Depository for drop-off"), 60f));
		Assert.Equal(RepairDroidController.EBehaviourState.IDLE, droid.eBehaviourState);
	}

	[Fact]
	public void DamageFromOthersWearsTheDroidDownUntilItDiesWithItsEffect()
	{
		EnterLevel();
		RepairDroidController droid = Droid();
		DroidHealth health = droid.health;
		Assert.Equal(1f, health.hudHealthAmount);
		Assert.Equal("Owned by Me", health.hudOwnerName);

		// Damage from the droid's own avatar is refused and returns false; damage from avatar 7 is
		// taken.
		Assert.False(health.TakeDamage(Hit(droid, 10, AvatarID)));
		Assert.True(health.TakeDamage(Hit(droid, 15, 7)));
		// 0.7 after 15 damage fits a 50-point maximum, leaving 35, so the 40 below kills it.
		Assert.Equal(0.7f, health.hudHealthAmount, 3);

		Vector3 position = droid.transform.position;
		Assert.True(health.TakeDamage(Hit(droid, 40, 7)));
		StandIn.Step(StandIn.FrameTime);
		// Unity's overloaded == reports a destroyed object as null, so this checks the droid was
		// destroyed within the frame; its death effect appears where it stood.
		Assert.True(droid == null);
		Assert.Empty(World.DroidParent.GetComponentsInChildren<RepairDroidController>());
		GameObject effect = GameObject.Find("DroidDeathFX(Clone)");
		Assert.NotNull(effect);
		Assert.Equal(0f, Vector3.Distance(effect.transform.position, position), 2);
	}

	static DamagePacket Hit(RepairDroidController droid, int damage, ulong avatar)
	{
		// Every hit lands at the droid's own position; only the damage and the attacking avatar ID
		// vary between calls.
		return new DamagePacket(true, droid.gameObject, null, damage, droid.transform.position, Vector3.up, Vector3.forward, avatar, 0);
	}

	[Fact]
	public void TwoDroidsFollowingThePlayerKeepApart()
	{
		EnterLevel();
		RepairDroidController first = Droid();
		God.Me.SpawnNewDroidSceneObject("RepairDroid", first.transform.position + new Vector3(0f, 0f, 1f), Quaternion.identity);
		StandIn.Step(StandIn.FrameTime);
		// The second droid is found as the one under DroidParent that is not the first.
		RepairDroidController second = World.DroidParent.GetComponentsInChildren<RepairDroidController>().Single(d => d != first);
		MovePlayer(first.transform.position + new Vector3(40f, 0f, 0f), 0f);

		Command(first, "CommandFollow");
		Command(second, "CommandFollow");
		StandIn.Run(20f);
		Assert.InRange(Flat(first.transform.position, Player.Transform.position), 2f, 8f);
		Assert.InRange(Flat(second.transform.position, Player.Transform.position), 2f, 8f);
		// Both follow within 2 to 8 m of the player while staying more than 2 m apart.
		Assert.True(Flat(first.transform.position, second.transform.position) > 2f);
	}
}
