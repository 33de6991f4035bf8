// Stand-in for the Unity engine: UI Text; it keeps its string.
namespace UnityEngine.UI
{
	public class Text : MaskableGraphic
	{
		string m_text = "";

		public virtual string text
		{
			get { return m_text; }
			set { m_text = value ?? ""; }
		}

		public int fontSize { get; set; } = 14;
	}
}
