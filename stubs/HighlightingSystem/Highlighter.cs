// Stand-in for the highlighting plugin (namespace HighlightingSystem): Highlighter, the component
// that outlines an object. Nothing is drawn; it keeps whether the constant highlight is on, its
// colour, and whether the object is an occluder or seen through other objects.
using UnityEngine;

namespace HighlightingSystem
{
	public class Highlighter : MonoBehaviour
	{
		bool m_constant;
		Color m_constantColor = Color.yellow;
		bool m_occluder;
		bool m_seeThrough = true;

		public bool constantOn { get { return m_constant; } }
		public Color constantColor { get { return m_constantColor; } }
		public bool occluder { get { return m_occluder; } }
		public bool seeThrough { get { return m_seeThrough; } }

		// Turns the constant highlight on in this colour, fading in over the given time.
		public void ConstantOn(Color color, float time)
		{
			m_constantColor = color;
			m_constant = true;
		}

		public void ConstantOff(float time)
		{
			m_constant = false;
		}

		public void ConstantOnImmediate(Color color)
		{
			m_constantColor = color;
			m_constant = true;
		}

		public void ConstantOffImmediate()
		{
			m_constant = false;
		}

		public void OccluderSwitch()
		{
			m_occluder = !m_occluder;
		}

		public void SeeThroughSwitch()
		{
			m_seeThrough = !m_seeThrough;
		}
	}
}
