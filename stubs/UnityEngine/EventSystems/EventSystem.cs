// Stand-in for the Unity engine: EventSystem, which holds the UI selection. The current one is the
// enabled event system that was enabled last. Changing the selection sends OnDeselect to the old
// selection's handlers and OnSelect to the new one's. There is no input module: pointer events
// reach handlers only when a test or the host calls them.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public class EventSystem : UIBehaviour
	{
		static readonly List<EventSystem> s_enabled = new List<EventSystem>();

		[SerializeField] GameObject m_FirstSelected;
		GameObject m_CurrentSelected;
		bool m_selecting;

		static EventSystem()
		{
			Engine.ResetHooks.Add(() => s_enabled.Clear());
		}

		public static EventSystem current
		{
			get { return s_enabled.Count > 0 ? s_enabled[s_enabled.Count - 1] : null; }
		}

		public GameObject firstSelectedGameObject
		{
			get { return m_FirstSelected; }
			set { m_FirstSelected = value; }
		}

		public GameObject currentSelectedGameObject { get { return m_CurrentSelected; } }

		// True while a selection change is sending its events.
		public bool alreadySelecting { get { return m_selecting; } }

		public void SetSelectedGameObject(GameObject selected)
		{
			SetSelectedGameObject(selected, new BaseEventData(this));
		}

		public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
		{
			if (m_selecting)
			{
				Debug.LogError("Attempting to select " + selected + " while already selecting an object.");
				return;
			}
			m_selecting = true;
			try
			{
				if (selected == m_CurrentSelected) return;
				Send<IDeselectHandler>(m_CurrentSelected, h => h.OnDeselect(pointer));
				m_CurrentSelected = selected;
				Send<ISelectHandler>(m_CurrentSelected, h => h.OnSelect(pointer));
			}
			finally
			{
				m_selecting = false;
			}
		}

		// Calls the handler on every component of the object that implements it and is enabled.
		static void Send<T>(GameObject target, System.Action<T> call) where T : class, IEventSystemHandler
		{
			if (target == null || !target.activeInHierarchy) return;
			foreach (Component c in target.GetComponents<Component>())
			{
				T handler = c as T;
				if (handler == null) continue;
				var b = c as Behaviour;
				if (b != null && !b.isActiveAndEnabled) continue;
				call(handler);
			}
		}

		protected override void OnEnable()
		{
			s_enabled.Remove(this);
			s_enabled.Add(this);
		}

		protected override void OnDisable()
		{
			s_enabled.Remove(this);
		}

		protected override void Start()
		{
			if (m_CurrentSelected == null && m_FirstSelected != null) SetSelectedGameObject(m_FirstSelected);
		}
	}
}
