/*
 * Reads the player's controls for a boarded vehicle each frame and exposes them as throttle,
 * strafe, yaw, pitch and roll values. Update does nothing unless the sibling VehicleManager
 * reports that the vehicle is boarded. It zeroes the axes while a menu or chat is open, and
 * otherwise checks orientation before reading input. Fly style takes throttle and strafe straight
 * from the move axes. Spaceship style builds up a throttle whose limits depend on the player's
 * location type. Other styles also fire the vehicle weapon from the Fire button.
 */
using UnityEngine;

public class VehicleInput : MonoBehaviour
{
    private VehicleManager vehicleManager;

    public VehicleControlStyle vehicleControlStyle;

    /// <summary>
    /// On planets, x and y bound the throttle. y is also the divisor that turns the throttle into a
    /// percentage.
    /// </summary>
    public Vector2 minMaxThrottle = new Vector2(0f, 100f);

    /// <summary>
    /// Throttle units gained per second at full input.
    /// </summary>
    [Range(1f, 20f)]
    public float throttleRate = 10f;

    private float m_Throttle;

    private float m_ThrottleInput;

    private float m_ThrottlePercentage;

    private float m_TurboInput;

    private float m_StrafeInput;

    private float m_YawInput;

    private float m_PitchInput;

    private float m_RollInput;

    public bool autoFire;

    public float autoFireRate = 0.2f;

    private float nextFire;

    private bool m_isUpsideDown;

    public float ThrottleInput => m_ThrottleInput;

    public float Throttle => m_Throttle;

    public float ThrottlePercentage => m_ThrottlePercentage;

    public float StrafeInput => m_StrafeInput;

    public float YawInput => m_YawInput;

    public float PitchInput => m_PitchInput;

    public float RollInput => m_RollInput;

    /// <summary>
    /// Read live on each access: true while Sprint is held without Zoom.
    /// </summary>
    public bool TurboInput => PlayerInput.RewiredPlayer.GetButton("Sprint") && !PlayerInput.RewiredPlayer.GetButton("Zoom");

    public void SetIsBoarded(bool boarded)
    {
        if (boarded)
        {
            ActivateVehicle();
        }
        else
        {
            DeactivateVehicle();
        }
    }

    /// <summary>
    /// Boarding always starts with zero throttle.
    /// </summary>
    public void ActivateVehicle()
    {
        m_Throttle = 0f;
        m_ThrottleInput = 0f;
        m_ThrottlePercentage = 0f;
    }

    public void DeactivateVehicle()
    {
    }

    private void Awake()
    {
        vehicleManager = GetComponent<VehicleManager>();
        m_isUpsideDown = false;
    }

    private void Update()
    {
        if (vehicleManager.isBoarded)
        {
            if (PlayerGUI.IsInMenu || ChatPanel.IsChatActive)
            {
                // m_Throttle and m_ThrottlePercentage are left alone, so a spaceship throttle
                // keeps its value while a menu is open.
                KillInput();
                return;
            }
            CheckForUpsideDown();
            GetInput();
        }
    }

    /// <summary>
    /// Spaceship style never updates the flag, so it keeps its last value. A vehicle tilted more
    /// than 90 degrees from upright gives a negative dot product.
    /// </summary>
    private void CheckForUpsideDown()
    {
        if (vehicleControlStyle != VehicleControlStyle.Spaceship)
        {
            m_isUpsideDown = (Vector3.Dot(base.transform.up, Vector3.up) < 0f);
        }
    }

    private void KillInput()
    {
        m_RollInput = 0f;
        m_PitchInput = 0f;
        m_YawInput = 0f;
        m_ThrottleInput = 0f;
        m_StrafeInput = 0f;
    }

    private void GetInput()
    {
        GetThrottle();
        // Upside down, rotation is zeroed and no weapon fires. In Fly style, GetThrottle has
        // already zeroed throttle and strafe.
        if (m_isUpsideDown)
        {
            m_RollInput = 0f;
            m_PitchInput = 0f;
            m_YawInput = 0f;
            return;
        }
        // Right shoulder gives -1, left gives +1, and both together cancel to 0.
        m_RollInput = ((!PlayerInput.RewiredPlayer.GetButton("RightShoulder")) ? 0f : (-1f));
        m_RollInput = ((!PlayerInput.RewiredPlayer.GetButton("LeftShoulder")) ? m_RollInput : (m_RollInput + 1f));
        m_PitchInput = PlayerInput.RewiredPlayer.GetAxis("Move Vertical");
        m_YawInput = PlayerInput.RewiredPlayer.GetAxis("Move Horizontal");
        if (vehicleControlStyle != VehicleControlStyle.Spaceship)
        {
            if (autoFire)
            {
                // Holding Fire shoots every autoFireRate seconds: 0.2 gives five shots per second.
                // Holding Sprint blocks firing.
                if (Time.time > nextFire && PlayerInput.RewiredPlayer.GetButton("Fire") && !PlayerInput.RewiredPlayer.GetButton("Sprint"))
                {
                    nextFire = Time.time + autoFireRate;
                    vehicleManager.vehicleModule.FireWeaponWithCameraAim();
                }
            }
            else if (PlayerInput.RewiredPlayer.GetButtonDown("Fire") && !PlayerInput.RewiredPlayer.GetButton("Sprint"))
            {
                vehicleManager.vehicleModule.FireWeaponWithCameraAim();
            }
        }
    }

    private void GetThrottle()
    {
        if (vehicleControlStyle == VehicleControlStyle.Fly)
        {
            m_ThrottleInput = ((!m_isUpsideDown) ? PlayerInput.RewiredPlayer.GetAxis("Move Vertical") : 0f);
            m_StrafeInput = ((!m_isUpsideDown) ? PlayerInput.RewiredPlayer.GetAxis("Move Horizontal") : 0f);
            // Clamping means reverse input reads as 0 percent.
            m_ThrottlePercentage = Mathf.Clamp01(m_ThrottleInput) / 1f;
        }
        if (vehicleControlStyle == VehicleControlStyle.Spaceship)
        {
            m_ThrottleInput = 0f;
            // Fire raises the throttle and Zoom lowers it; Fire wins if both are held.
            if (PlayerInput.RewiredPlayer.GetButton("Fire"))
            {
                m_ThrottleInput = 1f;
            }
            else if (PlayerInput.RewiredPlayer.GetButton("Zoom"))
            {
                m_ThrottleInput = -1f;
            }
            // With rate 10, holding Fire for 0.5 s adds 5.
            m_Throttle += throttleRate * m_ThrottleInput * Time.deltaTime;
            switch (Player.LocationType)
            {
                case LocationType.Planet:
                    m_Throttle = Mathf.Clamp(m_Throttle, minMaxThrottle.x, minMaxThrottle.y);
                    // With y = 100, a throttle of 50 gives 0.5.
                    m_ThrottlePercentage = m_Throttle / minMaxThrottle.y;
                    break;
                case LocationType.SpaceHover:
                    // Eases toward the maximum whatever the input, and the percentage keeps its
                    // last value.
                    m_Throttle = Mathf.Lerp(m_Throttle, minMaxThrottle.y, Time.deltaTime * 3f);
                    break;
                case LocationType.Space:
                    m_Throttle = Mathf.Clamp(m_Throttle, (0f - minMaxThrottle.y), minMaxThrottle.y);
                    // Using the magnitude makes full reverse read as 100 percent.
                    m_ThrottlePercentage = Mathf.Abs(m_Throttle) / minMaxThrottle.y;
                    break;
                case LocationType.SpaceAnomaly:
                    m_Throttle = Mathf.Lerp(m_Throttle, minMaxThrottle.y, Time.deltaTime * 3f);
                    break;
                // With no location type, the throttle keeps building up without any clamp.
                case LocationType.None:
                    break;
            }
        }
    }
}
