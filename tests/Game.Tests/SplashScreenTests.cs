using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The splash scene that the program starts with.
public class SplashScreenTests
{
	static float Visible(Image image) { return image.color.a * image.canvasRenderer.GetAlpha(); }

	[Fact]
	public void LogosFadeInTurnWhileTheMenuLoadsThenTheMenuActivates()
	{
		TestWorld.Reset();
		TestWorld.Load(Scenes.First);
		var splash = Object.FindObjectOfType<SplashScreen>();
		Image first = splash.splashImageReverb, second = splash.splashImageSylaniaFire;

		StandIn.Run(0.5f);
		Assert.Equal(0f, Visible(first));
		Assert.Equal(0f, Visible(second));

		StandIn.Run(0.9f);                        // 1.4 s: the first is fading in
		Assert.InRange(Visible(first), 0.3f, 0.7f);
		StandIn.Run(1.1f);                        // 2.5 s
		Assert.Equal(1f, Visible(first), 3);
		StandIn.Run(1.6f);                        // 4.1 s: fading out
		Assert.InRange(Visible(first), 0.3f, 0.7f);
		StandIn.Run(0.9f);                        // 5.0 s: both hidden
		Assert.Equal(0f, Visible(first), 3);
		Assert.Equal(0f, Visible(second), 3);

		StandIn.Run(0.9f);                        // 5.9 s: the second is fading in
		Assert.InRange(Visible(second), 0.3f, 0.7f);
		StandIn.Run(1.6f);                        // 7.5 s
		Assert.Equal(1f, Visible(second), 3);
		Assert.Equal("SplashScreen", SceneManager.GetActiveScene().name);

		StandIn.Run(1.1f);                        // 8.6 s: fading out, the menu still held
		Assert.InRange(Visible(second), 0.3f, 0.7f);
		Assert.Equal("SplashScreen", SceneManager.GetActiveScene().name);

		StandIn.Run(1.0f);                        // 9.6 s: the timeline has ended
		Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
		Assert.True(splash == null);
	}
}
