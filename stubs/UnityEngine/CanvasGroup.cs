// Stand-in for the Unity engine: CanvasGroup; it keeps the alpha and the flags that it sets for the
// UI below it (Selectable.IsInteractable reads interactable and ignoreParentGroups).
namespace UnityEngine
{
	public sealed class CanvasGroup : Behaviour
	{
		public float alpha { get; set; } = 1f;
		public bool interactable { get; set; } = true;
		public bool blocksRaycasts { get; set; } = true;
		public bool ignoreParentGroups { get; set; }
	}
}
