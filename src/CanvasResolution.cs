/*
 * Sizes the assigned RectTransform to the screen's pixel width and height at start and on each
 * SetCanvasSize call.
 */
using UnityEngine;

public class CanvasResolution : MonoBehaviour 
{
    public RectTransform rectTransform;
	
	void Start () 
	{
        SetCanvasSize();
	}
	
    public void SetCanvasSize()
    {
        if (rectTransform == null)
        {
            return;
        }

        rectTransform.sizeDelta = new Vector2(Screen.width, Screen.height);
    }
}
