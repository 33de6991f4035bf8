/*
 * Each test drives the options menu through its public setters and then checks where a choice
 * lands: the PlayerPrefs keys, the live QualitySettings, audio mixer, camera effects and terrain,
 * and the menu's own labels and sliders. The menu tests open it from a fresh main menu, and the
 * terrain test reaches the same OptionsMenu through the in-game HUD. Setters only stage a value:
 * TestOptions applies it for preview, CancelOptions puts back the saved state, and SaveOptions
 * writes and applies it.
 */
using UnityEngine;
using UnityEngine.Audio;
using Xunit;

// Options.
public class OptionsTests
{
	/// <summary>
	/// The frame step lets the panel come in before a test reads its labels and sliders.
	/// </summary>
	static OptionsMenu OpenOptions(MainMenu menu)
	{
		menu.BringInOptions();
		StandIn.Step(StandIn.FrameTime);
		return menu.OptionsPanel.GetComponent<OptionsMenu>();
	}

	static float Volume(OptionsMenu options, string parameter)
	{
		float value;
		// Mixer parameters are in decibels; the assert fails the test when the mixer has no
		// parameter of that name, rather than letting a 0 through.
		Assert.True(options.masterMixer.GetFloat(parameter, out value));
		return value;
	}

	[Fact]
	public void SavedOptionsAreKeptAndAppliedAgainAfterARestart()
	{
		OptionsMenu options = OpenOptions(MenuWorld.Open());
		options.SetGraphicsQuality(3);
		options.SetShadows(2);
		options.SetTextures(1);
		options.SetMasterVolume(0.5f);
		options.SetMusicVolume(0f);
		options.Toggle_CameraY(true);
		options.SaveOptions();

		Assert.Equal(3, PlayerPrefs.GetInt("GraphicsQuality"));
		Assert.Equal(2, PlayerPrefs.GetInt("ShadowDistance"));
		Assert.Equal(1, PlayerPrefs.GetInt("MasterTextureLimit"));
		// Never set here, yet saved: SaveOptions writes every setting, including unchanged ones
		// such as terrain detail and screen width.
		Assert.Equal(2, PlayerPrefs.GetInt("TerrainDetail"));
		Assert.Equal(0.5f, PlayerPrefs.GetFloat("MasterVolume"));
		Assert.Equal(1, PlayerPrefs.GetInt("InvertY"));
		Assert.Equal(1920, PlayerPrefs.GetInt("ScreenResWidth"));
		// Slider 0.5 becomes -25 dB and slider 0 becomes -80 dB, so the mixer does not hold the
		// raw slider value.
		Assert.Equal(-25f, Volume(options, "MasterVolume"));
		Assert.Equal(-80f, Volume(options, "MasterSoundTrackVolume"));

		TestWorld.Restart();
		MainMenu menu = MenuWorld.Load();
		// Saved index 3 comes back as quality level 5, and index 0 gives level 2 in the next test,
		// so menu indexes are offset from Unity's levels by 2.
		Assert.Equal(5, QualitySettings.GetQualityLevel());
		Assert.Equal(100f, QualitySettings.shadowDistance);
		Assert.Equal(1, QualitySettings.masterTextureLimit);
		// Read without opening the panel, so these mixer values come from loading the prefs at
		// start-up.
		options = menu.OptionsPanel.GetComponent<OptionsMenu>();
		Assert.Equal(-25f, Volume(options, "MasterVolume"));
		Assert.Equal(0f, Volume(options, "MasterSFXVolume"));

		OpenOptions(menu);
		Assert.Equal("Graphics Quality: Ultra", options.Text_GraphicsQuality.text);
		Assert.Equal("Shadow Distance: Medium", options.Text_Shadows.text);
		Assert.Equal(2f, options.Slider_Shadows.value);
		Assert.Equal(0.5f, options.Slider_MasterVolume.value);
		Assert.True(options.Toggle_InvertY.isOn);
	}

	[Fact]
	public void TestPreviewsTheSettingsCancelAndResetGoBackToSavedOnes()
	{
		MainMenu menu = MenuWorld.Open();
		OptionsMenu options = OpenOptions(menu);
		SESSAO ambientOcclusion = menu.MainCamera.GetComponent<SESSAO>();
		FXAA antiAliasing = menu.MainCamera.GetComponent<FXAA>();
		Assert.True(ambientOcclusion.enabled);

		options.SetGraphicsQuality(0);
		options.SetShadows(3);
		// Quality index 0 turns off both camera effects and brings texture limit 2 with it; shadow
		// index 3 gives 150, where index 2 gave 100.
		options.TestOptions();
		Assert.False(ambientOcclusion.enabled);
		Assert.False(antiAliasing.enabled);
		Assert.Equal(2, QualitySettings.GetQualityLevel());
		Assert.Equal(150f, QualitySettings.shadowDistance);
		Assert.Equal(2, QualitySettings.masterTextureLimit);

		// Cancel returns to the defaults that were never overwritten: High (prefs value 2) and
		// shadow slider 1.
		options.CancelOptions();
		Assert.True(ambientOcclusion.enabled);
		Assert.True(antiAliasing.enabled);
		Assert.Equal("Graphics Quality: High", options.Text_GraphicsQuality.text);
		Assert.Equal(1f, options.Slider_Shadows.value);
		Assert.Equal(2, PlayerPrefs.GetInt("GraphicsQuality"));

		options.SetShadows(0);
		options.SetAmbientOcclusion(false);
		options.SaveOptions();
		Assert.False(ambientOcclusion.enabled);
		// Reset brings back shadow distance 1 and ambient occlusion on, replacing the 0 and off
		// just saved.
		options.ResetOptions();
		Assert.Equal(1, PlayerPrefs.GetInt("ShadowDistance"));
		Assert.Equal(1, PlayerPrefs.GetInt("AO"));
		Assert.True(ambientOcclusion.enabled);
		Assert.True(options.Toggle_AmbientOcclusion.isOn);
	}

	[Fact]
	public void TheLevelsTerrainTakesTheTerrainDetailTriedAndSaved()
	{
		TestWorld.Reset();
		// Set before the launch, so the level applies detail 1 as it loads: pixel error 20,
		// density 0.5; detail 2 gives 10 and 1, and detail 0 gives 50 and 0.
		PlayerPrefs.SetInt("TerrainDetail", 1);
		AroundWorld.Launch();
		Terrain terrain = Object.FindObjectOfType<Terrain>();
		Assert.Equal(20f, terrain.heightmapPixelError);
		Assert.Equal(0.5f, terrain.detailObjectDensity);

		PlayerGUI.Me.BringInOptionsMenu();
		OptionsMenu options = PlayerGUI.Me.optionsMenu;
		options.SetTerrainDetail(2);
		options.TestOptions();
		Assert.Equal(10f, terrain.heightmapPixelError);
		Assert.Equal(1f, terrain.detailObjectDensity);
		options.CancelOptions();
		Assert.Equal(20f, terrain.heightmapPixelError);
		options.SetTerrainDetail(0);
		options.SaveOptions();
		Assert.Equal(50f, terrain.heightmapPixelError);
		Assert.Equal(0f, terrain.detailObjectDensity);
	}
}
