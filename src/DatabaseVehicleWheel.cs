/*
 * Tracks one wheel's hit points. It hides the wheel and notifies its parent when the wheel is
 * destroyed, restores it when it is fully repaired, and derives AI aiming points from its renderer
 * bounds.
 */
using UnityEngine;
using System.Collections;

public class DatabaseVehicleWheel : MonoBehaviour
{
    public int ID;
    Vector3 fragmentAITargetPosition;
    public int maxHitPoints = 10;
    public int hitPoints = 10;

    float fragmentAITargetOffset = 1.0f;

    /// <summary>
    /// Element 5 of the argument list must be a boxed int holding the damage. Hit points are
    /// clamped to the range 0 to maxHitPoints.
    /// </summary>
    public void TakeDamage(ArrayList val)
    {
        int weaponHarm = (int)val[5];
        hitPoints -= weaponHarm;
        hitPoints = Mathf.Clamp(hitPoints, 0, maxHitPoints);

        if (hitPoints <= 0)
        {
            transform.parent.SendMessage("DestroyStructureFragment", this);
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Returns true only once hit points reach the maximum; for example, 7 plus 5 clamps to 10 and
    /// returns true.
    /// </summary>
    public bool Repair(int repairAmount)
    {
        hitPoints += repairAmount;
        hitPoints = Mathf.Clamp(hitPoints, 0, maxHitPoints);

        if (hitPoints >= maxHitPoints)
        {
            transform.parent.SendMessage("RepairStructureFragment", this);
            this.gameObject.SetActive(true);
            return true;
        }
        return false;
    }

    public StructureObject GetStructureObject()
    {
        return transform.parent.GetComponent<StructureObject>();
    }

    /// <summary>
    /// Gives a point one offset unit beyond the bounds center, along the direction from the pivot
    /// to that center.
    /// </summary>
    public Vector3 GetAITargetPosition()
    {
        Vector3 center = (GetComponent<Renderer>().bounds.center);
        Vector3 dir = (center - transform.position).normalized;
        return center + (dir * fragmentAITargetOffset);
    }

    public Vector3 GetAITargetLookAtPosition()
    {
        Vector3 center = GetComponent<Renderer>().bounds.center;
        return center;
    }

    public Vector3 GetAITargetNormal()
    {
        Vector3 center = (GetComponent<Renderer>().bounds.center);
        Vector3 dir = (center - transform.position).normalized;
        return dir;
    }
}
