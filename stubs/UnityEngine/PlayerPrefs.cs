// Stand-in for the Unity engine: PlayerPrefs, typed key/value preferences kept in memory and in
// the file PlayerPrefs.txt under Application.persistentDataPath. The file is read at first use
// (and again after StandIn.Reset) and written on Save and on every change. One key a line:
// the type (int, float, string), a tab, the key, a tab, the value; tabs, line breaks and
// backslashes in keys and strings are written as \t, \n, \r and \\.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public sealed class PlayerPrefs
	{
		static Dictionary<string, object> s_values;

		static PlayerPrefs() { Engine.ResetHooks.Add(() => s_values = null); }

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue) { return Get(key, defaultValue); }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }

		public static bool HasKey(string key) { return Values.ContainsKey(key); }

		public static void DeleteKey(string key)
		{
			if (Values.Remove(key)) Save();
		}

		public static void DeleteAll()
		{
			Values.Clear();
			Save();
		}

		public static void Save()
		{
			var sb = new StringBuilder();
			foreach (var pair in Values)
			{
				string type, text;
				if (pair.Value is int) { type = "int"; text = ((int)pair.Value).ToString(CultureInfo.InvariantCulture); }
				else if (pair.Value is float) { type = "float"; text = ((float)pair.Value).ToString("R", CultureInfo.InvariantCulture); }
				else { type = "string"; text = Escape((string)pair.Value); }
				sb.Append(type).Append('\t').Append(Escape(pair.Key)).Append('\t').Append(text).Append('\n');
			}
			string path = FilePath;
			string temp = path + ".tmp";
			File.WriteAllText(temp, sb.ToString());
			File.Move(temp, path, true);
		}

		static void Set(string key, object value)
		{
			Values[key] = value;
			Save();
		}

		// A key stored as another type reads as the default, as in Unity.
		static T Get<T>(string key, T defaultValue)
		{
			object value;
			return Values.TryGetValue(key, out value) && value is T ? (T)value : defaultValue;
		}

		static Dictionary<string, object> Values
		{
			get
			{
				if (s_values == null) s_values = Read();
				return s_values;
			}
		}

		static Dictionary<string, object> Read()
		{
			var values = new Dictionary<string, object>();
			string path = FilePath;
			if (!File.Exists(path)) return values;
			foreach (string line in File.ReadAllLines(path))
			{
				string[] parts = line.Split('\t');
				if (parts.Length != 3) continue;
				string key = Unescape(parts[1]);
				int i;
				float f;
				if (parts[0] == "int" && int.TryParse(parts[2], NumberStyles.Integer, CultureInfo.InvariantCulture, out i)) values[key] = i;
				else if (parts[0] == "float" && float.TryParse(parts[2], NumberStyles.Float, CultureInfo.InvariantCulture, out f)) values[key] = f;
				else if (parts[0] == "string") values[key] = Unescape(parts[2]);
			}
			return values;
		}

		static string Escape(string s)
		{
			return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
		}

		static string Unescape(string s)
		{
			var sb = new StringBuilder(s.Length);
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				if (c != '\\' || i + 1 == s.Length) { sb.Append(c); continue; }
				char next = s[++i];
				sb.Append(next == 't' ? '\t' : next == 'n' ? '\n' : next == 'r' ? '\r' : next);
			}
			return sb.ToString();
		}
	}
}
