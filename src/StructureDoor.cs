using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Door driven by its trigger volume: opens on enter unless locked or owned by someone else, and
/// closes on exit.
/// </summary>
[RequireComponent(typeof(BoxCollider))]
public class StructureDoor : MonoBehaviour
{
    [Header("Ownership")]
    public bool checkOwnerBeforeOpen;
    public StructureObject structure;

    [Header("Lock Status")]
    public Text text_locked;
    public bool onlyLockInForwardDirection;

    private bool m_isLocked;

    /// <summary>
    /// Kept in step by PerformOpenDoor and PerformCloseDoor; the trigger handlers use it to ignore
    /// repeat events.
    /// </summary>
    [Header("Door State")]
    public int state; // 0 = closed, 1 = open
    /// <summary>
    /// Identifies this door to the structure, which routes open and close requests back through the
    /// Perform methods.
    /// </summary>
    public int ID;
    public Animation door;
    public string openAnimation;
    public string closeAnimation;
    public AudioSource audio;
    public AudioClip audioOpen;
    public AudioClip audioClose;
    public Light light;

    [Header("Message")]
    public GameObject messageObj;

    [Header("Message on Enter")]
    public bool sendMessageOnTriggerEnter;
    public bool onlySendOnForwardDirection;

    [Header("Message on Exit")]
    public bool sendMessageOnTriggerExit;

    public bool showLockedMessage = true;
    public string enterMsg = string.Empty;
    public string exitMsg = string.Empty;
    
    [Header("Gizmos")]
    public Color m_Color = new Color32(0xa0, 0xff, 0x64, 60);
    public Color m_SelectedColor = new Color32(0xa0, 0xff, 0x64, 60);
    Vector3 m_BoxSize = new Vector3(0.8f, 0.8f, 0.8f);

    public void Start()
    {
        UpdateLockStatus();
        // Later light updates happen only on door close; this delayed check sets the light from
        // the player's pressurized state.
        Invoke("TurnOffLight", 10);
    }

    // Called from other script to open the door
    public void OpenDoor()
    {
        // Send message to structure to open door
        structure.OpenDoor(ID);
    }

    // Called from other script to close the door
    public void CloseDoor()
    {
        // Send message to structure to close door
        structure.CloseDoor(ID);
    }

    // Called from master script to open the door
    public void PerformOpenDoor()
    {
        // Repeated open calls do nothing, so sound and animation play once per state change.
        if (state == 1) return;
        {
            state = 1;
            door.Play(openAnimation);
            
            // PLAY OPEN SOUND.
            if (audio)
            {
                audio.PlayOneShot(audioOpen, 1);
            }
            if (light)
            {
                light.enabled = true;
            }
            // TURN OFF OBSTRUCTIONS (in case we try to run through a closing door)
            door.GetComponent<Collider>().enabled = false;
        }
    }

    // Called from master script to close the door
    public void PerformCloseDoor()
    {
        if (state == 0) return;
        {
            state = 0;
            door.Play(closeAnimation);

            // PLAY CLOSE SOUND.
            if (audio)
            {
                audio.PlayOneShot(audioClose, 1);
            }
            if (light)
            {
                // After closing, the light stays on only while the player is inside a pressurized
                // structure.
                light.enabled = Player.IsInPressurizedStructure;
            }
            // TURN ON OBSTRUCTIONS
            door.GetComponent<Collider>().enabled = true;
        }
    }

    void TurnOffLight()
    {
        if (light)
        {
            light.enabled = Player.IsInPressurizedStructure;
        }
    }

    /// <summary>
    /// Gets whether the door is being approached from its forward direction.
    /// </summary>
    /// <param name="position">The world position of the approacher.</param>
    bool ApproachingFromForwardDirection(Vector3 position)
    {
        // Compares the approacher's position with the door's forward axis; a point exactly on the
        // door plane counts as not forward.
        Vector3 delta = Vector3.Normalize(position - transform.position);

        // True if the approacher came from the forward direction.
        return Vector3.Dot(delta, transform.forward) > 0;
    }

    /// <summary>
    /// Gets whether the door is locked for the approacher.
    /// </summary>
    /// <param name="position">The world position of the approacher.</param>
    bool IsLockedFromHere(Vector3 position)
    {
        // In this mode the lock applies only to approaches from the forward side; every other
        // side is allowed.
        if (onlyLockInForwardDirection)
        {
            return m_isLocked && ApproachingFromForwardDirection(position);
        }
        else
        {
            return m_isLocked;
        }
    }

    /// <summary>
    /// Order of checks: lock, then ownership on forward approach, then the optional message, then
    /// open.
    /// </summary>
    public void OnTriggerEnter(Collider other)
    {
        if (state == 1) return;  // If door is open, do NOT trigger more events. 

        if (IsLockedFromHere(other.transform.position))
        {
            if (showLockedMessage)
            {
                PlayerGUI.Me.SpawnPopupMessage("Door is Locked");
            }
            return;
        }
        else if (checkOwnerBeforeOpen && ApproachingFromForwardDirection(other.transform.position))
        {
            // Non-player colliders skip the ownership check and open the door.
            PlayerControl playerControl = other.gameObject.GetComponent<PlayerControl>();
            if (playerControl != null)
            {
                if (structure.IsOwnedByAvatar(playerControl.avatarSettings.ID) || structure.IsOwnedByColony(playerControl.avatarSettings.colonyID))
                {
                    // Members pass; the popup only reports when the structure has no owner, yet
                    // the door still opens.
                    if (!structure.isOwned)
                    {
                        PlayerGUI.Me.SpawnPopupMessage("Unowned structure");
                    }
                }
                else
                {
                    // Not our structure!
                    PlayerGUI.Me.SpawnPopupMessage("You do not own this structure");
                    return; // Dont open or send message
                }
            }
        }
        if (sendMessageOnTriggerEnter)
        {
            if (!onlySendOnForwardDirection || ApproachingFromForwardDirection(other.transform.position))
            {
                messageObj.SendMessage(enterMsg);
            }
        }

        OpenDoor();
    }

    public void OnTriggerExit(Collider other)
    {
        // Exiting a closed door does nothing, so a refused entry never sends the exit message.
        if (state == 0) return;  // If door is closed, do NOT trigger more events. 

        if (sendMessageOnTriggerExit)
        {
            messageObj.SendMessage(exitMsg);
        }

        CloseDoor();
    }

    /// <summary>
    /// Locks the door.
    /// </summary>
    public void Lock()
    {
        m_isLocked = true;
        UpdateLockStatus();
    }

    /// <summary>
    /// Unlocks the door.
    /// </summary>
    public void Unlock()
    {
        m_isLocked = false;
        UpdateLockStatus();
    }

    /// <summary>
    /// Toggles the locked status of the door.
    /// </summary>
    public void ToggleLock()
    {
        m_isLocked = !m_isLocked;
        UpdateLockStatus();
    }

    /// <summary>
    /// Only the label changes; m_isLocked is already set by the caller.
    /// </summary>
    private void UpdateLockStatus()
    {
        // Don't do anything if text_locked is null
        if (text_locked == null) return;

        if (m_isLocked)
        {
            text_locked.text = "Locked";
            text_locked.color = Color.red;
        }
        else
        {
            text_locked.text = "Unlocked";
            text_locked.color = Color.green;
        }
    }
}
