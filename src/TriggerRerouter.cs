/*
 * Forwards this object's trigger enter and exit events, with the other collider, to rerouteObject.
 */
using UnityEngine;

public class TriggerRerouter : MonoBehaviour
{

    public GameObject rerouteObject;
    void OnTriggerEnter(Collider other)
    {
        // A target without these handlers raises no error.
        rerouteObject.SendMessage("OnTriggerEnter", other, SendMessageOptions.DontRequireReceiver);
    }

    void OnTriggerExit(Collider other)
    {
        rerouteObject.SendMessage("OnTriggerExit", other, SendMessageOptions.DontRequireReceiver);
    }

}
