// Stand-in for the Unity engine: Graphic, the base of Image and Text. It draws nothing; it keeps
// its colour, and CrossFadeAlpha tweens the canvas renderer's alpha over time.
using System.Collections;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform), typeof(CanvasRenderer))]
	public abstract class Graphic : UIBehaviour
	{
		[SerializeField] Color m_Color = Color.white;
		Coroutine m_tween;

		public virtual Color color
		{
			get { return m_Color; }
			// In this stub the colour is only stored, while Unity also marks the graphic's
			// vertices dirty for a redraw.
			set { m_Color = value; }
		}

		public bool raycastTarget { get; set; } = true;

		public CanvasRenderer canvasRenderer
		{
			get
			{
				var r = GetComponent<CanvasRenderer>();
				return r != null ? r : gameObject.AddComponent<CanvasRenderer>();
			}
		}

		public RectTransform rectTransform { get { return transform as RectTransform; } }

		public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
		{
			if (m_tween != null) StopCoroutine(m_tween);
			m_tween = null;
			CanvasRenderer target = canvasRenderer;
			float start = target.GetAlpha();
			if (duration <= 0f || !gameObject.activeInHierarchy)
			{
				target.SetAlpha(alpha);
				return;
			}
			m_tween = StartCoroutine(Tween(target, start, alpha, duration, ignoreTimeScale));
		}

		IEnumerator Tween(CanvasRenderer target, float from, float to, float duration, bool ignoreTimeScale)
		{
			float elapsed = 0f;
			while (elapsed < duration)
			{
				elapsed += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
				target.SetAlpha(Mathf.Lerp(from, to, Mathf.Clamp01(elapsed / duration)));
				yield return null;
			}
			target.SetAlpha(to);
		}
	}

	public abstract class MaskableGraphic : Graphic
	{
	}
}
