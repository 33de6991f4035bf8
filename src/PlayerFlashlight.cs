/*
 * Switches a flashlight and points it at a first- or third-person anchor. The lightOn setter calls
 * FlashlightController.SetState only when the value changes. ToggleFlashlight stores the result in
 * Player.FlashLightState and SetFlashLight reads it back, while Start and ForceOff change only the
 * local flag.
 */
using UnityEngine;

public class PlayerFlashlight : MonoBehaviour
{
	public Transform firstPersonPosition;
	public Transform firstPersonLookAt;
	public Transform thirdPersonPosition;
	public Transform thirdPersonLookAt;
    public FlashlightController flashlightController;
    public SmoothLookAt smoothLookAt;

    private bool m_lightOn;
    public bool lightOn
    {
        get { return m_lightOn; }
        set {
            if (m_lightOn != value)
            {
                if (value)
                {
                    OnActivateLight();
                }
                else
                {
                    OnDeactivateLight();
                }
            }

            m_lightOn = value;
        }
    }

	void Start ()
	{
		// m_lightOn already starts false, so this assignment makes no SetState call.
		lightOn = false;
	}

	public void ToggleFlashlight()
	{
        lightOn = !lightOn;
        Player.FlashLightState = lightOn;
	}

    private void OnActivateLight()
    {
        flashlightController.SetState(true);
    }

    private void OnDeactivateLight()
    {
        flashlightController.SetState(false);
    }

    public void SetFlashLight()
    {
        lightOn = Player.FlashLightState;
    }

	public void SetControlType()
	{
		// smoothLookAt is switched off while its target and anchor change, and back on once both
		// are set.
		smoothLookAt.enabled = false;
		if (Player.ControlType == ControlType.FirstPerson)
		{
			smoothLookAt.target = firstPersonLookAt;
			smoothLookAt.anchorPosition = firstPersonPosition;
		}
		else
		{
			smoothLookAt.target = thirdPersonLookAt;
			smoothLookAt.anchorPosition = thirdPersonPosition;
		}
		smoothLookAt.enabled = true;
	}

    public void ForceOff()
    {
        lightOn = false;
    }

}
