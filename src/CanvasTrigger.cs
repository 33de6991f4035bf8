/*
 * Shows a world-space canvas in front of the player camera while this trigger is the active action
 * trigger, and routes action input to the canvas's buttons. Start creates the optional prefab as a
 * child, hides every child canvas and adopts the first one found. OnActivate shows the canvas and
 * OnDeactivate hides it, each optionally sending a message to activateObj. While enabled,
 * LateUpdate runs OnActiveUpdate each frame to place the canvas and scale it down with distance,
 * times the enable animation curve. The Next and Previous handlers move the button selection, and
 * OnPerformAction clicks the selected button or invokes a UnityEvent.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class CanvasTrigger : ActionTrigger {
    /// <summary>
    /// Added to lookAtPosition; when offsetIsLocal is true it is first rotated by this transform,
    /// so the offset turns with the object.
    /// </summary>
    public Vector3 positionOffset = Vector3.zero;
    public bool offsetIsLocal = true;
    /// <summary>
    /// Distance at which the canvas scale reaches zero; for example, 5 units away with the default
    /// 10 gives half scale.
    /// </summary>
    public float maxDistance = 10.0f;

    [Header("Dynamic Canvas")]
	public Canvas canvasPrefab;

    [Header("Canvas Position")]
    public Transform target;

    [Header("Activation Animation")]
	public bool useEnableAnimation = false;
	public AnimationCurve enableAnimation;
	public float enableAnimationTime = 0.2f;

    [Header("Activation Check")]
    public bool checkStateBeforeActivation = false;
    public GameObject messageObj;
    public string msg = string.Empty;
    /// <summary>
    /// While active, sends updateMsg to messageObj at most once every updateCheckRate seconds.
    /// </summary>
    public bool updateCheckState = false;
    public float updateCheckRate = 0.2f;
    public string updateMsg = string.Empty;
    /// <summary>
    /// Receives onActivateMsg and onDeactivateMsg; either message is skipped when empty, and no
    /// receiver is required.
    /// </summary>
    public GameObject activateObj;

    [Header("Activate/Deactivate")]
    public string uiActionMsg = "Activate";
    public string onActivateMsg = string.Empty;
    public string onDeactivateMsg = string.Empty;

    [Header("Perform Action")]
    [Tooltip("Activate usePeformAction and use the GameObject and string below in order to define a custom action even rather than having to add a button to the canvas.")]
    public bool usePerformAction = false;
    public UnityEvent action;

	/// <summary>
	/// Canvas currently driven by this trigger; m_init lets OnActivate run Start early without
	/// running it twice.
	/// </summary>
	private Canvas m_canvas;
	private bool m_init;

    /// <summary>
    /// Start of the enable animation clock, reset on activation and whenever the canvas is swapped.
    /// </summary>
    private float onEnableTime {
        get;
        set;
    }
    
    private float nextUpdateCheckTime {
        get;
        set;
    }

    /// <summary>
    /// Shows or hides a button and keeps the EventSystem selection on the active trigger's canvas.
    /// Showing selects the button only when nothing active on that canvas is selected. Hiding the
    /// selected button moves selection to the first button without clicking it. Selection is left
    /// alone unless the active trigger is a CanvasTrigger whose canvas contains the button.
    /// </summary>
    public static void ActivateCanvasButton(Button btn, bool value) {
        btn.gameObject.SetActive(value);

        if(ActiveActionTrigger == null || !(ActiveActionTrigger is CanvasTrigger)) {
            return;
        }

        CanvasTrigger canvasTrigger = ActiveActionTrigger as CanvasTrigger;
        if(btn.transform.IsChildOf(canvasTrigger.m_canvas.transform)) {
            if(value) {
                if(EventSystem.current.currentSelectedGameObject == null || !EventSystem.current.currentSelectedGameObject.activeInHierarchy || !EventSystem.current.currentSelectedGameObject.transform.IsChildOf(canvasTrigger.m_canvas.transform)) {
                    EventSystem.current.SetSelectedGameObject(btn.gameObject);
                }
            } else if(EventSystem.current.currentSelectedGameObject == btn.gameObject) {
                canvasTrigger.ActivateFirstButtonOnCanvas(false);
            }
        }
    }

    protected override Vector3 lookAtPosition {
        get {
            // Example: target at (0,1,0) with local offset (0,0,1) and this object unrotated gives
            // (0,1,1).
            return (target != null ? target.position : transform.position) + (offsetIsLocal ? transform.TransformDirection(positionOffset) : positionOffset);
        }
    }

    /// <summary>
    /// Scale the canvas had when adopted; the base for distance scaling, and restored to the old
    /// canvas when a new one is assigned.
    /// </summary>
    private Vector3 origScale { get; set; }

    /// <summary>
    /// Swapping canvases restores the old canvas's scale, hides it, and gives its active state to
    /// the new canvas, so a visible menu stays visible. Assigning the same canvas returns early.
    /// With no previous canvas, wasActive stays false and the new canvas starts hidden.
    /// </summary>
    public Canvas canvas {
        set {
            bool wasActive = false;
            if(m_canvas != null) {
                if(m_canvas == value) {
                    return;
                }
                m_canvas.transform.localScale = origScale;

                wasActive = m_canvas.gameObject.activeSelf;
			    m_canvas.gameObject.SetActive(false);
		    }

		    m_canvas = value;
		    m_canvas.gameObject.SetActive(wasActive);
		    origScale = m_canvas.transform.localScale;

            onEnableTime = Time.time;

            // Places the new canvas at once so it doesn't show a frame at its prefab position.
            if(wasActive) {
                OnActiveUpdate();
            }
        }
    }

    private void OnDrawGizmos() {
        Gizmos.color = Color.red;
        Gizmos.DrawSphere(lookAtPosition, 0.1f);
    }

	/// <summary>
	/// Can be called from OnActivate before Unity's own Start; the m_init guard keeps the prefab
	/// from being created twice.
	/// </summary>
	private void Start () {
		if(m_init) {
			return;
		}

		m_init = true;

		if(canvasPrefab != null) {
            Canvas newCanvas = Instantiate(canvasPrefab, transform.position, transform.rotation) as Canvas;
            // Parenting here lets GetComponentsInChildren below find the new canvas.
            newCanvas.transform.SetParent(transform);
            newCanvas.name = canvasPrefab.name;
        }

        // Hides every child canvas, including the one just created, until activation.
        Canvas[] canvasGOs = GetComponentsInChildren<Canvas>();
        foreach(Canvas canvas in canvasGOs) {
            canvas.gameObject.SetActive(false);
        }

        // Adopts the first child canvas only when none was assigned earlier through the canvas
        // setter.
        if(m_canvas == null && canvasGOs.Length > 0) {
            m_canvas = canvasGOs[0];
            origScale = m_canvas.transform.localScale;
        }

        // Disabled so LateUpdate does no work until OnActivate.
        enabled = false;
	}
        
    protected override void OnTriggerEnter(Collider other)
    {
        if(checkStateBeforeActivation){
			messageObj.SendMessage(msg);
		}
		base.OnTriggerEnter(other);
    }

    /// <summary>
    /// Selects the first Button that GetComponentInChildren finds on active objects under the
    /// canvas, and clicks it when invokeIfFound is true. With no button it clears the selection and
    /// returns false.
    /// </summary>
    private bool ActivateFirstButtonOnCanvas(bool invokeIfFound) {
        Button btn = m_canvas.GetComponentInChildren<Button>();
        if(btn != null) {
            EventSystem.current.SetSelectedGameObject(btn.gameObject);
            if(invokeIfFound) {
                btn.onClick.Invoke();
            }
            return true;
        } else {
            EventSystem.current.SetSelectedGameObject(null);
        }
        return false;
    }

    /// <summary>
    /// Runs Start if needed and enables LateUpdate, then shows the canvas and sends the
    /// notification. It then restarts the animation clock and places the canvas once right away,
    /// and returns uiActionMsg to the base class.
    /// </summary>
    protected override string OnActivate() {
		if(!m_init) {
			Start();
		}
        enabled = true;
        if(m_canvas != null) {
		    m_canvas.gameObject.SetActive(true);
        }
        if(activateObj != null && !string.IsNullOrEmpty(onActivateMsg)) {
            activateObj.SendMessage(onActivateMsg, SendMessageOptions.DontRequireReceiver);
        }
        onEnableTime = Time.time;
        OnActiveUpdate();
        return uiActionMsg;
	}

    protected override void OnDeactivate()
    {
        enabled = false;
		if(m_canvas != null) {
            m_canvas.gameObject.SetActive(false);
        }
        if(activateObj != null && !string.IsNullOrEmpty(onDeactivateMsg)) {
            activateObj.SendMessage(onDeactivateMsg, SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// Keeps the canvas's worldCamera on the player camera, then places the canvas using the
    /// distance that SetInFrontOfCamera returns.
    /// </summary>
    private void OnActiveUpdate() {
        if(m_canvas == null) {
			return;
		}

        if(m_canvas.worldCamera != Player.Camera) {
            m_canvas.worldCamera = Player.Camera;
        }

        float distance = m_canvas.transform.SetInFrontOfCamera(lookAtPosition, 0.5f);
        // A negative distance hides the canvas by giving it zero scale.
        if(distance < 0.0f) {
            m_canvas.transform.localScale = Vector3.zero;
        } else {
            // Example: origScale 1, distance 5, maxDistance 10 and curve 1 give scale 0.5; at 10
            // or more the clamp gives 0.
            m_canvas.transform.localScale = origScale * Mathf.Clamp01(1.0f - distance / maxDistance) * curveModifier;
        }

        // Faces the canvas along the camera forward so world-space UI reads the right way round.
        m_canvas.transform.forward = Player.Camera.transform.forward;

        // With updateCheckRate 0.2, updateMsg goes out at most five times per second.
        if(updateCheckState && Time.time > nextUpdateCheckTime) {
            nextUpdateCheckTime = Time.time + updateCheckRate;
			messageObj.SendMessage(updateMsg);
		}
    }

    /// <summary>
    /// Fraction of enableAnimationTime since onEnableTime, fed to the curve. Example: 0.1 s into
    /// 0.2 s evaluates the curve at 0.5. Once the full time has passed it returns 1, whatever the
    /// curve's end value.
    /// </summary>
    private float curveModifier {
        get {
            if(useEnableAnimation) {
                float timePercentage = (Time.time - onEnableTime) / enableAnimationTime;
                if(timePercentage >= 1.0f) {
                    return 1.0f;
                }
			    return enableAnimation.Evaluate(timePercentage);
		    } else {
			    return 1.0f;
            }
		}
	}

    /// <summary>
    /// Runs after every Update each frame, and only while this is the active action trigger.
    /// </summary>
    private void LateUpdate() {
        if(!enabled) {
            return;
        }

        if(isActiveActionTrigger) {
            OnActiveUpdate();
        }
    }

    /// <summary>
    /// With usePerformAction, invokes the UnityEvent and returns true when it is set. Otherwise it
    /// clicks the selected button when it is on this canvas, or selects and clicks the first
    /// button.
    /// </summary>
    protected override bool OnPerformAction()
    {
        if(usePerformAction) {
            if(action != null) {
                action.Invoke();
                return true;
            }
        } else {
            if(EventSystem.current.currentSelectedGameObject == null) {
                return ActivateFirstButtonOnCanvas(true);
            } else if(EventSystem.current.currentSelectedGameObject.transform.IsChildOf(m_canvas.transform)) {
                EventSystem.current.currentSelectedGameObject.GetComponent<Button>().onClick.Invoke();
                return true;
            } else {
                return ActivateFirstButtonOnCanvas(true);
            }
        }
        return false;
    }

    /// <summary>
    /// If the selection is off this canvas it selects the first button. Otherwise it tries the
    /// neighbour below, then to the right, taking only Buttons inside this canvas, and returns
    /// false at the edge.
    /// </summary>
    protected override bool OnConsumeAction_Next() {
        if(EventSystem.current.currentSelectedGameObject == null || !EventSystem.current.currentSelectedGameObject.transform.IsChildOf(m_canvas.transform)) {
            return ActivateFirstButtonOnCanvas(false);
        } else {
            Selectable selectable = EventSystem.current.currentSelectedGameObject.GetComponent<Selectable>();
            Selectable newSelected = selectable.FindSelectableOnDown();
            if(newSelected != null && newSelected.GetComponent<Button>() != null && newSelected.transform.IsChildOf(m_canvas.transform)) {
			    EventSystem.current.SetSelectedGameObject(newSelected.gameObject);
			    return true;
            }
            newSelected = selectable.FindSelectableOnRight();
            if(newSelected != null && newSelected.GetComponent<Button>() != null && newSelected.transform.IsChildOf(m_canvas.transform)) {
			    EventSystem.current.SetSelectedGameObject(newSelected.gameObject);
			    return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Mirrors OnConsumeAction_Next, trying the neighbour above and then to the left.
    /// </summary>
    protected override bool OnConsumeAction_Previous() {
        if(EventSystem.current.currentSelectedGameObject == null || !EventSystem.current.currentSelectedGameObject.transform.IsChildOf(m_canvas.transform)) {
            return ActivateFirstButtonOnCanvas(false);
        } else {
            Selectable selectable = EventSystem.current.currentSelectedGameObject.GetComponent<Selectable>();
            Selectable newSelected = selectable.FindSelectableOnUp();
            if(newSelected != null && newSelected.GetComponent<Button>() != null && newSelected.transform.IsChildOf(m_canvas.transform)) {
			    EventSystem.current.SetSelectedGameObject(newSelected.gameObject);
			    return true;
            }
            newSelected = selectable.FindSelectableOnLeft();
            if(newSelected != null && newSelected.GetComponent<Button>() != null && newSelected.transform.IsChildOf(m_canvas.transform)) {
			    EventSystem.current.SetSelectedGameObject(newSelected.gameObject);
			    return true;
            }
        }
        return false;
    }
}
