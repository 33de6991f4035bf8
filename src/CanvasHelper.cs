/*
 * Disables the CanvasScaler in Awake and re-enables it 0.01 seconds later through Invoke.
 */
using UnityEngine;
using UnityEngine.UI;

public class CanvasHelper : MonoBehaviour
{
	CanvasScaler m_canvasScaler;

	void Awake()
	{
		m_canvasScaler = GetComponent<CanvasScaler>();
		m_canvasScaler.enabled = false;
		Invoke("Reenable", 0.01f);
	}

	void Reenable()
	{
		m_canvasScaler.enabled = true;
	}
}
