using UnityEngine;
using UnityStandardAssets.CinematicEffects;
using Xunit;

// The player's camera effects in the level: the in-game graphics options switch ambient
// occlusion, the dirty lens, depth of field and anti-aliasing on the cameras (tried, cancelled,
// saved); low oxygen and entering the atmosphere set the vignette and the blur.
public class CameraEffectsTests
{
	static bool[] Effects(Camera camera)
	{
		GameObject go = camera.gameObject;
		return new[] { go.GetComponent<SESSAO>().enabled, go.GetComponent<SENaturalBloomAndDirtyLens>().enabled, go.GetComponent<DepthOfField>().enabled, go.GetComponent<FXAA>().enabled };
	}

	[Fact]
	public void TheGraphicsOptionsSwitchTheCameraEffects()
	{
		TestWorld.Reset();
		string log = AroundWorld.Launch();
		Camera first = FirstPersonCamera.Me.mainCamera;
		// The defaults, saved when the options page first opens: all but depth of field.
		PlayerGUI.Me.BringInOptionsMenu();
		StandIn.Step(StandIn.FrameTime);
		Assert.Equal(new[] { true, true, false, true }, Effects(first));

		OptionsMenu options = PlayerGUI.Me.optionsMenu;
		options.SetAmbientOcclusion(false);
		options.SetDirtyLense(false);
		options.SetDOF(true);
		options.SetAntiAliasing(false);
		options.TestOptions();
		Assert.Equal(new[] { false, false, true, false }, Effects(first));
		PlayerGUI.Me.DismissOptionsMenu(true);
		Assert.Equal(new[] { true, true, false, true }, Effects(first));

		PlayerGUI.Me.BringInOptionsMenu();

		options.SetAmbientOcclusion(false);
		options.SetDOF(true);
		options.SaveOptions();
		PlayerGUI.Me.DismissOptionsMenu(false);
		Assert.Equal(new[] { false, true, true, true }, Effects(first));
		Assert.Equal(0, PlayerPrefs.GetInt("AO"));
		Assert.Equal(1, PlayerPrefs.GetInt("DOF"));

		// The third-person camera, switched to, shows the saved settings too.
		AroundWorld.Press("Camera");
		Assert.Equal(new[] { false, true, true, true }, Effects(ThirdPersonCamera.Me.mainCamera));
		Assert.DoesNotContain("Exception", log);
	}

	[Fact]
	public void LowOxygenAndEnteringTheAtmosphereSetTheVignetteAndTheBlur()
	{
		TestWorld.Reset();
		AroundWorld.Launch();
		CameraCompositor compositor = CameraCompositor.Me;
		var vignette = compositor.cameraFX_Vignette;
		StandIn.Run(3f);
		Assert.False(vignette.enabled);
		Assert.False(compositor.cameraFX_BlurFocus.enabled);

		// Oxygen running low darkens and blurs the edges of the view.
		PlayerHealth.Me.currentOxygen = 20f;
		StandIn.Run(3f);
		Assert.True(vignette.enabled);
		Assert.Equal(0.15f, vignette.intensity, 2);
		Assert.Equal(0.3f, vignette.blur, 2);
		PlayerHealth.Me.currentOxygen = 99f;
		StandIn.Run(5f);
		Assert.False(vignette.enabled);

		// A ship coming down through the atmosphere: the focus blur grows and the vignette takes
		// the camera's atmosphere-entry values; back on the ground the blur goes.
		Player.LocationType = LocationType.PlanetEscape;
		StandIn.Run(3f);
		Assert.True(compositor.cameraFX_BlurFocus.enabled);
		Assert.Equal(1f, compositor.cameraFX_BlurFocus.ChangeSize, 2);
		Assert.Equal(0.3f, vignette.intensity, 2);
		Assert.Equal(0.6f, vignette.blur, 2);
		Player.LocationType = LocationType.Planet;
		StandIn.Run(3f);
		Assert.False(compositor.cameraFX_BlurFocus.enabled);
	}

	[Fact]
	public void TheCamerasRenderDepthTheProbeRefreshesAndTheCinematicBackdropFillsTheView()
	{
		TestWorld.Reset();
		string log = AroundWorld.Launch() + LevelWorld.Log(() => AroundWorld.Press("Camera"));
		Assert.Equal(DepthTextureMode.Depth, FirstPersonCamera.Me.mainCamera.depthTextureMode);
		Assert.Equal(DepthTextureMode.Depth, ThirdPersonCamera.Me.mainCamera.depthTextureMode);
		Assert.Equal(3000f, Object.FindObjectOfType<ReflectionProbe>().blendDistance);

		// The cinematic space camera draws into the backdrop, 900 m before the rig's camera and as
		// wide and high as its view there.
		CinemaController cinema = CinemaController.Me;
		Camera rig = cinema.cameraRig.GetComponent<Camera>();
		Transform backdrop = cinema.transform.Find("SpaceBackdrop");
		Assert.Same(backdrop.GetComponent<MeshRenderer>().sharedMaterial.GetTexture("_MainTex"), cinema.spaceCamera.GetComponent<Camera>().targetTexture);
		Assert.True(Vector3.Distance(rig.transform.position + rig.transform.forward * 900f, backdrop.position) < 0.1f);
		Assert.Equal(2f * Mathf.Tan(30f * Mathf.Deg2Rad) * 900f, backdrop.localScale.y, 1);
		Assert.DoesNotContain("Exception", log);
	}
}
