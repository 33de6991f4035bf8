/*
 * Implements IHUDable by forwarding every HUD property and activation call to another IHUDable on
 * rerouteObject, which by default follows this object's parent. The target is resolved lazily and
 * cached in m_rerouteHUD, and ForceRerouteObject pins an explicit object and HUD instead. Callers
 * should check hudIsValid first, because the other members dereference the target without a null
 * check.
 */
using UnityEngine;

public class HUDRerouter : MonoBehaviour, IHUDable
{
    IHUDable rerouteHUD
    {
        get
        {
			if (useParent && transform.parent != null) {
				// A new parent invalidates the cached component, so it is looked up again below.
				if (rerouteObject == null || rerouteObject != transform.parent.gameObject) {
					rerouteObject = transform.parent.gameObject;
					m_rerouteHUD = null;
				}
			}
			if (rerouteObject == null) {
				m_rerouteHUD = null;
				return null;	
			}
            if (m_rerouteHUD == null)
            {
                m_rerouteHUD = rerouteObject.GetComponent<IHUDable>();
            }
            // Rejects this rerouter itself, which can happen when rerouteObject is its own
            // GameObject, so calls cannot forward back into themselves.
            if (m_rerouteHUD == this)
            {
                m_rerouteHUD = null;
            }
            return m_rerouteHUD;
        }
    }

    public GameObject rerouteObject;

	public bool useParent = true;

    public bool hudIsValid
    {
        get
        {
            // this != null uses Unity's destroyed-object check, so a destroyed rerouter reports
            // itself as invalid.
            return this != null && rerouteHUD != null && rerouteHUD.hudIsValid;
        }
    }

    public string hudName
    {
        get
        {
            return rerouteHUD.hudName;
        }
    }

    public string hudSubtitle
    {
        get
        {
            return rerouteHUD.hudSubtitle;
        }
    }

    public string hudOwnerName
    {
        get
        {
            return rerouteHUD.hudOwnerName;
        }
    }

    public bool hudShowHealth
    {
        get
        {
            return rerouteHUD.hudShowHealth;
        }
    }

    public float hudHealthAmount
    {
        get
        {
            return rerouteHUD.hudHealthAmount;
        }
    }

    public Relationship hudRelationship
    {
        get
        {
            return rerouteHUD.hudRelationship;
        }
    }

    public bool hudHasSecondary
    {
        get
        {
            return rerouteHUD.hudHasSecondary;
        }
    }

    public Color hudSecondaryColor
    {
        get
        {
            return rerouteHUD.hudSecondaryColor;
        }
    }

    public float hudSecondaryAmount
    {
        get
        {
            return rerouteHUD.hudSecondaryAmount;
        }
    }

    public bool refreshOnToolModeChange
    {
        get
        {
            return rerouteHUD.refreshOnToolModeChange;
        }
    }

    public IInteractable interactableComponent
    {
        get
        {
            return rerouteHUD.interactableComponent;
        }
    }

    IHUDable m_rerouteHUD;

    public void OnActivateHUD()
    {
        rerouteHUD.OnActivateHUD();
    }

    public void OnDeactivateHUD()
    {
        rerouteHUD.OnDeactivateHUD();
    }

    public void ForceRerouteObject(GameObject newRerouteObject, IHUDable newRerouteHUD)
    {
		// Turns off parent tracking so the getter keeps the given object, and a non-null
		// newRerouteHUD is then used as-is without GetComponent.
		useParent = false;
        rerouteObject = newRerouteObject;
        m_rerouteHUD = newRerouteHUD;
    }
}
