// Stand-in for the Unity engine: UI ScrollRect; it keeps the content it scrolls.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class ScrollRect : UIBehaviour
	{
		[SerializeField] RectTransform m_Content;

		public RectTransform content
		{
			get { return m_Content; }
			set { m_Content = value; }
		}
	}
}
