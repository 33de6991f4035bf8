/*
 * Works as a save point: while active, any collider entering it saves the player's position with
 * the dome's rotation. Saves happen at most once per triggerDelay seconds. Start deactivates it,
 * so it stays inert until Activate is called.
 */
using UnityEngine;

public class InflatableDome : MonoBehaviour
{
    public float triggerDelay = 10; // how often can we trigger a save?
    private float m_nextAllowedTriggerTime;
    private bool m_active;

    private bool active
    {
        set
        {
            m_active = value;
            // The active state also switches the collider, so a deactivated dome receives no
            // trigger events at all.
            GetComponent<Collider>().enabled = m_active;
        }
    }

    private void Start()
    {
        Deactivate();
    }

    private void OnTriggerEnter(Collider other)
    {
        if (m_active && Time.time >= m_nextAllowedTriggerTime)
        {
            m_nextAllowedTriggerTime = Time.time + triggerDelay;

            God.Me.SavePlayerLocation(Player.Transform.position, transform.rotation, true, true);
        }
    }

    public void Activate()
    {
        active = true;
    }


    public void Deactivate()
    {
        active = false;
    }
}
