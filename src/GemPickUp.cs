/*
 * Pickup that plays its sound at its own position and destroys itself when an object tagged
 * FPSPlayer or Player enters its trigger.
 */
using UnityEngine;

public class GemPickUp : MonoBehaviour 
{
    public int amount;
    public AudioClip SoundOnPickup;

    public void Start()
    {
        // Overrides any value set in the Inspector, so amount is 1 from Start on.
        amount = 1;
    }

    public void OnTriggerEnter(Collider other)
    {
        if(other.gameObject.CompareTag("FPSPlayer") || other.gameObject.CompareTag("Player"))
        {
            AudioSource.PlayClipAtPoint(SoundOnPickup, transform.position);
            Destroy(this.gameObject);
        }
    }
}
