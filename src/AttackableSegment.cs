/*
 * Represents one hittable part of a creature. Damage to it is forwarded, with the segment's id and
 * bonus damage, to the owning CreatureHealth, and an optional leg manager is asked to step in the
 * hit's direction. The segment also supplies HUD data read from that health controller. Init must
 * run before any damage or HUD read, since most members dereference healthController.
 */
using UnityEngine;
using Tac;

public class AttackableSegment : MonoBehaviour, IDamageable, IHUDable
{
    #region Fields

    [HideInInspector]
    public CreatureHealth healthController;
    [HideInInspector]
    public int segmentID;
    public string segmentName = string.Empty;
    public int bonusDamage;

    [Header("Hit Reaction")]
    public ProceduralLegManager proceduralLegManager;
    public float hitReactionDistance = 1f;
    #endregion




    // Properties
    public bool isActive
    {
        get { return GetComponent<Collider>().enabled; }
    }
    public bool hudIsValid
    {
        // Unity's overloaded null check makes a destroyed segment report invalid here.
        get { return this != null && healthController != null; }
    }
    public string hudName
    {
        get { return healthController.creatureDisplayName; }
    }
    public string hudSubtitle
    {
        get { return "Level " + healthController.creatureLevel.ToString("D2"); }
    }
    public string hudOwnerName
    {
        get { return string.Empty; }
    }
    public bool hudShowHealth
    {
        get { return true; }
    }
    public float hudHealthAmount
    {
        get { return healthController.OverallHealthPercentage(); }
    }
    public Relationship hudRelationship
    {
        get { return healthController.isTamed ? Relationship.FRIENDLY : Relationship.ENEMY; }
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
        get { return 0f; }
    }
    public bool refreshOnToolModeChange
    {
        get { return false; }
    }
    public IInteractable interactableComponent
    {
        // Only tamed creatures expose their chip mount for interaction.
        get { return healthController.isTamed ? healthController.brain.creatureChipMount : null; }
    }


    // Methods
    public void Init(CreatureHealth ctrl, int id)
    {
        healthController = ctrl;
        segmentID = id;
    }

    public void Deactivate()
    {
        if (this != null && GetComponent<Collider>() != null)
        {
            GetComponent<Collider>().enabled = false;
        }
    }

    public void Remove(bool destroyGO)
    {
        // True destroys the whole GameObject; false removes only this component.
        if (destroyGO)
        {
            Destroy(gameObject);
        }
        else
        {
            Destroy(this);
        }
    }

    public bool TakeDamage(DamagePacket pkt)
    {
        // A dead creature ignores hits, and returning false tells the caller nothing landed.
        if (healthController.isDead)
        { return false; }

        // Apply bonus damage
        if (bonusDamage > 0)
        {
            // Only a positive value overwrites the packet's bonus; zero leaves whatever the packet
            // already carried.
            pkt.bonusDamage = bonusDamage;
        }

        // Send damage
        healthController.TakeSegmentDamage(segmentID, pkt);

        // Trigger hit reaction
        if (proceduralLegManager != null)
        {
            proceduralLegManager.StepInDirection(pkt.heading, hitReactionDistance);
        }

        return true;
    }

    public void OnActivateHUD()
    {
    }

    public void OnDeactivateHUD()
    {
    }
}
