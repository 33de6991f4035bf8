/*
 * Cockpit HUD for a boarded vehicle. Start stores the original parent and hides the HUD.
 * EnterVehicle shows it under World.VehicleParent at the player GUI's pose, and ExitVehicle puts
 * it back. While active, Update writes speed, throttle, hover, health and power to the widgets and
 * fades the redicle image out while Sprint is held.
 */
using UnityEngine;
using UnityEngine.UI;

public class VehicleGUI : MonoBehaviour
{
    public VehicleManager vehicleManager;

    public VehicleInput vehicleInput;

    public SpaceshipControl spaceshipControl;

    public Slider sliderThrottle;

    public Slider sliderHover;

    public Slider sliderVelocity;

    public Image meterOverallHealth;

    public Image meterOverallPower;

    public Text textSpeed;

    public Text textExtra;

    public Image redicle;

    /// <summary>
    /// In km/h, because the velocity slider is filled from speed in km/h.
    /// </summary>
    public float speedMax = 100f;

    public Rigidbody rigidbody;

    public float speedMin;

    /// <summary>
    /// Original parent saved in Start; ExitVehicle needs it to return the HUD.
    /// </summary>
    private Transform parent;

    /// <summary>
    /// When true, EnterVehicle leaves the HUD hidden.
    /// </summary>
    public static bool DebugHide = false;

    private void Start()
    {
        parent = base.transform.parent;
        base.gameObject.SetActive(false);
    }

    public void EnterVehicle()
    {
        if (!DebugHide)
        {
            base.gameObject.SetActive(true);
            base.transform.parent = World.VehicleParent;
            base.transform.position = PlayerGUI.Me.transform.position;
            base.transform.rotation = PlayerGUI.Me.transform.rotation;
        }
    }

    public void ExitVehicle()
    {
        base.gameObject.SetActive(false);
        base.transform.parent = parent;
        base.transform.position = parent.position;
        base.transform.rotation = parent.rotation;
    }

    private void Update()
    {
        // Converts m/s to km/h: 10 m/s shows as 36.0.
        float speedKmh = rigidbody.velocity.magnitude * 3.6f;
        if (sliderVelocity != null)
        {
            // At 50 km/h with speedMax 100, the slider reads 0.5.
            sliderVelocity.value = speedKmh / speedMax;
        }
        textSpeed.text = speedKmh.ToString("F1");
        if (textExtra != null && spaceshipControl != null)
        {
            if (spaceshipControl.EnterAtmosphere)
            {
                textExtra.text = "Press [space] to Enter Planet";
            }
            else if (spaceshipControl.ExitAtmosphere)
            {
                textExtra.text = "Press [space] to Exit Planet";
            }
            else
            {
                textExtra.text = string.Empty;
            }
        }
        if (sliderThrottle != null)
        {
            sliderThrottle.value = vehicleInput.ThrottlePercentage;
        }
        if (sliderHover != null)
        {
            // spaceshipControl is read here without a check, so assigning a hover slider also
            // requires spaceshipControl.
            sliderHover.value = spaceshipControl.HoverAmount;
        }
        meterOverallHealth.fillAmount = vehicleManager.sync.overallVehicleHealthPercentage;
        meterOverallPower.fillAmount = vehicleManager.vehicleModule.powerPercentage;
        if (redicle != null)
        {
            float a = (!PlayerInput.RewiredPlayer.GetButton("Sprint")) ? 1f : 0f;
            // The alpha moves 3 × deltaTime of the way each frame, about 5% at 60 fps, so the fade
            // takes a fraction of a second.
            redicle.SetAlpha(Mathf.Lerp(redicle.color.a, a, Time.deltaTime * 3f));
        }
    }
}
