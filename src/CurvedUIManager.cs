/*
 * Switches the HUD between two hard-coded layouts. The layout is chosen by Player.ControlType, and
 * the position of each curved canvas also by canvasScalerFitter.screenSizeIndex. SetCurvedUI
 * writes absolute angle, position, rotation and scale values to both curved canvases and to the
 * oxygen, vitals and equip containers. A later call therefore fully replaces the earlier layout
 * instead of adding to it.
 */
using UnityEngine;
using CurvedUI;
using Rewired.UI.ControlMapper;

public class CurvedUIManager : MonoBehaviour 
{
	public CanvasScalerFitter 	canvasScalerFitter;
	public CurvedUISettings 	upperCurvedUI;
	public CurvedUISettings 	lowerCurvedUI;
	public RectTransform 		oxygenContainer;
	public RectTransform 		vitalsContainer;
	public RectTransform 		equipSlots;

	//---------------------------------------
	public void SetCurvedUI()
	{
		// Every control type other than FirstPerson uses the second layout; screenSizeIndex 0
		// picks one position and any other index the alternate one.
		if (Player.ControlType == ControlType.FirstPerson)
		{
			// First person uses more curvature than the second layout: 60 and 80 here against 30
			// for both canvases.
			upperCurvedUI.Angle = 60;
			if (canvasScalerFitter.screenSizeIndex == 0)
				upperCurvedUI.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0f, -1.10f, 7.67f);
			else
				upperCurvedUI.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0f, -0.85f, 8.23f);
			// The upper canvas tilts -15 degrees about x and the lower one 35. The second layout
			// leaves both canvases untilted.
			upperCurvedUI.transform.localEulerAngles = new Vector3(-15f, 0f, 0f);
			// Scale is set per axis: 0.0055 in x against 0.0065 in y makes the upper canvas taller
			// relative to its width.
			upperCurvedUI.transform.localScale = new Vector3(0.0055f, 0.0065f, 0.0055f);

			lowerCurvedUI.Angle = 80;
			if (canvasScalerFitter.screenSizeIndex == 0)
				lowerCurvedUI.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0f, -0.50f, 7.42f);
			else
				lowerCurvedUI.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0f, -0.66f, 7.94f);
			lowerCurvedUI.transform.localEulerAngles = new Vector3(35f, 0f, 0f);
			lowerCurvedUI.transform.localScale = new Vector3(0.0065f, 0.006f, 0.0065f);

			oxygenContainer.anchoredPosition3D = new Vector3(0f, -485f, 0f);

			// Vitals sit to the left at 334 degrees about y, which is -26, and equip slots to the
			// right at 26. Each panel is turned by the same amount in the opposite direction.
			vitalsContainer.anchoredPosition3D = new Vector3(-426f, -455f, -124f);
			vitalsContainer.transform.localEulerAngles = new Vector3(0f, 334f, 0f);
			vitalsContainer.transform.localScale = new Vector3(0.85f, 0.85f, 0.85f);

			equipSlots.anchoredPosition3D = new Vector3(409f, -415f, -107f);
			equipSlots.transform.localEulerAngles = new Vector3(0f, 26f, 0f);
			equipSlots.transform.localScale = new Vector3(1f, 1f, 1f);
		}
		else
		{
			upperCurvedUI.Angle = 30;
			if (canvasScalerFitter.screenSizeIndex == 0)
				upperCurvedUI.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0f, -1.52f, 6.13f);
			else
				upperCurvedUI.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0f, -1.20f, 6.72f);
			upperCurvedUI.transform.localEulerAngles = new Vector3(0f, 0f, 0f);
			upperCurvedUI.transform.localScale = new Vector3(0.0055f, 0.0065f, 0.0055f);

			lowerCurvedUI.Angle = 30;
			if (canvasScalerFitter.screenSizeIndex == 0)
				lowerCurvedUI.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0f, 1.27f, 5.65f);
			else
				lowerCurvedUI.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0f, 1.17f, 6f);
			lowerCurvedUI.transform.localEulerAngles = new Vector3(0f, 0f, 0f);
			lowerCurvedUI.transform.localScale = new Vector3(0.0065f, 0.0075f, 0.0065f);

			// The oxygen bar sits lower here, at -540 against -485.
			oxygenContainer.anchoredPosition3D = new Vector3(0f, -540f, 0f);

			vitalsContainer.anchoredPosition3D = new Vector3(-436.6f, -456.6f, -48.9f);
			vitalsContainer.transform.localEulerAngles = new Vector3(0f, 355f, 0f);
			vitalsContainer.transform.localScale = new Vector3(0.85f, 0.78f, 0.85f);

			equipSlots.anchoredPosition3D = new Vector3(398f, -420f, -9f);
			equipSlots.transform.localEulerAngles = new Vector3(0f, 9f, 0f);
			// The equip slots are widened to 1.15 in x only.
			equipSlots.transform.localScale = new Vector3(1.15f, 1.0f, 1f);
		}
	}
}
