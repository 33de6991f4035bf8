using System.Linq;
using UnityEngine;
using Xunit;

// Weapons and combat with the spawned player: guns, their ammunition and charge, the
// reticle, melee swings, hit effects, damage numbers and proficiency.
public class WeaponTests
{
	// Equip slot 1 a rifle with a full magazine, 2 a charge pistol, 3 a chisel; two magazines in
	// the backpack.
	const string Loadout = "100|AssaultRifle|30|1|RifleMagazine;101|Pistol|0|1|;102|Chisel|1|1|;0|RifleMagazine|2|1|;";

	// A droid of another avatar (or of the player), hovering this far ahead, looked at.
	static DroidHealth DroidAhead(float distance, ulong owner = 2)
	{
		DroidHealth droid = CombatWorld.DroidAhead(distance, owner);
		CombatWorld.AimAt(droid.GetComponent<Collider>());
		return droid;
	}

	static string[] DamageNumbers()
	{
		return Object.FindObjectsOfType<DamageUI>().Select(d => d.textDamage.text).ToArray();
	}

	static float ReticleSize()
	{
		return PlayerGUI.Redicle.mainImage.GetComponent<RectTransform>().sizeDelta.x;
	}

	[Fact]
	public void ANewAvatarPicksUpThePistolAtTheCrashSiteAndItsShotWoundsACreature()
	{
		TestWorld.Reset();
		string log = LevelWorld.Log(() =>
		{
			LevelWorld.LaunchLocal(new AvatarSettings(1, "Rook"));
			Assert.True(LevelWorld.RunUntil(() => Player.Transform != null, 30f));
			StandIn.Run(5f);

			// The pistol the crash site scattered goes to the backpack, then to equip slot 3 (after
			// the repair tool and the map), and from there into the hand.
			Object.FindObjectsOfType<InventoryPickup>().Single(p => p.info.type == "Pistol").PickUp();
			PlayerInventory.Me.backpack.GetComponentsInChildren<InventoryItem>().Single(i => i.info.type == "Pistol").EquipItem();
			var pistol = (PlayerGun)CombatWorld.Wield(KeyCode.Alpha3);
			Assert.True(PlayerWeaponController.Me.isPistol);
			Assert.True(PlayerGUI.Redicle.gameObject.activeSelf);

			// A crab risen 12 m ahead, its body in the sights.
			LandCreatureBrain crab = SpawnEvent.Me.SpawnCreature(EnemyType.CRAB, CombatWorld.Ahead(12f) - Player.Camera.transform.localPosition, null, 1);
			LevelWorld.RunUntil(() => crab.eBehaviourState != LandCreatureBrain.EBehaviourState.SPAWN_UNDERGROUND, 5f);
			CreatureHealth health = crab.GetComponent<CreatureHealth>();
			AttackableSegment body = crab.GetComponentsInChildren<AttackableSegment>().Single(b => b.name == "Body");
			CombatWorld.AimAt(body.GetComponent<Collider>());
			float settled = ReticleSize();
			CombatWorld.Press("Fire");
			float bloomed = ReticleSize();
			StandIn.Run(0.2f);

			// The body lost the shot's damage, the number shows where it was hit, and the hit was
			// worth light weapons proficiency.
			Assert.Equal(new[] { 95, 25, 25, 25, 25 }, health.segments.Select(x => x.m_currentHealth));
			Assert.Equal(new[] { "5" }, DamageNumbers());
			Assert.Equal(5f, UserStats.PlayerAvatar.profile.lightWeaponsXP);

			// The reticle spread with the shot and settles again; the number fades away.
			Assert.True(bloomed > settled);
			StandIn.Run(2f);
			Assert.Equal(settled, ReticleSize(), 3);
			Assert.Empty(DamageNumbers());
		});
		Assert.DoesNotContain("Exception", log);
	}

	[Fact]
	public void TheRifleFromTheSupplyCrateSpendsARoundAShotAndReloadsUntilTheMagazinesRunOut()
	{
		TestWorld.Reset();
		string log = CombatWorld.Launch("");
		log += LevelWorld.Log(() =>
		{
			// The crate holds an empty rifle and three magazines; the rifle goes to equip slot 3.
			InventoryWorld.TakeAllFromCrate();
			InventoryWorld.Item("AssaultRifle").EquipItem();
			var rifle = (PlayerGun)CombatWorld.Wield(KeyCode.Alpha3);
			Assert.True(PlayerWeaponController.Me.isRifle);
			Assert.Equal("00", rifle.textAmmoRounds.text);
			Assert.Equal("03", rifle.textAmmoClips.text);
			DroidHealth droid = DroidAhead(12f);

			// Firing on an empty clip clicks and loads a magazine from the backpack; the reload
			// takes its time before the next shot.
			CombatWorld.Press("Fire");
			Assert.Equal("30", rifle.textAmmoRounds.text);
			Assert.Equal("02", rifle.textAmmoClips.text);
			Assert.True(rifle.reloadActive);
			CombatWorld.Press("Fire");
			StandIn.Run(0.3f);
			Assert.Equal("30", rifle.textAmmoRounds.text);
			StandIn.Run(1f);
			CombatWorld.Press("Fire");
			StandIn.Run(0.3f);
			Assert.Equal("29", rifle.textAmmoRounds.text);
			Assert.Equal(40, droid.currentHealth);
			Assert.Equal(5f, UserStats.PlayerAvatar.profile.heavyWeaponsXP);

			// Reloading takes a full magazine while one is left; with none left it says so and
			// keeps the clip.
			CombatWorld.Press("Reload");
			Assert.Equal("30", rifle.textAmmoRounds.text);
			Assert.Equal("01", rifle.textAmmoClips.text);
			StandIn.Run(1.5f);
			CombatWorld.Press("Reload");
			StandIn.Run(1.5f);
			Assert.Equal(0, PlayerInventory.Me.GetInventoryItemCount("RifleMagazine"));
			CombatWorld.Press("Fire");
			CombatWorld.Press("Reload");
			Assert.Equal("29", rifle.textAmmoRounds.text);
			Assert.Contains("Out of Ammo", CombatWorld.Popups());
		});
		Assert.DoesNotContain("Exception", log);
	}

	[Fact]
	public void TheChargePistolFiresAtFullChargeAndRechargesOverTime()
	{
		TestWorld.Reset();
		string log = CombatWorld.Launch(Loadout);
		log += LevelWorld.Log(() =>
		{
			var pistol = (PlayerGun)CombatWorld.Wield(KeyCode.Alpha2);
			Assert.True(PlayerWeaponController.Me.isPistol);
			Assert.Equal("Charge\nReady", pistol.textCurrentCharge.text);
			DroidHealth droid = DroidAhead(12f);

			CombatWorld.Press("Fire");
			StandIn.Run(0.2f);
			Assert.Equal(45, droid.currentHealth);

			// Drained, it only clicks until the charge is back two seconds after the shot.
			StandIn.Run(0.3f);
			CombatWorld.Press("Fire");
			StandIn.Run(0.2f);
			Assert.Equal(45, droid.currentHealth);
			Assert.InRange(int.Parse(pistol.textCurrentCharge.text.TrimEnd('%')), 30, 45);
			StandIn.Run(1.5f);
			Assert.Equal("Charge\nReady", pistol.textCurrentCharge.text);
			CombatWorld.Press("Fire");
			StandIn.Run(0.2f);
			Assert.Equal(40, droid.currentHealth);
		});
		Assert.DoesNotContain("Exception", log);
	}

	[Fact]
	public void AMeleeSwingDamagesWhatTakesItAndWearsTheTool()
	{
		TestWorld.Reset();
		string log = CombatWorld.Launch(Loadout);
		log += LevelWorld.Log(() =>
		{
			CombatWorld.Wield(KeyCode.Alpha3);
			Assert.True(PlayerWeaponController.Me.isMelee);
			InventoryItem chisel = PlayerInventory.Me.GetEquippedItem();

			// The player's own droid refuses the blow: no damage, no wear, no proficiency.
			DroidHealth own = DroidAhead(1.8f, UserStats.AvatarID);
			CombatWorld.Press("Fire");
			StandIn.Run(1f);
			Assert.Equal(50, own.currentHealth);
			Assert.Equal(1f, chisel.durability);
			Object.Destroy(own.gameObject);

			DroidHealth droid = DroidAhead(1.8f);
			CombatWorld.Press("Fire");
			StandIn.Run(0.3f);
			Assert.Equal(46, droid.currentHealth);
			Assert.Equal(new[] { "4" }, DamageNumbers());
			Assert.Equal(0.95f, chisel.durability, 3);
			Assert.Equal(10f, UserStats.PlayerAvatar.profile.meleeXP);

			// A second swing within the swing time does nothing; after it, it lands again.
			CombatWorld.Press("Fire");
			StandIn.Run(0.3f);
			Assert.Equal(46, droid.currentHealth);
			StandIn.Run(0.5f);
			CombatWorld.Press("Fire");
			StandIn.Run(0.3f);
			Assert.Equal(42, droid.currentHealth);
		});
		Assert.DoesNotContain("Exception", log);
	}

	// Close enough for the blade to reach, a swing still lands only once.
	[Fact]
	public void AMeleeSwingThatReachesWithItsBladeStillLandsOnce()
	{
		TestWorld.Reset();
		string log = CombatWorld.Launch(Loadout);
		log += LevelWorld.Log(() =>
		{
			CombatWorld.Wield(KeyCode.Alpha3);
			InventoryItem chisel = PlayerInventory.Me.GetEquippedItem();
			DroidHealth droid = DroidAhead(1.2f);
			CombatWorld.Press("Fire");
			StandIn.Run(0.3f);
			Assert.Equal(46, droid.currentHealth);
			Assert.Equal(0.95f, chisel.durability, 3);
			Assert.Equal(10f, UserStats.PlayerAvatar.profile.meleeXP);
		});
		Assert.DoesNotContain("Exception", log);
	}

	[Fact]
	public void InThirdPersonTheSwingsClipOpensItsHitWindowAndTheChiselBreaksRock()
	{
		TestWorld.Reset();
		string log = CombatWorld.Launch(Loadout);
		log += LevelWorld.Log(() =>
		{
			CombatWorld.Press("Camera");
			CombatWorld.Wield(KeyCode.Alpha3);
			Assert.Equal(ControlType.ThirdPerson, Player.ControlType);

			// Before an iron deposit, a swing's clip opens the hit window as the blow lands.
			NatureFragment rock = GameObject.Find("IronDeposit").GetComponent<NatureObject>().natureFragment[0];
			CreatureWorld.Teleport(rock.transform.position + new Vector3(0f, -0.5f, -2f));
			CombatWorld.Press("Fire");
			StandIn.Run(0.2f);
			Assert.Equal(10, rock.hitPoints);
			StandIn.Run(0.8f);
			Assert.Equal(6, rock.hitPoints);
		});
		Assert.DoesNotContain("Exception", log);
	}

	// The hit sounds FXManager has playing.
	static Transform[] HitSounds()
	{
		Transform sounds = FXManager.Me.transform.Find("Sounds");
		return Enumerable.Range(0, sounds.childCount).Select(i => sounds.GetChild(i)).ToArray();
	}

	[Fact]
	public void HitsRaiseTheEffectsOfTheSurfaceTheyStrike()
	{
		TestWorld.Reset();
		string log = CombatWorld.Launch(Loadout);
		log += LevelWorld.Log(() =>
		{
			CombatWorld.Wield(KeyCode.Alpha1);
			var wall = new GameObject("Wall").AddComponent<BoxCollider>();
			wall.size = new Vector3(3f, 3f, 0.5f);
			wall.transform.position = CombatWorld.Ahead(10f);
			Vector3 aim = CombatWorld.AimAt(wall);
			FXManager fx = FXManager.Me;

			string Hit(string surface, float wait)
			{
				wall.tag = surface;
				int dirt = fx.dirt.particleCount, sparks = fx.spark.particleCount, blood = fx.bloodHuman.particleCount;
				Transform[] sounds = HitSounds();
				CombatWorld.Press("Fire");
				StandIn.Run(0.2f);
				string effect = HitSounds().Except(sounds).Select(t => t.name.Replace("(Clone)", "")).SingleOrDefault() ?? "none";
				if (fx.dirt.particleCount > dirt) effect += "+dirt";
				if (fx.spark.particleCount > sparks) effect += "+sparks";
				if (fx.bloodHuman.particleCount > blood) effect += "+blood";
				StandIn.Run(wait);
				return effect;
			}

			// Shots: dirt sprays dirt, metal and stone throw sparks with the rock sound, a person
			// bleeds, and other surfaces show nothing.
			Assert.Equal("DirtHit+dirt", Hit("Dirt", 0f));
			Assert.Equal(aim.z, fx.dirt.transform.position.z, 1);
			Assert.Equal("RockHit+sparks", Hit("Metal", 0f));
			Assert.Equal("RockHit+sparks", Hit("Stone", 0f));
			Assert.Equal("BloodHit+blood", Hit("Player", 0f));
			Assert.Equal("none", Hit("Untagged", 0f));

			// Blows: metal and stone ring with their own sounds.
			CombatWorld.Wield(KeyCode.Alpha3);
			wall.transform.position = CombatWorld.Ahead(1.6f);
			CombatWorld.AimAt(wall);
			Assert.Equal("MetalHit+sparks", Hit("Metal", 1f));
			Assert.Equal("StoneHit+sparks", Hit("Stone", 1f));

			// A blow on a deposit's ore rings as stone, by the ore's own tag.
			Object.Destroy(wall.gameObject);
			Transform ore = GameObject.Find("IronDeposit").GetComponent<NatureObject>().natureFragment[0].transform;
			PlayerControl.Me.TeleportToPosition(ore.position + new Vector3(0f, -0.5f, 1.5f), Quaternion.Euler(0f, 180f, 0f));
			StandIn.Run(0.5f);
			wall = ore.GetComponent<BoxCollider>();
			CombatWorld.AimAt(wall);
			Assert.Equal("StoneHit+sparks", Hit(ore.tag, 1f));
		});
		Assert.DoesNotContain("Exception", log);
	}

	[Fact]
	public void WalkingIntoTheSharpRocksCracksTheVisor()
	{
		TestWorld.Reset();
		string log = CombatWorld.Launch("");
		log += LevelWorld.Log(() =>
		{
			Vector3 rocks = GameObject.Find("SharpRocks").transform.position;
			CreatureWorld.Teleport(new Vector3(rocks.x, 0f, rocks.z - 5f));
			Assert.False(PlayerHealth.Me.brokenGlass.enabled);
			StandIn.SetAxis("Move Vertical", 1f);
			StandIn.Run(3f);
			StandIn.SetAxis("Move Vertical", 0f);
			Assert.Equal(0.8f, PlayerHealth.Me.suitIntegrity, 3);
			Assert.True(PlayerHealth.Me.brokenGlass.enabled);
			Assert.Equal(128f, PlayerHealth.Me.brokenGlass.Broken_Small);
		});
		Assert.DoesNotContain("Exception", log);
	}
}
