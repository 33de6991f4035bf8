using System.Linq;
using UnityEngine;
using Xunit;

// The start-up missions of a new avatar: the current mission on the HUD, completed by the
// game's own calls with its XP and the "Mission Complete" message, the details (M), skipping
// (Q), and the progress kept in the profile's mission log across a restart.
public class MissionTests
{
	static PopupMessage LastCenterMessage()
	{
		return PlayerGUI.Me.popupContainer.GetComponentsInChildren<PopupMessage>().Last();
	}

	[Fact]
	public void MissionsShowCompleteSkipAndComeBackAfterARestart()
	{
		TestWorld.Reset();
		string log = AroundWorld.Launch();
		MissionSystem missions = MissionSystem.Me;
		Assert.Equal("Switch between first and third person view", missions.textCurrentMission.text);
		Assert.False(missions.menuDetailsPanel.activeSelf);

		// The camera key switches the view, which completes the first mission.
		uint xp = PlayerLevel.Me.xp;
		AroundWorld.Press("Camera");
		Assert.Equal(ControlType.ThirdPerson, Player.ControlType);
		Assert.Equal("Mission Complete", LastCenterMessage().text.text);
		Assert.Equal("Switch between first and third person view", LastCenterMessage().textDetail.text);
		Assert.Equal(xp + 25, PlayerLevel.Me.xp);
		Assert.Equal("Repair the breach in your suit", missions.textCurrentMission.text);

		// M shows the details, Q (only while they show) skips the mission, naming it, without XP.
		AroundWorld.Press(KeyCode.Q);
		Assert.Equal("Repair the breach in your suit", missions.textCurrentMission.text);
		AroundWorld.Press(KeyCode.M);
		Assert.True(missions.menuDetailsPanel.activeSelf);
		Assert.StartsWith("Your suit was torn in the crash", missions.textMissionDetails.text);
		AroundWorld.Press(KeyCode.Q);
		Assert.Equal("Repair the breach in your suit", LastCenterMessage().textDetail.text);
		Assert.Equal("Open the survival kit", missions.textCurrentMission.text);
		Assert.Equal(xp + 25, PlayerLevel.Me.xp);
		AroundWorld.Press(KeyCode.M);
		Assert.False(missions.menuDetailsPanel.activeSelf);

		Assert.Equal("Missions/Startup|1|1|0|0|0|0|0|0|0", UserStats.PlayerAvatar.profile.missionLog);

		// Quitting saves the profile; the avatar comes back to the third mission.
		PlayerGUI.Me.ConfirmQuitApplication();
		StandIn.Step(StandIn.FrameTime);
		Assert.True(StandIn.QuitRequested);
		TestWorld.Restart();
		string[] saved;
		LocalSaveLoadUtility.LoadAllLocalPlayers(out saved);
		AvatarSettings avatar = AvatarSettings.StringToAvatar(saved[0]);
		Assert.Equal("Missions/Startup|1|1|0|0|0|0|0|0|0", avatar.profile.missionLog);
		log += AroundWorld.Launch(avatar);
		Assert.False(God.Me.enterAtCrashSite);
		Assert.Equal("Open the survival kit", MissionSystem.Me.textCurrentMission.text);
		Assert.DoesNotContain("Exception", log);
	}
}
