using UnityEngine;
using System.Collections.Generic;

public abstract class ActionTrigger : MonoBehaviour
{
  public static ActionTrigger ActiveActionTrigger;

  public static List<ActionTrigger> NearbyActionTriggers = new List<ActionTrigger>();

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
      while (ActionTrigger.NearbyActionTriggers.Count > 0 && ActionTrigger.NearbyActionTriggers[0] == (Object) null)
        ActionTrigger.NearbyActionTriggers.RemoveAt(0);
      if (ActionTrigger.NearbyActionTriggers.Count <= 0)
        return false;
      return (Object) this == (Object) ActionTrigger.NearbyActionTriggers[0];
    }
  }

  public bool isActiveActionTrigger
  {
    get
    {
      if ((Object) ActionTrigger.ActiveActionTrigger != (Object) null)
        return (Object) this == (Object) ActionTrigger.ActiveActionTrigger;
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
    if (PlayerGUI.IsInMenu || PlayerTargetHUDDisplay.IsDisplayingInteractMenu)
    {
      if ((Object) ActionTrigger.ActiveActionTrigger == (Object) null)
        return;
      ActionTrigger.ActiveActionTrigger.Deactivate();
    }
    else
    {
      float num1 = 100000f;
      ActionTrigger activeActionTrigger = (ActionTrigger) null;
      for (int index = 0; index < ActionTrigger.NearbyActionTriggers.Count; ++index)
      {
        if ((Object) ActionTrigger.NearbyActionTriggers[index] == (Object) null)
        {
          ActionTrigger.NearbyActionTriggers.RemoveAt(index);
          --index;
        }
        else if (ActionTrigger.NearbyActionTriggers[index].canBeActivated)
        {
          float num2 = 0.5f;
          Vector3 forward = Player.Camera.transform.forward;
          Vector3 normalized = (ActionTrigger.NearbyActionTriggers[index].lookAtPosition - Player.Camera.transform.position).normalized;
          if ((double) Vector3.Dot(forward, normalized) > (double) num2)
          {
            float sqrMagnitude = (Player.Transform.position - ActionTrigger.NearbyActionTriggers[index].lookAtPosition).sqrMagnitude;
            if ((double) sqrMagnitude < (double) num1)
            {
              num1 = sqrMagnitude;
              activeActionTrigger = ActionTrigger.NearbyActionTriggers[index];
            }
          }
        }
      }
      if ((Object) activeActionTrigger == (Object) null)
      {
        if ((Object) ActionTrigger.ActiveActionTrigger == (Object) null)
          return;
        ActionTrigger.ActiveActionTrigger.Deactivate();
      }
      else
      {
        if (!((Object) ActionTrigger.ActiveActionTrigger == (Object) null) && !((Object) activeActionTrigger != (Object) ActionTrigger.ActiveActionTrigger))
          return;
        if ((Object) ActionTrigger.ActiveActionTrigger != (Object) null)
        {
          ActionTrigger.ActiveActionTrigger.Deactivate();
        }
        activeActionTrigger.Activate();
      }
    }
  }

  protected virtual void OnTriggerEnter(Collider other)
  {
    if (!((Object) other.transform == (Object) Player.Transform))
      return;
    this.QueueActionTrigger(true);
  }

  protected virtual void OnTriggerStay(Collider other)
  {
    if (!((Object) other.transform == (Object) Player.Transform))
      return;
    if ((Object) ActionTrigger.ActiveActionTrigger == (Object) null)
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
    if (!((Object) other.transform == (Object) Player.Transform))
      return;
    this.QueueActionTrigger(false);
  }

  private void OnDestroy()
  {
    if (!ActionTrigger.NearbyActionTriggers.Contains(this))
      return;
    this.QueueActionTrigger(false);
  }

  public void SetActive(bool value)
  {
    if (!value)
      this.QueueActionTrigger(false);
    this.gameObject.SetActive(value);
  }

  private void Activate()
  {
    ActionTrigger.ActiveActionTrigger = this;
    string str = this.OnActivate();
    if (!string.IsNullOrEmpty(str))
      PlayerGUI.Me.ShowActionMessage(str);
    else
      PlayerGUI.Me.DismissActionMessage();
  }

  private void Deactivate()
  {
    ActionTrigger.ActiveActionTrigger = (ActionTrigger) null;
    PlayerGUI.Me.DismissActionMessage();
    this.OnDeactivate();
  }

  private bool PerformAction()
  {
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
