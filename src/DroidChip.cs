/*
 * Base for behaviours that take turns controlling a repair droid. A subclass calls Activate to ask
 * the RepairDroidController for control and receives steering behaviours only when control is
 * granted. The subclass then drives the droid through its ChipFixedUpdate, and activation and
 * deactivation each play a random clip from their audio object.
 */
using UnityEngine;

public abstract class DroidChip : MonoBehaviour
{
    public RepairDroidController droidController;
    public GameObject audioOnActivate;
    public GameObject audioOnDeactivate;

    protected SteeringBehaviours steeringBehaviours;
    protected float activateTime;

    public abstract void ChipFixedUpdate();

    protected virtual void Awake()
    {
        if (droidController == null)
        {
            droidController = GetComponent<RepairDroidController>();
        }
    }

    protected virtual void OnActivate()
    {
        audioOnActivate.SendMessage("PlayRandom", SendMessageOptions.DontRequireReceiver);
        activateTime = Time.time;
    }

    protected virtual void OnDeactivate()
    {
        audioOnDeactivate.SendMessage("PlayRandom", SendMessageOptions.DontRequireReceiver);
    }

    protected void Activate()
    {
        if (droidController == null)
        {
            return;
        }

        if (droidController.IsActiveChip(this))
        {
            return;
        }

        // A null result means the controller refused control, so OnActivate, its sound and the
        // activateTime stamp are skipped.
        steeringBehaviours = droidController.ActivateDroidChip(this);
        if (steeringBehaviours != null)
        {
            OnActivate();
        }
    }

    protected void Deactivate()
    {
        if (droidController == null)
        {
            return;
        }

        // Unlike Activate there is no active-chip check here, so each call plays the deactivate
        // sound.
        droidController.DeactivateDroidChip(this);
        steeringBehaviours = null;
        OnDeactivate();
    }
}
