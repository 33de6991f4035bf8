// Stand-in for the Unity engine: scenes. A scene is built by the method that the host registers
// for its name (StandIn.RegisterScene); loading runs as Unity's does, single or additive, sync or
// async with activation held at progress 0.9.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		Single = 0,
		Additive = 1
	}

	internal sealed class SceneData
	{
		static int s_nextHandle;
		internal static readonly Dictionary<string, Action> Table = new Dictionary<string, Action>();
		internal static readonly List<SceneData> Loaded = new List<SceneData>();
		internal static readonly List<AsyncOperation> Pending = new List<AsyncOperation>();
		internal static SceneData Active;
		internal static SceneData Building;
		internal static SceneData DontDestroyOnLoad;

		internal readonly string name;
		internal readonly int handle = ++s_nextHandle;
		internal readonly List<GameObject> roots = new List<GameObject>();
		internal bool isLoaded = true;

		SceneData(string name) { this.name = name; }

		static SceneData() { ResetAll(); }

		internal static SceneData ForNewObjects { get { return Building ?? Active; } }

		internal static void ResetAll()
		{
			Table.Clear();
			Loaded.Clear();
			Pending.Clear();
			Building = null;
			DontDestroyOnLoad = new SceneData("DontDestroyOnLoad");
			Active = new SceneData("");
			Loaded.Add(Active);
		}

		internal static AsyncOperation Request(string name, LoadSceneMode mode, bool async)
		{
			if (!Table.ContainsKey(name))
			{
				Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
				return null;
			}
			var op = new AsyncOperation { sceneName = name, mode = mode, isSceneLoad = true, immediate = !async };
			Pending.Add(op);
			return op;
		}

		// Runs at the start of each frame: a synchronous load completes in the frame after it was
		// asked for; an async one advances a step a frame and activates once allowed.
		internal static void ProcessLoads()
		{
			while (Pending.Count > 0)
			{
				AsyncOperation op = Pending[0];
				if (!op.immediate && op.progress < 0.9f)
				{
					// Progress here rises by a fixed 0.3 a frame up to 0.9, so an async load waits
					// three frames; Unity's progress follows the actual loading work.
					op.progress = Math.Min(0.9f, op.progress + 0.3f);
					foreach (AsyncOperation other in Pending.ToArray())
						if (other != op && !other.immediate && other.progress < 0.9f) other.progress = Math.Min(0.9f, other.progress + 0.3f);
					return;
				}
				if (!op.immediate && !op.allowSceneActivation) return;
				Pending.RemoveAt(0);
				Build(op.sceneName, op.mode);
				op.progress = 1f;
				op.isDone = true;
			}
		}

		static void Build(string name, LoadSceneMode mode)
		{
			if (mode == LoadSceneMode.Single)
			{
				foreach (SceneData scene in Loaded.ToArray())
				{
					foreach (GameObject go in scene.roots.ToArray()) Engine.DestroyNow(go);
					scene.isLoaded = false;
				}
				Loaded.Clear();
			}
			var data = new SceneData(name);
			Loaded.Add(data);
			if (mode == LoadSceneMode.Single) Active = data;
			Building = data;
			Engine.BeginBatch();
			try
			{
				Table[name]();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			finally
			{
				Building = null;
				Engine.EndBatch();
			}
		}
	}

	public struct Scene
	{
		readonly SceneData m_data;

		internal Scene(SceneData data) { m_data = data; }

		public string name { get { return m_data != null ? m_data.name : null; } }
		public bool isLoaded { get { return m_data != null && m_data.isLoaded; } }
		public int handle { get { return m_data != null ? m_data.handle : 0; } }
		public bool IsValid() { return m_data != null; }

		public GameObject[] GetRootGameObjects()
		{
			return m_data != null ? m_data.roots.FindAll(go => !go.m_destroyed).ToArray() : new GameObject[0];
		}

		public static bool operator ==(Scene lhs, Scene rhs) { return lhs.m_data == rhs.m_data; }
		public static bool operator !=(Scene lhs, Scene rhs) { return lhs.m_data != rhs.m_data; }
		public override bool Equals(object other) { return other is Scene && ((Scene)other).m_data == m_data; }
		public override int GetHashCode() { return handle; }
	}

	/// <summary>
	/// Unity's SceneManager also has the sceneLoaded event, loading by build index,
	/// UnloadSceneAsync and SetActiveScene; this one has none of them.
	/// </summary>
	public static class SceneManager
	{
		public static int sceneCount { get { return SceneData.Loaded.Count; } }

		public static Scene GetActiveScene() { return new Scene(SceneData.Active); }

		public static Scene GetSceneAt(int index) { return new Scene(SceneData.Loaded[index]); }

		public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
		public static void LoadScene(string sceneName, LoadSceneMode mode) { SceneData.Request(sceneName, mode, false); }
		public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { return SceneData.Request(sceneName, mode, true); }
	}
}
