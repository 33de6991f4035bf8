// Stand-in for the Unity engine: the player loop that Unity runs natively. It keeps the live
// objects and scenes, delivers the MonoBehaviour messages in Unity's order, runs coroutines and
// Invoke timers, destroys at the end of the frame and clones hierarchies for Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	internal static class Engine
	{
		internal static readonly object NoArgument = new object();

		static readonly List<GameObject> s_gameObjects = new List<GameObject>();
		static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
		static readonly List<InvokeEntry> s_invokes = new List<InvokeEntry>();
		static readonly List<KeyValuePair<Object, float>> s_destroyQueue = new List<KeyValuePair<Object, float>>();
		static readonly List<Component> s_pendingActivation = new List<Component>();
		static readonly Dictionary<string, MethodInfo> s_methodCache = new Dictionary<string, MethodInfo>();
		static int s_batchDepth;

		internal static bool CreatingAssets;
		internal static bool QuitRequested;
		internal static readonly List<Action<float>> FixedStepHooks = new List<Action<float>>();
		// Called once a frame after Update and the coroutines, before LateUpdate (the animation step).
		internal static readonly List<Action> FrameHooks = new List<Action>();
		internal static readonly List<Action> ResetHooks = new List<Action>();
		// Called once a frame after LateUpdate, where Unity draws the frame (renderers' visibility).
		internal static readonly List<Action> RenderHooks = new List<Action>();
		// Called once at the start of each frame, after the scene loads and Starts and before
		// the fixed steps (the networking plugin's message pump).
		internal static readonly List<Action> FrameStartHooks = new List<Action>();

		// Time, read by UnityEngine.Time.
		internal static float time, deltaTime, unscaledTime, unscaledDeltaTime, fixedTime, timeScale = 1f, fixedDeltaTime = 0.02f;
		internal static int frameCount;
		internal static bool inFixedStep;

		class InvokeEntry
		{
			public MonoBehaviour target;
			public string method;
			public float time;
			public float repeat;
		}

		internal static void Reset()
		{
			foreach (GameObject go in s_gameObjects.ToArray()) go.m_destroyed = true;
			foreach (MonoBehaviour b in s_behaviours) b.m_destroyed = true;
			s_gameObjects.Clear();
			s_behaviours.Clear();
			s_coroutines.Clear();
			s_invokes.Clear();
			s_destroyQueue.Clear();
			s_pendingActivation.Clear();
			s_batchDepth = 0;
			CreatingAssets = false;
			QuitRequested = false;
			time = deltaTime = unscaledTime = unscaledDeltaTime = fixedTime = 0f;
			timeScale = 1f;
			fixedDeltaTime = 0.02f;
			frameCount = 0;
			inFixedStep = false;
			SceneData.ResetAll();
			foreach (Action hook in ResetHooks.ToArray()) hook();
		}

		// ---- registry ----

		internal static void Register(GameObject go)
		{
			if (go.m_isAsset) return;
			s_gameObjects.Add(go);
			go.m_scene = SceneData.ForNewObjects;
			go.m_scene.roots.Add(go);
		}

		internal static void RootDetached(GameObject go)
		{
			if (go.m_scene != null) go.m_scene.roots.Remove(go);
		}

		internal static void RootAttached(GameObject go)
		{
			if (go.m_isAsset) return;
			if (go.m_scene == null || !go.m_scene.isLoaded) go.m_scene = SceneData.ForNewObjects;
			go.m_scene.roots.Add(go);
		}

		internal static void MoveToDontDestroyOnLoad(GameObject root)
		{
			if (root.m_isAsset) return;
			if (root.m_scene != null) root.m_scene.roots.Remove(root);
			root.m_scene = SceneData.DontDestroyOnLoad;
			root.m_scene.roots.Add(root);
		}

		internal static IEnumerable<GameObject> LiveGameObjects()
		{
			foreach (GameObject go in s_gameObjects.ToArray())
				if (!go.m_destroyed) yield return go;
		}

		internal static IEnumerable<Object> FindObjects(Type type)
		{
			if (type == typeof(GameObject) || type == typeof(Object))
			{
				foreach (GameObject go in LiveGameObjects())
					if (go.activeInHierarchy) yield return go;
				if (type == typeof(GameObject)) yield break;
			}
			foreach (GameObject go in LiveGameObjects())
			{
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.m_components.ToArray())
					if (!c.m_destroyed && type.IsInstanceOfType(c)) yield return c;
			}
		}

		// The object and its descendants, depth first; inactive branches are skipped unless asked for.
		internal static IEnumerable<GameObject> Subtree(GameObject root, bool includeInactive)
		{
			if (!includeInactive && !root.activeInHierarchy) yield break;
			yield return root;
			foreach (Transform child in root.transform.m_children.ToArray())
				foreach (GameObject go in Subtree(child.gameObject, includeInactive))
					yield return go;
		}

		// ---- activation ----

		internal static HashSet<GameObject> ActiveInSubtree(GameObject root)
		{
			var set = new HashSet<GameObject>();
			foreach (GameObject go in Subtree(root, true))
				if (go.activeInHierarchy) set.Add(go);
			return set;
		}

		internal static void ApplyActivationChanges(GameObject root, HashSet<GameObject> wasActive)
		{
			foreach (GameObject go in new List<GameObject>(Subtree(root, true)))
			{
				bool now = go.activeInHierarchy, before = wasActive.Contains(go);
				if (now == before) continue;
				foreach (Component c in go.m_components.ToArray())
				{
					if (c.m_destroyed) continue;
					if (now) Activate(c);
					else Deactivate(c);
				}
			}
		}

		internal static void ComponentAdded(Component c)
		{
			var b = c as MonoBehaviour;
			if (b != null) s_behaviours.Add(b);
			if (!c.m_gameObject.m_isAsset && c.m_gameObject.activeInHierarchy) Activate(c);
		}

		internal static Transform ReplaceTransform(GameObject go, Type type)
		{
			var old = go.m_transform;
			var t = (Transform)Activator.CreateInstance(type, true);
			t.m_gameObject = go;
			t.m_localPosition = old.m_localPosition;
			t.m_localRotation = old.m_localRotation;
			t.m_localScale = old.m_localScale;
			t.m_parent = old.m_parent;
			if (old.m_parent != null) old.m_parent.m_children[old.m_parent.m_children.IndexOf(old)] = t;
			t.m_children.AddRange(old.m_children);
			foreach (Transform child in t.m_children) child.m_parent = t;
			go.m_components[go.m_components.IndexOf(old)] = t;
			go.m_transform = t;
			old.m_destroyed = true;
			return t;
		}

		internal static void BeginBatch() { s_batchDepth++; }

		internal static void EndBatch()
		{
			if (--s_batchDepth > 0) return;
			while (s_pendingActivation.Count > 0)
			{
				var list = s_pendingActivation.ToArray();
				s_pendingActivation.Clear();
				foreach (Component c in list)
				{
					c.m_pendingActivation = false;
					if (!c.m_destroyed && c.m_gameObject.activeInHierarchy) Activate(c);
				}
			}
		}

		// Awake once, then OnEnable if the behaviour is enabled.
		static void Activate(Component c)
		{
			if (c.m_gameObject.m_isAsset) return;
			if (s_batchDepth > 0)
			{
				if (!c.m_pendingActivation)
				{
					c.m_pendingActivation = true;
					s_pendingActivation.Add(c);
				}
				return;
			}
			if (!c.m_awoken)
			{
				c.m_awoken = true;
				var mb = c as MonoBehaviour;
				if (mb != null) CallMessage(mb, "Awake");
				if (c.m_destroyed || !c.m_gameObject.activeInHierarchy) return;
			}
			var b = c as Behaviour;
			if (b != null && b.m_enabled && !b.m_live) Enable(b);
			else if (b == null) c.OnEngineEnable();
		}

		static void Deactivate(Component c)
		{
			var b = c as Behaviour;
			if (b != null && b.m_live) Disable(b);
			else if (b == null) c.OnEngineDisable();
			var mb = c as MonoBehaviour;
			if (mb != null) StopCoroutines(mb, co => true);
		}

		internal static void Enable(Behaviour b)
		{
			b.m_live = true;
			var mb = b as MonoBehaviour;
			if (mb != null) CallMessage(mb, "OnEnable");
			else b.OnEngineEnable();
		}

		internal static void Disable(Behaviour b)
		{
			b.m_live = false;
			var mb = b as MonoBehaviour;
			if (mb != null) CallMessage(mb, "OnDisable");
			else b.OnEngineDisable();
		}

		// ---- messages ----

		internal static MethodInfo FindMethod(Type type, string name, int argumentCount)
		{
			string key = type.AssemblyQualifiedName + ":" + name + ":" + argumentCount;
			MethodInfo found;
			if (s_methodCache.TryGetValue(key, out found)) return found;
			MethodInfo fallback = null;
			for (Type t = type; t != null && t != typeof(object) && found == null; t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != name || m.IsGenericMethodDefinition) continue;
					int count = m.GetParameters().Length;
					if (count == argumentCount) { found = m; break; }
					if (fallback == null && (argumentCount < 0 || (argumentCount == 1 && count == 0) || count > argumentCount)) fallback = m;
				}
			}
			if (found == null) found = fallback;
			s_methodCache[key] = found;
			return found;
		}

		// Calls a parameterless Unity message if the behaviour has it.
		internal static object CallMessage(MonoBehaviour b, string name)
		{
			MethodInfo m = FindMethod(b.GetType(), name, 0);
			if (m == null || m.GetParameters().Length != 0) return null;
			return Call(b, m, null);
		}

		// Calls a Unity message that takes arguments (OnTriggerEnter(Collider), OnJoinedRoom()...).
		internal static void CallMessage(MonoBehaviour b, string name, params object[] args)
		{
			MethodInfo m = FindMethod(b.GetType(), name, args.Length);
			if (m == null) return;
			int count = m.GetParameters().Length;
			if (count == args.Length) Call(b, m, args);
			else if (count == 0) Call(b, m, null);
		}

		internal static object Call(MonoBehaviour b, MethodInfo m, object[] args)
		{
			object result;
			try
			{
				result = m.Invoke(m.IsStatic ? null : b, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
				return null;
			}
			catch (ArgumentException e)
			{
				Debug.LogException(e);
				return null;
			}
			var routine = result as IEnumerator;
			if (routine != null && !b.m_destroyed) StartCoroutine(b, routine, m.Name);
			return result;
		}

		// Sends a message to every live MonoBehaviour on active objects, as the networking plugin's callbacks and
		// OnApplicationQuit reach them.
		internal static void SendToAll(string name, params object[] args)
		{
			foreach (MonoBehaviour b in s_behaviours.ToArray())
			{
				if (b.m_destroyed || b.m_gameObject.m_isAsset || !b.m_gameObject.activeInHierarchy) continue;
				CallMessage(b, name, args);
			}
		}

		internal static void SendMessage(GameObject go, string name, object value, SendMessageOptions options)
		{
			SendMessage(new List<GameObject> { go }, name, value, options);
		}

		internal static void SendMessage(List<GameObject> targets, string name, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (GameObject go in targets)
			{
				if (go.m_destroyed || !go.activeInHierarchy) continue;
				foreach (Component c in go.m_components.ToArray())
				{
					var b = c as MonoBehaviour;
					if (b == null || b.m_destroyed) continue;
					MethodInfo m = FindMethod(b.GetType(), name, value == NoArgument ? 0 : 1);
					if (m == null) continue;
					received = true;
					ParameterInfo[] ps = m.GetParameters();
					if (ps.Length == 0)
						Call(b, m, null);
					else if (value == NoArgument || ps.Length > 1)
						Debug.LogError("Failed to call function " + name + " of class " + b.GetType().Name + "\nCalling function " + name + " with no parameters but the function requires " + ps.Length + ".");
					else
						Call(b, m, new[] { Convert(value, ps[0].ParameterType) });
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver && targets.Count > 0)
				Debug.LogError("SendMessage " + name + " has no receiver!");
		}

		static object Convert(object value, Type type)
		{
			if (value == null || type.IsInstanceOfType(value)) return value;
			try
			{
				if (type.IsEnum) return Enum.ToObject(type, value);
				return System.Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
			}
			catch (Exception)
			{
				return value;
			}
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null) return null;
			if (owner.m_destroyed || !owner.m_gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var co = new Coroutine { m_owner = owner, m_routine = routine, m_methodName = methodName };
			co.m_stack.Push(routine);
			s_coroutines.Add(co);
			Advance(co);
			return co;
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, string methodName, object value)
		{
			MethodInfo m = FindMethod(owner.GetType(), methodName, value == NoArgument ? 0 : 1);
			if (m == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			object[] args = m.GetParameters().Length == 0 ? null : new[] { value == NoArgument ? null : Convert(value, m.GetParameters()[0].ParameterType) };
			object result;
			try
			{
				result = m.Invoke(owner, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
				return null;
			}
			return StartCoroutine(owner, result as IEnumerator, methodName);
		}

		internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
		{
			foreach (Coroutine co in s_coroutines.ToArray())
				if (co.m_owner == (object)owner && match(co)) co.m_done = true;
			s_coroutines.RemoveAll(co => co.m_done);
		}

		static void Advance(Coroutine co)
		{
			// A wait yielded in this call (a nested routine, a WWW, a custom yield instruction) that
			// ends at once still resumes its caller no sooner than the next frame, as in Unity.
			bool nestedNow = false;
			while (!co.m_done)
			{
				if (co.m_owner.m_destroyed || !co.m_owner.m_gameObject.activeInHierarchy) { co.m_done = true; break; }
				IEnumerator top = co.m_stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					co.m_done = true;
					break;
				}
				if (!more)
				{
					co.m_stack.Pop();
					if (co.m_stack.Count == 0) co.m_done = true;
					else if (nestedNow) { co.m_wait = null; co.m_yieldFrame = frameCount; return; }
					continue;
				}
				object y = top.Current;
				var nested = y as IEnumerator;
				if (nested != null)
				{
					co.m_stack.Push(nested);
					nestedNow = true;
					continue;
				}
				co.m_wait = y;
				co.m_yieldFrame = frameCount;
				var seconds = y as WaitForSeconds;
				if (seconds != null) co.m_resumeTime = time + seconds.m_seconds;
				return;
			}
			s_coroutines.Remove(co);
		}

		static bool IsDue(Coroutine co, bool endOfFrame, bool fixedStep)
		{
			object w = co.m_wait;
			if (w is WaitForEndOfFrame) return endOfFrame;
			if (w is WaitForFixedUpdate) return fixedStep;
			if (endOfFrame || fixedStep) return false;
			if (co.m_yieldFrame >= frameCount) return false;
			var seconds = w as WaitForSeconds;
			if (seconds != null) return time >= co.m_resumeTime;
			var other = w as Coroutine;
			if (other != null) return other.m_done;
			var op = w as AsyncOperation;
			if (op != null) return op.isDone;
			return true;
		}

		static void ResumeCoroutines(bool endOfFrame, bool fixedStep)
		{
			foreach (Coroutine co in s_coroutines.ToArray())
			{
				if (co.m_done) continue;
				if (co.m_owner.m_destroyed || !co.m_owner.m_gameObject.activeInHierarchy) { co.m_done = true; continue; }
				if (IsDue(co, endOfFrame, fixedStep)) Advance(co);
			}
			s_coroutines.RemoveAll(co => co.m_done);
		}

		// ---- Invoke ----

		internal static void AddInvoke(MonoBehaviour target, string method, float delay, float repeat)
		{
			s_invokes.Add(new InvokeEntry { target = target, method = method, time = time + Math.Max(0f, delay), repeat = repeat });
		}

		internal static void CancelInvoke(MonoBehaviour target, string method)
		{
			s_invokes.RemoveAll(e => e.target == (object)target && (method == null || e.method == method));
		}

		internal static bool IsInvoking(MonoBehaviour target, string method)
		{
			return s_invokes.Exists(e => e.target == (object)target && (method == null || e.method == method));
		}

		static void RunInvokes()
		{
			foreach (InvokeEntry e in s_invokes.ToArray())
			{
				if (!s_invokes.Contains(e) || e.time > time) continue;
				if (e.target.m_destroyed) { s_invokes.Remove(e); continue; }
				if (e.repeat > 0f) e.time += e.repeat;
				else s_invokes.Remove(e);
				MethodInfo m = FindMethod(e.target.GetType(), e.method, 0);
				if (m == null || m.GetParameters().Length != 0)
				{
					Debug.LogError("Trying to Invoke method: " + e.target.GetType().Name + "." + e.method + " couldn't be called.");
					continue;
				}
				Call(e.target, m, null);
			}
		}

		// ---- destroy ----

		internal static void QueueDestroy(Object obj, float delay)
		{
			s_destroyQueue.Add(new KeyValuePair<Object, float>(obj, delay > 0f ? time + delay : float.NegativeInfinity));
		}

		static void ProcessDestroyQueue()
		{
			foreach (var entry in s_destroyQueue.ToArray())
			{
				if (entry.Value > time) continue;
				s_destroyQueue.Remove(entry);
				DestroyNow(entry.Key);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.m_destroyed) return;
			var go = obj as GameObject;
			if (go != null)
			{
				var subtree = new List<GameObject>(Subtree(go, true));
				foreach (GameObject g in subtree)
					if (g.activeInHierarchy)
						foreach (Component c in g.m_components.ToArray()) Deactivate(c);
				foreach (GameObject g in subtree)
				{
					foreach (Component c in g.m_components.ToArray())
					{
						var mb = c as MonoBehaviour;
						if (mb != null && mb.m_awoken && !mb.m_destroyed) CallMessage(mb, "OnDestroy");
					}
				}
				foreach (GameObject g in subtree)
				{
					foreach (Component c in g.m_components) ForgetComponent(c);
					g.m_destroyed = true;
					s_gameObjects.Remove(g);
				}
				Transform t = go.m_transform;
				if (t.m_parent != null) t.m_parent.m_children.Remove(t);
				else RootDetached(go);
				return;
			}
			var comp = obj as Component;
			// A Transform passed here is removed like any other component. Unity refuses to
			// destroy a Transform and logs an error telling the caller to destroy the GameObject
			// instead.
			if (comp != null)
			{
				if (comp.m_gameObject != null && comp.m_gameObject.activeInHierarchy) Deactivate(comp);
				var mb = comp as MonoBehaviour;
				if (mb != null && mb.m_awoken) CallMessage(mb, "OnDestroy");
				ForgetComponent(comp);
				if (comp.m_gameObject != null) comp.m_gameObject.m_components.Remove(comp);
				return;
			}
			obj.m_destroyed = true;
		}

		static void ForgetComponent(Component c)
		{
			c.m_destroyed = true;
			var mb = c as MonoBehaviour;
			if (mb == null) return;
			s_behaviours.Remove(mb);
			StopCoroutines(mb, co => true);
			CancelInvoke(mb, null);
		}

		// ---- the frame ----

		internal static void Step(float dt)
		{
			frameCount++;
			unscaledDeltaTime = dt;
			unscaledTime += dt;
			// Unity clamps deltaTime to Time.maximumDeltaTime; here a long frame passes its full
			// dt on to time and deltaTime.
			deltaTime = dt * timeScale;
			time += deltaTime;

			SceneData.ProcessLoads();
			RunStarts();
			foreach (Action hook in FrameStartHooks.ToArray()) hook();

			// Unity stops catching up fixed steps at Time.maximumDeltaTime; here the loop has no
			// limit. For example, a single Step(1f) with the 0.02 default runs 50 fixed steps, and
			// the 1E-05 slack keeps float drift from dropping the last one.
			while (timeScale > 0f && fixedTime + fixedDeltaTime <= time + 1E-05f)
			{
				fixedTime += fixedDeltaTime;
				inFixedStep = true;
				try
				{
					ForEachLive("FixedUpdate");
					foreach (Action<float> hook in FixedStepHooks.ToArray()) hook(fixedDeltaTime);
					ResumeCoroutines(false, true);
				}
				finally
				{
					inFixedStep = false;
				}
			}

			RunStarts();
			ForEachLive("Update");
			RunInvokes();
			ResumeCoroutines(false, false);
			foreach (Action hook in FrameHooks.ToArray()) hook();
			ForEachLive("LateUpdate");
			foreach (Action hook in RenderHooks.ToArray()) hook();
			ResumeCoroutines(true, false);
			ProcessDestroyQueue();
		}

		static void RunStarts()
		{
			foreach (MonoBehaviour b in s_behaviours.ToArray())
			{
				if (b.m_started || !b.m_live || b.m_destroyed) continue;
				b.m_started = true;
				CallMessage(b, "Start");
			}
		}

		static void ForEachLive(string message)
		{
			foreach (MonoBehaviour b in s_behaviours.ToArray())
			{
				if (!b.m_live || !b.m_started || b.m_destroyed) continue;
				CallMessage(b, message);
			}
		}

		internal static void Quit()
		{
			if (QuitRequested) return;
			QuitRequested = true;
			SendToAll("OnApplicationQuit");
		}

		// ---- Instantiate ----

		internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject sourceGo = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
			if (sourceGo == null)
			{
				var copy = (Object)Activator.CreateInstance(original.GetType(), true);
				CopyFields(original, copy, new Dictionary<object, object>());
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			BeginBatch();
			bool creatingAssets = CreatingAssets;
			CreatingAssets = false;
			try
			{
				GameObject clone = CloneHierarchy(sourceGo, null, map);
				foreach (var pair in new List<KeyValuePair<object, object>>(map))
				{
					var src = pair.Key as Component;
					if (src != null && !(src is Transform)) CopyFields(src, (Component)pair.Value, map);
				}
				clone.name = sourceGo.name + "(Clone)";
				Transform t = clone.transform;
				if (parent != null)
				{
					t.SetParent(parent, worldSpace);
				}
				if (position.HasValue) t.position = position.Value;
				if (rotation.HasValue) t.rotation = rotation.Value;
				return (Object)map[original];
			}
			finally
			{
				CreatingAssets = creatingAssets;
				EndBatch();
			}
		}

		static GameObject CloneHierarchy(GameObject source, Transform parent, Dictionary<object, object> map)
		{
			var go = new GameObject(source.name);
			go.m_activeSelf = source.m_activeSelf;
			go.tag = source.tag;
			go.layer = source.layer;
			go.isStatic = source.isStatic;
			map[source] = go;
			Transform st = source.transform;
			if (st.GetType() != typeof(Transform)) ReplaceTransform(go, st.GetType());
			Transform t = go.transform;
			CopyFields(st, t, map, typeof(Transform));
			if (parent != null)
			{
				RootDetached(go);
				t.m_parent = parent;
				parent.m_children.Add(t);
			}
			t.m_localPosition = st.m_localPosition;
			t.m_localRotation = st.m_localRotation;
			t.m_localScale = st.m_localScale;
			map[st] = t;
			foreach (Component c in source.m_components)
			{
				if (c is Transform || c.m_destroyed) continue;
				var copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.m_gameObject = go;
				go.m_components.Add(copy);
				map[c] = copy;
				var b = c as Behaviour;
				if (b != null) ((Behaviour)copy).m_enabled = b.m_enabled;
			}
			foreach (Transform child in st.m_children)
				CloneHierarchy(child.gameObject, t, map);
			foreach (Component c in go.m_components)
				if (!(c is Transform)) ComponentAdded(c);
			return go;
		}

		static readonly Type[] EngineBases = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour) };

		// Copies the serialized state: every field of engine types, and the public or
		// [SerializeField] fields of scripts, pointing references inside the copied hierarchy at
		// their clones.
		static void CopyFields(object source, object target, Dictionary<object, object> map, Type stopAt = null)
		{
			for (Type t = source.GetType(); t != null && t != typeof(object) && Array.IndexOf(EngineBases, t) < 0; t = t.BaseType)
			{
				if (t == stopAt) break;
				bool engineType = t.Assembly == typeof(Engine).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsLiteral) continue;
					if (!engineType && !IsSerialized(f)) continue;
					f.SetValue(target, CopyValue(f.GetValue(source), map));
				}
			}
		}

		internal static bool IsSerialized(FieldInfo f)
		{
			if (f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
			return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
		}

		static object CopyValue(object value, Dictionary<object, object> map)
		{
			if (value == null) return null;
			object mapped;
			if (!(value is string) && !value.GetType().IsValueType && map.TryGetValue(value, out mapped)) return mapped;
			if (value is Object) return value;
			Type type = value.GetType();
			// A struct is handed back unchanged, so any Object reference inside it still points at
			// the original hierarchy. Unity's Instantiate remaps references held in serializable
			// structs to their clones.
			if (type.IsPrimitive || type.IsEnum || value is string || type.IsValueType) return value;
			var array = value as Array;
			if (array != null)
			{
				var copy = Array.CreateInstance(type.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map), i);
				return copy;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				var list = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)value) list.Add(CopyValue(item, map));
				return list;
			}
			if (type.IsDefined(typeof(SerializableAttribute), false) && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
			{
				object copy = Activator.CreateInstance(type, true);
				// Entering the copy in the map before its fields are filled makes a shared or
				// cyclic reference come out shared in the clone. Unity's serializer, without
				// [SerializeReference], gives each field its own separate copy.
				map[value] = copy;
				for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (!f.IsInitOnly && !f.IsLiteral) f.SetValue(copy, CopyValue(f.GetValue(value), map));
				return copy;
			}
			// Any other reference type (a dictionary, a delegate, a class without [Serializable]
			// or a parameterless constructor) is passed through, so the clone shares the
			// original's instance. IsSerialized only looks at visibility and attributes, while
			// Unity does not serialize such fields at all, so its clone keeps whatever its
			// constructor and field initializers give.
			return value;
		}
	}
}
