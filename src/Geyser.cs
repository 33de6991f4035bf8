/*
 * Gas geyser shown to the targeting HUD as a neutral, non-interactable object named by gasType,
 * and highlighted while it is targeted. Its trigger watches for colliders whose parent carries a
 * PlayerTool of type BARREL and tells that tool when it enters or leaves, passing the geyser
 * itself.
 */
using UnityEngine;

public class Geyser : MonoBehaviour, IHUDable
{
    public string gasType;

    public HighlightingSystem.Highlighter highlighter;

    #region IHUDable
    public bool hudIsValid
    {
        // Unity's overloaded equality makes this false once the geyser has been destroyed.
        get { return this != null; }
    }

    public string hudName
    {
        get { return gasType; }
    }

    public string hudSubtitle
    {
        get { return "Geyser"; }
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

    public bool refreshOnToolModeChange { get { return false; } }

    /// <summary>
    /// Always null, so the geyser itself offers nothing to interact with.
    /// </summary>
    public IInteractable interactableComponent
    {
        get { return null; }
    }
    #endregion

    public void OnActivateHUD()
    {
        // Uses the same highlight color and fade as other targetable objects; the highlighter is
        // assigned in the Inspector and may be missing.
        if (highlighter != null) highlighter.ConstantOn(FXManager.Me.validColor, FXManager.Me.highlightFadeTime);
    }

    public void OnDeactivateHUD()
    {
        if (highlighter != null) highlighter.ConstantOff(FXManager.Me.highlightFadeTime);
    }

    private void OnTriggerEnter(Collider other)
    {
        // basic null check
        if (other.transform.parent == null)
            return;

        PlayerTool tool = other.transform.parent.GetComponent<PlayerTool>();

        // Any other tool type, or a parent with no PlayerTool, is ignored.
        if (tool != null && tool.type == PlayerTool.Type.BARREL)
        {
            tool.ActivateGeyser(this);
        }
    }

    private void OnTriggerExit(Collider other)
    {
        // basic null check
        if (other.transform.parent == null)
            return;

        PlayerTool tool = other.transform.parent.GetComponent<PlayerTool>();

        if (tool != null && tool.type == PlayerTool.Type.BARREL)
        {
            // Mirrors the enter check, so a barrel that leaves the trigger releases this geyser.
            tool.DeactivateGeyser(this);
        }
    }
}
