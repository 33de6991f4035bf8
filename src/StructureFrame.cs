/*
 * A structure's frame acts as one target for the HUD, damage, repair and removal, and passes every
 * health change to the parent StructureObject instead of keeping health itself. The parent is
 * found lazily and cached. When the structure has frame health, tool mode switches the HUD from
 * overall health to frame health. PackUp sets a flag and goes through the same confirm box as
 * Remove, so OnConfirmRemove spawns a dome kit only when that flag was set, then destroys the
 * frame.
 */
using UnityEngine;
using System.Collections.Generic;
using HighlightingSystem;

public class StructureFrame : MonoBehaviour, IDamageable, IHUDable, IInteractable {

    public Highlighter frameHighlighter;
    private StructureObject m_structure;
    /// <summary>
    /// Set by PackUp and read by OnConfirmRemove to decide whether a kit is spawned.
    /// </summary>
    private bool m_packUpRequested;

    public StructureObject structure {
        get {
            if ( m_structure == null ) {
                m_structure = GetComponentInParent<StructureObject>();
            }
            return m_structure;
        }
    }

    // IHUDable Interface Members and Accessors
    public bool hudIsValid {
        // False once this component is destroyed or when no parent structure is found.
        get { return this != null && structure != null; }
    }
    public string hudName {
        get { return structure.displayName; }
    }
    public string hudSubtitle {
        get {
            // "Frame" appears only in tool mode and only when the structure has frame health at
            // all.
            return (structure.maxFrameHealth > 0 && PlayerTargetHUDDisplay.Me.toolMode) ?
                "Frame" : "Overview";
        }
    }
    public string hudOwnerName {
        get { return structure.ownershipString; }
    }
    public bool hudShowHealth {
        get { return true; }
    }
    public float hudHealthAmount {
        get { return (structure.maxFrameHealth > 0 && PlayerTargetHUDDisplay.Me.toolMode) ?
                structure.frameHealthPercentage :
                structure.overallHealthPercentage; }
    }
    public Relationship hudRelationship {
        get {
            return structure.canControl ? Relationship.FRIENDLY :
                   (structure.IsInFaction(UserStats.Faction) ? Relationship.NEUTRAL :
                   Relationship.ENEMY);
        }
    }
    public bool hudHasSecondary {
        get { return PlayerTargetHUDDisplay.Me.toolMode ? false : !structure.isUtilityObject; }
    }
    public Color hudSecondaryColor {
        get { return FXManager.Me.energyColor; }
    }
    public float hudSecondaryAmount {
        get { return structure.remainingEnergyPercentage; }
    }
    public bool refreshOnToolModeChange {
        get { return true; }
    }

    public IInteractable interactableComponent {
        // Interaction is offered only in tool mode and only to players who control the structure.
        get { return structure.canControl && PlayerTargetHUDDisplay.Me.toolMode ? this : null; }
    }
    public GameObject messageObject {
        get { return gameObject; }
    }
    public List<MenuOption> interactOptions {
        get {
            List<MenuOption> opts = new List<MenuOption>();
            // Repair is offered only when the structure has frame health to restore.
            if ( structure.maxFrameHealth > 0 ) {
                opts.Add( new HoldMenuOption( "Repair Frame", "RequestRepair" ) );
            }
            if ( structure.type == "InflatableDome" ) {
                opts.Add( new MenuOption( "Pack up", "PackUp" ) );
            } else {
                opts.Add( new MenuOption( "Destroy Structure", "Remove" ) );
            }
            return opts;
        }
    }
    public float interactDistance {
        get { return structure.interactThreshold; }
    }
    public bool hudHideOnInteract {
        get { return false; }
    }

    // IHUDable Implementation
    public void OnActivateHUD() {
        // Tool mode highlights the frame with a fade; otherwise the whole structure handles the
        // HUD.
        if ( PlayerTargetHUDDisplay.Me.toolMode ) {
            if ( frameHighlighter != null ) {
                frameHighlighter.ConstantOn( FXManager.Me.validColor, FXManager.Me.highlightFadeTime );
            }
        } else {
            structure.OnActivateHUD();
        }
    }
    
    public void OnDeactivateHUD() {
        if ( PlayerTargetHUDDisplay.Me.toolMode ) {
            if ( frameHighlighter != null ) {
                frameHighlighter.ConstantOff( FXManager.Me.highlightFadeTime );
            }
        } else {
            structure.OnDeactivateHUD();
        }
    }

    // IInteractable Implementation
    public void OnActivateInteraction() {
    }
    
    public void OnDeactivateInteraction() {
    }

    // IDamageable Implementation
    /// <returns>true if damage was taken. false otherwise</returns>
    public bool TakeDamage( DamagePacket pkt ) {
        // Same ownership rule as for fragments: only damage from a source that owns neither
        // through its avatar nor its colony reaches the frame.
        if ( !structure.IsOwnedByAvatar( pkt.avatarID ) && !structure.IsOwnedByColony( pkt.colonyID ) ) {
            structure.TakeFrameDamage( pkt.damage );
            return true;
        }

        return false;
    }

    public void RequestRepair() {
        PlayerWeaponController.Me.RequestRepair( gameObject );
    }

    public void Repair( int repairAmount ) {
        // The amount is sent only while the frame is below full health.
        if ( structure.frameHealthPercentage >= 1 ) { // already at full health, wiating for interaction to finish
            return;
        }

        structure.RepairFrame( repairAmount );
    }

    public void Remove() {
        PlayerGUI.Me.ActivateConfirmBox( gameObject, "OnConfirmRemove", string.Empty, "Are you sure you want to destroy this " + structure.displayName + "?", "Yes", "No" );
    }

    public void OnConfirmRemove() {
        // The kit appears one unit above the structure's origin; the frame is destroyed in either
        // case.
        if ( m_packUpRequested && structure.type == "InflatableDome" ) {
            God.Me.SpawnNewItem( "InflatableDomeKit", structure.transform.position + Vector3.up * 1.0f, UnityEngine.Random.rotation, 1, 1.0f, string.Empty, false, false );
        }
        structure.DestroyFrame();
    }

    public void PackUp() {
        // The kit is spawned only once removal is confirmed.
        m_packUpRequested = true;

        Remove();
    }
}
