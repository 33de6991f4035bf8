// Stand-in for the Unity engine: the data that the event system hands to event handlers. There is
// no input module or raycaster here: whoever sends an event (a test, the host) fills it in.
namespace UnityEngine.EventSystems
{
	public abstract class AbstractEventData
	{
		protected bool m_Used;

		public virtual bool used { get { return m_Used; } }
		public virtual void Use() { m_Used = true; }
	}

	public class BaseEventData : AbstractEventData
	{
		readonly EventSystem m_EventSystem;

		public BaseEventData(EventSystem eventSystem) { m_EventSystem = eventSystem; }

		// The event system's selection.
		public GameObject selectedObject
		{
			get { return m_EventSystem.currentSelectedGameObject; }
			set { m_EventSystem.SetSelectedGameObject(value, this); }
		}
	}

	public class PointerEventData : BaseEventData
	{
		public enum InputButton
		{
			Left = 0,
			Right = 1,
			Middle = 2
		}

		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

		public InputButton button { get; set; }
		public GameObject pointerEnter { get; set; }
		public bool dragging { get; set; }
		public Vector2 position { get; set; }
		public Camera pressEventCamera { get; set; }
	}
}
