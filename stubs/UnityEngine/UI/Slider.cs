// Stand-in for the Unity engine: UI Slider. Its value stays within [minValue, maxValue] (rounded
// when wholeNumbers is set); each change of the value invokes onValueChanged with the new value.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Slider : Selectable
	{
		[Serializable]
		public class SliderEvent : UnityEvent<float>
		{
		}

		[SerializeField] float m_MinValue;
		[SerializeField] float m_MaxValue = 1f;
		[SerializeField] bool m_WholeNumbers;
		[SerializeField] float m_Value;
		[SerializeField] SliderEvent m_OnValueChanged = new SliderEvent();

		public SliderEvent onValueChanged
		{
			get { return m_OnValueChanged; }
			set { m_OnValueChanged = value; }
		}

		// Changing a bound or the rounding brings the value back within the new limits.
		public float minValue
		{
			get { return m_MinValue; }
			set { if (m_MinValue == value) return; m_MinValue = value; Set(m_Value); }
		}

		public float maxValue
		{
			get { return m_MaxValue; }
			set { if (m_MaxValue == value) return; m_MaxValue = value; Set(m_Value); }
		}

		public bool wholeNumbers
		{
			get { return m_WholeNumbers; }
			set { if (m_WholeNumbers == value) return; m_WholeNumbers = value; Set(m_Value); }
		}

		public virtual float value
		{
			get { return m_WholeNumbers ? Mathf.Round(m_Value) : m_Value; }
			set { Set(value); }
		}

		// The value's place between the bounds, from 0 to 1.
		public float normalizedValue
		{
			get
			{
				if (Mathf.Approximately(m_MinValue, m_MaxValue)) return 0f;
				return Mathf.InverseLerp(m_MinValue, m_MaxValue, value);
			}
			set { this.value = Mathf.Lerp(m_MinValue, m_MaxValue, value); }
		}

		void Set(float input)
		{
			float clamped = Mathf.Clamp(input, m_MinValue, m_MaxValue);
			if (m_WholeNumbers) clamped = Mathf.Round(clamped);
			if (m_Value == clamped) return;
			m_Value = clamped;
			m_OnValueChanged.Invoke(clamped);
		}
	}
}
