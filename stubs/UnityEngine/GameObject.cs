// Stand-in for the Unity engine: GameObject, its components, activation and lookups.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_components = new List<Component>();
		internal Transform m_transform;
		internal bool m_activeSelf = true;
		internal SceneData m_scene;
		internal bool m_isAsset;
		string m_tag = "Untagged";

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) : this(name, new Type[0]) { }

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			m_isAsset = Engine.CreatingAssets;
			bool rect = Array.Exists(components, t => typeof(RectTransform).IsAssignableFrom(t));
			m_transform = rect ? new RectTransform() : new Transform();
			m_transform.m_gameObject = this;
			m_components.Add(m_transform);
			Engine.Register(this);
			foreach (Type t in components)
				if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
		}

		public Transform transform { get { return m_transform; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any int is stored here, while Unity accepts only layers 0 to 31 and logs an error for
		/// others.
		/// </summary>
		public int layer { get; set; }
		public bool isStatic { get; set; }

		public string tag
		{
			get { return m_tag; }
			// Any string is stored here, while Unity throws when the tag is not defined in the
			// project.
			set { m_tag = value ?? "Untagged"; }
		}

		public bool CompareTag(string tag) { return m_tag == tag; }

		public Scene scene { get { return new Scene(m_transform.root.gameObject.m_scene); } }

		public bool activeSelf { get { return m_activeSelf; } }

		public bool activeInHierarchy
		{
			get
			{
				if (m_destroyed || !m_activeSelf) return false;
				Transform parent = m_transform.m_parent;
				return parent == null || parent.gameObject.activeInHierarchy;
			}
		}

		public void SetActive(bool value)
		{
			if (m_activeSelf == value || m_destroyed) return;
			var wasActive = Engine.ActiveInSubtree(this);
			m_activeSelf = value;
			Engine.ApplyActivationChanges(this, wasActive);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type componentType)
		{
			foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
					if (t != null && t != componentType && GetComponent(t) == null) AddComponent(t);

			if (typeof(Transform).IsAssignableFrom(componentType))
			{
				if (componentType.IsInstanceOfType(m_transform)) return m_transform;
				return Engine.ReplaceTransform(this, componentType);
			}
			if (componentType.IsAbstract)
			{
				Debug.LogError("Cannot add component of abstract type " + componentType.Name);
				return null;
			}
			var c = (Component)Activator.CreateInstance(componentType, true);
			c.m_gameObject = this;
			m_components.Add(c);
			Engine.ComponentAdded(c);
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_components)
				if (!c.m_destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}

		public Component GetComponent(string type)
		{
			foreach (Component c in m_components)
				if (!c.m_destroyed && c.GetType().Name == type) return c;
			return null;
		}

		public T[] GetComponents<T>()
		{
			var list = new List<T>();
			GetComponents(list);
			return list.ToArray();
		}

		public void GetComponents<T>(List<T> results)
		{
			results.Clear();
			foreach (Component c in m_components)
				if (!c.m_destroyed && c is T) results.Add((T)(object)c);
		}

		public Component[] GetComponents(Type type)
		{
			var list = new List<Component>();
			foreach (Component c in m_components)
				if (!c.m_destroyed && type.IsInstanceOfType(c)) list.Add(c);
			return list.ToArray();
		}

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

		public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }

		public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }

		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			foreach (GameObject go in Engine.Subtree(this, includeInactive))
			{
				Component c = go.GetComponent(type);
				if (c != null) return c;
			}
			return null;
		}

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var list = new List<T>();
			GetComponentsInChildren(includeInactive, list);
			return list.ToArray();
		}

		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
		{
			results.Clear();
			foreach (GameObject go in Engine.Subtree(this, includeInactive))
				foreach (Component c in go.m_components)
					if (!c.m_destroyed && c is T) results.Add((T)(object)c);
		}

		public Component[] GetComponentsInChildren(Type type) { return GetComponentsInChildren(type, false); }

		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			var list = new List<Component>();
			foreach (GameObject go in Engine.Subtree(this, includeInactive))
				list.AddRange(go.GetComponents(type));
			return list.ToArray();
		}

		public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }

		public Component GetComponentInParent(Type type)
		{
			for (Transform t = m_transform; t != null; t = t.m_parent)
			{
				if (!t.gameObject.activeInHierarchy) continue;
				Component c = t.gameObject.GetComponent(type);
				if (c != null) return c;
			}
			return null;
		}

		public T[] GetComponentsInParent<T>() { return GetComponentsInParent<T>(false); }

		public T[] GetComponentsInParent<T>(bool includeInactive)
		{
			var list = new List<T>();
			for (Transform t = m_transform; t != null; t = t.m_parent)
			{
				if (!includeInactive && !t.gameObject.activeInHierarchy) continue;
				foreach (Component c in t.gameObject.m_components)
					if (!c.m_destroyed && c is T) list.Add((T)(object)c);
			}
			return list.ToArray();
		}

		public void SendMessage(string methodName) { Engine.SendMessage(this, methodName, Engine.NoArgument, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { Engine.SendMessage(this, methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { Engine.SendMessage(this, methodName, Engine.NoArgument, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { Engine.SendMessage(this, methodName, value, options); }

		public void SendMessageUpwards(string methodName) { SendMessageUpwards(methodName, Engine.NoArgument, SendMessageOptions.RequireReceiver); }
		public void SendMessageUpwards(string methodName, object value) { SendMessageUpwards(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessageUpwards(string methodName, SendMessageOptions options) { SendMessageUpwards(methodName, Engine.NoArgument, options); }

		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
		{
			var targets = new List<GameObject>();
			for (Transform t = m_transform; t != null; t = t.m_parent) targets.Add(t.gameObject);
			Engine.SendMessage(targets, methodName, value, options);
		}

		public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, Engine.NoArgument, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, object value) { BroadcastMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, Engine.NoArgument, options); }

		public void BroadcastMessage(string methodName, object value, SendMessageOptions options)
		{
			Engine.SendMessage(new List<GameObject>(Engine.Subtree(this, false)), methodName, value, options);
		}

		// Finds an active object by name, or by a path of names from a root ("Canvas/Panel").
		public static GameObject Find(string name)
		{
			if (name.Contains("/"))
			{
				string path = name.TrimStart('/');
				string rootName = path.Split('/')[0];
				foreach (GameObject go in Engine.LiveGameObjects())
				{
					if (go.m_transform.m_parent != null || go.name != rootName || !go.activeInHierarchy) continue;
					Transform found = path.Length == rootName.Length ? go.m_transform : go.m_transform.Find(path.Substring(rootName.Length + 1));
					if (found != null && found.gameObject.activeInHierarchy) return found.gameObject;
				}
				return null;
			}
			foreach (GameObject go in Engine.LiveGameObjects())
				if (go.name == name && go.activeInHierarchy) return go;
			return null;
		}
	}

	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1
	}
}
