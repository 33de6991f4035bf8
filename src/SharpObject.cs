/*
 * Tells any collider tagged Player that hits this object to run HitSharpObject, with no error
 * raised if nothing on it handles that message.
 */
using UnityEngine;

public class SharpObject : MonoBehaviour
{
    void OnCollisionEnter(Collision collision)
    {
        if (collision.collider.CompareTag("Player"))
        {
            collision.collider.SendMessage("HitSharpObject", SendMessageOptions.DontRequireReceiver);
        }
    }
}
