/*
 * Lets the local player place buildable objects. SetCurrentObject must run first: it spawns a
 * networked preview icon and picks a placement mode. Each frame, Update then moves the preview
 * onto the interior trigger the camera faces most directly, or onto a surface found by raycasts
 * from the screen centre. The build state (invalid, normal or special) sets the highlight colour
 * and sound, and BuildCurrentObject refuses to start while it is invalid; otherwise it takes the
 * cost and starts a minigame whose callback, OnCompleteBuildObject, spawns the persistent object.
 * Completion and cancel both end in LeaveBuildState. The same component also moves and resizes a
 * droid target marker.
 */
using System.Collections.Generic;
using SmartLocalization;
using UnityEngine;
using Vectrosity;

public class PlayerBuildManager : MonoBehaviour
{
    /// <summary>
    /// INVALID blocks BuildCurrentObject. NORMAL_VALID and SPECIAL_VALID both pass
    /// isBuildStateValid and differ only in highlight colour and sound.
    /// </summary>
    public enum EBuildState
    {
        INVALID = 0,
        NORMAL_VALID,
        SPECIAL_VALID
    }
    /// <summary>
    /// Sets how the preview is placed. JOINT snaps to a coupler. NORMAL_OR_JOINT snaps when the ray
    /// hits the coupler layer and otherwise follows the surface. INTERIOR snaps to interior
    /// triggers. NORMAL follows the surface.
    /// </summary>
    public enum EBuildType
    {
        NORMAL,
        JOINT,
        NORMAL_OR_JOINT,
        INTERIOR
    }

    /// <summary>
    /// Only the instance on the player owned by this client assigns itself here; see Awake.
    /// </summary>
    public static PlayerBuildManager Me;
    /// <summary>
    /// Holds the last reason passed to SetInvalidBuild. It is stored even when the state was
    /// already invalid, so the message in BuildCurrentObject shows the latest failed check.
    /// </summary>
    private string invalidReason {get;set;}

    /// <summary>
    /// SetStructureObject overwrites this: joint types get groundAndCouplerMask, all others get
    /// groundMask.
    /// </summary>
    public LayerMask buildMask;
    public LayerMask groundMask;
    public LayerMask couplerMask;
    public LayerMask groundAndCouplerMask;
    public float maxBuildDistance = 25f;
    public float minBuildDistance = 5f;
    public Vector3 gridSpacing = new Vector3(2f, 1f, 2f);
    /// <summary>
    /// Moves in 90-degree steps within 0 to 270 and wraps around. SetStructureObject resets it to 0
    /// for each new icon.
    /// </summary>
    public float userRotation {get;private set;}

    /// <summary>
    /// The networked preview object. It is null when no build is in progress, and RemoveBuildIcon
    /// destroys it and clears this field.
    /// </summary>
    public Transform currentObject;
    /// <summary>
    /// Assigned only on the structure path. Interior previews leave it unchanged.
    /// </summary>
    public BuildIcon currentBuildIcon;
    public string buildObject {get;set;}
    public BuildType buildType {get;set;}
    public ItemPair[] buildCost {get;set;}
    public Furniture furnitureObject {get;set;}
    public Color validHighlightColor = Color.green;
    public Color invalidHighlightColor = Color.red;
    public Color specialHighlightColor = Color.cyan;

    public AudioClip onValidBuildAudioClip;
    public AudioClip onSpecialValidBuildAudioClip;
    public AudioClip onInvalidBuildAudioClip;
    public AudioClip onSuccessBuildAudioClip;
    public AudioClip onCancelBuildAudioClip;
    public AudioClip onRotateBuildIconAudioClip;
    public AudioClip onCompleteBuildAudioClip;

    /// <summary>
    /// x is the minimum and y the maximum marker radius. The marker's local scale holds the
    /// diameter, so the defaults give a scale between 20 and 80.
    /// </summary>
    public Vector2 defaultTargetRadiusRange = new Vector2(10, 40f);
    public float incrementAmount = 5f;
    private EBuildType eBuildType = EBuildType.NORMAL;
    /// <summary>
    /// The coupler or trigger the preview is attached to, or null on plain ground. A non-null value
    /// makes a NORMAL_OR_JOINT completion follow the joint path.
    /// </summary>
    private GameObject	objectHit;
    private EBuildState m_buildState = EBuildState.INVALID;
    private bool isBuildStateValid
    {
        get { return m_buildState != EBuildState.INVALID; }
    }
    /// <summary>
    /// Skips the pressurized-structure requirement, both when triggers are set up and in the
    /// periodic check.
    /// </summary>
    public bool debugCanBuildFurnitureInUnpressurizedStructure = false;

    public Transform droidTarget;
    private Transform droidTargetRange;

    private StructureObject m_currentStructureObject;
    private List<InteriorBuildTrigger> m_currentNearbyTriggers = new List<InteriorBuildTrigger>();
    /// <summary>
    /// Throttles the structure check in UpdateNearbyInteriorTriggers to once every 0.25 seconds.
    /// </summary>
    private float m_nextNearbyInteriorTriggerCheckTime;



    private void Awake()
    {
        // Instances on other clients' players disable themselves, so their Update never runs.
        if (GetComponentInParent<PhotonView>().isMine)
            Me = this;
        else
            enabled = false;
    }

    private void OnDestroy()
    {
        // Makes sure the networked preview does not outlive its owner. The guard in
        // RemoveBuildIcon makes this harmless if LeaveBuildState already ran.
        RemoveBuildIcon();
    }

    private void Start()
    {
        droidTargetRange = droidTarget.Find("Radius");
        // Starts the marker hidden, at the origin and at minimum size.
        DeactivateDroidTarget();
    }


    public void Update()
    {
        // Any state other than an interior build deactivates the triggers every frame. The early
        // return in DeactivateNearbyInteriorTriggers keeps this cheap once the list is empty.
        if (Player.InputState == InputState.BUILD_OBJECT && eBuildType == EBuildType.INTERIOR)
            UpdateNearbyInteriorTriggers();
        else
            DeactivateNearbyInteriorTriggers();

        switch (Player.InputState)
        {
            case InputState.BUILD_OBJECT:
                // Checked every frame, so entering a cave in the middle of a build cancels it.
                if (Player.IsInCave)
                {
                    PlayerGUI.Me.SpawnPopupMessage("Cannot build inside cave", FXManager.Me.invalidColor);
                    CancelBuildCurrentObject();
                    return;
                }
                UpdateBuildLocation();
                break;
            case InputState.InDroidControl:
                FindDroidTarget();
                break;
        }
    }

    public void ResetBuildObject()
    {
        buildObject = string.Empty;
        buildCost = null;
        furnitureObject = null;
    }

    /// <summary>
    /// The early out stops the sound and highlight from replaying every frame while the state stays
    /// the same. Callers pass true to force them, for example on first placement.
    /// </summary>
    public void SetValidBuild(bool ignoreEarlyOut = false)
    {
        if (!ignoreEarlyOut && m_buildState == EBuildState.NORMAL_VALID)
            return;

        m_buildState = EBuildState.NORMAL_VALID;
        
        GetComponent<AudioSource>().PlayOneShot(onValidBuildAudioClip);

        // Requires currentObject to be set. Previews without a Highlighter only change state.
        var highlighter = currentObject.GetComponentInChildren<HighlightingSystem.Highlighter>();
        if (highlighter != null)
            highlighter.ConstantOnImmediate(validHighlightColor);
    }

    public void SetSpecialBuild(bool ignoreEarlyOut = false)
    {
        if (!ignoreEarlyOut && m_buildState == EBuildState.SPECIAL_VALID)
            return;

        m_buildState = EBuildState.SPECIAL_VALID;
        
        GetComponent<AudioSource>().PlayOneShot(onSpecialValidBuildAudioClip);

        var highlighter = currentObject.GetComponentInChildren<HighlightingSystem.Highlighter>();
        if (highlighter != null)
            highlighter.ConstantOnImmediate(specialHighlightColor);
    }

    public void SetInvalidBuild(string reason, bool ignoreEarlyOut = false)
    {
        // Logs the state as it was before this call.
        print("Set Invalid: " + m_buildState);
        // The reason is updated before the early out, so repeated invalid checks still refresh the
        // message.
        invalidReason = reason;
        if (!ignoreEarlyOut && m_buildState == EBuildState.INVALID)
            return;

        m_buildState = EBuildState.INVALID;
        
        // Unlike the other clips, this one is optional.
        if (onInvalidBuildAudioClip != null)
            GetComponent<AudioSource>().PlayOneShot(onInvalidBuildAudioClip);

        var highlighter = currentObject.GetComponentInChildren<HighlightingSystem.Highlighter>();
        if (highlighter != null)
            highlighter.ConstantOnImmediate(invalidHighlightColor);
    }




    /// <summary>
    /// Returns whether or not any interior triggers are found nearby
    /// </summary>
    private bool InitializeNearbyInteriorTriggers()
    {
        // On success the list holds only free triggers that accept the furniture, and those
        // triggers are activated. Each failure shows a popup and returns false.
        if (Player.IsInPressurizedStructure || debugCanBuildFurnitureInUnpressurizedStructure)
        {
            //Setup the triggers
            m_currentStructureObject = Player.Structure.GetComponent<StructureObject>();

            // The whole structure's type is checked first, and it gives a more specific message
            // than the per-trigger check.
            if (!furnitureObject.CanBuild(m_currentStructureObject.type))
            {
                FailedToInitializeInteriorTriggers(GetStructureRequirement(furnitureObject));
                return false;
            }


            InteriorBuildTrigger[] triggers = m_currentStructureObject.GetComponentsInChildren<InteriorBuildTrigger>();

            foreach (var trigger in triggers)
            {
                //If not free or if it cannot build the selected furniture, skip it
                if (!trigger.isFree || !furnitureObject.CanBuild(trigger.buildType))
                {
                    trigger.Deactivate();
                    continue;
                }

                //Activate the trigger visually
                trigger.Activate();


                //Append to our list to check for collisions
                m_currentNearbyTriggers.Add(trigger);
            }
        }
        else
        {
            FailedToInitializeInteriorTriggers("You need to be in a pressurized structure to build furniture");
            return false;
        }


        // Reached when the structure passes but no trigger is usable.
        if (m_currentNearbyTriggers.Count <= 0)
        {
            FailedToInitializeInteriorTriggers("There are no available locations to build this furniture here");
            return false;
        }

        return true;
    }

    /// <summary>
    /// Handles the failure to <see cref="InitializeNearbyInteriorTriggers"/> due to some condition
    /// </summary>
    private void FailedToInitializeInteriorTriggers(string msg)
    {
        m_currentStructureObject = null;
        PlayerGUI.Me.SpawnPopupMessage(msg);
    }


    /// <summary>
    /// Returns a message naming the structure required to build this furniture
    /// </summary>
    private string GetStructureRequirement(Furniture furniture)
    {
        return "You need a " + furniture.structureRequirement + " to build a " + furniture.displayName;
    }


    private void PlaceCurrentObjectAtNearestInteriorTrigger(bool ignoreEarlyOut = false)
    {
        GameObject currentObjectHit = null;

        // -1 is the lowest possible dot product of two unit vectors. Because the comparison is
        // strict, ties keep the earlier trigger. For example, a trigger straight ahead scores 1
        // and one at 90 degrees scores 0, so the first is chosen.
        float maxDotProduct = -1;
        foreach (var trigger in m_currentNearbyTriggers)
        {
            float cameraDot = Vector3.Dot(Player.Camera.transform.forward, Vector3.Normalize(trigger.transform.position - Player.Camera.transform.position));
            if (cameraDot > maxDotProduct)
            {
                maxDotProduct = cameraDot;
                currentObjectHit = trigger.gameObject;
            }
        }


        // Plays a cue only when the chosen trigger changes. The forced first placement plays its
        // sound through SetValidBuild instead.
        if (!ignoreEarlyOut && objectHit != currentObjectHit)
        {
            GetComponent<AudioSource>().PlayOneShot(onValidBuildAudioClip);
        }

        objectHit = currentObjectHit;
        // Uses the trigger's first child as the anchor point and the trigger's own rotation. This
        // requires a non-empty trigger list.
        currentObject.position = objectHit.transform.GetChild(0).position;
        currentObject.rotation = objectHit.transform.rotation;

        // Interior placement is always valid, because only usable triggers are in the list.
        SetValidBuild(ignoreEarlyOut);
    }

    private void DeactivateNearbyInteriorTriggers()
    {
        if (m_currentNearbyTriggers.Count <= 0)
            return;


        foreach (var trigger in m_currentNearbyTriggers)
            trigger.Deactivate();

        // Clears the structure reference along with the list, so a later interior build starts
        // from scratch.
        m_currentStructureObject = null;
        m_currentNearbyTriggers.Clear();
    }

    private void UpdateNearbyInteriorTriggers()
    {
        if (Time.time > m_nextNearbyInteriorTriggerCheckTime)
        {
            m_nextNearbyInteriorTriggerCheckTime = Time.time + 0.25f;

            if (!debugCanBuildFurnitureInUnpressurizedStructure)
            {
                // Cancels if the player is no longer pressurized or has moved into a different
                // structure from the one the triggers belong to.
                if (!Player.IsInPressurizedStructure || m_currentStructureObject.gameObject != Player.Structure)
                {
                    PlayerGUI.Me.SpawnPopupMessage("Left pressurized structure; Cancelling Build", FXManager.Me.invalidColor);
                    CancelBuildCurrentObject();
                    return;
                }
            }
        }
    }






    public void ActivateDroidTarget()
    {
        droidTarget.gameObject.SetActive(true);
    }

    public void IncreaseDroidTargetRange()
    {
        // Adds incrementAmount to the diameter, capped at twice the maximum radius. With the
        // defaults, 20 becomes 25, and so on up to 80.
        droidTargetRange.localScale = Vector3.one * Mathf.Min(droidTargetRange.localScale.x + incrementAmount, defaultTargetRadiusRange.y * 2f);
    }

    public void DecreaseDroidTargetRange()
    {
        // Subtracts incrementAmount, floored at twice the minimum radius (20 with the defaults).
        droidTargetRange.localScale = Vector3.one * Mathf.Max(droidTargetRange.localScale.x - incrementAmount, defaultTargetRadiusRange.x * 2f);
    }

    public void DeactivateDroidTarget()
    {
        droidTarget.gameObject.SetActive(false);
        droidTarget.localPosition = Vector3.zero;
        droidTargetRange.localScale = Vector3.one * defaultTargetRadiusRange.x * 2f;
    }
    public Vector3 GetDroidTargetPosition() { return droidTarget.position; }
    /// <summary>
    /// Halves the scale, because the scale stores the diameter.
    /// </summary>
    public float GetDroidTargetRadius() { return droidTargetRange.localScale.x / 2f; }





    public void BuildCurrentObject()
    {
        // Shows the latest invalidReason and leaves the build mode active.
        if (!isBuildStateValid)
        {
            PlayerGUI.Me.SpawnPopupMessage("You cannot build at this location -- " + invalidReason, FXManager.Me.invalidColor);
            return;
        }

        // Passes ItemPair.CopyArray(buildCost) rather than buildCost itself. If the removal
        // reports failure, nothing else happens.
        if (!PlayerInventory.Me.RemoveBuildCostFromInventory(ItemPair.CopyArray(buildCost), true, true, "Not enough minerals"))
            return;

        //Dismiss the build panel while we wait for the minigame
        PlayerGUI.Me.DismissBuildPanel();
        GetComponent<AudioSource>().PlayOneShot(onSuccessBuildAudioClip);
        // The string names OnCompleteBuildObject on this object, so keep the two in step if either
        // is renamed.
        MiniGameController.Me.Play("Build " + buildObject, gameObject, "OnCompleteBuildObject");
    }



    /// <summary>
    /// Chooses the final pose. JOINT and INTERIOR use the preview's transform. NORMAL_OR_JOINT
    /// takes the joint path only when it is attached to a coupler. Otherwise the icon's
    /// finalPosition and finalRotation are used.
    /// </summary>
    public void OnCompleteBuildObject(float percentage)
    {
        Vector3 position = Vector3.zero;
        Quaternion rotation = Quaternion.identity;

        switch (eBuildType)
        {
            case EBuildType.JOINT:
                position = currentObject.position;
                rotation = currentObject.rotation;
                // DontRequireReceiver means nothing fails if the coupler's parent has no
                // ChangeCapToJoint handler.
                objectHit.transform.parent.SendMessage("ChangeCapToJoint", SendMessageOptions.DontRequireReceiver);
                break;
            case EBuildType.NORMAL_OR_JOINT:
                if (objectHit)
                    goto case EBuildType.JOINT;

                goto default;
            case EBuildType.INTERIOR:
                position = currentObject.position;
                rotation = currentObject.rotation;
                break;
            default:
                position = currentBuildIcon.finalPosition;
                rotation = currentBuildIcon.finalRotation;
                break;
        }


        // Build types other than these three spawn nothing, but cleanup still runs.
        switch (buildType)
        {
            case BuildType.Furniture:
                God.Me.SpawnNewPersistantFurnitureObject(buildObject, position, rotation, percentage);
                break;
            case BuildType.Utility:
                God.Me.SpawnNewPersistantUtilityObject(buildObject, position, rotation, percentage);
                break;
            case BuildType.Structure:
                God.Me.SpawnNewPersistantStructureObject(buildObject, position, rotation, percentage);
                break;
        }

        GetComponent<AudioSource>().PlayOneShot(onCompleteBuildAudioClip);

        //Complete the mission if there is one
        if (MissionSystem.Me != null && MissionSystem.Me.isActive)
            MissionSystem.Me.OnCompleteMission("Build" + buildObject);

        //Cleanup
        LeaveBuildState();
    }



    public void CancelBuildCurrentObject()
    {
        GetComponent<AudioSource>().PlayOneShot(onCancelBuildAudioClip);
        LeaveBuildState();
    }



    private void LeaveBuildState()
    {
        PlayerGUI.Me.DismissBuildPanel();
        // Returns input to player control and passes BUILD_OBJECT as the third argument.
        PlayerControl.RequestInputControl(InputState.InPlayerControl, true, InputState.BUILD_OBJECT);
        PlayerInventory.Me.ToggleEquippedWeapon();

        ResetBuildObject();
        RemoveBuildIcon();
    }


    private void RemoveBuildIcon()
    {
        // Makes repeated calls, such as from OnDestroy after LeaveBuildState, do nothing.
        if (currentObject == null)
            return;

        PhotonNetwork.Destroy(currentObject.gameObject);
        currentObject = null;
    }



    public void RotateLeft()
    {
        // Approximately guards against float drift. For example, 90 becomes 0 and 0 wraps to 270.
        if (Mathf.Approximately(userRotation, 0f))
            userRotation = 270f;
        else
            userRotation -= 90f;

        GetComponent<AudioSource>().PlayOneShot(onRotateBuildIconAudioClip);
    }
    public void RotateRight()
    {
        // 270 wraps to 0; otherwise the value increases by 90.
        if (Mathf.Approximately(userRotation, 270f))
            userRotation = 0f;
        else
            userRotation += 90f;

        GetComponent<AudioSource>().PlayOneShot(onRotateBuildIconAudioClip);
    }







    /// <summary>
    /// Furniture takes the interior path, which shows its own failure messages. Everything else
    /// tries a structure icon, and the popup here appears only if that spawn fails.
    /// </summary>
    public bool SetCurrentObject()
    {
        eBuildType = EBuildType.NORMAL;
        objectHit = null;

        if (buildType == BuildType.Furniture)
            return SetInteriorObject();

        if (SetStructureObject())
            return true;

        PlayerGUI.Me.SpawnPopupMessage("BUILD OBJECT IS NOT SETUP: " + buildObject);
        return false;
    }

    private bool SetStructureObject()
    {
        // The preview is spawned 10 units in front of the player and positioned on the next
        // update.
        var go = PhotonNetwork.Instantiate("BuildIcons/" + buildObject, Player.Transform.position + Player.Transform.forward * 10f, Quaternion.identity, 0);
        if (go == null)
            return false;

        currentObject = go.transform;

        currentBuildIcon = currentObject.GetComponent<BuildIcon>();
        // The icon keeps a back reference to this manager.
        currentBuildIcon.buildManager = this;
        eBuildType = currentBuildIcon.buildType;
        switch (eBuildType)
        {
            case EBuildType.JOINT:
                buildMask = groundAndCouplerMask;
                break;
            case EBuildType.NORMAL_OR_JOINT:
                buildMask = groundAndCouplerMask;
                break;
            default:
                buildMask = groundMask;
                break;
        }

        // Forces the invalid state, with its highlight and sound, until the first hit analysis
        // runs.
        SetInvalidBuild("Initializing", true);
        userRotation = 0f;
        return true;
    }

    private bool SetInteriorObject()
    {
        // No preview is spawned if no usable trigger exists.
        if (!InitializeNearbyInteriorTriggers())
            return false;

        var go = PhotonNetwork.Instantiate("BuildIcons/" + buildObject, Player.Transform.position + Player.Transform.forward * 10f, Quaternion.identity, 0);
        if (go == null)
            return false;

        currentObject = go.transform;

        eBuildType = EBuildType.INTERIOR;


        // Forced placement, so the first highlight and sound play even if the state already
        // matched.
        PlaceCurrentObjectAtNearestInteriorTrigger(true);

        return true;
    }





    private void UpdateBuildLocation()
    {
        switch (eBuildType)
        {
            case EBuildType.INTERIOR:
                PlaceCurrentObjectAtNearestInteriorTrigger();
                break;
            default:
                FindEligibleSurface();
                break;
        }
    }


    private void FindEligibleSurface()
    {
        RaycastHit rayHit = new RaycastHit();
        Ray ray = Player.Camera.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0f));
        if (Physics.Raycast(ray, out rayHit, maxBuildDistance, buildMask.value))
        {
            // If the hit is too close, casts downward from a point minBuildDistance ahead
            // horizontally and 5 units up. If that ray also misses, nothing changes this frame.
            if (Vector3.Distance(rayHit.point, Player.Camera.transform.position) < minBuildDistance)
            {
                if (Physics.Raycast(Player.Camera.transform.position + Player.Camera.transform.forward.NoHeight().normalized * minBuildDistance + Vector3.up * 5f, -Vector3.up, out rayHit, 1000f, buildMask.value))
                {
                    AnalyzeHit(rayHit);
                    return;
                }
            }
            else
            {
                AnalyzeHit(rayHit);
                return;
            }
        }
        else
        {
            // With no hit in range, drops a ray from the far end of the view ray. Only if that
            // also fails is the build cancelled.
            if (Physics.Raycast(ray.origin + ray.direction * maxBuildDistance, -Vector3.up, out rayHit, 1000f, buildMask.value))
            {
                AnalyzeHit(rayHit);
                return;
            }


            PlayerGUI.Me.SpawnPopupMessage("Cannot find solid ground to build on", FXManager.Me.invalidColor);
            CancelBuildCurrentObject();
        }

    }

    private void AnalyzeHit(RaycastHit rayHit)
    {
        switch (eBuildType)
        {
            case EBuildType.JOINT:
                // Tests the hit object's layer bit against the mask. For example, layer 9 gives 1
                // << 9 = 512.
                if ((couplerMask.value & 1 << rayHit.collider.gameObject.layer) != 0)
                {
                    objectHit = rayHit.collider.gameObject;

                    // Snaps the preview to the coupler's CoupleJoint child.
                    currentObject.position = rayHit.transform.Find("CoupleJoint").position;
                    currentObject.rotation = rayHit.transform.Find("CoupleJoint").rotation;

                    string reason = string.Empty;
                    if (!currentBuildIcon.LockAtCoupler(out reason))
                    {
                        SetInvalidBuild(reason);
                        break;
                    }

                    // eBuildType can be NORMAL_OR_JOINT here by arriving through goto case, which
                    // marks the snap as special.
                    if (eBuildType == EBuildType.NORMAL_OR_JOINT)
                        SetSpecialBuild();
                    else
                        SetValidBuild();
                }
                else
                {
                    // The preview is marked invalid but still follows the surface through the
                    // default case.
                    SetInvalidBuild("Must be attached to coupler");
                    goto default;
                }
                break;
            case EBuildType.NORMAL_OR_JOINT:
                if ((couplerMask.value & 1 << rayHit.collider.gameObject.layer) != 0)
                    goto case EBuildType.JOINT;

                goto default;
            default:
                objectHit = null;
                // The second argument is false only for NORMAL. INTERIOR never reaches AnalyzeHit.
                currentBuildIcon.UpdatePosition(rayHit, eBuildType != EBuildType.NORMAL);

                break;
        }
    }

    public void FindDroidTarget()
    {
        RaycastHit rayHit = new RaycastHit();
        Ray ray = Player.Camera.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0f));
        // Only ground within 150 units counts. On a miss the marker stays where it was.
        if (Physics.Raycast(ray, out rayHit, 150f, groundMask.value))
        {
            droidTarget.position = rayHit.point;
        }
    }
}
