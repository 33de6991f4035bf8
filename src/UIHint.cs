/*
 * Base hover hint. Pointer enter and exit tell the single UIHintDisplay to show or hide this hint,
 * and subclasses override hintTitle and hintDescription to supply other text.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIHint : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
	public string title = "Title";
	[TextArea]
	public string description = "Description";
	public Vector2 additionalOffset = new Vector2(5.0f, 5.0f); // defaults so text is offset from mouse

	public virtual string hintTitle
	{
		get
		{
			return title;
		}
	}

	public virtual string hintDescription
	{
		get
		{
			return description;
		}
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		if (eventData.dragging)
			return;
		UIHintDisplay.ActivateHint(this);
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		UIHintDisplay.DeactivateHint(this);
	}

	/// <summary>
	/// If this hint is still the one shown when it is disabled, it hides the display so the tooltip
	/// does not outlive its object.
	/// </summary>
	void OnDisable()
	{
		if (UIHintDisplay.Me != null
		 && this == UIHintDisplay.Me.activeHint)
			UIHintDisplay.DeactivateHint(this);
	}

	/// <summary>
	/// Refresh the hint
	/// </summary>
	protected void Refresh()
	{
		UIHintDisplay.ActivateHint(this);
	}
}
