using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

// What each test starts from: a reset engine, the game's static state as a fresh process has it,
// an empty data folder, and the host's scene table.
public static class TestWorld
{
	static List<KeyValuePair<FieldInfo, object>> s_initial;

	public static string DataPath { get; private set; }

	public static void Reset()
	{
		StandIn.Reset();
		RestoreGameStatics();
		DataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(DataPath);
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", DataPath);
		Scenes.Register();
	}

	// A restart of the program: the same as Reset, but the data folder (saves, PlayerPrefs) stays.
	public static void Restart()
	{
		string data = DataPath;
		Reset();
		Directory.Delete(DataPath, true);
		DataPath = data;
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", data);
	}

	// Loads a scene of the host's table as the program does, and runs its first frame.
	public static void Load(string scene)
	{
		SceneManager.LoadScene(scene);
		StandIn.Step(StandIn.FrameTime);
	}

	// A typed command through the host's own command loop, as the program reads it from a line.
	public static void Command(string line)
	{
		object words = typeof(Program).GetMethod("Split", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { line });
		typeof(Program).GetMethod("Run", BindingFlags.NonPublic | BindingFlags.Static, null, new[] { typeof(List<string>) }, null).Invoke(null, new[] { words });
	}

	// The scripts keep state in static fields (singletons, the signed-in user, the game mode):
	// each goes back to the value it had when its class was first used; a collection that was
	// there from the start gets its first contents back.
	static void RestoreGameStatics()
	{
		if (s_initial == null)
		{
			s_initial = new List<KeyValuePair<FieldInfo, object>>();
			foreach (Type type in typeof(SplashScreen).Assembly.GetTypes())
			{
				if (type.IsGenericTypeDefinition) continue;
				foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsLiteral) continue;
					object value = f.GetValue(null);
					s_initial.Add(new KeyValuePair<FieldInfo, object>(f, Snapshot(value)));
				}
			}
			return;
		}
		foreach (var pair in s_initial)
		{
			FieldInfo f = pair.Key;
			object current = f.GetValue(null);
			if (pair.Value is Contents array && current is Array items && current == array.source)
			{
				for (int i = 0; i < items.Length && i < array.items.Count; i++) items.SetValue(array.items[i], i);
			}
			else if (pair.Value is Contents contents && current is IList list && current == contents.source)
			{
				list.Clear();
				foreach (object item in contents.items) list.Add(item);
			}
			else if (pair.Value is Contents map && current is IDictionary dictionary && current == map.source)
			{
				dictionary.Clear();
				for (int i = 0; i < map.items.Count; i += 2) dictionary[map.items[i]] = map.items[i + 1];
			}
			else if (!f.IsInitOnly)
			{
				f.SetValue(null, pair.Value is Contents c ? c.source : pair.Value);
			}
		}
	}

	class Contents
	{
		public object source;
		public List<object> items = new List<object>();
	}

	static object Snapshot(object value)
	{
		if (value is IList list)
		{
			var c = new Contents { source = value };
			foreach (object item in list) c.items.Add(item);
			return c;
		}
		if (value is IDictionary dictionary)
		{
			var c = new Contents { source = value };
			foreach (DictionaryEntry e in dictionary) { c.items.Add(e.Key); c.items.Add(e.Value); }
			return c;
		}
		return value;
	}
}
