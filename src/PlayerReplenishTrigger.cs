/*
 * Restores the player's hitpoints, hunger, thirst and fresh oxygen when the player activates this
 * object, and can also save the player's location and complete a mission step. Activate calls the
 * PlayerHealth singleton for each enabled stat, pops up a message listing what was actually
 * restored, and then either deactivates the object or starts a cooldown. Between
 * OnActivateInteraction and OnDeactivateInteraction the component is enabled, so Update redraws
 * the world-space panel each frame with the configured effects and either Ready or the time left.
 * The HUD hooks only switch the highlighter on and off.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Photon;
using Core;
using Core.Data;
using Core.Network;

public class PlayerReplenishTrigger : UnityEngine.MonoBehaviour, IHUDable, IInteractable
{
    /// <summary>
    /// These two flags pick which mission Activate completes while a mission is active; if both are
    /// set, the dome mission wins because it is checked first.
    /// </summary>
    [Header("Special Details")]
    public bool isInflatableDome;
    public bool isBed;

    public HighlightingSystem.Highlighter highlighter;

    public GameObject worldSpaceUI;
    public Text textDetails;
    public Text textStatus;
    public AudioClip successSound;
    public AudioClip failSound;

    [Header("Display")]
    public string displayName = "Replenish";

    public float interactThreshold = 2;

    [Header("Timer")]

    [Tooltip("Deactivate GameObject after being triggered.")]
    public bool deactivateOnTrigger = false;

    [Tooltip("Set a delay before this trigger can be used again to replenish the player.")]
    public bool delayOnTrigger = false;

    [Tooltip("If delayOnTrigger is set, this time will be used to set the delay until it can be used again.")]
    public float delayBeforeReactivation = 30;

    [Tooltip("Will show UI message to player, displaying remaining time until replenish trigger can be reactivated.")]
    public bool showMsgWithTimeRemaining = false;

    [Tooltip("Prefix for message displayed when showMsgWithTimeRemaining is active.")]
    public string messagePrefix = string.Empty;

    /// <summary>
    /// Time.time after which Activate works again; it starts at 0, so the first use is always
    /// allowed, and it is set only when delayOnTrigger is on and deactivateOnTrigger is off.
    /// </summary>
    private float m_nextAvailableReplenishTime;

    [Header("Save Player")]

    [Tooltip("Will this trigger save player info to database.")]
    public bool savePlayer;

	[Tooltip("Should the rotation saved match the trigger's rotation instead of current player rotation.")]
	public bool saveUsingTriggerRotation;

    [Header("Hitpoints")]

    [Tooltip("Will this trigger replenish the player's hitpoints.")]
    public bool replenishHitpoints;

    [Tooltip("Will this trigger replenish ALL of the player's hitpoints.")]
    public bool fillHitpointsCompletely = false;

    [Tooltip("If not set to fillHitpointsCompletely, then add this much to hitpoints.")]
    public int hitpointsReplenishAmount = 1;

    [Header("Hunger")]

    [Tooltip("Will this trigger replenish the player's hunger.")]
    public bool replenishHunger;

    [Tooltip("Will this trigger replenish ALL of the player's hunger.")]
    public bool fillHungerCompletely = false;

    [Tooltip("If not set to fillHungerCompletely, then add this much to hunger.")]
    public float hungerReplenishAmount = 20;

    [Header("Thirst")]

    [Tooltip("Will this trigger replenish the player's thirst.")]
    public bool replenishThirst;

    [Tooltip("Will this trigger replenish ALL of the player's thirst.")]
    public bool fillThirstCompletely = false;

    [Tooltip("If not set to fillThirstCompletely, then add this much to thirst.")]
    public float thirstReplenishAmount = 20;

    [Header("Fresh Oxygen")]

    [Tooltip("Will this trigger replenish the player's fresh oxygen.")]
    public bool replenishFreshOxygen;

    [Tooltip("Will this trigger replenish ALL of the player's oxygen.")]
    public bool fillFreshOxygenCompletely = false;

    [Tooltip("If not set to fillFreshOxygenCompletely, then add this much to fresh oxygen.")]
    public float freshOxygenReplenishAmount = 20;

#region HUDable
    /// <summary>
    /// Unity's overloaded comparison makes this false once the component has been destroyed, even
    /// though the reference still exists.
    /// </summary>
    public bool hudIsValid
    {
        get { return this != null; }
    }

    public string hudName
    {
        get { return displayName; }
    }

    public string hudSubtitle
    {
        get { return string.Empty; }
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
#endregion

#region IInteractable
    public IInteractable interactableComponent
    {
        get
        {
            return this;
        }
    }

    public GameObject messageObject
    {
        get { return gameObject; }
    }

    /// <summary>
    /// A new list with the single Activate option is built on every read.
    /// </summary>
    public List<MenuOption> interactOptions
    {
        get
        {
            List<MenuOption> l = new List<MenuOption>();
            l.Add(new MenuOption("Activate", "Activate"));
            return l;
        }
    }

    public float interactDistance
    {
        get { return interactThreshold; }
    }

    public bool hudHideOnInteract
    {
        get { return true; }
    }
#endregion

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

    /// <summary>
    /// Without a panel the method returns before enabling the component, so Update never runs for
    /// such a trigger.
    /// </summary>
    public void OnActivateInteraction()
    {
        if (worldSpaceUI == null)
        {
            return;
        }
        // Filling the texts before showing the panel keeps its first visible frame from showing
        // stale values.
        UpdateCanvas();

        worldSpaceUI.SetActive(true);
        // Enabling the component turns Update on, which keeps the cooldown countdown current while
        // the panel is shown; disabling it below stops those refreshes.
        enabled = true;
    }

    public void OnDeactivateInteraction()
    {
        if (worldSpaceUI == null)
        {
            return;
        }
        worldSpaceUI.SetActive(false);
        enabled = false;
    }

    void Update()
    {
        UpdateCanvas();
    }

    /// <summary>
    /// Builds one line per enabled effect, each ending in a newline, and then strips the final
    /// newline; for example, hunger and thirst set to 20 give "+ 20 hunger\n+ 20 thirst".
    /// </summary>
    void UpdateCanvas()
    {
        string itemsString = string.Empty;
        if (replenishHitpoints)
        {
            itemsString += "+ " + hitpointsReplenishAmount + " health\n";
        }
        if (replenishHunger)
        {
            itemsString += "+ " + hungerReplenishAmount + " hunger\n";
        }
        if (replenishThirst)
        {
            itemsString += "+ " + thirstReplenishAmount + " thirst\n";
        }
        if (replenishFreshOxygen)
        {
            itemsString += "+ " + freshOxygenReplenishAmount + " oxygen\n";
        }
        if (savePlayer)
        {
            itemsString += "+ Save Game\n";
        }

        textDetails.text = itemsString.Substring(0, itemsString.Length - 1);

        // The status reads Ready when there is no cooldown or it has expired; otherwise it shows
        // the remaining time in the invalid colour.
        if (delayOnTrigger == false || Time.time > m_nextAvailableReplenishTime)
        {
            textStatus.text = "Ready";
            textStatus.color = FXManager.Me.validColor;
        }
        else
        {
            textStatus.text = RemainingTimeString();
            textStatus.color = FXManager.Me.invalidColor;
        }
    }

    public void Activate()
    {
        // A use during the cooldown only shows Not ready and plays the fail sound, leaving every
        // stat and the timer untouched.
        if (delayOnTrigger && Time.time < m_nextAvailableReplenishTime)
        {
            PlayerGUI.Me.SpawnPopupMessage("Not ready", FXManager.Me.invalidColor);
            PlayerGUI.Me.PlayAudio(failSound);
            return;
        }

        PlayerGUI.Me.PlayAudio(successSound);
        
        // Each total stays 0 unless its effect is enabled, and otherwise holds what PlayerHealth
        // reports it actually added, so a stat that was already full is left out of the popup.
        int replenishedHitpoints = 0;
        float replenishedHunger = 0;
        float replenishedThirst = 0;
        float replenishedFreshOxygen = 0;

        if (replenishHitpoints)
        {
            replenishedHitpoints = PlayerHealth.Me.ReplenishHitpoints(fillHitpointsCompletely, hitpointsReplenishAmount);
        }
        if (replenishHunger)
        {
            replenishedHunger = PlayerHealth.Me.ReplenishHunger(fillHungerCompletely, hungerReplenishAmount);
        }
        if (replenishThirst)
        {
            replenishedThirst = PlayerHealth.Me.ReplenishThirst(fillThirstCompletely, thirstReplenishAmount);
        }
        if (replenishFreshOxygen)
        {
            replenishedFreshOxygen = PlayerHealth.Me.ReplenishFreshOxygen(fillFreshOxygenCompletely, freshOxygenReplenishAmount);
        }
        
        // Spawn popup message for just a sec!
        if (replenishedHitpoints > 0 || replenishedHunger > 0f || replenishedThirst > 0f || replenishedFreshOxygen > 0f)
        {
            // Amounts are joined with " and ", where each part looks ahead to see whether any
            // later amount will follow; for example, 5 hitpoints and 12.6 thirst give "Replenished
            // 5 hitpoints and 13 thirst.".
            string text = "Replenished ";
            if (replenishedHitpoints > 0)
            {
                text += replenishedHitpoints + " hitpoints";

                if (replenishedHunger > 0f || replenishedThirst > 0f || replenishedFreshOxygen > 0f)
                {
                    text += " and ";
                }
            }
            if (replenishedHunger > 0f)
            {
                // Float amounts are rounded for display, and oxygen is shown as a percentage.
                text += Mathf.RoundToInt(replenishedHunger) + " hunger";

                if (replenishedThirst > 0f || replenishedFreshOxygen > 0f)
                {
                    text += " and ";
                }
            }
            if (replenishedThirst > 0f)
            {
                text += Mathf.RoundToInt(replenishedThirst) + " thirst";
                
                if (replenishedFreshOxygen > 0f)
                {
                    text += " and ";
                }
            }
            if (replenishedFreshOxygen > 0f)
            {
                text += Mathf.RoundToInt(replenishedFreshOxygen) + "% oxygen";
            }

            text += ".";

            PlayerGUI.Me.SpawnPopupMessage(text, FXManager.Me.validColor);
        }

        // Deactivation takes precedence, so the cooldown is armed only for objects that stay
        // active.
        if (deactivateOnTrigger)
        {
            gameObject.SetActive(false);
        }
        else if (delayOnTrigger)
        {
            // Example: used at Time.time 100 with a 30-second delay, the trigger is ready again
            // after 130.
            m_nextAvailableReplenishTime = Time.time + delayBeforeReactivation;
        }
        if (savePlayer)
        {
            // The save runs 0.2 seconds later through Unity's Invoke, which calls SavePlayer by
            // name.
            Invoke("SavePlayer", 0.2f);
        }

        // Mission triggers...
        if (MissionSystem.Me != null && MissionSystem.Me.isActive)
        {
            // Complete mission if this is used during the mission!
            if (isInflatableDome)
            {
                MissionSystem.Me.OnCompleteMission("ReplenishInDome");
            }
            else if (isBed)
            {
                MissionSystem.Me.OnCompleteMission("SaveBed");
            }
        }
    }

    /// <summary>
    /// Saves the player's current position, paired with either this trigger's rotation or the
    /// player's own, depending on saveUsingTriggerRotation.
    /// </summary>
    void SavePlayer()
    {
        God.Me.SavePlayerLocation(Player.Transform.position, (saveUsingTriggerRotation) ? transform.rotation : Player.Transform.rotation, true, true);
    }

    /// <summary>
    /// Rounds the remaining cooldown up to whole seconds and splits it into minutes and seconds:
    /// 95.2 s becomes 96, giving "1 m and 36 s"; exactly 120 gives "2 m" because zero seconds are
    /// omitted; 45 gives "45 s".
    /// </summary>
    string RemainingTimeString()
    {
        int minutes = 0;
        int seconds = Mathf.CeilToInt(m_nextAvailableReplenishTime - Time.time);

        if (seconds >= 60)
        {
            minutes = seconds / 60;
        }
        // When fewer than 60 seconds remain, minutes is still 0, so this subtraction changes
        // nothing.
        seconds -= 60 * minutes;

        string text = string.Empty;
        if (minutes > 0)
        {
            text += minutes + " m";
            if (seconds > 0)
            {
                text += " and " + seconds + " s";
            }
        }
        else
        {
            text += seconds + " s";
        }

        return text;
    }
}
