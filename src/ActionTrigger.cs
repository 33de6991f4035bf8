/*
 * Tracks the triggers whose colliders currently hold the player and makes at most one of them
 * active, the one the camera faces that is nearest the player. Physics callbacks add and remove
 * entries in the static NearbyActionTriggers list. ActivateBestActionTrigger picks the winner,
 * calls Activate on it to show its prompt, and calls Deactivate on the one it replaces. Input code
 * reaches the active trigger only through the static ConsumeAction methods. Subclasses supply the
 * prompt text through OnActivate, clean up in OnDeactivate and do the work in OnPerformAction.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class ActionTrigger : MonoBehaviour
{
  /// <summary>
  /// The trigger whose prompt is showing, or null; only Activate sets it and only Deactivate clears
  /// it.
  /// </summary>
  public static ActionTrigger ActiveActionTrigger;

  /// <summary>
  /// Holds no duplicates, but destroyed entries can stay in it until a scan removes them.
  /// </summary>
  public static List<ActionTrigger> NearbyActionTriggers = new List<ActionTrigger>();

  /// <summary>
  /// Returns false when no trigger is active or when the active trigger's action declines, so the
  /// caller knows the input was not used.
  /// </summary>
  public static bool ConsumeAction_Activate()
  {
    if (ActiveActionTrigger == null)
      return false;
    return ActiveActionTrigger.PerformAction();
  }

  public static bool ConsumeAction_Next()
  {
    if (ActiveActionTrigger == null)
      return false;
    return ActiveActionTrigger.OnConsumeAction_Next();
  }

  public static bool ConsumeAction_Previous()
  {
    if (ActiveActionTrigger == null)
      return false;
    return ActiveActionTrigger.OnConsumeAction_Previous();
  }

  protected virtual bool canBeActivated
  {
    get
    {
      return true;
    }
  }

  protected virtual Vector3 lookAtPosition
  {
    get
    {
      return transform.position;
    }
  }

  private bool isFirstActionTrigger
  {
    get
    {
      // Removes destroyed entries from the front so a dead head cannot stand in for the first live
      // trigger; Unity's overloaded == treats destroyed objects as null.
      while (ActionTrigger.NearbyActionTriggers.Count > 0 && ActionTrigger.NearbyActionTriggers[0] == null)
        ActionTrigger.NearbyActionTriggers.RemoveAt(0);
      if (ActionTrigger.NearbyActionTriggers.Count <= 0)
        return false;
      return this == ActionTrigger.NearbyActionTriggers[0];
    }
  }

  public bool isActiveActionTrigger
  {
    get
    {
      if (ActionTrigger.ActiveActionTrigger != null)
        return this == ActionTrigger.ActiveActionTrigger;
      return false;
    }
  }

  protected void QueueActionTrigger(bool value)
  {
    if (value)
    {
      if (ActionTrigger.NearbyActionTriggers.Contains(this))
        return;
      ActionTrigger.NearbyActionTriggers.Add(this);
    }
    else
      ActionTrigger.NearbyActionTriggers.Remove(this);
    this.ActivateBestActionTrigger();
  }

  protected void ActivateBestActionTrigger()
  {
    // While a menu is open no prompt may show, so the current trigger is deactivated and no winner
    // is chosen.
    if (PlayerGUI.IsInMenu || PlayerTargetHUDDisplay.IsDisplayingInteractMenu)
    {
      if (ActionTrigger.ActiveActionTrigger == null)
        return;
      ActionTrigger.ActiveActionTrigger.Deactivate();
    }
    else
    {
      // The bound is a squared distance, so a trigger more than about 316 units from the player
      // (the square root of 100000) is never chosen.
      float closestSqrDistance = 100000f;
      ActionTrigger activeActionTrigger = null;
      for (int index = 0; index < ActionTrigger.NearbyActionTriggers.Count; ++index)
      {
        if (ActionTrigger.NearbyActionTriggers[index] == null)
        {
          ActionTrigger.NearbyActionTriggers.RemoveAt(index);
          // Stepping index back after RemoveAt stops the entry that shifted into this slot from
          // being skipped.
          --index;
        }
        else if (ActionTrigger.NearbyActionTriggers[index].canBeActivated)
        {
          // A dot product above 0.5 keeps only targets within 60 degrees of the camera's forward;
          // the distance check that follows measures from the player's body, not from the camera.
          float facingThreshold = 0.5f;
          Vector3 forward = Player.Camera.transform.forward;
          Vector3 normalized = (ActionTrigger.NearbyActionTriggers[index].lookAtPosition - Player.Camera.transform.position).normalized;
          if (Vector3.Dot(forward, normalized) > facingThreshold)
          {
            float sqrMagnitude = (Player.Transform.position - ActionTrigger.NearbyActionTriggers[index].lookAtPosition).sqrMagnitude;
            if (sqrMagnitude < closestSqrDistance)
            {
              closestSqrDistance = sqrMagnitude;
              activeActionTrigger = ActionTrigger.NearbyActionTriggers[index];
            }
          }
        }
      }
      if (activeActionTrigger == null)
      {
        if (ActionTrigger.ActiveActionTrigger == null)
          return;
        ActionTrigger.ActiveActionTrigger.Deactivate();
      }
      else
      {
        // If the winner is already active, the method returns without calling OnActivate again, so
        // the prompt is not rebuilt on every physics step.
        if (!(ActionTrigger.ActiveActionTrigger == null) && !(activeActionTrigger != ActionTrigger.ActiveActionTrigger))
          return;
        if (ActionTrigger.ActiveActionTrigger != null)
        {
          // The old trigger must be deactivated first, because Deactivate clears the static slot
          // and would wipe the new trigger if it ran after Activate.
          ActionTrigger.ActiveActionTrigger.Deactivate();
        }
        activeActionTrigger.Activate();
      }
    }
  }

  protected virtual void OnTriggerEnter(Collider other)
  {
    if (!(other.transform == Player.Transform))
      return;
    this.QueueActionTrigger(true);
  }

  protected virtual void OnTriggerStay(Collider other)
  {
    if (!(other.transform == Player.Transform))
      return;
    // Only one trigger re-evaluates per physics step: the active one, or the head of the list when
    // none is active. This stops every overlapping trigger from rescanning the list.
    if (ActionTrigger.ActiveActionTrigger == null)
    {
      if (!this.isFirstActionTrigger)
        return;
      this.ActivateBestActionTrigger();
    }
    else
    {
      if (!this.isActiveActionTrigger)
        return;
      this.ActivateBestActionTrigger();
    }
  }

  protected virtual void OnTriggerExit(Collider other)
  {
    if (!(other.transform == Player.Transform))
      return;
    this.QueueActionTrigger(false);
  }

  private void OnDestroy()
  {
    // Dequeuing also re-runs the selection, so a destroyed active trigger gives way to the next
    // best one.
    if (!ActionTrigger.NearbyActionTriggers.Contains(this))
      return;
    this.QueueActionTrigger(false);
  }

  public void SetActive(bool value)
  {
    // The trigger is dequeued before it is hidden, so it stops being a candidate and its prompt
    // clears if it was active.
    if (!value)
      this.QueueActionTrigger(false);
    this.gameObject.SetActive(value);
  }

  private void Activate()
  {
    // The slot is set before OnActivate runs, so overrides already count as active; a null or
    // empty message hides the prompt instead of showing it.
    ActionTrigger.ActiveActionTrigger = this;
    string message = this.OnActivate();
    if (!string.IsNullOrEmpty(message))
      PlayerGUI.Me.ShowActionMessage(message);
    else
      PlayerGUI.Me.DismissActionMessage();
  }

  private void Deactivate()
  {
    ActionTrigger.ActiveActionTrigger = null;
    PlayerGUI.Me.DismissActionMessage();
    this.OnDeactivate();
  }

  private bool PerformAction()
  {
    // After a successful action the trigger is deactivated, and the next OnTriggerStay selection
    // can pick it again for its next step.
    if (!this.OnPerformAction())
      return false;
    this.Deactivate();
    return true;
  }

  protected virtual bool OnPerformAction()
  {
    return true;
  }

  protected virtual bool OnConsumeAction_Next()
  {
    return false;
  }

  protected virtual bool OnConsumeAction_Previous()
  {
    return false;
  }

  protected abstract string OnActivate();

  protected abstract void OnDeactivate();
}
