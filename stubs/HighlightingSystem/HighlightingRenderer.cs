// Stand-in for the highlighting plugin (namespace HighlightingSystem): the camera components that
// render the highlights. They draw nothing and hold only whether they are enabled.
using UnityEngine;

namespace HighlightingSystem
{
	public class HighlightingBase : MonoBehaviour
	{
	}

	public class HighlightingRenderer : HighlightingBase
	{
	}
}
