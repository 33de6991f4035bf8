/*
 * Spawns a player, feeds XP and proficiency XP through the static entry points and reads the
 * character menu's panels and the popups to check levels, bars and stat points. Each test resets
 * the world and spawns a player first, and switches the character menu on before reading its
 * panels.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// XP raises the level and gives stat points, which the character menu's stats panel spends;
// proficiency XP levels its proficiency.
public class ProgressionTests
{
	[Fact]
	public void XPFillsTheBarLevelsUpAndTheStatPointsRaiseABonus()
	{
		TestWorld.Reset();
		PlayerWorld.Spawn();
		PlayerGUI.Me.characterMenu.SetActive(true);
		CharacterStatsPanel stats = PlayerGUI.Me.characterMenu.GetComponentInChildren<CharacterStatsPanel>();
		Assert.Equal("Level 1", stats.level.text);
		Assert.Equal("XP: 0/100", stats.xp.text);
		Assert.Equal("00", stats.statPoints.text);
		PlayerGUI.Me.characterMenu.SetActive(false);

		// A mission's reward: the gain rises on the HUD and fills part of the bar.
		PlayerXP.AddXP(60);
		StandIn.Run(0.5f);
		Assert.Equal("+60 XP", PlayerXP.Me.GetComponent<UnityEngine.UI.Text>().text);
		Assert.Equal(1u, PlayerLevel.Me.xpLevel);
		Assert.DoesNotContain("Player Level Up", PlayerWorld.Popups());

		// A kill's reward passes the threshold: the next level, its message and its stat points.
		PlayerXP.AddXP(70);
		Assert.Contains("Player Level Up", PlayerWorld.Popups());
		Assert.Contains("Rewarded 2 stat points", PlayerWorld.PopupDetails());
		PlayerGUI.Me.characterMenu.SetActive(true);
		Assert.Equal("Level 2", stats.level.text);
		Assert.Equal("XP: 30/200", stats.xp.text);
		Assert.Equal(0.15f, stats.xpAmount.value, 3);
		Assert.Equal("02", stats.statPoints.text);
		Assert.Equal("+00%", stats.health.text);

		// Only two points are available, so the third raise changes nothing: health reads +02%,
		// points 00, and the profile records 2.
		stats.IncreaseHealthStat();
		stats.IncreaseHealthStat();
		stats.IncreaseHealthStat();
		Assert.Equal("+02%", stats.health.text);
		Assert.Equal("+00%", stats.stamina.text);
		Assert.Equal("00", stats.statPoints.text);
		Assert.Equal(2, UserStats.PlayerAvatar.profile.healthStatPoints);
	}

	[Fact]
	public void TheUniverseXPSettingScalesTheGain()
	{
		TestWorld.Reset();
		PlayerWorld.Spawn();
		// With the modifier at 2 the HUD still shows the 40 gained, while the stored XP doubles to
		// 80.
		UniverseOptionsManager.PlayerXPModifier = 2;
		PlayerXP.AddXP(40);
		Assert.Equal("+40 XP", PlayerXP.Me.GetComponent<UnityEngine.UI.Text>().text);
		Assert.Equal(80u, PlayerLevel.Me.xp);
	}

	[Fact]
	public void ProficiencyXPLevelsItsProficiencyOnly()
	{
		TestWorld.Reset();
		PlayerWorld.Spawn();
		PlayerGUI.Me.characterMenu.SetActive(true);
		ProficiencyUI[] proficiencies = PlayerGUI.Me.characterMenu.GetComponentsInChildren<ProficiencyUI>();
		ProficiencyUI melee = proficiencies.Single(p => p.type == ProficiencyType.MELEE);
		Assert.Equal("01", melee.level.text);
		Assert.Equal(0f, melee.xp.value);

		// 50 melee XP fills half the bar, so level 1 needs 100; 60 more makes 110, reaching level
		// 2 with 10 left, 0.05 of the next 200, while other proficiencies and the player level
		// stay at 1.
		PlayerLevel.Me.AddProficiency(ProficiencyType.MELEE, 50);
		melee.UpdateUI();
		Assert.Equal(0.5f, melee.xp.value, 3);
		Assert.DoesNotContain("Melee Proficiency Level Up", PlayerWorld.Popups());

		PlayerLevel.Me.AddProficiency(ProficiencyType.MELEE, 60);
		Assert.Contains("Melee Proficiency Level Up", PlayerWorld.Popups());
		Assert.Contains("Level 2 Reached", PlayerWorld.PopupDetails());
		melee.UpdateUI();
		Assert.Equal("02", melee.level.text);
		Assert.Equal(0.05f, melee.xp.value, 3);
		Assert.All(proficiencies.Where(p => p != melee), p => Assert.Equal("01", p.level.text));
		Assert.Equal("Level 1", PlayerGUI.Me.characterMenu.GetComponentInChildren<CharacterStatsPanel>().level.text);
	}
}
