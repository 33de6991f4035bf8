// Stand-in for the highlighting plugin (namespace HighlightingSystem): Highlighter, the component
// that outlines an object. Nothing is drawn; it keeps the colour of the constant highlight.
using UnityEngine;

namespace HighlightingSystem
{
	public class Highlighter : MonoBehaviour
	{
		Color m_constantColor = Color.yellow;

		public Color constantColor { get { return m_constantColor; } }

		// Turns the constant highlight on in this colour, fading in over the given time.
		public void ConstantOn(Color color, float time)
		{
			m_constantColor = color;
		}

		public void ConstantOff(float time)
		{
		}

		public void ConstantOnImmediate(Color color)
		{
			m_constantColor = color;
		}

		public void ConstantOffImmediate()
		{
		}

		public void OccluderSwitch()
		{
		}

		public void SeeThroughSwitch()
		{
		}
	}
}
