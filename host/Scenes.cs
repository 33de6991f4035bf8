// The scene table: for each scene that the game loads by name, the method that creates its root
// objects with the game's components and sets the references that the scripts read and do not
// look up themselves. Engine scenes are not written; this stands in for them.
using System;
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
	public const string First = "SplashScreen";

	public static void Register()
	{
		Add(First, BuildSplashScreen);
		Add("MainMenu", MainMenuScene.Build);
		LevelScenes.Register(Add);
	}

	static void Add(string name, Action build)
	{
		StandIn.RegisterScene(name, () =>
		{
			Console.WriteLine("Scene loaded: " + name);
			build();
		});
	}

	// Two logos under the splash controller.
	static void BuildSplashScreen()
	{
		var root = new GameObject("SplashScreen");
		var splash = root.AddComponent<SplashScreen>();
		splash.splashImageReverb = Child<Image>(root, "LogoReverb");
		splash.splashImageSylaniaFire = Child<Image>(root, "LogoSylaniaFire");
	}

	internal static T Child<T>(GameObject parent, string name) where T : Component
	{
		var go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		return go.AddComponent<T>();
	}
}
