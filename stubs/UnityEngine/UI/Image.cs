// Stand-in for the Unity engine: UI Image; it keeps its sprite and fill amount.
namespace UnityEngine.UI
{
	public class Image : MaskableGraphic
	{
		float m_fillAmount = 1f;

		public Sprite sprite { get; set; }

		public float fillAmount
		{
			get { return m_fillAmount; }
			set { m_fillAmount = Mathf.Clamp01(value); }
		}
	}
}
