using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The game's message bus. A Message* object sends itself when it is constructed, on its channel
/// ("gameplay", "graphics"). Each listener of that channel gets it through its method named "_"
/// plus the message's class name without "Message" (MessageEnterCave calls _EnterCave), public or
/// private, taking the message or nothing. Listeners that have been destroyed are skipped and
/// dropped. use stays null until a Messenger has woken, and messages sent before then go nowhere.
/// </summary>
public class Messenger : MonoBehaviour
{
	public static Messenger use;

	private Dictionary<string, List<object>> m_listeners = new Dictionary<string, List<object>>();

	// Handler lookups by listener type and method name; a missing handler is cached as null.
	private static Dictionary<string, MethodInfo> s_handlers = new Dictionary<string, MethodInfo>();

	void Awake()
	{
		use = this;
	}

	void OnDestroy()
	{
		if (use == this)
		{
			use = null;
		}
	}

	/// <summary>
	/// Registers the listener on the channel; registering it again on the same channel changes
	/// nothing.
	/// </summary>
	public void Listen(string channel, object listener)
	{
		if (listener == null)
		{
			return;
		}

		List<object> listeners;
		if (!m_listeners.TryGetValue(channel, out listeners))
		{
			listeners = new List<object>();
			m_listeners.Add(channel, listeners);
		}

		if (!listeners.Contains(listener))
		{
			listeners.Add(listener);
		}
	}

	/// <summary>
	/// Called by each message's constructor: hands the message to the live Messenger, if any.
	/// </summary>
	public static void Post(string channel, object message)
	{
		if (use != null)
		{
			use.Send(channel, message);
		}
	}

	/// <summary>
	/// Calls the message's handler on every live listener of the channel, in the order they
	/// registered. A listener without a handler for this message is left alone.
	/// </summary>
	public void Send(string channel, object message)
	{
		List<object> listeners;
		if (!m_listeners.TryGetValue(channel, out listeners))
		{
			return;
		}

		string typeName = message.GetType().Name;
		string handlerName = "_" + (typeName.StartsWith("Message") ? typeName.Substring("Message".Length) : typeName);

		// A copy, so a handler may register listeners while the message is going round.
		object[] current = listeners.ToArray();
		for (int i = 0; i < current.Length; i++)
		{
			object listener = current[i];
			UnityEngine.Object unityListener = listener as UnityEngine.Object;
			if (!ReferenceEquals(unityListener, null) && unityListener == null)
			{
				listeners.Remove(listener);
				continue;
			}

			MethodInfo handler = FindHandler(listener.GetType(), handlerName, message.GetType());
			if (handler == null)
			{
				continue;
			}

			try
			{
				handler.Invoke(listener, handler.GetParameters().Length == 0 ? null : new object[] { message });
			}
			catch (TargetInvocationException e)
			{
				// A failing listener is logged and the message still reaches the others.
				Debug.LogException(e.InnerException != null ? e.InnerException : e);
			}
		}
	}

	/// <summary>
	/// The instance method of that name on the type or its bases that takes the message (or a
	/// type it derives from), else one that takes nothing.
	/// </summary>
	private static MethodInfo FindHandler(Type listenerType, string handlerName, Type messageType)
	{
		string key = listenerType.AssemblyQualifiedName + "|" + handlerName + "|" + messageType.FullName;
		MethodInfo found;
		if (s_handlers.TryGetValue(key, out found))
		{
			return found;
		}

		MethodInfo withoutArgument = null;
		const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		for (Type type = listenerType; type != null && found == null; type = type.BaseType)
		{
			foreach (MethodInfo method in type.GetMethods(flags))
			{
				if (method.Name != handlerName)
				{
					continue;
				}

				ParameterInfo[] parameters = method.GetParameters();
				if (parameters.Length == 1 && parameters[0].ParameterType.IsAssignableFrom(messageType))
				{
					found = method;
					break;
				}
				if (parameters.Length == 0 && withoutArgument == null)
				{
					withoutArgument = method;
				}
			}
		}

		if (found == null)
		{
			found = withoutArgument;
		}
		s_handlers[key] = found;
		return found;
	}
}
