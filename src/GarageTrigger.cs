/*
 * Trigger component holding a DroidReturn flag, with empty trigger-stay and trigger-exit handlers.
 */
using UnityEngine;

public class GarageTrigger : MonoBehaviour 
{
    public bool DroidReturn;

    public void OnTriggerStay (Collider other) 
    {
    }

    public void OnTriggerExit (Collider other)
    {
    }
}
