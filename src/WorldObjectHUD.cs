using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The floating HUD of a world object (a hive exit, a resource node). Its owner sends it the look
/// (SetHUDState), the text (SetHUDText) and the extra content below the text (SetAdditionalData);
/// the invisible state hides the text.
/// </summary>
public class WorldObjectHUD : MonoBehaviour
{
	public Text text;
	public GameObject minimap;

	public HUDState state { get; private set; }

	public void SetHUDState(HUDState newState)
	{
		state = newState;
		text.enabled = newState != HUDState.INVISIBLE;
	}

	public void SetHUDText(string newText)
	{
		text.text = newText;
	}

	public void SetAdditionalData(HUDAdditionalData newData)
	{
		if (minimap != null)
		{
			minimap.SetActive(newData == HUDAdditionalData.MINIMAP);
		}
	}
}
