/*
 * Each test spawns the player, drives input and time through StandIn, and checks PlayerHealth's
 * values against the readouts, popups and panels that show them. All but the online test start
 * from TestWorld.Reset, so singletons such as PlayerHealth.Me belong to the newly spawned player.
 * Values are often set directly, for example oxygen to 26 or thirst to 50, so that a threshold or
 * a refill can be reached in a few simulated seconds.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The spawned player's vitals as its HUD shows them: oxygen, replenishing, damage and death,
// hunger and thirst, and the suit against the weather.
public class VitalsTests
{
	/// <summary>
	/// The property has no backing field and reads PlayerHealth.Me on every access.
	/// </summary>
	static PlayerHealth Health { get { return PlayerHealth.Me; } }

	/// <summary>
	/// Builds a packet of the given damage against the player's current object and position, both
	/// read again on each call.
	/// </summary>
	static DamagePacket Hit(int damage)
	{
		return new DamagePacket(false, Player.GameObject, null, damage, Player.Transform.position, Vector3.back, Vector3.forward);
	}

	[Fact]
	public void OxygenFallsOnTheMoveWarnsWhenLowAndRefillsInADome()
	{
		TestWorld.Reset();
		PlayerWorld.Spawn();
		VitalReadout oxygen = Health.oxygenReadout;
		Assert.Equal("99%", oxygen.vitalText.text);
		Assert.False(oxygen.warningText.gameObject.activeSelf);

		// Walking outside uses more oxygen than the suit makes.
		StandIn.SetAxis("Move Vertical", 1f);
		StandIn.Run(4f);
		// Four seconds of walking from 99 leaves roughly 94 to 96.5. The text is the rounded value
		// with a percent sign, so 95.4 shows "95%".
		Assert.InRange(Health.currentOxygen, 94f, 96.5f);
		Assert.Equal(Mathf.Round(Health.currentOxygen) + "%", oxygen.vitalText.text);

		// Later on the walk it crosses the warning threshold.
		Health.currentOxygen = 26f;
		// Starting just above the threshold, oxygen must fall to 25 or below within 3 s. The extra
		// frame lets the readout show the new state before it is checked.
		Assert.True(LevelWorld.RunUntil(() => Health.currentOxygen <= 25f, 3f));
		StandIn.Step(StandIn.FrameTime);
		Assert.Equal(VitalState.WARNING, Health.oxygenState);
		Assert.True(oxygen.warningText.gameObject.activeSelf);
		Assert.Equal("Oxygen Low", oxygen.warningText.text);

		// A pressurised dome ahead is a recovery zone.
		PlayerWorld.Dome(Player.Transform.position + Player.Transform.forward * 8f);
		// The dome is placed 8 m ahead while the player is still walking, so the walk itself
		// carries the player inside. Movement stops only after that.
		Assert.True(LevelWorld.RunUntil(() => Player.IsInPressurizedStructure, 5f));
		StandIn.SetAxis("Move Vertical", 0f);
		Assert.True(LevelWorld.RunUntil(() => Health.isInOxygenRecoveryArea, 2f));
		StandIn.Step(StandIn.FrameTime);
		Assert.Contains("Entered Oxygen Recovery Safe Zone", PlayerWorld.Popups());
		Assert.Equal("Oxygen Replenishing", oxygen.warningText.text);
		float inside = Health.currentOxygen;
		StandIn.Run(4f);
		// Inside the dome, 4 s gains about 2 points, roughly half a point a second.
		Assert.InRange(Health.currentOxygen - inside, 1.8f, 2.2f);
	}

	[Fact]
	public void SprintingDrainsStaminaUntilThePlayerCannotRunAndRestRefillsIt()
	{
		TestWorld.Reset();
		PlayerWorld.Spawn();
		StandIn.SetAxis("Move Vertical", 1f);
		StandIn.SetButton("Sprint", true);
		// Sprint stays held until the meter reaches exactly 0. After that, IsSprinting is false
		// even though the button is still down.
		Assert.True(LevelWorld.RunUntil(() => Health.staminaSlider.value == 0f, 15f));
		Assert.False(PlayerControl.Me.IsSprinting());

		StandIn.SetButton("Sprint", false);
		StandIn.SetAxis("Move Vertical", 0f);
		Assert.True(LevelWorld.RunUntil(() => Health.staminaSlider.value == 1f, 25f));
	}

	[Fact]
	public void AReplenishStationRefillsThenWaitsOutItsCooldown()
	{
		TestWorld.Reset();
		PlayerWorld.Spawn();
		Health.currentOxygen = 40f;
		Health.currentThirst = 50f;
		PlayerReplenishTrigger station = PlayerWorld.Station();
		station.OnActivateInteraction();
		Assert.True(station.worldSpaceUI.activeSelf);
		// From 40 oxygen and 50 thirst, activation gives 99 oxygen (59 gained, reported as 59%)
		// and 70 thirst.
		Assert.Equal("+ 20 thirst\n+ 99 oxygen", station.textDetails.text);
		Assert.Equal("Ready", station.textStatus.text);

		station.Activate();
		Assert.Equal(99f, Health.currentOxygen);
		Assert.Equal(70f, Health.currentThirst);
		Assert.Contains("Replenished 20 thirst and 59% oxygen.", PlayerWorld.Popups());

		StandIn.Run(1.5f);
		// 1.5 s after use, 59 s are left. Thirst is reset to 50 so that a refused activation shows
		// as thirst staying unchanged.
		Assert.Equal("59 s", station.textStatus.text);
		Health.currentThirst = 50f;
		station.Activate();
		Assert.Equal(50f, Health.currentThirst);
		Assert.Contains("Not ready", PlayerWorld.Popups());

		// After 59 more seconds, 60.5 in all, the station is ready again and adds another 20
		// thirst.
		StandIn.Run(59f);
		Assert.Equal("Ready", station.textStatus.text);
		Health.currentThirst = 50f;
		station.Activate();
		Assert.Equal(70f, Health.currentThirst);
	}

	[Fact]
	public void TheDomesSupplyLookedAtOffersFAndRefillsOxygenCompletingItsMission()
	{
		TestWorld.Reset();
		BuildWorld.Play();
		StructureObject dome = BuildWorld.SpawnStructure("InflatableDome", BuildWorld.Ahead(0f, 20f));
		Health.currentOxygen = 40f;
		// Standing 1.5 m in front of the dome's centre brings its supply into view, so the action
		// message offers F.
		BuildWorld.Walk(dome.transform.position + new Vector3(0f, 0.2f, -1.5f), 1f);
		Assert.Equal("[F] Activate", PlayerGUI.Me.actionMessage.text);
		Assert.Equal("+ 99 oxygen", dome.transform.Find("Supply/Panel/Details").GetComponent<Text>().text);

		CombatWorld.Press(KeyCode.F);
		Assert.Equal(99f, Health.currentOxygen);
		Assert.True(MissionSystem.Me.missions.Find(m => m.key == "ReplenishInDome").completed);
	}

	[Fact]
	public void HitsLowerHealthAndTheLastLeavesACorpseAndTheRetryPanel()
	{
		TestWorld.Reset();
		PlayerWorld.Spawn();
		IDamageable body = Health;
		Image health = Health.suitReadout.vitalMeter;
		Assert.Equal(1f, health.fillAmount);

		// A second hit right after the first is refused. The next one lands only after 2 s have
		// run.
		Assert.True(body.TakeDamage(Hit(1)));
		Assert.False(body.TakeDamage(Hit(1)));
		StandIn.Step(StandIn.FrameTime);
		Assert.Equal(4, Health.hitPoints);
		// 5 hit points less 1 leaves 4, so the meter shows 4/5 = 0.8. The later 3-point hit leaves
		// 1, which shows as 0.2.
		Assert.Equal(0.8f, health.fillAmount, 2);
		Assert.False(Narator.Me.RetryPanel.activeSelf);

		StandIn.Run(2f);
		Assert.True(body.TakeDamage(Hit(3)));
		StandIn.Step(StandIn.FrameTime);
		Assert.Equal(0.2f, health.fillAmount, 2);
		Assert.False(Player.IsDead);

		StandIn.Run(2f);
		// The apple is taken just before the killing hit, so the corpse can be checked for what
		// was carried.
		Assert.True(PlayerInventory.Me.AddInventory("Apple", 2));
		Assert.True(body.TakeDamage(Hit(1)));
		Assert.True(Player.IsDead);
		Assert.False(body.TakeDamage(Hit(1)));
		Assert.False(PlayerControl.Me.enabled);
		Assert.False(PlayerControl.Me.ragdollRoot.isKinematic);
		// The corpse holds what the player carried, to be raided.
		ObjectInventory corpse = PlayerControl.Me.objectInventory;
		Assert.Equal("Dead Astronaut", corpse.objectName);
		Assert.Contains("Apple", corpse.GetInventory());
		// After death the avatar's saved inventory is empty and the carried items are in the
		// corpse's inventory.
		Assert.Equal(string.Empty, UserStats.PlayerAvatar.profile.inventory);
		Assert.Same(PlayerControl.Me.GetComponent<PlayerRagdoll>(), Health.interactableComponent);
		Assert.Equal("Raid Dead Astronaut", Health.interactableComponent.interactOptions[0].menuName);

		// The body falls to the ground; the retry panel comes up.
		StandIn.Run(2f);
		// After 2 s the ragdoll's collider rests at ground height, to one decimal place.
		Assert.Equal(0f, PlayerControl.Me.ragdollRoot.GetComponent<Collider>().bounds.min.y, 1);
		Assert.True(LevelWorld.RunUntil(() => Narator.Me.RetryPanel.activeSelf, 15f));

		// Retry: a new body, whole, where the avatar last stood safely; the corpse stays.
		GameObject corpseBody = PlayerControl.Me.gameObject;
		Narator.Me.RespawnPlayer();
		Assert.False(Narator.Me.RetryPanel.activeSelf);
		// Respawn creates a new player object, so the test waits until Player.GameObject is a
		// different object that is not null.
		Assert.True(LevelWorld.RunUntil(() => Player.GameObject != corpseBody && Player.GameObject != null, 5f));
		StandIn.Run(1f);
		Assert.False(Player.IsDead);
		Assert.Equal(5, PlayerHealth.Me.hitPoints);
		Assert.True(corpseBody != null);
	}

	[Fact]
	public void AnotherPlayersDeathLeavesThePlayerInHisVehicleAndMarksNoPlaceOfDeath()
	{
		MenuWorld.Reset();
		using (new MenuWorld.Server("0.976"))
		{
			PlayerWorld.SpawnOnline();
			VehicleManager hovercraft = MachineWorld.Spawn("Hovercraft");
			StandIn.Run(8f);
			hovercraft.SendMessage("BoardVehicle");
			PhotonPlayer zed = PhotonStandIn.Join("Zed", PhotonNetwork.room.name);
			GameObject zeds = PhotonStandIn.Instantiate(zed, "Player", Player.Transform.position + Vector3.forward * 30f, Quaternion.identity);
			PhotonStandIn.Serialize(zeds.GetComponent<PhotonView>(), new AvatarSettings(77, "Zed").GetSerializedString(), false, false, false, false, false, false, Vector3.zero, 0f, 5, 1f, string.Empty, false, 0f, false, string.Empty);
			// The other player's kill leaves the local player hovering in the vehicle and records
			// no death position.
			PhotonStandIn.RPC(zed, zeds.GetComponent<PhotonView>(), "SendKill", false, -1);
			StandIn.Step(StandIn.FrameTime);
			Assert.Equal(VehicleState.Hovering, Player.VehicleState);
			Assert.False(PlayerControl.HasLastDiedPosition);
		}
	}

	[Fact]
	public void ADeathInFirstPersonWithNothingToLootLogsNoErrorOnceTheBodyIsRemoved()
	{
		TestWorld.Reset();
		// An empty loadout leaves nothing on the body to loot.
		CombatWorld.Launch(string.Empty);
		GameObject body = Player.GameObject;
		string log = LevelWorld.Log(() =>
		{
			Health.KillPlayer();
			StandIn.Run(60f);
		});
		// The comparison uses Unity's overloaded equality, which treats a destroyed object as
		// null.
		Assert.True(body == null);
		Assert.DoesNotContain("Exception", log);
	}

	[Fact]
	public void HungerAndThirstFallAndABreachedSuitTakesTheWeathersTemperatureAndPressure()
	{
		TestWorld.Reset();
		PlayerWorld.Spawn();
		StandIn.Run(60f);
		// Over 60 s, thirst falls by at most about 11 points and hunger by at most about 6, while
		// the suit stays at its optimal values.
		Assert.InRange(Health.currentThirst, 88f, 98.5f);
		Assert.InRange(Health.currentHunger, 94f, 99.5f);
		Assert.Equal(Health.optimalSuitTemperature, Health.suitTemperature, 1);
		Assert.Equal(Health.optimalSuitPressure, Health.suitPressure, 1);
		Assert.Empty(PlayerWorld.VitalWarnings());

		// Five sharp hits bring integrity to 0. With the suit breached, 10 s later its temperature
		// and pressure match the weather's.
		for (int i = 0; i < 5; i++)
			Health.HitSharpObject();
		Assert.Equal(0f, Health.suitIntegrity, 3);
		StandIn.Run(10f);
		Assert.Equal(TOD_WeatherManager.Me.temperature, Health.suitTemperature, 0);
		Assert.Equal(TOD_WeatherManager.Me.pressure, Health.suitPressure, 1);
		Assert.Equal("CRITICAL BREACH", Health.suitReadout.warningText.text);
		Assert.Contains("Suit Pressure Low", PlayerWorld.VitalWarnings());
	}
}
