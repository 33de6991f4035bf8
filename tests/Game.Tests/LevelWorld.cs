using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

// Helpers for the level jobs: the menu's hand-over to a local single-player game, and the game's
// log while it runs.
public static class LevelWorld
{
	public const string Universe = "Osiris";

	// What the menu leaves when the player launches a local game with this avatar: the avatar saved
	// and read back as the avatar list reads it, the game mode and the scene to load, the
	// multiplayer controller (kept across scenes) in offline mode with the room named after the
	// universe and the planet. Then the loading screen is asked for, as MainMenu.GoToLevel does.
	public static void LaunchLocal(AvatarSettings avatar)
	{
		new GameObject("Messenger").AddComponent<Messenger>();
		var controller = new GameObject("MultiplayerController").AddComponent<MultiplayerController>();
		StandIn.Step(StandIn.FrameTime);

		LocalSaveLoadUtility.SaveLocalPlayer(avatar.name, avatar.localAvatarString);
		string[] saved;
		LocalSaveLoadUtility.LoadAllLocalPlayers(out saved);
		UserStats.PlayerAvatar = AvatarSettings.StringToAvatar(saved[0]);
		MainMenu.CurrentGameMode = GameMode.LOCAL_SINGLEPLAYER;
		MainMenu.SceneToLoad = UserStats.PlayerAvatar.planetName;
		controller.universe = Universe;
		controller.roomToJoin = controller.universe + "_" + MainMenu.SceneToLoad;
		controller.ActivateOfflineMode(null);

		LoadLevel.LevelToLoad = MainMenu.SceneToLoad;
		SceneManager.LoadScene(LevelScenes.LoadingScreen);
	}

	// Runs frames until the condition holds or the game time runs out; true if it held.
	public static bool RunUntil(Func<bool> condition, float seconds)
	{
		for (float t = 0f; t < seconds; t += StandIn.FrameTime)
		{
			if (condition()) return true;
			StandIn.Step(StandIn.FrameTime);
		}
		return condition();
	}

	// The game's log (Debug writes to standard output) while the action runs.
	public static string Log(Action action)
	{
		TextWriter before = Console.Out;
		var log = new StringWriter();
		Console.SetOut(log);
		try
		{
			action();
		}
		finally
		{
			Console.SetOut(before);
		}
		return log.ToString();
	}
}
