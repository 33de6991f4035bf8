// Stand-in for the Unity engine: UI LayoutGroup and GridLayoutGroup; they keep their padding, cell
// size and spacing, which scripts read to size containers.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class LayoutGroup : UIBehaviour
	{
		[SerializeField] RectOffset m_Padding = new RectOffset();

		public RectOffset padding
		{
			get { return m_Padding; }
			set { m_Padding = value; }
		}
	}

	public class GridLayoutGroup : LayoutGroup
	{
		[SerializeField] Vector2 m_CellSize = new Vector2(100f, 100f);
		[SerializeField] Vector2 m_Spacing = Vector2.zero;

		public Vector2 cellSize
		{
			get { return m_CellSize; }
			set { m_CellSize = value; }
		}

		public Vector2 spacing
		{
			get { return m_Spacing; }
			set { m_Spacing = value; }
		}
	}
}
