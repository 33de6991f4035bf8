/*
 * Forwards damage it receives to another IDamageable, by default the one on its parent object, and
 * returns false when there is no target.
 */
using UnityEngine;

public class DamageRerouter : MonoBehaviour, IDamageable
{
    public GameObject rerouteObject;
    public bool useParent = true;

    private IDamageable m_rerouteDamageable;

    /// <summary>
    /// Re-resolved on each read. With useParent, a changed parent replaces rerouteObject and clears
    /// the cached component. If the lookup finds this component itself, the result is null, so it
    /// never forwards to itself.
    /// </summary>
    IDamageable rerouteDamageable
    {
        get
        {
            if (useParent && transform.parent != null)
            {
                if(rerouteObject == null || rerouteObject != transform.parent.gameObject )
                {
                    rerouteObject = transform.parent.gameObject;
                    m_rerouteDamageable = null;
                }
            }

            if (rerouteObject == null)
            {
                m_rerouteDamageable = null;
                return null;
            }

            if(m_rerouteDamageable == null)
            {
                m_rerouteDamageable = rerouteObject.GetComponent<IDamageable>();
            }

            if(m_rerouteDamageable == (IDamageable)this)
            {
                m_rerouteDamageable = null;
            }

            return m_rerouteDamageable;
        }
    }

    public bool TakeDamage(DamagePacket pkt)
    {
        if (rerouteDamageable != null)
        {
            return rerouteDamageable.TakeDamage(pkt);
        }

        return false;
    }
}
