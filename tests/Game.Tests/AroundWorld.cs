using System.Collections.Generic;
using UnityEngine;

// Helpers for the jobs of the world around the player (terrain, hazards, station, missions, time
// of day, camera effects, debug tools): a new avatar launched into a level, key presses, and a
// listener on the game's message bus.
public static class AroundWorld
{
	// A new avatar launched from the menu into the scene (its planet), until its player has stood
	// there for two seconds; gives the game's log.
	public static string Launch(string scene = "Proteus2", string name = "Rook")
	{
		var avatar = new AvatarSettings(0, name) { planetName = scene };
		return Launch(avatar);
	}

	public static string Launch(AvatarSettings avatar)
	{
		return LevelWorld.Log(() =>
		{
			LevelWorld.LaunchLocal(avatar);
			LevelWorld.RunUntil(() => Player.Transform != null, 30f);
			StandIn.Run(2f);
		});
	}

	// A key held for one frame, then the frame after it.
	public static void Press(KeyCode key)
	{
		StandIn.SetKey(key, true);
		StandIn.Step(StandIn.FrameTime);
		StandIn.SetKey(key, false);
		StandIn.Step(StandIn.FrameTime);
	}

	// A named button or action held for one frame, then the frame after it.
	public static void Press(string button)
	{
		StandIn.SetButton(button, true);
		StandIn.Step(StandIn.FrameTime);
		StandIn.SetButton(button, false);
		StandIn.Step(StandIn.FrameTime);
	}

	// Every object of the type that shows up while the frames run, once each.
	public static List<T> Collect<T>(float seconds) where T : Object
	{
		var seen = new List<T>();
		for (float t = 0f; t < seconds; t += StandIn.FrameTime)
		{
			foreach (T o in Object.FindObjectsOfType<T>())
				if (!seen.Contains(o)) seen.Add(o);
			StandIn.Step(StandIn.FrameTime);
		}
		return seen;
	}
}

// A listener on the game's "gameplay" channel that keeps the camera messages it hears.
public class CameraMessages
{
	public readonly List<MessageCameraEarthQuake> quakes = new List<MessageCameraEarthQuake>();
	public readonly List<MessageCameraBombShake> blasts = new List<MessageCameraBombShake>();

	public CameraMessages() { Messenger.use.Listen("gameplay", this); }

	void _CameraEarthQuake(MessageCameraEarthQuake msg) { quakes.Add(msg); }
	void _CameraBombShake(MessageCameraBombShake msg) { blasts.Add(msg); }
}
