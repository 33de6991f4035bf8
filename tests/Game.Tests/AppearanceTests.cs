using UnityEngine;
using Xunit;

// The avatar's class and colours on the player's model, the flashlight, the voice and the
// footsteps.
public class AppearanceTests
{
	static PlayerMaterialManager.CharacterParts Parts { get { return PlayerMaterialManager.Me.characterParts; } }

	static void Press(string action)
	{
		// Held for one frame, then released without a further step, so the caller's next Step or
		// Run is the first frame with the button up.
		StandIn.SetButton(action, true);
		StandIn.Step(StandIn.FrameTime);
		StandIn.SetButton(action, false);
	}

	[Fact]
	public void TheAvatarsClassAndColoursDressTheModelSeenInThirdPersonOnly()
	{
		TestWorld.Reset();
		var avatar = new AvatarSettings(0, "Rook") { avatarClass = AvatarClass.ENGINEER, primaryColor = 3, secondaryColor = 1, detailColor = 4, glowColor = 2 };
		PlayerWorld.Spawn(avatar);
		Assert.Equal(ControlType.ThirdPerson, Player.ControlType);
		foreach (Renderer part in new[] { Parts.helmet, Parts.body, Parts.legs, Parts.gloves })
		{
			Assert.True(part.enabled);
			Assert.StartsWith("Engineer_", part.material.name);
			Assert.Equal(avatar.primaryAvatarColor, part.material.GetColor("_Primary"));
			Assert.Equal(avatar.secondaryAvatarColor, part.material.GetColor("_Secondary"));
			Assert.Equal(avatar.detailAvatarColor, part.material.GetColor("_DetailColor"));
			Assert.Equal(avatar.glowAvatarColor, part.material.GetColor("_EmissionColor"));
		}
		// Without this, one colour filling every slot could pass the per-slot checks above.
		Assert.NotEqual(avatar.primaryAvatarColor, avatar.secondaryAvatarColor);

		Press("Camera");
		// Press leaves the release unstepped, so this frame runs with the button up before the
		// control type is checked.
		StandIn.Step(StandIn.FrameTime);
		Assert.Equal(ControlType.FirstPerson, Player.ControlType);
		Assert.False(Parts.body.enabled);
		Assert.False(Parts.helmet.enabled);
	}

	[Fact]
	public void TheLightActionFadesTheFlashlightInAndOutWhereTheViewLooks()
	{
		TestWorld.Reset();
		// Set before Spawn so the spawned player starts from this preference.
		PlayerPrefs.SetInt("Preference:ControlType", 0);
		PlayerWorld.Spawn();
		Light light = Player.Transform.Find("Flashlight/Light").GetComponent<Light>();
		Assert.False(light.enabled);

		Press("Light");
		Assert.True(Player.FlashLightState);
		Assert.True(light.enabled);
		// After 0.2 s the fade is only partway, so the intensity lies strictly between off and the
		// full value of about 3.
		StandIn.Run(0.2f);
		Assert.InRange(light.intensity, 0.3f, 2.7f);
		StandIn.Run(0.5f);
		Assert.InRange(light.intensity, 2.7f, 3.3f);
		Assert.True(Vector3.Dot(light.transform.forward, Player.Camera.transform.forward) > 0.95f);

		// Turning the view turns the beam with it.
		StandIn.SetAxis("Mouse Look Horizontal", 1f);
		StandIn.Run(0.3f);
		StandIn.SetAxis("Mouse Look Horizontal", 0f);
		StandIn.Run(1f);
		Assert.True(Vector3.Dot(light.transform.forward, Player.Camera.transform.forward) > 0.95f);

		Press("Light");
		Assert.False(Player.FlashLightState);
		// After 0.7 s the fade-out has reached about zero, and the controller and light have both
		// switched off.
		StandIn.Run(0.7f);
		Assert.InRange(light.intensity, -0.3f, 0.3f);
		Assert.False(light.GetComponentInParent<FlashlightController>().enabled);
		Assert.False(light.enabled);
	}

	[Fact]
	public void AHitMakesThePlayerCryOut()
	{
		TestWorld.Reset();
		PlayerWorld.Spawn();
		AudioSource mouth = PlayerSoundController.Me.playerMouth;
		Assert.False(mouth.isPlaying);
		PlayerHealth.Me.TakeDamage(1);
		Assert.True(mouth.isPlaying);
	}

	[Fact]
	public void FootstepsSoundAsTheSurfaceStepsOnAndPrintTheTerrain()
	{
		TestWorld.Reset();
		PlayerWorld.Spawn();
		AudioSource left = PlayerSoundController.Me.footstepLeft;
		Transform prints = FXManager.Me.transform.Find("FootSteps");
		Assert.False(left.isPlaying);

		// Onto a metal floor: the metal clip (a quarter of a second).
		var floor = new GameObject("Deck") { tag = "Metal" };
		floor.transform.position = Player.Transform.position + new Vector3(0f, 0f, 4f);
		floor.AddComponent<BoxCollider>().size = new Vector3(4f, 0.1f, 4f);
		StandIn.SetAxis("Move Vertical", 1f);
		// Walking forward carries the player onto the deck 4 m ahead; the step is allowed 3 s to
		// sound.
		Assert.True(LevelWorld.RunUntil(() => left.isPlaying, 3f));
		// The metal clip lasts a quarter second: still playing at 0.2 s, stopped by 0.3 s.
		StandIn.Run(0.2f);
		Assert.True(left.isPlaying);
		StandIn.Run(0.1f);
		Assert.False(left.isPlaying);
		StandIn.Run(1f);
		StandIn.SetAxis("Move Vertical", 0f);
		StandIn.Run(0.5f);
		// Counted after stopping on the deck, so only prints made on the way back can raise it.
		int printed = prints.childCount;

		// Back on the terrain: the dirt clip, and a footprint.
		StandIn.SetAxis("Move Vertical", -1f);
		Assert.True(LevelWorld.RunUntil(() => left.isPlaying, 5f));
		StandIn.SetAxis("Move Vertical", 0f);
		// The dirt clip still plays at 0.3 s but has ended by 0.45 s.
		StandIn.Run(0.3f);
		Assert.True(left.isPlaying);
		StandIn.Run(0.15f);
		Assert.False(left.isPlaying);
		Assert.True(prints.childCount > printed);
	}
}
