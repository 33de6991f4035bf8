// Stand-in for the Unity engine: CanvasRenderer, which holds the alpha that Graphic.CrossFadeAlpha
// tweens, apart from the graphic's colour.
namespace UnityEngine
{
	public sealed class CanvasRenderer : Component
	{
		float m_alpha = 1f;

		public float GetAlpha() { return m_alpha; }
		public void SetAlpha(float alpha) { m_alpha = alpha; }
	}
}
