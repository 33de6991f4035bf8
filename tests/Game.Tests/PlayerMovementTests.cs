/*
 * Each test resets the world, spawns a returning player and then holds virtual axes and buttons
 * through StandIn while simulated time runs, measuring position, camera and colliders between
 * runs. Speeds are taken over a second that follows a second of warm-up, so acceleration from rest
 * is left out of the ranges. The Preference:ControlType pref, set before spawning, picks the
 * starting view: 0 gives first person, and without it the player starts in third person. Held
 * input stays held until set back, so axes go to 0 before anything that should be still is
 * measured.
 */
using UnityEngine;
using Xunit;

// The spawned player walks, sprints, crouches, jumps and fires its jetpack from the input
// actions, seen through the first or the third person camera.
public class PlayerMovementTests
{
	/// <summary>
	/// Reads the live transform on each access; locals such as start and walking are snapshots to
	/// compare it against.
	/// </summary>
	static Vector3 Position { get { return Player.Transform.position; } }

	[Fact]
	public void WalkingAndSprintingMoveThePlayerAtTheirSpeedsWithTheCameraBehind()
	{
		TestWorld.Reset();
		PlayerWorld.Spawn();
		Assert.Equal(ControlType.ThirdPerson, Player.ControlType);
		Assert.Same(ThirdPersonCamera.Me.mainCamera, Player.Camera);
		Vector3 start = Position;

		StandIn.SetAxis("Move Vertical", 1f);
		StandIn.Run(1f);
		Vector3 walking = Position;
		StandIn.Run(1f);
		// Walking covers 1.5 to 2.1 m in the measured second.
		Assert.InRange(PlayerWorld.Flat(walking, Position), 1.5f, 2.1f);
		Vector3 heading = (Position - start).normalized;
		Vector3 toPlayer = Position - Player.Camera.transform.position;
		// The horizontal direction from the camera to the player must be within about 45 degrees
		// of the heading (cos 45° ≈ 0.707), which puts the camera behind.
		Assert.InRange(Vector3.Dot(new Vector3(toPlayer.x, 0f, toPlayer.z).normalized, heading), 0.7f, 1f);
		Assert.InRange(toPlayer.magnitude, 4f, 15f);

		StandIn.SetButton("Sprint", true);
		StandIn.Run(1f);
		Vector3 sprinting = Position;
		StandIn.Run(1f);
		// Sprinting covers 4 to 6 m per second.
		Assert.InRange(PlayerWorld.Flat(sprinting, Position), 4f, 6f);

		StandIn.SetButton("Sprint", false);
		StandIn.SetAxis("Move Vertical", 0f);
		StandIn.Run(1f);
		Vector3 stopped = Position;
		StandIn.Run(1f);
		// Once stopped, drift over a second must stay under 5 cm, with the body on the ground at y
		// 0.
		Assert.InRange(PlayerWorld.Flat(stopped, Position), 0f, 0.05f);
		Assert.True(Player.IsGrounded);
		Assert.Equal(0f, Position.y, 2);

		// Crouched, the body is lower and walks slower; Crouch again stands up.
		Press("Crouch");
		CapsuleCollider body = Player.Transform.GetComponent<CapsuleCollider>();
		StandIn.SetAxis("Move Vertical", 1f);
		StandIn.Run(1f);
		// Crouched height is 1.17 against 1.8 standing, and crouched speed is 0.6 to 1.1 m per
		// second.
		Assert.Equal(1.17f, body.height, 2);
		Vector3 crouching = Position;
		StandIn.Run(1f);
		Assert.InRange(PlayerWorld.Flat(crouching, Position), 0.6f, 1.1f);
		Press("Crouch");
		// Standing back up is given half a second before the height is checked.
		StandIn.Run(0.5f);
		Assert.Equal(1.8f, body.height, 2);
	}

	static void Press(string action)
	{
		AroundWorld.Press(action);
	}

	[Fact]
	public void JumpLeavesTheGroundAndLandsAgain()
	{
		TestWorld.Reset();
		PlayerWorld.Spawn();
		float highest = 0f;
		bool leftGround = false;
		StandIn.SetButton("Jump", true);
		// A 0.1 s tap is a jump; the next test shows that holding the button fires the jetpack
		// instead.
		StandIn.Run(0.1f);
		StandIn.SetButton("Jump", false);
		Assert.True(LevelWorld.RunUntil(() =>
		{
			highest = Mathf.Max(highest, Position.y);
			// Latched so the condition turns true only on landing after a takeoff; without it, the
			// first check would pass while still grounded before lift-off.
			leftGround |= !Player.IsGrounded;
			return leftGround && Player.IsGrounded;
		}, 3f));
		Assert.InRange(highest, 1.5f, 4f);
		Assert.Equal(0f, Position.y, 1);

		// Landed, it can walk and jump again.
		StandIn.Run(1f);
		StandIn.SetButton("Jump", true);
		StandIn.Run(0.1f);
		StandIn.SetButton("Jump", false);
		// A second tap leaves the ground within 0.1 s, showing that landing re-enabled the jump.
		Assert.False(Player.IsGrounded);
	}

	[Fact]
	public void HoldingJumpFiresTheJetpackForAWhile()
	{
		TestWorld.Reset();
		PlayerWorld.Spawn();
		// The glow is looked up by path under the player, so renaming that child breaks the test.
		ParticleSystem glow = Player.Transform.Find("IK/RightFootGlow").GetComponent<ParticleSystem>();
		float highest = 0f;
		bool glowed = false;
		StandIn.SetButton("Jump", true);
		LevelWorld.RunUntil(() =>
		{
			highest = Mathf.Max(highest, Position.y);
			glowed |= glow.isPlaying;
			// Returning false makes RunUntil run the whole 2.5 s as a sampling loop; its result is
			// ignored.
			return false;
		}, 2.5f);
		Assert.True(glowed);
		// The peak must reach 6 to 20 m, where a tapped jump stays under 4 m.
		Assert.InRange(highest, 6f, 20f);

		// The thrust lasts its time; then the player comes down.
		Assert.True(LevelWorld.RunUntil(() => Player.IsGrounded, 3f));
		StandIn.SetButton("Jump", false);
		Assert.False(glow.isPlaying);
	}

	[Fact]
	public void FirstPersonViewSitsAtTheHeadAndTurnsTheWayTheBodyWalks()
	{
		TestWorld.Reset();
		PlayerPrefs.SetInt("Preference:ControlType", 0);
		PlayerWorld.Spawn();
		Assert.Equal(ControlType.FirstPerson, Player.ControlType);
		Assert.Same(FirstPersonCamera.Me.mainCamera, Player.Camera);
		Assert.False(ThirdPersonCamera.Me.gameObject.activeSelf);

		// Looking right by a quarter turn, then walking: the player goes where the view looks, and
		// the view stays at the head.
		StandIn.SetAxis("Mouse Look Horizontal", 1f);
		// Yaw starts near 0 from the identity spawn rotation, so the turn counts as a quarter turn
		// once it reaches 90.
		Assert.True(LevelWorld.RunUntil(() => Player.Camera.transform.eulerAngles.y >= 90f, 1f));
		StandIn.SetAxis("Mouse Look Horizontal", 0f);
		StandIn.Run(0.5f);
		float yaw = Player.Camera.transform.eulerAngles.y;
		Vector3 start = Position;
		StandIn.SetAxis("Move Vertical", 1f);
		StandIn.Run(2f);
		Vector3 walked = Position - start;
		// Two seconds from rest, acceleration included, cover 3 to 4 m.
		Assert.InRange(walked.magnitude, 3f, 4f);
		// Atan2(x, z) gives the heading clockwise from +z, the same as Unity's yaw: walking along
		// +x gives Atan2(1, 0) = 90°.
		Assert.Equal(yaw, Mathf.Atan2(walked.x, walked.z) * Mathf.Rad2Deg, 0);
		Vector3 eye = Player.Camera.transform.position - Position;
		Assert.Equal(0f, new Vector2(eye.x, eye.z).magnitude, 1);
		// The camera is over the body's axis and 1.7 m above its base, each to one decimal.
		Assert.Equal(1.7f, eye.y, 1);

		// Looking up tilts the view up.
		StandIn.SetAxis("Mouse Look Vertical", 1f);
		StandIn.Run(0.1f);
		// A forward y above 0.3 is a tilt of about 17° up.
		Assert.True(Player.Camera.transform.forward.y > 0.3f);
	}

	[Fact]
	public void InvertYFromTheOptionsTurnsLookingUpIntoLookingDown()
	{
		TestWorld.Reset();
		PlayerPrefs.SetInt("Preference:ControlType", 0);
		PlayerWorld.Spawn();
		PlayerGUI.Me.BringInOptionsMenu();
		OptionsMenu options = PlayerGUI.Me.optionsMenu;
		options.Toggle_CameraY(true);
		options.SaveOptions();
		PlayerGUI.Me.DismissOptionsMenu(false);
		// The inverted look applies as soon as it is saved, with no restart or respawn.
		Assert.Equal(1, PlayerPrefs.GetInt("InvertY"));
		StandIn.SetAxis("Mouse Look Vertical", 1f);
		StandIn.Run(0.1f);
		Assert.True(Player.Camera.transform.forward.y < -0.3f);
	}

	[Fact]
	public void TheCameraButtonSwitchesViewsExceptInsideAPressurisedDome()
	{
		TestWorld.Reset();
		PlayerWorld.Spawn();
		Press("Camera");
		Assert.Equal(ControlType.FirstPerson, Player.ControlType);
		// The default passed to GetInt is the opposite of the expected value, so a key that was
		// never written fails the check.
		Assert.Equal(0, PlayerPrefs.GetInt("Preference:ControlType", 1));
		StandIn.SetButton("Camera", true);
		StandIn.Step(StandIn.FrameTime);
		StandIn.SetButton("Camera", false);
		StandIn.Run(0.5f);
		Assert.Equal(ControlType.ThirdPerson, Player.ControlType);
		Assert.Equal(1, PlayerPrefs.GetInt("Preference:ControlType", 0));

		// Walking into a pressurised dome forces the first person view; the button cannot change
		// it there; out of the dome the chosen view comes back.
		PlayerWorld.Dome(Position + new Vector3(0f, 0f, 7f));
		// The dome is placed 7 m ahead, and one frame passes before walking into it.
		StandIn.Step(StandIn.FrameTime);
		StandIn.SetAxis("Move Vertical", 1f);
		Assert.True(LevelWorld.RunUntil(() => Player.IsInPressurizedStructure, 5f));
		StandIn.SetAxis("Move Vertical", 0f);
		StandIn.Run(0.5f);
		Assert.Equal(ControlType.FirstPerson, Player.ControlType);
		StandIn.SetButton("Camera", true);
		StandIn.Step(StandIn.FrameTime);
		StandIn.SetButton("Camera", false);
		StandIn.Run(0.5f);
		// Inside the dome the pressed button leaves the view as it is.
		Assert.Equal(ControlType.FirstPerson, Player.ControlType);

		StandIn.SetAxis("Move Vertical", -1f);
		Assert.True(LevelWorld.RunUntil(() => !Player.IsInPressurizedStructure, 10f));
		StandIn.SetAxis("Move Vertical", 0f);
		StandIn.Run(0.5f);
		// Third person comes back because the pref still holds 1 from the earlier switch.
		Assert.Equal(ControlType.ThirdPerson, Player.ControlType);
	}

	[Fact]
	public void InFirstPersonTheHelmetSwaysWithTheWalkAndABodyThatHitsThePlayerIsPushedOff()
	{
		TestWorld.Reset();
		PlayerPrefs.SetInt("Preference:ControlType", 0);
		PlayerWorld.Spawn();
		Transform helmet = PlayerGUI.Me.firstPersonHelmet.transform;
		Assert.True(helmet.gameObject.activeInHierarchy);

		// Walking forward shifts the helmet interior forward; stopping brings it back.
		StandIn.SetAxis("Move Vertical", 1f);
		StandIn.Run(1f);
		// Walking shifts the helmet 3 to 5 cm forward; two seconds after stopping it is within 5
		// mm of rest.
		Assert.InRange(helmet.localPosition.z, 0.03f, 0.05f);
		StandIn.SetAxis("Move Vertical", 0f);
		StandIn.Run(2f);
		Assert.InRange(helmet.localPosition.z, 0f, 0.005f);

		// A crate that falls against the player's side is shoved away from it.
		var crate = new GameObject("Crate");
		crate.AddComponent<BoxCollider>();
		crate.AddComponent<Rigidbody>();
		// The crate starts 0.8 m to the player's side and 1.5 m up, so it falls against the body
		// and must end more than 1.5 m away along x.
		crate.transform.position = Position + new Vector3(0.8f, 1.5f, 0f);
		StandIn.Run(1f);
		Assert.True(crate.transform.position.x - Position.x > 1.5f);
	}
}
