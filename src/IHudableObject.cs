/*
 * Gives a scene object a plain HUD entry: the name comes from displayName, and every other field
 * is a fixed default (neutral, no health, no secondary bar). Interaction is handed to whatever
 * IInteractable sits on interactGameObject. The optional highlighter glows while the HUD has the
 * object in focus.
 */
using UnityEngine;
using HighlightingSystem;

public class IHudableObject : MonoBehaviour, IHUDable
{
    public string displayName = "Object";
    public Highlighter highlighter;
    public GameObject interactGameObject;

    public bool hudIsValid
    {
        get
        {
            // Unity's overloaded equality makes this false once the component has been destroyed,
            // even while a C# reference to it is still held.
            return this != null;
        }
    }

    public string hudName
    {
        get
        {
            return displayName;
        }
    }

    public string hudSubtitle
    {
        get
        {
            return string.Empty;
        }
    }
    
    public string hudOwnerName
    {
        get
        {
            return string.Empty;
        }
    }

    public bool hudShowHealth
    {
        get
        {
            return false;
        }
    }

    public float hudHealthAmount
    {
        get
        {
            return 0.0f;
        }
    }
    
    public Relationship hudRelationship
    {
        get
        {
            return Relationship.NEUTRAL;
        }
    }
    
    public bool hudHasSecondary
    {
        get
        {
            return false;
        }
    }
    
    public Color hudSecondaryColor
    {
        get
        {
            return Color.white;
        }
    }

    public float hudSecondaryAmount
    {
        get
        {
            return 0.0f;
        }
    }

    public bool refreshOnToolModeChange
    {
        get
        {
            return false;
        }
    }
    
    public IInteractable interactableComponent
    {
        get
        {
            // Returns null both when no interact object is set and when that object has no
            // IInteractable component, because GetComponent yields null then.
            if (interactGameObject != null)
            {
                IInteractable interactable = interactGameObject.GetComponent<IInteractable>();
                return interactable;
            }
            else
            {
                return null;
            }
        }
    }

    public void OnActivateHUD()
    {
        if (highlighter != null)
        {
            // The colour and fade time come from FXManager.Me, the same source InventoryPickup
            // uses for its highlight.
            highlighter.ConstantOn(FXManager.Me.validColor, FXManager.Me.highlightFadeTime);
        }
    }
    
    public void OnDeactivateHUD()
    {
        if (highlighter != null)
        {
            highlighter.ConstantOff(FXManager.Me.highlightFadeTime);
        }
    }
}
