/*
 * Places a world-space Canvas in front of a camera at a target point, keeps it facing along the
 * camera's forward direction, and shrinks it with depth. It can also scale the canvas in with an
 * animation curve after each enable. Awake fixes the camera choice, caches the Canvas, and records
 * the start position and scale. LateUpdate then either runs the look-at placement or only applies
 * the curve scale. If no camera is available, the object destroys itself.
 */
using UnityEngine;

public class WorldSpaceUI : MonoBehaviour {
 
	public Camera dedicatedCamera;
	public Transform target;
	public Vector3 offset;
	public bool lookAtCamera = true;
	/// <summary>
	/// Depth at which the scale reaches zero.
	/// </summary>
	public float maxDistance = 100;

	public bool useEnableAnimation;
	public AnimationCurve enableAnimation;
	public float enableAnimationTime = 0.2f;

	float onEnableTime { get; set; }

	/// <summary>
	/// Set only in Awake, so assigning dedicatedCamera afterwards does not switch to it.
	/// </summary>
	protected bool useDedicatedCamera { get; private set; }
	protected Camera currentCamera { get; private set; }

	protected Vector3 lookAtPosition {
		get {
			if (target != null) {
				return target.position + offset;
			} else {
				// Without a target, the position recorded in Awake is used.
				return targetPosition;
			}
		}
	}
	protected Vector3 targetPosition{ get; set;}

	Canvas m_canvas;
	Vector3 origScale{ get; set;}

	protected virtual void Awake() {
		if (dedicatedCamera != null) {
			useDedicatedCamera = true;
		}
		m_canvas = GetComponent<Canvas>();
		targetPosition = transform.position;
		origScale = transform.localScale;
	}

	void OnEnable() {
		// Restarts the enable animation each time the object is enabled.
		onEnableTime = Time.time;
	}
	
	void LateUpdate () {
		if (lookAtCamera) {
			UpdateLookAtMode();
		}
		else{
			transform.localScale = origScale * curveModifier;
		}
    }

    void UpdateLookAtMode() {
		if (useDedicatedCamera) {
			currentCamera = dedicatedCamera;
		} else {
			currentCamera = Player.Camera;
		}
		// With no camera at all, the whole GameObject is destroyed rather than left misplaced.
		if (currentCamera == null) {
			Destroy(gameObject);
			return;
		}
		if (m_canvas.worldCamera != currentCamera) {
			m_canvas.worldCamera = currentCamera;
		}
		// A negative returned depth collapses the UI to zero scale.
		var depth = transform.SetInFrontOfCamera(lookAtPosition, 0.5f);
		if (depth >= 0) {
            // For example, depth 25 with maxDistance 100 gives 0.75 of the original scale, times
            // the curve; at depth 100 or more it clamps to 0.
            transform.localScale = origScale * Mathf.Clamp01 (1 - (depth / maxDistance)) * curveModifier ;
		} else {
			transform.localScale = Vector3.zero;
		}
		transform.forward = currentCamera.transform.forward;
	}

	private float curveModifier {
		get {
			if (useEnableAnimation) {
				// Normalized time since enable: 0.1 s with enableAnimationTime 0.2 evaluates the
				// curve at 0.5, and from 1 onward the value is fixed at 1 whatever the curve ends
				// at.
				var timeSinceEnabled = (Time.time - onEnableTime) / enableAnimationTime;
				if (timeSinceEnabled >= 1) {
					return 1;
				} else {
					return enableAnimation.Evaluate (timeSinceEnabled);
				}
			} else {
				return 1;
			}
		}
	}
}
