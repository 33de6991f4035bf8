/*
 * Each test starts from TestWorld.Reset and a launched level, then moves the level only through
 * StandIn's simulated time and reads the results back from live scene objects. RunToHour and Blend
 * are the shared helpers. RunToHour jumps the sky cycle to an hour and then lets frames pass.
 * Blend reads the blender's private state.
 */
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The level's day cycle and its music: the clock's sunrise, sunset, hours and days, the
// reflection blend that follows the hour, the soundtracks that the cinema controller switches by
// place, weather, combat and death, and a countdown timer that loads its level.
public class TimeOfDayTests
{
	/// <summary>
	/// Setting Hour by itself shows nothing yet; the Run that follows gives scene components frames
	/// in which to react to the new hour. The default wait is two seconds.
	/// </summary>
	static void RunToHour(float hour, float seconds = 2f)
	{
		TOD_Sky.Instance.Cycle.Hour = hour;
		StandIn.Run(seconds);
	}

	static float Blend(CubemapBlender blender)
	{
		// GetField with Instance and NonPublic finds the private instance field named blend. If
		// that field were renamed, GetField would return null and the GetValue call would throw;
		// the unboxing cast needs the field to be a float.
		return (float)typeof(CubemapBlender).GetField("blend", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(blender);
	}

	[Fact]
	public void TheClockRaisesSunriseSunsetAndTheNewDayAndTheReflectionsFollowTheHour()
	{
		TestWorld.Reset();
		AroundWorld.Launch();
		CinemaController cinema = CinemaController.Me;
		var blender = Object.FindObjectOfType<CubemapBlender>();
		// Captured before the clock moves, so the asserts check a change of exactly one day rather
		// than an absolute count.
		uint days = UserStats.PlayerAvatar.profile.daysSurvived;

		string log = LevelWorld.Log(() => RunToHour(5.99f));
		Assert.True(cinema.sunrise.isPlaying);
		Assert.False(cinema.sunset.isPlaying);
		Assert.Contains("---SPAWN EVENT - HOUR---", log);
		// The day count rises as the clock reaches 5.99, and it still reads days + 1 at 17.99, so
		// sunset adds no day.
		Assert.Equal(days + 1u, UserStats.PlayerAvatar.profile.daysSurvived);
		// The blend traced over the day: 0.5 at 5.99, 1 at 11.99 and 0 at 23.99. Precision 2
		// compares the values rounded to two decimals.
		Assert.Equal(0.5f, Blend(blender), 2);

		RunToHour(11.99f);
		Assert.Equal(1f, Blend(blender), 2);
		RunToHour(17.99f);
		Assert.True(cinema.sunset.isPlaying);
		Assert.Equal(days + 1u, UserStats.PlayerAvatar.profile.daysSurvived);
		RunToHour(23.99f);
		// The new-day sound comes at 23.99, while the survived-day count already rose at sunrise.
		Assert.True(cinema.newDay.isPlaying);
		Assert.Equal(0f, Blend(blender), 2);
	}

	static bool Playing(SoundtrackHelper track) { return track.GetComponent<AudioSource>().isPlaying; }

	[Fact]
	public void TheMusicFollowsThePlaceTheWeatherCombatAndDeath()
	{
		TestWorld.Reset();
		AroundWorld.Launch();
		CinemaController cinema = CinemaController.Me;
		StandIn.Run(20f);
		Assert.True(Playing(cinema.soundtrackSurface[0]));
		Assert.False(Playing(cinema.soundtrackSpace));

		// Other weather fades the track out; the weather after that starts its own.
		new SRNetworking.MessageWeatherChange(2);
		// Weather 2 is sent twice on purpose. After the first message, 11 seconds only fade track
		// 0 out. After the second, 16 seconds have track 2 playing at full volume.
		StandIn.Run(11f);
		Assert.False(Playing(cinema.soundtrackSurface[0]));
		new SRNetworking.MessageWeatherChange(2);
		StandIn.Run(16f);
		Assert.True(Playing(cinema.soundtrackSurface[2]));
		Assert.Equal(1f, cinema.soundtrackSurface[2].GetComponent<AudioSource>().volume, 2);

		// Combat takes over from the surface music, which comes back after it.
		cinema.CombatStart();
		StandIn.Run(3f);
		Assert.True(Playing(cinema.soundtrackCombat));
		Assert.False(Playing(cinema.soundtrackSurface[2]));
		cinema.NormalStart();
		StandIn.Run(3f);
		Assert.False(Playing(cinema.soundtrackCombat));
		Assert.True(Playing(cinema.soundtrackSurface[2]));

		// Death: the sting and the death music, the surface music gone, the cinematic camera on.
		PlayerHealth.Me.TakeDamage(100000);
		StandIn.Run(1f);
		Assert.True(Player.IsDead);
		Assert.True(cinema.death.isPlaying);
		Assert.True(Playing(cinema.soundtrackDeath));
		Assert.False(Playing(cinema.soundtrackSurface[2]));
		Assert.True(cinema.cameraRig.activeSelf);
	}

	[Fact]
	public void InSpaceTheSpaceMusicPlays()
	{
		TestWorld.Reset();
		AroundWorld.Launch("Debug_Space");
		StandIn.Run(3f);
		Assert.True(Playing(CinemaController.Me.soundtrackSpace));
		Assert.False(Playing(CinemaController.Me.soundtrackSurface[0]));
	}

	[Fact]
	public void ACountdownShowsMinutesAndSecondsAndLoadsItsLevelAtZero()
	{
		TestWorld.Reset();
		AroundWorld.Launch();
		var timer = new GameObject("Timer").AddComponent<Timer>();
		timer.Display = timer.gameObject.AddComponent<TextMesh>();
		timer.countDownSeconds = 62f;
		timer.LevelToLoad = "MainMenu";
		// After a single frame of a 62 s countdown, the text reads 1:01.x or 1:02.x, depending on
		// how the first frame is counted.
		StandIn.Step(StandIn.FrameTime);
		Assert.Matches(@"^1:0[12]\.\d$", timer.Display.text);
		StandIn.Run(3f);
		Assert.Matches(@"^0:5[89]\.\d$", timer.Display.text);
		// One frame plus 3 s plus 57 s is just over 60 s, so the level has not switched yet; two
		// more seconds pass the 62 s mark, and MainMenu is loaded.
		StandIn.Run(57f);
		Assert.Equal("Proteus2", SceneManager.GetActiveScene().name);
		StandIn.Run(2f);
		Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
	}

	[Fact]
	public void TheAmbienceFadesInAndTheSunsFlareStaysBetweenThePlayerAndTheSun()
	{
		TestWorld.Reset();
		AroundWorld.Launch();
		StandIn.Run(2f);
		AudioSource ambience = GameObject.Find("Sky/Ambience").GetComponent<AudioSource>();
		Assert.True(ambience.isPlaying);
		Assert.Equal(0.5f, ambience.volume, 2);

		// After a 300 m sideways move and one frame, the flare must sit 1000 m from the player
		// along the direction to the sun, within 0.1.
		Player.Transform.position += new Vector3(300f, 0f, 0f);
		StandIn.Step(StandIn.FrameTime);
		Vector3 toSun = GameObject.Find("Sun").transform.position - Player.Transform.position;
		Vector3 flare = GameObject.Find("Sky/SunFlare").transform.position;
		Assert.True(Vector3.Distance(Player.Transform.position + toSun.normalized * 1000f, flare) < 0.1f);
	}
}
