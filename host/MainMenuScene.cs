// The "MainMenu" scene: the menu's controllers, panels and cameras, as the scene holds them.
using UnityEngine;

public static class MainMenuScene
{
	public static void Build()
	{
	}
}
