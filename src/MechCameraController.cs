/*
 * Moves the camera onto a rig that follows a mech and turns with its torso, blending between
 * normal and zoom camera modes, and slides a reticle UI element toward the aim target's screen
 * position. Start parents the rig to the mech and copies the normal mode into a working mode that
 * UpdateZoom blends each frame. UpdateCamera runs from whichever of Update, FixedUpdate or
 * LateUpdate updateMode selects, while the reticle always updates in LateUpdate.
 */
using UnityEngine;
using UnityEngine.UI;

public class MechCameraController : MonoBehaviour 
{
    public MechController mech;
    public Transform cameraTarget;
    public Transform torso;
    public GameObject aimTarget;
    public RectTransform redicle;
    public Color activeTargetColor = Color.white;
    public Color inactiveTargetColor = Color.gray;

    public UpdateMode updateMode    = UpdateMode.LateUpdate;
    public float zoomInSpeed        = 5;
    public float zoomOutSpeed       = 3;
    public CameraMode normal;
    public CameraMode zoom;

    CameraMode current;
    Vector2 viewportPoint;

    Camera m_camera;
    public new Camera camera
    {
        get
        {
            // The Camera component is looked up once, on first access, and cached.
            if (m_camera == null)
                m_camera = GetComponent<Camera>();
            return m_camera;
        }
    }

    void Start()
    {
        cameraTarget.parent = mech.transform;

        viewportPoint = Vector2.one * 0.5f;
        // Copying keeps Lerp from changing the normal preset itself.
        current = new CameraMode(normal);

        UpdateCamera();
    }

    void Update()
    {
        UpdateZoom();

        if (updateMode == UpdateMode.Update)
            UpdateCamera();
    }

    void FixedUpdate()
    {
        if (updateMode == UpdateMode.FixedUpdate)
            UpdateCamera();
    }

    void LateUpdate()
    {
        // Each frame moves a fraction of the remaining gap, about 0.08 at 60 fps, so the reticle
        // eases toward the target's viewport position.
        viewportPoint = Vector2.Lerp(viewportPoint, camera.WorldToViewportPoint(aimTarget.transform.position), Time.deltaTime * 5);
        redicle.anchorMin = viewportPoint;
        redicle.anchorMax = viewportPoint;
        redicle.GetComponent<Image>().color = aimTarget.activeSelf ? activeTargetColor : inactiveTargetColor;

        if (updateMode == UpdateMode.LateUpdate)
            UpdateCamera();
    }

    void UpdateZoom()
    {
        if (PlayerInput.RewiredPlayer.GetButton("Zoom"))
            current.Lerp(zoom, Time.deltaTime * zoomInSpeed);
        else
            current.Lerp(normal, Time.deltaTime * zoomOutSpeed);
    }

    void UpdateCamera()
    {
        camera.fieldOfView = current.fieldOfView;
        cameraTarget.position = mech.transform.TransformPoint(current.positionOffset);
        cameraTarget.localEulerAngles = current.rotationOffset;
        // Swinging the rig around the mech's up axis by the torso's local yaw makes the camera
        // orbit with the torso.
        cameraTarget.RotateAround(mech.transform.position, mech.transform.up, torso.localEulerAngles.y);
        cameraTarget.SetEulerY(current.rotationOffset.y + torso.localEulerAngles.y, true);

        transform.position = cameraTarget.position;
        transform.rotation = cameraTarget.rotation;
    }

    [System.Serializable]
    public class CameraMode
    {
        public Vector3 positionOffset;
        public Vector3 rotationOffset;
        public float fieldOfView;

        public CameraMode(CameraMode other)
        {
            positionOffset = other.positionOffset;
            rotationOffset = other.rotationOffset;
            fieldOfView = other.fieldOfView;
        }

        public void Lerp(CameraMode other, float lerp)
        {
            // Vector3.Slerp interpolates direction and length, so offsets move along an arc rather
            // than a straight line.
            positionOffset = Vector3.Slerp(positionOffset, other.positionOffset, lerp);
            rotationOffset = Vector3.Slerp(rotationOffset, other.rotationOffset, lerp);
            fieldOfView = Mathf.Lerp(fieldOfView, other.fieldOfView, lerp);
        }
    }
}
