/*
 * Exercises creature damage from shot to death. Each test resets, launches through CreatureWorld,
 * spawns a crab near the player and hits its AttackableSegments with CreatureWorld.Shoot, which
 * calls TakeDamage and then steps one frame. Segment damage flows into CreatureHealth's segments
 * and the HUD health. Outcomes are read from the brain's behaviour state, isDead, the ragdoll's
 * HUD and interact options, and the scene after time is run forward. Universe alien settings
 * change only creatures spawned after they are set.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Shots at a creature's segments go through its RPC to the segment and the creature's
// health; a leg drops at 0 and two lost legs kill it; a kill gives XP and leaves a corpse to raid
// that sinks and is removed; the universe's alien settings scale health and bite.
public class CreatureCombatTests
{
	[Fact]
	public void ShotLegsDropAtZeroAndTheSecondLostLegKills()
	{
		TestWorld.Reset();
		CreatureWorld.Launch();
		// The crab is spawned 40 units ahead on z with no prey, so it starts IDLE.
		LandCreatureBrain crab = CreatureWorld.Spawn(Player.Transform.position + new Vector3(0f, 0f, 40f), null);
		var health = crab.GetComponent<CreatureHealth>();
		AttackableSegment frontLeft = CreatureWorld.Segment(crab, "Leg_FL");
		AttackableSegment frontRight = CreatureWorld.Segment(crab, "Leg_FR");
		// The CreatureSegment at the attackable segment's segmentID is the health record that
		// shots change.
		CreatureSegment leg = health.segments[frontLeft.segmentID];
		Assert.Equal(LandCreatureBrain.EBehaviourState.IDLE, crab.eBehaviourState);
		Assert.Equal("Crab", frontLeft.hudName);
		Assert.Equal("Level 01", frontLeft.hudSubtitle);

		Assert.True(CreatureWorld.Shoot(frontLeft, 10));
		// 10 damage leaves 15, so this leg starts at 25.
		Assert.Equal(15, leg.m_currentHealth);
		// The HUD shows the whole creature: 200 minus the 10 dealt, giving 190 / 200 = 0.95.
		Assert.Equal(190f / 200f, frontLeft.hudHealthAmount, 3);
		// The shot turns it on the shooter.
		Assert.Equal(LandCreatureBrain.EBehaviourState.ENGAGE, crab.eBehaviourState);
		Assert.Same(Player.GameObject, crab.prey);

		// 20 damage is more than the leg's remaining 15; its health stops at 0, and the leg drops
		// without killing.
		CreatureWorld.Shoot(frontLeft, 20);
		Assert.Equal(0, leg.m_currentHealth);
		Assert.False(frontLeft.isActive);
		Assert.False(leg.leg.isActive);
		Assert.False(health.isDead);

		// The back-right leg is the second lost leg, and losing it kills the crab.
		CreatureWorld.Shoot(CreatureWorld.Segment(crab, "Leg_BR"), 25);
		Assert.True(health.isDead);
		Assert.Equal("Dead Crab", crab.GetComponent<CreatureRagdoll>().hudName);
		Assert.False(crab.enabled);
		// The dead body's parts take no more shots.
		Assert.True(frontRight == null);
	}

	[Fact]
	public void AKillGivesXPAndLeavesACorpseToRaidThatSinksAway()
	{
		TestWorld.Reset();
		CreatureWorld.Launch();
		// The XP is read before the kill so the +1 can be checked against it; it is a uint.
		uint xp = UserStats.PlayerAvatar.profile.xp;
		LandCreatureBrain crab = CreatureWorld.Spawn(Player.Transform.position + new Vector3(0f, 0f, 40f), null);
		var corpse = crab.GetComponent<CreatureRagdoll>();

		// 100 damage on the Body kills in one shot.
		CreatureWorld.Shoot(CreatureWorld.Segment(crab, "Body"), 100);
		Assert.True(crab.GetComponent<CreatureHealth>().isDead);
		Assert.Equal("+1 XP", PlayerXP.Me.GetComponent<Text>().text);
		Assert.Equal(xp + 1, UserStats.PlayerAvatar.profile.xp);

		MenuOption raid = Assert.Single(corpse.interactableComponent.interactOptions);
		Assert.Equal("Raid Dead Creature", raid.menuName);
		corpse.messageObject.SendMessage(raid.msgName);
		// One frame lets the raid's loot reach the inventory.
		StandIn.Step(StandIn.FrameTime);
		Assert.True(PlayerInventory.Me.GetInventoryItemCount("Gold") > 0);
		Assert.False(corpse.hudIsValid);

		float y = crab.transform.position.y;
		// 16 seconds lets the corpse sink more than a unit. RunUntil then waits up to 16 more for
		// it to be destroyed, which Unity's == null reports.
		StandIn.Run(16f);
		Assert.True(crab.transform.position.y < y - 1f);
		Assert.True(LevelWorld.RunUntil(() => crab == null, 16f));
	}

	[Fact]
	public void AnUnraidedCorpseSinksAfterItsLifetime()
	{
		TestWorld.Reset();
		CreatureWorld.Launch();
		LandCreatureBrain crab = CreatureWorld.Spawn(Player.Transform.position + new Vector3(0f, 0f, 40f), null);
		var corpse = crab.GetComponent<CreatureRagdoll>();
		CreatureWorld.Shoot(CreatureWorld.Segment(crab, "Body"), 100);
		// The 5-second wait lets the body settle before its height is taken.
		StandIn.Run(5f);
		float y = crab.transform.position.y;

		StandIn.Run(corpse.properties.ragdollLifetimeInSeconds);
		Assert.False(corpse.hudIsValid);
		Assert.True(crab.transform.position.y < y - 1f);
		Assert.True(LevelWorld.RunUntil(() => crab == null, 16f));
	}

	[Fact]
	public void TheUniverseAlienSettingsScaleHealthAndBite()
	{
		TestWorld.Reset();
		CreatureWorld.Launch();
		Vector3 at = Player.Transform.position + new Vector3(0f, 0f, 40f);
		CreatureHealth normal = CreatureWorld.Spawn(at, null, 2).GetComponent<CreatureHealth>();
		// These are set after the normal crab spawns, so only the second crab is scaled.
		UniverseOptionsManager.AlienHealth = 4;
		UniverseOptionsManager.AlienAttack = 0;
		CreatureHealth strong = CreatureWorld.Spawn(at + new Vector3(20f, 0f, 0f), null, 2).GetComponent<CreatureHealth>();

		// An alpha (level 2) has twice the health and bite of a level 1 crab.
		Assert.Equal("Alpha Crab", CreatureWorld.Segment(normal, "Body").hudName);
		// A level-2 crab's Body has 200 max health and a bite of 2; the scaled crab's values are
		// those times the multipliers, rounded.
		Assert.Equal(200, normal.segments[0].maxHealth);
		Assert.Equal(2, normal.brain.attackDamage);
		Assert.Equal(Mathf.RoundToInt(200 * UniverseOptionsManager.AlienHealthMultiplier), strong.segments[0].maxHealth);
		Assert.Equal(Mathf.RoundToInt(2 * UniverseOptionsManager.AlienAttackMultiplier), strong.brain.attackDamage);
		Assert.True(strong.segments[0].maxHealth > 200);
		Assert.True(strong.brain.attackDamage < 2);
	}

	[Fact]
	public void ACrabsFeetFollowItsLegsAndSoundOnTheGroundUntilItDies()
	{
		TestWorld.Reset();
		CreatureWorld.Launch();
		string log = LevelWorld.Log(() =>
		{
			LandCreatureBrain crab = SpawnEvent.Me.SpawnCreature(EnemyType.CRAB, Player.Transform.position + new Vector3(0f, 0f, 40f), null, 1);
			// The Feet child's AudioSources are taken in child order; index 3 is compared with
			// Leg_BR's foot below.
			AudioSource[] feet = crab.transform.Find("Feet").GetComponentsInChildren<AudioSource>();
			// The test waits up to 5 seconds for any foot to start sounding as the crab walks.
			Assert.True(LevelWorld.RunUntil(() => feet.Any(f => f.isPlaying), 5f));
			StandIn.Run(1f);
			Assert.True(Vector3.Distance(crab.transform.Find("Leg_BR/Foot").position, feet[3].transform.position) < 1f);

			CreatureWorld.Shoot(CreatureWorld.Segment(crab, "Body"), 100);
			StandIn.Run(1f);
			// After death the crab's Feet child is gone.
			Assert.True(crab.transform.Find("Feet") == null);
		});
		Assert.DoesNotContain("Exception", log);
	}

	[Fact]
	public void ACorpseWalkedUpToAndLookedAtIsRaidedWithFOnce()
	{
		TestWorld.Reset();
		CreatureWorld.Launch();
		// The crab spawns 6 units straight ahead, so walking forward brings its corpse into reach.
		LandCreatureBrain crab = CreatureWorld.Spawn(Player.Transform.position + Player.Transform.forward * 6f, null);
		CreatureWorld.Shoot(CreatureWorld.Segment(crab, "Body"), 100);
		StandIn.SetAxis("Move Vertical", 0.5f);
		// At half forward speed the player walks until looking at the corpse in range switches
		// input to the dynamic menu.
		Assert.True(LevelWorld.RunUntil(() => Player.InputState == InputState.InDynamicMenuControl, 10f));
		StandIn.SetAxis("Move Vertical", 0f);
		Assert.Equal("[F] Raid Dead Creature", PlayerGUI.Me.actionMessage.text);

		CombatWorld.Press(KeyCode.F);
		int gold = PlayerInventory.Me.GetInventoryItemCount("Gold");
		// A raid gives between 1 and 3 Gold.
		Assert.InRange(gold, 1, 3);
		StandIn.Run(1f);
		// A second F a second later adds no Gold: a corpse is raided only once.
		CombatWorld.Press(KeyCode.F);
		Assert.Equal(gold, PlayerInventory.Me.GetInventoryItemCount("Gold"));
	}
}
