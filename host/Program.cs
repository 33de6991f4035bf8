// The start: loads the splash scene as the game's player would, then runs frames at 60 per second
// of game time, no faster than the wall clock (web requests take real time), while it reads the
// typed commands that stand in for the player's keyboard, mouse and UI clicks, one a line, from
// standard input or from the file given with --script.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public static class Program
{
	public static int Main(string[] args)
	{
		TextReader input = Console.In;
		for (int i = 0; i < args.Length; i++)
			if (args[i] == "--script" && i + 1 < args.Length) input = new StreamReader(args[++i]);

		StandIn.Reset();
		Scenes.Register();
		SceneManager.LoadScene(Scenes.First);
		StandIn.Step(StandIn.FrameTime);

		string line;
		while (!StandIn.QuitRequested && (line = input.ReadLine()) != null)
		{
			List<string> words = Split(line);
			if (words.Count == 0 || words[0].StartsWith("#")) continue;
			try
			{
				Run(words);
			}
			catch (Exception e)
			{
				Console.WriteLine("Command failed: " + line + ": " + e.Message);
			}
		}
		Application.Quit();
		return 0;
	}

	static void Run(List<string> words)
	{
		switch (words[0])
		{
			case "wait":
				Run(Number(words[1]));
				break;
			case "call":
				Call(words[1], words.Count > 2 ? words[2] : null);
				StandIn.Step(StandIn.FrameTime);
				break;
			case "drag":
				Drag(words[1], words[2]);
				StandIn.Step(StandIn.FrameTime);
				break;
			case "press":
				SetPressed(words[1], true);
				Run(words.Count > 2 ? Number(words[2]) : StandIn.FrameTime);
				SetPressed(words[1], false);
				StandIn.Step(StandIn.FrameTime);
				break;
			case "axis":
				StandIn.SetAxis(words[1], Number(words[2]));
				if (words.Count > 3)
				{
					Run(Number(words[3]));
					StandIn.SetAxis(words[1], 0f);
				}
				StandIn.Step(StandIn.FrameTime);
				break;
			case "quit":
				Application.Quit();
				break;
			default:
				Console.WriteLine("Unknown command: " + words[0]);
				break;
		}
	}

	// Frames at 60 per second of game time, each one waiting for the wall clock to reach it.
	static void Run(float seconds)
	{
		int frames = Mathf.Max(1, Mathf.RoundToInt(seconds / StandIn.FrameTime));
		var clock = System.Diagnostics.Stopwatch.StartNew();
		for (int i = 1; i <= frames && !StandIn.QuitRequested; i++)
		{
			StandIn.Step(StandIn.FrameTime);
			int ahead = (int)(i * StandIn.FrameTime * 1000f - clock.ElapsedMilliseconds);
			if (ahead > 0) Thread.Sleep(ahead);
		}
	}

	static void SetPressed(string name, bool down)
	{
		KeyCode key;
		if (Enum.TryParse(name, out key))
		{
			StandIn.SetKey(key, down);
			if (key >= KeyCode.Mouse0 && key <= KeyCode.Mouse6) StandIn.SetMouseButton(key - KeyCode.Mouse0, down);
		}
		StandIn.SetButton(name, down);
	}

	// What a UI button's persistent listener does: calls the public method on the active object of
	// that type, else on an inactive one in the loaded scenes (a listener holds its target whether
	// it is shown or not: a colour button opens the hidden swatch grid); "Type.Method@NAME" on the
	// one that NAME names.
	static void Call(string target, string argument)
	{
		int at = target.IndexOf('@');
		string name = at < 0 ? null : target.Substring(at + 1);
		if (at >= 0) target = target.Substring(0, at);
		int dot = target.LastIndexOf('.');
		Type type = typeof(SplashScreen).Assembly.GetType(target.Substring(0, dot), true);
		string methodName = target.Substring(dot + 1);
		UnityEngine.Object receiver = name != null ? Named(type, name) : UnityEngine.Object.FindObjectOfType(type) ?? FindInactive(type);
		if (receiver == null) throw new InvalidOperationException("no " + type.Name + " " + name + " in the scene");
		int count = argument == null ? 0 : 1;
		MethodInfo method = Array.Find(type.GetMethods(BindingFlags.Instance | BindingFlags.Public), m => m.Name == methodName && m.GetParameters().Length == count);
		if (method == null) throw new MissingMethodException(type.Name, methodName);
		object[] values = count == 0 ? null : new[] { Convert(argument, method.GetParameters()[0].ParameterType) };
		method.Invoke(receiver, values);
	}

	static UnityEngine.Object FindInactive(Type type)
	{
		for (int i = 0; i < SceneManager.sceneCount; i++)
			foreach (GameObject root in SceneManager.GetSceneAt(i).GetRootGameObjects())
			{
				Component[] found = root.GetComponentsInChildren(type, true);
				if (found.Length > 0) return found[0];
			}
		return null;
	}

	// The component of that type on the object that a name or the end of a path names ("StructuresTab",
	// "Backpack/Slot3"), or inside it, shown or not; "NAME#2" is the second object so named.
	static Component Named(Type type, string name)
	{
		int hash = name.LastIndexOf('#');
		int count = hash < 0 ? 1 : int.Parse(name.Substring(hash + 1));
		if (hash >= 0) name = name.Substring(0, hash);
		for (int i = 0; i < SceneManager.sceneCount; i++)
			foreach (GameObject root in SceneManager.GetSceneAt(i).GetRootGameObjects())
				foreach (Transform t in root.GetComponentsInChildren<Transform>(true))
				{
					Component found = ("/" + PathOf(t)).EndsWith("/" + name) ? t.gameObject.GetComponentInChildren(type, true) : null;
					if (found != null && --count == 0) return found;
				}
		return null;
	}

	static string PathOf(Transform t) { return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name; }

	// A drag with the left button from one named object onto another, as the event system sends
	// it: begin drag to the first's drag handler, drop to the other's drop handler, end drag.
	static void Drag(string from, string onto)
	{
		var drag = new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left, dragging = true };
		var dragged = Named(typeof(IBeginDragHandler), from);
		var target = Named(typeof(IDropHandler), onto);
		if (dragged == null || target == null) throw new InvalidOperationException("nothing to drag from " + from + " onto " + onto);
		((IBeginDragHandler)dragged).OnBeginDrag(drag);
		((IDropHandler)target).OnDrop(drag);
		((IEndDragHandler)dragged).OnEndDrag(drag);
	}

	// An argument for an object parameter names the active GameObject (or its component of that type).
	static object Convert(string text, Type type)
	{
		if (type == typeof(string)) return text;
		if (typeof(UnityEngine.Object).IsAssignableFrom(type))
		{
			GameObject go = GameObject.Find(text);
			if (go == null) throw new InvalidOperationException("no active object " + text);
			return type == typeof(GameObject) ? (object)go : go.GetComponent(type);
		}
		if (type.IsEnum) return Enum.Parse(type, text, true);
		return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
	}

	static float Number(string text) { return float.Parse(text, CultureInfo.InvariantCulture); }

	// Words split on spaces; a quoted word may hold spaces ("Move Vertical").
	static List<string> Split(string line)
	{
		var words = new List<string>();
		var word = new StringBuilder();
		bool quoted = false, any = false;
		foreach (char c in line.Trim())
		{
			if (c == '"') { quoted = !quoted; any = true; continue; }
			if (c == ' ' && !quoted)
			{
				if (any) words.Add(word.ToString());
				word.Clear();
				any = false;
				continue;
			}
			word.Append(c);
			any = true;
		}
		if (any) words.Add(word.ToString());
		return words;
	}
}
