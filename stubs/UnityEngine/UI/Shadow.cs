// Stand-in for the Unity engine: the UI effects Shadow and Outline; they keep their colour and
// offset.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Shadow : UIBehaviour
	{
		[SerializeField] Color m_EffectColor = new Color(0f, 0f, 0f, 0.5f);
		[SerializeField] Vector2 m_EffectDistance = new Vector2(1f, -1f);

		public Color effectColor
		{
			get { return m_EffectColor; }
			set { m_EffectColor = value; }
		}

		public Vector2 effectDistance
		{
			get { return m_EffectDistance; }
			set { m_EffectDistance = value; }
		}
	}

	public class Outline : Shadow
	{
	}
}
