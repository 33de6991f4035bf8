/*
 * A cage that closes on a land creature near its centre and can be opened again from the
 * interaction menu. OnTriggerStay traps a creature whose horizontal distance is under
 * distanceToActivate. DeactivateCage remembers the caged creature as released, so it is not
 * trapped again until OnTriggerExit clears it. ParkCreature closes the cage on a given creature by
 * the same distance test.
 */
using UnityEngine;
using System.Collections.Generic;


public class CreatureCage : MonoBehaviour, IInteractable
{
    public Animator animator;
    public HighlightingSystem.Highlighter[] highlighters;
    public float distanceToActivate = 1f;

    private bool m_cageActive;
    private Transform m_caged;
    /// <summary>
    /// The creature let out last; OnTriggerStay skips it until it exits the trigger.
    /// </summary>
    private Transform m_released;

    public GameObject messageObject
    {
        get
        {
            return this.gameObject;
        }
    }
    /// <summary>
    /// Built fresh on each read, offering only the action opposite to the current state.
    /// </summary>
    public List<MenuOption> interactOptions
    {
        get
        {
            var result = new List<MenuOption>();

            if(m_cageActive)
                result.Add(new MenuOption("Deactivate Cage", "DeactivateCage"));
            else
                result.Add(new MenuOption("Activate Cage", "ActivateCage"));

            return result;
        }
    }
    public float interactDistance
    {
        get
        {
            return 3f;
        }
    }
    public bool hudHideOnInteract
    {
        get
        {
            return false;
        }
    }

    private void OnTriggerStay(Collider other)
    {
        // An active cage ignores every other creature in the trigger.
        if (m_cageActive)
            return;

        var brain = other.gameObject.GetComponent<LandCreatureBrain>();

        if (brain == null)
            return;

        // A creature let out of the cage is not trapped again until it leaves the trigger.
        if (other.transform == m_released)
            return;

        // Height is removed from both positions with NoHeight, so only horizontal distance counts;
        // with distanceToActivate 1, a creature 0.8 units away is caught.
        if (Vector3.Distance(transform.position.NoHeight(), other.transform.position.NoHeight()) < distanceToActivate)
        {
            brain.CreatureTrappedInCage(this);
            m_caged = other.transform;
            ActivateCage();
        }

    }

    private void OnTriggerExit(Collider other)
    {
        if (other.transform == m_released)
            m_released = null;
    }

    private void ActivateCage()
    {
        m_cageActive = true;
        animator.Play("ActivateCage");
    }

    public void DeactivateCage()
    {
        m_cageActive = false;
        // Only a creature actually held becomes released; opening an empty cage leaves m_released
        // unchanged.
        if (m_caged != null)
            m_released = m_caged;
        m_caged = null;
        animator.Play("DeactivateCage");
    }

    /// <summary>
    /// Unlike OnTriggerStay, this neither checks m_cageActive nor calls CreatureTrappedInCage.
    /// </summary>
    public void ParkCreature(Transform creature)
    {
        if (Vector3.Distance(transform.position.NoHeight(), creature.position.NoHeight()) < distanceToActivate)
        {
            m_caged = creature;
            ActivateCage();
        }
    }

    /// <summary>
    /// Highlights use FXManager's valid color and fade time, and are skipped when no highlighter
    /// array is set.
    /// </summary>
    public void OnActivateInteraction()
    {
        if (highlighters != null)
        {
            foreach (var light in highlighters)
            {
                light.ConstantOn(FXManager.Me.validColor, FXManager.Me.highlightFadeTime);
            }
        }
    }

    public void OnDeactivateInteraction()
    {
        if (highlighters != null)
        {
            foreach (var light in highlighters)
            {
                light.ConstantOff(FXManager.Me.highlightFadeTime);
            }
        }
    }
}
