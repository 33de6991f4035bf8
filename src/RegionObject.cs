using UnityEngine;

/// <summary>
/// Region object manages a situation where the outcome is based off of location of the player and world space.
/// </summary>
public class RegionObject : MonoBehaviour {

    public enum ActivationType { GAMEOBJECT, GAMEOBJECT_LIST, RENDERER_LIST, BOTH_LISTS, SEND_MESSAGE, SEND_MESSAGE_AND_LISTS };

    public bool addDynamically;
    public bool onlyAddOnRemote;
    /// <summary>
    /// -1 means not registered. Destroy unregisters only when region is 0 or above.
    /// </summary>
    public int region = -1;

    public float updateRate = 3f;
    public bool isMoving;

    public ActivationType activationType;
    public GameObject[] gos;
    public Renderer[] rndrs;

    /// <summary>
    /// Called DYNAMICALLY by an event that resides outside of this script. Example: a boat that sails into the world triggers a ToggleRender function call on this script.
    /// This event causes a certain action to occur.
    /// </summary>
    public UnityEngine.Events.UnityEvent onActivate;
    public UnityEngine.Events.UnityEvent onDeactivate;

    void Start() {
        if (addDynamically && World.CurrentWorld != null) {
            // The || short-circuits, so a PhotonView is required only when onlyAddOnRemote is set.
            // In that case registration happens only on clients that do not own the view.
            if (!onlyAddOnRemote || !GetComponent<PhotonView>().isMine) {
                region = World.CurrentWorld.RegisterRegionObject(this);
                if (isMoving) {
                    // Only moving objects are re-polled, every updateRate seconds (3 by default).
                    InvokeRepeating("CheckForUpdateRegion", updateRate, updateRate);
                }
            }
        }
    }

    /// <summary>
    /// Removes the region object.
    /// </summary>
    void OnDestroy() {
        if (region >= 0) {
            World.CurrentWorld.RemoveRegionObject(this);
        }
    }

    /// <summary>
    /// Checks for region to move.
    /// </summary>
    void CheckForUpdateRegion() {
        int newRegion = World.CurrentWorld.FindNearestRegion(transform.position);
        if (newRegion != region) {
            // The object is removed before it is re-registered, so it is never listed under two
            // regions at once.
            World.CurrentWorld.RemoveRegionObject(this);
            World.CurrentWorld.RegisterRegionObject(this, newRegion);
            region = newRegion;
        }
    }

    /// <summary>
    /// Used to activate an object. This object hos a variety of methods of activation it seems.
    /// </summary>
    public void Activate() {
        switch (activationType) {
            case ActivationType.GAMEOBJECT:
                // GAMEOBJECT toggles this GameObject itself. The list modes leave it active and
                // toggle only the entries in the arrays.
                gameObject.SetActive(true);
                break;
            case ActivationType.GAMEOBJECT_LIST:
                SetGOsActive(true);
                break;
            case ActivationType.RENDERER_LIST:
                SetRenderersActive(true);
                break;
            case ActivationType.BOTH_LISTS:
                SetGOsActive(true);
                SetRenderersActive(true);
                break;
            case ActivationType.SEND_MESSAGE:
                if (onActivate != null)
                    onActivate.Invoke();
                break;
            case ActivationType.SEND_MESSAGE_AND_LISTS:
                // The events run before the lists change, in both Activate and Deactivate.
                if (onActivate != null)
                    onActivate.Invoke();
                SetGOsActive(true);
                SetRenderersActive(true);
                break;
        }
    }

    /// <summary>
    /// Opposite of the Activate function.
    /// </summary>
    public void Deactivate() {
        switch (activationType) {
            case ActivationType.GAMEOBJECT:
                gameObject.SetActive(false);
                break;
            case ActivationType.GAMEOBJECT_LIST:
                SetGOsActive(false);
                break;
            case ActivationType.RENDERER_LIST:
                SetRenderersActive(false);
                break;
            case ActivationType.BOTH_LISTS:
                SetGOsActive(false);
                SetRenderersActive(false);
                break;

            case ActivationType.SEND_MESSAGE:
                if (onDeactivate != null)
                    onDeactivate.Invoke();
                break;
            case ActivationType.SEND_MESSAGE_AND_LISTS:
                if (onDeactivate != null)
                    onDeactivate.Invoke();
                SetGOsActive(false);
                SetRenderersActive(false);
                break;
        }
    }

    void SetGOsActive(bool value) {
        // Null array entries are skipped, so destroyed or unassigned slots do not throw.
        foreach (GameObject go in gos) {
            if (go != null)
                go.SetActive(value);
        }
    }

    void SetRenderersActive(bool value) {
        foreach (Renderer rndr in rndrs) {
            if (rndr != null)
                rndr.enabled = value;
        }
    }
}
