// Stand-in for the Unity engine: Selectable, the base of the UI controls that can be selected and
// navigated (Button, Toggle, Slider, InputField). Navigation follows the explicit links, or, when
// automatic, picks among the enabled selectables the one that lies best in the asked direction.
// Its colour states are kept as set; nothing is drawn.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
	{
		public enum Transition
		{
			None,
			ColorTint,
			SpriteSwap,
			Animation
		}

		static readonly List<Selectable> s_enabled = new List<Selectable>();

		[SerializeField] Navigation m_Navigation = Navigation.defaultNavigation;
		[SerializeField] Transition m_Transition = Transition.ColorTint;
		[SerializeField] ColorBlock m_Colors = ColorBlock.defaultColorBlock;
		[SerializeField] bool m_Interactable = true;

		static Selectable()
		{
			Engine.ResetHooks.Add(() => s_enabled.Clear());
		}

		public Navigation navigation { get { return m_Navigation; } set { m_Navigation = value; } }
		public Transition transition { get { return m_Transition; } set { m_Transition = value; } }
		public ColorBlock colors { get { return m_Colors; } set { m_Colors = value; } }

		// Turning it off drops the selection if this object holds it.
		public bool interactable
		{
			get { return m_Interactable; }
			set
			{
				if (m_Interactable == value) return;
				m_Interactable = value;
				EventSystem es = EventSystem.current;
				if (!value && es != null && es.currentSelectedGameObject == gameObject) es.SetSelectedGameObject(null);
			}
		}

		// Interactable unless a canvas group above it (up to one that ignores its parents) forbids it.
		public virtual bool IsInteractable()
		{
			if (!m_Interactable) return false;
			for (Transform t = transform; t != null; t = t.parent)
			{
				foreach (CanvasGroup group in t.GetComponents<CanvasGroup>())
				{
					if (!group.enabled) continue;
					if (!group.interactable) return false;
					if (group.ignoreParentGroups) return true;
				}
			}
			return true;
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			s_enabled.Add(this);
		}

		protected override void OnDisable()
		{
			s_enabled.Remove(this);
			base.OnDisable();
		}

		public virtual void Select()
		{
			EventSystem es = EventSystem.current;
			if (es == null || es.alreadySelecting) return;
			es.SetSelectedGameObject(gameObject);
		}

		public virtual Selectable FindSelectableOnLeft()
		{
			if (m_Navigation.mode == Navigation.Mode.Explicit) return m_Navigation.selectOnLeft;
			if ((m_Navigation.mode & Navigation.Mode.Horizontal) != 0) return FindSelectable(transform.rotation * Vector3.left);
			return null;
		}

		public virtual Selectable FindSelectableOnRight()
		{
			if (m_Navigation.mode == Navigation.Mode.Explicit) return m_Navigation.selectOnRight;
			if ((m_Navigation.mode & Navigation.Mode.Horizontal) != 0) return FindSelectable(transform.rotation * Vector3.right);
			return null;
		}

		public virtual Selectable FindSelectableOnUp()
		{
			if (m_Navigation.mode == Navigation.Mode.Explicit) return m_Navigation.selectOnUp;
			if ((m_Navigation.mode & Navigation.Mode.Vertical) != 0) return FindSelectable(transform.rotation * Vector3.up);
			return null;
		}

		public virtual Selectable FindSelectableOnDown()
		{
			if (m_Navigation.mode == Navigation.Mode.Explicit) return m_Navigation.selectOnDown;
			if ((m_Navigation.mode & Navigation.Mode.Vertical) != 0) return FindSelectable(transform.rotation * Vector3.down);
			return null;
		}

		// From the point where the direction leaves this rectangle, the other interactable
		// selectable whose centre lies ahead, scored by how far ahead it lies over its squared
		// distance: the nearest one straight ahead wins.
		Selectable FindSelectable(Vector3 dir)
		{
			dir = dir.normalized;
			Vector3 localDir = Quaternion.Inverse(transform.rotation) * dir;
			Vector3 from = transform.TransformPoint(PointOnRectEdge(transform as RectTransform, localDir));
			float bestScore = float.NegativeInfinity;
			Selectable best = null;
			foreach (Selectable other in s_enabled)
			{
				if (other == this || other == null) continue;
				if (!other.IsInteractable() || other.navigation.mode == Navigation.Mode.None) continue;
				Vector3 toOther = other.transform.TransformPoint(RectCenter(other.transform as RectTransform)) - from;
				float ahead = Vector3.Dot(dir, toOther);
				if (ahead <= 0f) continue;
				float score = ahead / toOther.sqrMagnitude;
				if (score > bestScore)
				{
					bestScore = score;
					best = other;
				}
			}
			return best;
		}

		// The rectangle in local space: sizeDelta wide and high, placed by the pivot.
		static Vector2 RectCenter(RectTransform rect)
		{
			if (rect == null) return Vector2.zero;
			return Vector2.Scale(new Vector2(0.5f, 0.5f) - rect.pivot, rect.sizeDelta);
		}

		static Vector3 PointOnRectEdge(RectTransform rect, Vector2 dir)
		{
			if (rect == null) return Vector3.zero;
			if (dir != Vector2.zero) dir /= Mathf.Max(Mathf.Abs(dir.x), Mathf.Abs(dir.y));
			return RectCenter(rect) + Vector2.Scale(rect.sizeDelta, dir * 0.5f);
		}

		// A left press on an interactable, navigable control selects it.
		public virtual void OnPointerDown(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left) return;
			EventSystem es = EventSystem.current;
			if (IsInteractable() && m_Navigation.mode != Navigation.Mode.None && es != null)
				es.SetSelectedGameObject(gameObject, eventData);
		}

		public virtual void OnPointerUp(PointerEventData eventData) { }
		public virtual void OnPointerEnter(PointerEventData eventData) { }
		public virtual void OnPointerExit(PointerEventData eventData) { }
		public virtual void OnSelect(BaseEventData eventData) { }
		public virtual void OnDeselect(BaseEventData eventData) { }
	}

	[System.Serializable]
	public struct Navigation
	{
		[System.Flags]
		public enum Mode
		{
			None = 0,
			Horizontal = 1,
			Vertical = 2,
			Automatic = 3,
			Explicit = 4
		}

		public Mode mode;
		public Selectable selectOnUp;
		public Selectable selectOnDown;
		public Selectable selectOnLeft;
		public Selectable selectOnRight;

		public static Navigation defaultNavigation
		{
			get { return new Navigation { mode = Mode.Automatic }; }
		}
	}

	[System.Serializable]
	public struct ColorBlock
	{
		public Color normalColor;
		public Color highlightedColor;
		public Color pressedColor;
		public Color disabledColor;
		public float colorMultiplier;
		public float fadeDuration;

		public static ColorBlock defaultColorBlock
		{
			get
			{
				return new ColorBlock
				{
					normalColor = new Color(1f, 1f, 1f, 1f),
					highlightedColor = new Color(245f / 255f, 245f / 255f, 245f / 255f, 1f),
					pressedColor = new Color(200f / 255f, 200f / 255f, 200f / 255f, 1f),
					disabledColor = new Color(200f / 255f, 200f / 255f, 200f / 255f, 128f / 255f),
					colorMultiplier = 1f,
					fadeDuration = 0.1f
				};
			}
		}
	}
}
