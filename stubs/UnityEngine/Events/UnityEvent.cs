// Stand-in for the Unity engine: UnityAction and UnityEvent, the events of the UI components and of
// scripts' inspector fields. Invoke calls the persistent calls that a prefab sets (a target object
// and the name of its public method without parameters), then the listeners added with
// AddListener, in the order they were added.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	[Serializable]
	public abstract class UnityEventBase
	{
		readonly List<Delegate> m_listeners = new List<Delegate>();

		[Serializable]
		class PersistentCall
		{
			public Object target;
			public string methodName;
		}

		[SerializeField] PersistentCall[] m_PersistentCalls = new PersistentCall[0];

		protected void InvokePersistent()
		{
			foreach (PersistentCall call in m_PersistentCalls)
				call.target.GetType().GetMethod(call.methodName, Type.EmptyTypes).Invoke(call.target, null);
		}

		protected void AddCall(Delegate call)
		{
			if (call != null) m_listeners.Add(call);
		}

		protected void RemoveCall(Delegate call)
		{
			m_listeners.Remove(call);
		}

		// A copy, so that a listener may add or remove listeners while the event runs.
		protected Delegate[] Calls() { return m_listeners.ToArray(); }
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { AddCall(call); }
		public void RemoveListener(UnityAction call) { RemoveCall(call); }

		public void Invoke()
		{
			InvokePersistent();
			foreach (Delegate call in Calls()) ((UnityAction)call)();
		}
	}

	[Serializable]
	public abstract class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { AddCall(call); }
		public void RemoveListener(UnityAction<T0> call) { RemoveCall(call); }

		public void Invoke(T0 arg0)
		{
			foreach (Delegate call in Calls()) ((UnityAction<T0>)call)(arg0);
		}
	}
}
