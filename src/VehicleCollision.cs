/*
 * Turns collisions on a vehicle's rigidbody into impact and drag readings in the vehicle's local
 * space. On enter, the relative velocity is sent as a HandleImpact message to the collider that
 * was hit. When processContacts is set, enter and stay events also sort each contact point by its
 * speed along the contact normal. Impact contacts are averaged per collision and added to running
 * totals, which HandleImpacts averages again, hands to onImpact subscribers and clears, at most
 * once per randomised interval. Drag contacts feed smoothed position, velocity and friction values
 * instead.
 */
using System;
using UnityEngine;

public class VehicleCollision : MonoBehaviour
{
    public delegate void OnImpact();

    /// <summary>
    /// Each entry needs a VehicleCollisionObject, because Awake calls Init on it without checking;
    /// the array index becomes that object's id.
    /// </summary>
    public Collider[] colliders;

    public bool turnOffColliderRenderers = true;

    public OnImpact onImpact;

    /// <summary>
    /// A contact whose normal speed is below minus this value counts as an impact. One between
    /// minus and plus this value counts as drag. One above plus this value is ignored.
    /// </summary>
    [NonSerialized]
    public float impactThreeshold = 0.6f;

    [NonSerialized]
    public float impactInterval = 0.2f;

    [NonSerialized]
    public float impactIntervalRandom = 0.4f;

    /// <summary>
    /// On the entering frame, if the collision's relative speed is above this, every contact counts
    /// as an impact whatever its normal speed.
    /// </summary>
    [NonSerialized]
    public float impactMinSpeed = 2f;

    /// <summary>
    /// While false, no impact or drag values are computed, so onImpact never fires; only the
    /// HandleImpact message is sent.
    /// </summary>
    [NonSerialized]
    public bool processContacts;

    /// <summary>
    /// Totals since the last delivered impact; each collision with impact contacts adds one
    /// already-averaged sample.
    /// </summary>
    private int m_sumImpactCount;

    private Vector3 m_sumImpactPosition = Vector3.zero;

    private Vector3 m_sumImpactVelocity = Vector3.zero;

    private float m_sumImpactFriction;

    /// <summary>
    /// Base time for the interval check; HandleImpacts shifts it by a random offset, so it is not
    /// the exact time of the last impact.
    /// </summary>
    private float m_lastImpactTime;

    private Transform m_transform;

    private Rigidbody m_rigidbody;

    private Vector3 m_localDragPosition = Vector3.zero;

    private Vector3 m_localDragVelocity = Vector3.zero;

    private float m_localDragFriction;

    public Transform cachedTransform => m_transform;

    public Rigidbody cachedRigidbody => m_rigidbody;

    /// <summary>
    /// These read as averages only while onImpact runs. Between deliveries they hold sums, and
    /// after delivery they are zero.
    /// </summary>
    public Vector3 localImpactPosition => m_sumImpactPosition;

    public Vector3 localImpactVelocity => m_sumImpactVelocity;

    public float localImpactFriction => m_sumImpactFriction;

    public Vector3 localDragPosition => m_localDragPosition;

    public Vector3 localDragVelocity => m_localDragVelocity;

    public float localDragFriction => m_localDragFriction;

    private void Awake()
    {
        m_transform = base.transform;
        m_rigidbody = base.gameObject.GetComponent<Rigidbody>();
        VehicleDamage component = GetComponent<VehicleDamage>();
        for (int i = 0; i < colliders.Length; i++)
        {
            colliders[i].GetComponent<VehicleCollisionObject>().Init(i, component);
            if (turnOffColliderRenderers && colliders[i].GetComponent<Renderer>() != null)
            {
                colliders[i].GetComponent<Renderer>().enabled = false;
            }
        }
    }

    public void IgnoreCollision(Collider other, bool value)
    {
        Collider[] array = colliders;
        foreach (Collider collider in array)
        {
            if (collider.enabled)
            {
                Physics.IgnoreCollision(collider, other, value);
            }
        }
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (processContacts)
        {
            ProcessContacts(collision, true);
        }
        // Only the first contact's collider gets the message, so the VehicleCollisionObject on
        // that collider rate-limits and applies the damage.
        collision.contacts[0].thisCollider.gameObject.SendMessage("HandleImpact", collision.relativeVelocity, SendMessageOptions.DontRequireReceiver);
    }

    private void OnCollisionStay(Collision collision)
    {
        if (processContacts)
        {
            ProcessContacts(collision, false);
        }
    }

    private void ProcessContacts(Collision col, bool forceImpact)
    {
        int impactCount = 0;
        Vector3 impactPosition = Vector3.zero;
        Vector3 impactVelocity = Vector3.zero;
        float impactFriction = 0f;
        int dragCount = 0;
        Vector3 dragPosition = Vector3.zero;
        Vector3 dragVelocity = Vector3.zero;
        float dragFriction = 0f;
        float impactMinSpeedSqr = impactMinSpeed * impactMinSpeed;
        ContactPoint[] contacts = col.contacts;
        foreach (ContactPoint contactPoint in contacts)
        {
            Collider otherCollider = contactPoint.otherCollider;
            // Colliders without a physics material count as having friction 0.6.
            float friction = (!(otherCollider.sharedMaterial != null)) ? 0.6f : otherCollider.sharedMaterial.staticFriction;
            // Subtracting the other body's velocity at the same point gives the relative velocity
            // there; static geometry contributes nothing.
            Vector3 pointVelocity = m_rigidbody.GetPointVelocity(contactPoint.point);
            if (otherCollider.attachedRigidbody != null)
            {
                pointVelocity -= otherCollider.attachedRigidbody.GetPointVelocity(contactPoint.point);
            }
            // Examples with the default threshold 0.6: -1.0 is an impact, 0.3 is drag, 0.8 is
            // neither.
            float normalSpeed = Vector3.Dot(pointVelocity, contactPoint.normal);
            if (normalSpeed < 0f - impactThreeshold || (forceImpact && col.relativeVelocity.sqrMagnitude > impactMinSpeedSqr))
            {
                impactCount++;
                impactPosition += contactPoint.point;
                // Every impact contact adds the same collision-wide relative velocity, so the
                // average below equals col.relativeVelocity.
                impactVelocity += col.relativeVelocity;
                impactFriction += friction;
            }
            else if (normalSpeed < impactThreeshold)
            {
                dragCount++;
                dragPosition += contactPoint.point;
                dragVelocity += pointVelocity;
                dragFriction += friction;
            }
        }
        if (impactCount > 0)
        {
            float inverseImpactCount = 1f / impactCount;
            impactPosition *= inverseImpactCount;
            impactVelocity *= inverseImpactCount;
            impactFriction *= inverseImpactCount;
            m_sumImpactCount++;
            // Sums are kept in local space, so later vehicle motion does not shift positions that
            // were already added.
            m_sumImpactPosition += m_transform.InverseTransformPoint(impactPosition);
            m_sumImpactVelocity += m_transform.InverseTransformDirection(impactVelocity);
            m_sumImpactFriction += impactFriction;
        }
        if (dragCount > 0)
        {
            float inverseDragCount = 1f / dragCount;
            dragPosition *= inverseDragCount;
            dragVelocity *= inverseDragCount;
            dragFriction *= inverseDragCount;
            UpdateDragState(m_transform.InverseTransformPoint(dragPosition), m_transform.InverseTransformDirection(dragVelocity), dragFriction);
        }
        // Runs even when this collision had no impact contacts, so totals left waiting by the
        // interval are still delivered once it elapses.
        HandleImpacts();
    }

    private void HandleImpacts()
    {
        if (Time.time - m_lastImpactTime >= impactInterval && m_sumImpactCount > 0)
        {
            float inverseCount = 1f / m_sumImpactCount;
            m_sumImpactPosition *= inverseCount;
            m_sumImpactVelocity *= inverseCount;
            m_sumImpactFriction *= inverseCount;
            // With no subscriber, no ImpactSound message is sent, but the totals are still cleared
            // below.
            if (onImpact != null)
            {
                onImpact();
                base.gameObject.SendMessage("ImpactSound", SendMessageOptions.DontRequireReceiver);
            }
            m_sumImpactCount = 0;
            m_sumImpactPosition = Vector3.zero;
            m_sumImpactVelocity = Vector3.zero;
            m_sumImpactFriction = 0f;
            // With interval 0.2 and random 0.4, the offset is between -0.08 and 0.08. The next
            // delivery can therefore come 0.12 to 0.28 s after this one.
            m_lastImpactTime = Time.time + impactInterval * UnityEngine.Random.Range(0f - impactIntervalRandom, impactIntervalRandom);
        }
    }

    /// <summary>
    /// The new drag values are only accepted when the averaged drag velocity is above about 0.03
    /// m/s (squared 0.001). Otherwise position and friction stay as they are and velocity eases
    /// toward zero. With a 0.02 s step, each call moves position 20% and velocity 40% of the way to
    /// the new value. These values change only while drag contacts arrive.
    /// </summary>
    private void UpdateDragState(Vector3 dragPosition, Vector3 dragVelocity, float dragFriction)
    {
        if (dragVelocity.sqrMagnitude > 0.001f)
        {
            m_localDragPosition = Vector3.Lerp(m_localDragPosition, dragPosition, 10f * Time.deltaTime);
            m_localDragVelocity = Vector3.Lerp(m_localDragVelocity, dragVelocity, 20f * Time.deltaTime);
            m_localDragFriction = dragFriction;
        }
        else
        {
            m_localDragVelocity = Vector3.Lerp(m_localDragVelocity, Vector3.zero, 10f * Time.deltaTime);
        }
    }
}
