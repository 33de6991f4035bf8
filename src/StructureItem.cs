/*
 * Makes a structure icon draggable with the left button. While dragged it sits under PlayerGUI's
 * power chart and follows the pointer; on release it returns to the StructureItemSlot held in
 * structureSlot. DraggingItem exposes the item in flight so a slot's OnDrop can claim it. The drop
 * runs before OnEndDrag, so a slot can change structureSlot before the item is sent back.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class StructureItem : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler {
	/// <summary>
	/// Non-null only between OnBeginDrag and OnEndDrag.
	/// </summary>
	public static StructureItem DraggingItem;

	/// <summary>
	/// The slot the item returns to on every drop; StructureItemSlot sets it when it takes the
	/// item.
	/// </summary>
	public StructureItemSlot structureSlot{set;get;}

	[Header("Main Info")]
	public Text nameText;
	public Image itemIcon;
	public StructureObject structureObject;
	
	[Header("Sound")]
	public AudioClip soundPickup;
	public AudioClip soundDrop;
	
	private AudioSource m_audioSource;
	private Canvas m_canvas;
	private RectTransform m_rectTransform;

	/// <summary>
	/// Each of these components is looked up on first use and then cached.
	/// </summary>
	AudioSource audioSource{
		get
		{
			if(m_audioSource == null)
				m_audioSource = GetComponent<AudioSource>();
			
			return m_audioSource;
		}
	}
	
	public Canvas canvas{
		get
		{
			if(m_canvas == null)
				m_canvas = GetComponentInParent<Canvas>();
			
			return m_canvas;
		}
	}
	
	public RectTransform rectTransform{
		get{
			if(m_rectTransform == null)
				m_rectTransform = GetComponent<RectTransform>();
			
			return m_rectTransform;
		}
	}

	public void SetInfo(StructureObject structure){
		structureObject = structure;
		
		nameText.text = structureObject.displayName;
		itemIcon.sprite = structureObject.icon;
	}

	public void Pickup(){
		// Re-parents to the power chart and centres there until the first drag update moves it.
		transform.SetParent(PlayerGUI.Me.powerChart.transform);
		transform.localPosition = Vector3.zero;
	}

	public void ReturnToParent(){
		transform.SetParent(structureSlot.transform);

		// Anchors are centred so localPosition zero puts the item in the middle of the slot.
		rectTransform.anchorMin = Vector2.one*0.5f;
		rectTransform.anchorMax = Vector2.one*0.5f;

		transform.localPosition = Vector3.zero;
	}

	public void OnBeginDrag(PointerEventData eventData) {
		if(eventData.button != PointerEventData.InputButton.Left)
			return;
					
		DraggingItem = this;
		// With raycasts off, the pointer hits what lies beneath, so pointerEnter and OnDrop reach
		// the slot rather than this item.
		GetComponent<CanvasGroup>().blocksRaycasts = false;
			
		Pickup();

		audioSource.PlayOneShot(soundPickup);
	}
	
	public void OnDrag(PointerEventData eventData) {
		if(eventData.button != PointerEventData.InputButton.Left)
			return;
		
		SetDraggedPosition (eventData);	
	}
	
	void SetDraggedPosition(PointerEventData data){
		RectTransform rt = null;
		
		// Position is computed on the plane of the RectTransform under the pointer; over no UI
		// element the item stays where it was.
		if (data.pointerEnter != null && data.pointerEnter.transform as RectTransform != null)
			rt = data.pointerEnter.transform as RectTransform;
		
		if (rt == null)
			return;
		
		Vector3 globalMousePos;
		if (RectTransformUtility.ScreenPointToWorldPointInRectangle(rt, data.position, data.pressEventCamera, out globalMousePos))
		{
			rectTransform.position = globalMousePos;
			// Copies the hovered element's rotation; StructureItemSlot resets the local rotation
			// on assignment.
			rectTransform.rotation = rt.rotation;
		}
	}
	
	public void OnEndDrag(PointerEventData eventData) {
		if(eventData.button != PointerEventData.InputButton.Left)
			return;
		
		// Cleared after any OnDrop has used it; the item then returns to structureSlot, which that
		// drop may have changed.
		DraggingItem = null;
		GetComponent<CanvasGroup>().blocksRaycasts = true;
		
		ReturnToParent();
		
		audioSource.PlayOneShot(soundDrop);
	}
}
