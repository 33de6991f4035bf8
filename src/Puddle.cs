/*
 * Marks a liquid source that player container tools can draw from. It appears on the HUD with its
 * liquidType as the name under a fixed subtitle. It hands itself to a container tool when the tool
 * enters its trigger and withdraws itself when the tool leaves, so the tool's active puddle is set
 * and cleared in pairs.
 */
using UnityEngine;
using Core.Data;

public class Puddle : MonoBehaviour, IHUDable
{
    public string liquidType;

    public HighlightingSystem.Highlighter highlighter;
    public void OnActivateHUD()
    {
        if (highlighter != null)
        {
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

#region IHUDable
    /// <summary>
    /// Unity's overloaded comparison makes this false once the puddle has been destroyed.
    /// </summary>
    public bool hudIsValid
    {
        get { return this != null; }
    }

    public string hudName
    {
        get { return liquidType; }
    }

    public string hudSubtitle
    {
        get { return "Liquid Source"; }
    }

    public string hudOwnerName
    {
        get { return string.Empty; }
    }

    public bool hudShowHealth
    {
        get { return false; }
    }

    public float hudHealthAmount
    {
        get { return 0; }
    }

    public Relationship hudRelationship
    {
        get { return Relationship.NEUTRAL; }
    }

    public bool hudHasSecondary
    {
        get { return false; }
    }

    public Color hudSecondaryColor
    {
        get { return Color.white; }
    }

    public float hudSecondaryAmount
    {
        get { return 0; }
    }

    public bool refreshOnToolModeChange
    {
        get { return false; }
    }

    /// <summary>
    /// With no interactable, the HUD offers no actions for a puddle; a tool uses it only through
    /// the trigger callbacks.
    /// </summary>
    public IInteractable interactableComponent
    {
        get { return null; }
    }
#endregion

    void OnTriggerEnter(Collider other)
    {
        // The PlayerTool is looked up on the collider's parent, so the entering collider must have
        // a parent transform, and anything other than a CONTAINER tool is ignored.
        PlayerTool pTool = other.transform.parent.GetComponent<PlayerTool>();
        if (pTool != null && pTool.type == PlayerTool.Type.CONTAINER)
        {
            pTool.ActivatePuddle(this);
        }
    }

    void OnTriggerExit(Collider other)
    {
        PlayerTool pTool = other.transform.parent.GetComponent<PlayerTool>();
        if (pTool != null && pTool.type == PlayerTool.Type.CONTAINER)
        {
            pTool.DeactivatePuddle(this);
        }
    }
}
