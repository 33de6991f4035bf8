// Stand-in for the Unity engine: Resources, which loads the assets under src/Resources (copied
// beside the assemblies at build) by path without extension. Text files load as TextAsset;
// .json files are prefabs and other assets, built by JsonAssetLoader (which describes the format).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public sealed class Resources
	{
		static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>();

		static Resources() { Engine.ResetHooks.Add(() => s_cache.Clear()); }

		internal static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

		public static Object Load(string path, Type systemTypeInstance)
		{
			Object asset = LoadAsset(path);
			return Pick(asset, systemTypeInstance);
		}

		public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }

		public static T[] LoadAll<T>(string path) where T : Object
		{
			var list = new List<T>();
			foreach (Object o in LoadAll(path, typeof(T))) list.Add((T)o);
			return list.ToArray();
		}

		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			var list = new List<Object>();
			string dir = Path.Combine(Root, path);
			if (!Directory.Exists(dir)) return list.ToArray();
			var files = new List<string>(Directory.GetFiles(dir, "*", SearchOption.AllDirectories));
			files.Sort(StringComparer.Ordinal);
			foreach (string file in files)
			{
				string relative = Path.GetRelativePath(Root, file).Replace('\\', '/');
				relative = relative.Substring(0, relative.Length - Path.GetExtension(relative).Length);
				Object o = Pick(LoadAsset(relative), systemTypeInstance);
				if (o != null) list.Add(o);
			}
			return list.ToArray();
		}

		// A prefab asked for by a component type gives that component of its root, as in Unity.
		static Object Pick(Object asset, Type type)
		{
			if (asset == null) return null;
			if (type.IsInstanceOfType(asset)) return asset;
			var go = asset as GameObject;
			if (go != null && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
			return null;
		}

		static Object LoadAsset(string path)
		{
			Object cached;
			if (s_cache.TryGetValue(path, out cached) && cached != null) return cached;
			Object asset = null;
			string txt = Path.Combine(Root, path + ".txt");
			string json = Path.Combine(Root, path + ".json");
			// Unity also loads .bytes, .csv, .xml and .json files as TextAsset; here only .txt
			// gives a TextAsset, and a .json file is built as a prefab or other asset instead.
			if (File.Exists(txt)) asset = new TextAsset(File.ReadAllText(txt)) { name = Path.GetFileName(path) };
			else if (File.Exists(json)) asset = JsonAssetLoader.Load(path, File.ReadAllText(json), a => s_cache[path] = a);
			if (asset != null) s_cache[path] = asset;
			return asset;
		}
	}

	public class TextAsset : Object
	{
		readonly string m_text;

		public TextAsset() : this("") { }
		public TextAsset(string text) { m_text = text; }

		public string text { get { return m_text; } }
		public byte[] bytes { get { return System.Text.Encoding.UTF8.GetBytes(m_text); } }
		public override string ToString() { return m_text; }
	}
}
