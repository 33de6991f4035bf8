/*
 * Reads the local player's input through Rewired and turns look input into smoothed,
 * sensitivity-scaled values. Awake runs setup only on the copy owned by the local Photon view and
 * disables the others. Setup creates the Rewired prefab if needed, looks up the Rewired player,
 * enables one category of controller maps and loads the invert-Y preference. The static InputMove
 * and InputRawLook read the shared static player. GetMouseLook adds joystick input to mouse input,
 * smooths it over a frame buffer, applies acceleration, sensitivity and inversion, and caches the
 * result for the rest of the frame.
 */
using UnityEngine;
using System.Collections.Generic;
using Rewired;

public class PlayerInput : MonoBehaviour
{
    public GameObject rewiredPrefab;
    public InputControllerMap currentControlMap;
    public int playerId = 0;
    /// <summary>
    /// Static and shared by every caller; the static read methods return zero until it is set.
    /// </summary>
    public static Rewired.Player RewiredPlayer = null;
    public bool MouseLookAcceleration = false;
    public bool MouseLookInvert = false;
    public static PlayerInput Me;


    [Header("Joystick Input")]
    public Vector2 JoystickLookSensitivity = new Vector2(5f, 5f);

    private Vector2 m_JoystickLookRawMove = Vector2.zero;

    [Header("Mouse Input")]
    public Vector2 MouseLookSensitivity = new Vector2(5f, 5f);       // How sensitive the mousevements is
    public int MouseLookSmoothSteps = 10;       // How much to smooth out the movement
    public float MouseLookSmoothWeight = 0.5f;      // How much to apply the smoothing
    public float MouseLookAccelerationThreshold = 0.4f;     // How fast the input has to be in order to accelerate    

    private Vector2 m_MouseLookSmoothMove = Vector2.zero;      // Used for smoothing
    private Vector2 m_MouseLookRawMove = Vector2.zero;      // Used for smoothing
    private List<Vector2> m_MouseLookSmoothBuffer = new List<Vector2>();		// Buffer of MouseLook positions
    private int m_LastMouseLookFrame = -1;      // Frame in which the mouse look was last calculated
    private Vector2 m_CurrentMouseLook = Vector2.zero;

    public float Delta
    {
        // Frame time scaled to 60 fps frames: 1 at 60 fps and 2 at 30 fps.
        get { return Time.deltaTime * 60; }
    }

    public float SDelta
    {
        get { return Time.smoothDeltaTime * 60; }
    }

    void Awake()
    {
        if (GetComponent<PhotonView>().isMine)
        {
            Me = this;
            InitializeInput();
        }
        else
        {
            this.enabled = false;
        }
    }

    private void InitializeInput()
    {
        // Rewired is created only if no instance exists, and is parented under God.Me.
        if (ReInput.players == null)
        {
            GameObject rewired = GameObject.Instantiate(rewiredPrefab);
            rewired.transform.parent = God.Me.transform;
        }

        RewiredPlayer = ReInput.players.GetPlayer(playerId);

        // The category name is the enum value's name.
        SetControllerMap(currentControlMap.ToString());

        if (PlayerPrefs.HasKey("InvertY"))
        {
            // Any stored value other than 0 turns inversion on.
            MouseLookInvert = PlayerPrefs.GetInt("InvertY") == 0 ? false : true;
        } else
        {
            MouseLookInvert = false;
        }
    }

    public void SetControllerMap(string categoryName)
    {
        // Disable all maps
        foreach (ControllerMap map in RewiredPlayer.controllers.maps.GetAllMaps())
        {
            // Every map is switched off first, so only the named category stays active.
            map.enabled = false;
        }

        // Enable maps in category
        foreach (ControllerMap map in RewiredPlayer.controllers.maps.GetAllMapsInCategory(categoryName))
        {
            map.enabled = true;
        }
    }

    public static Vector2 InputRawLook()
    {
        if (RewiredPlayer == null) return Vector2.zero;

        float x = RewiredPlayer.GetAxis("Mouse Look Horizontal");
        x += RewiredPlayer.GetAxis("Look Horizontal");

        float y = RewiredPlayer.GetAxis("Mouse Look Vertical");
        y += RewiredPlayer.GetAxis("Look Vertical");

        return new Vector2(x, y);
    }

    public Vector2 GetMouseLookRaw()
    {
        if (RewiredPlayer == null) return Vector2.zero;

        m_MouseLookRawMove.x = RewiredPlayer.GetAxis("Mouse Look Horizontal");
        m_MouseLookRawMove.y = RewiredPlayer.GetAxis("Mouse Look Vertical");

        return m_MouseLookRawMove;
    }

    public Vector2 GetJoystickLookRaw()
    {
        if (RewiredPlayer == null) return Vector2.zero;

        m_JoystickLookRawMove.x = RewiredPlayer.GetAxis("Look Horizontal");
        m_JoystickLookRawMove.y = RewiredPlayer.GetAxis("Look Vertical");

        return m_JoystickLookRawMove;
    }

    public static Vector2 InputMove()
    {
        if (RewiredPlayer == null) return Vector2.zero;

        float x = RewiredPlayer.GetAxis("Move Horizontal");
        float y = RewiredPlayer.GetAxis("Move Vertical");

        return new Vector2(x,y);
    }

    public Vector2 GetMouseLook()
    {
        // Return the same value if it has already been called this frame
        if (m_LastMouseLookFrame == Time.frameCount)
            return m_CurrentMouseLook;
        // Caching by frame number keeps repeated calls in one frame from pushing extra samples
        // into the buffer.
        m_LastMouseLookFrame = Time.frameCount;

        // Get the raw mouse or joystick movement
        m_MouseLookSmoothMove = GetMouseLookRaw() * UnityEngine.Time.timeScale;
        // Joystick sensitivity is applied before smoothing; mouse sensitivity is applied further
        // down, to the combined value.
        m_MouseLookSmoothMove.x += GetJoystickLookRaw().x * UnityEngine.Time.timeScale * JoystickLookSensitivity.x;
        m_MouseLookSmoothMove.y += GetJoystickLookRaw().y * UnityEngine.Time.timeScale * JoystickLookSensitivity.y;

        // Clamp the values
        MouseLookSmoothSteps = Mathf.Clamp(MouseLookSmoothSteps, 1, 20);
        MouseLookSmoothWeight = Mathf.Clamp01(MouseLookSmoothWeight);

        // Trims the buffer before adding, so it holds up to MouseLookSmoothSteps + 1 samples.
        while (m_MouseLookSmoothBuffer.Count > MouseLookSmoothSteps)
            m_MouseLookSmoothBuffer.RemoveAt(0);
        m_MouseLookSmoothBuffer.Add(m_MouseLookSmoothMove);

        // Weight to apply to the vectors
        float weight = 1;
        Vector2 mouseLookSmoothMove = Vector2.zero;
        float smoothWeightFinal = 0.0f;
        // Goes from newest to oldest, stopping before index 0, and multiplies each older sample's
        // weight by MouseLookSmoothWeight/Delta; at 60 fps with weight 0.5 the weights are 1, 0.5,
        // 0.25 and so on.
        for (int i = m_MouseLookSmoothBuffer.Count - 1; i > 0; i--)
        {
            mouseLookSmoothMove += m_MouseLookSmoothBuffer[i] * weight;
            smoothWeightFinal += 1 * weight;
            weight *= MouseLookSmoothWeight / Delta;
        }
        // The weighted sum is divided by the total weight, which is at least 1.
        smoothWeightFinal = Mathf.Max(1, smoothWeightFinal);
        m_CurrentMouseLook = (vp_MathUtility.NaNSafeVector2(mouseLookSmoothMove / smoothWeightFinal, default(Vector2)));


        // Figure out how fast the mouse is moving
        float mouseMoveAcceleration = 0;
        float absCurrentMouseLookX = Mathf.Abs(m_CurrentMouseLook.x);
        float absCurrentMouseLookY = Mathf.Abs(m_CurrentMouseLook.y);

        // Exceed thevelocity threshold?
        if (MouseLookAcceleration)
        {
            // Speed is measured per 60 fps frame. Look (0.3, 0.4) at Delta 1 gives 0.5, which
            // passes a 0.4 threshold and raises a sensitivity of 5 to 5.5.
            mouseMoveAcceleration = Mathf.Sqrt((absCurrentMouseLookX * absCurrentMouseLookX) + (absCurrentMouseLookY * absCurrentMouseLookY)) / Delta;
            mouseMoveAcceleration = mouseMoveAcceleration <= MouseLookAccelerationThreshold ? 0 : mouseMoveAcceleration;
        }

        // Apply Sensitivity and Invert Y Axis
        m_CurrentMouseLook.x *= (MouseLookSensitivity.x + mouseMoveAcceleration);
        m_CurrentMouseLook.y *= (MouseLookSensitivity.y + mouseMoveAcceleration);
        m_CurrentMouseLook.y = MouseLookInvert ? -m_CurrentMouseLook.y : m_CurrentMouseLook.y;

        return m_CurrentMouseLook;
    }
}
