// Stand-in for the Unity engine: UI InputField. It keeps its text (cut to characterLimit when that
// is above 0); a change of the text invokes onValueChanged. Selecting the field, or
// ActivateInputField, focuses it; DeactivateInputField, or losing the selection, ends the edit and
// invokes onEndEdit with the text. No keyboard reaches it: the text is set by whoever types.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class InputField : Selectable
	{
		[Serializable]
		public class SubmitEvent : UnityEvent<string>
		{
		}

		[Serializable]
		public class OnChangeEvent : UnityEvent<string>
		{
		}

		[SerializeField] string m_Text = "";
		[SerializeField] int m_CharacterLimit;
		[SerializeField] SubmitEvent m_OnEndEdit = new SubmitEvent();
		[SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();
		bool m_focused;

		public SubmitEvent onEndEdit
		{
			get { return m_OnEndEdit; }
			set { m_OnEndEdit = value; }
		}

		public OnChangeEvent onValueChanged
		{
			get { return m_OnValueChanged; }
			set { m_OnValueChanged = value; }
		}

		public int characterLimit
		{
			get { return m_CharacterLimit; }
			set { m_CharacterLimit = Math.Max(0, value); text = m_Text; }
		}

		public string text
		{
			get { return m_Text; }
			set
			{
				string t = (value ?? "").Replace("\0", "");
				if (m_CharacterLimit > 0 && t.Length > m_CharacterLimit) t = t.Substring(0, m_CharacterLimit);
				if (t == m_Text) return;
				m_Text = t;
				m_OnValueChanged.Invoke(t);
			}
		}

		public void ActivateInputField()
		{
			if (!IsActive() || !IsInteractable()) return;
			EventSystem es = EventSystem.current;
			if (es != null && es.currentSelectedGameObject != gameObject && !es.alreadySelecting) es.SetSelectedGameObject(gameObject);
			m_focused = true;
		}

		public void DeactivateInputField()
		{
			if (!m_focused) return;
			m_focused = false;
			m_OnEndEdit.Invoke(m_Text);
		}

		public override void OnSelect(BaseEventData eventData)
		{
			base.OnSelect(eventData);
			ActivateInputField();
		}

		public override void OnDeselect(BaseEventData eventData)
		{
			DeactivateInputField();
			base.OnDeselect(eventData);
		}

		protected override void OnDisable()
		{
			DeactivateInputField();
			base.OnDisable();
		}
	}
}
