/*
 * Makes a repair droid fight nearby creatures. A repeating timer scans an Enemy-layer sphere,
 * picks the closest creature that is engaging prey and activates the chip. While active,
 * ChipFixedUpdate turns the droid toward the target, aims every gun's pitch and fires the guns one
 * at a time. The chip deactivates when no enemies remain in range, no creature qualifies or the
 * target is gone.
 */
using UnityEngine;
using System.Linq;

public class DroidChipAttackCreatures : DroidChip
{
    public GunModule[] gunModules;
    public float shootingRate = 0.5f;
    public float detectionRate = 1f;
    public float detectionRadius = 50f;
    public float timeBeforeStartShooting = 1f;

    private float m_nextFire = 0f;
    private int m_nextModuleFire = 0;
    public Transform attackTarget;
    LayerMask creatureLayermask;
    bool m_prevFacingTarget = false;

    void Start()
    {
        // Builds a mask with only the Enemy layer's bit set; the first scan runs detectionRate
        // seconds after Start, then repeats every detectionRate seconds.
        creatureLayermask = 1 << LayerMask.NameToLayer("Enemy");
        InvokeRepeating("DetectCreatures", detectionRate, detectionRate);
    }

    protected override void OnActivate()
    {
        base.OnActivate();
        m_prevFacingTarget = false;
    }

    protected override void OnDeactivate()
    {
        base.OnDeactivate();
        foreach (GunModule gunModule in gunModules)
        {
            gunModule.ResetPitch();
        }
    }

    public override void ChipFixedUpdate()
    {
        if (attackTarget == null)
        { 
            Deactivate();
            return; 
        }
        steeringBehaviours.RotateToTarget(droidController, attackTarget.position);

        // Facing means the dot product with the direction to the target exceeds 0.75, an angle
        // under about 41 degrees.
        bool isFacingTarget = Vector3.Dot(droidController.transform.forward, (attackTarget.position - droidController.transform.position).normalized) > 0.75f;
        // On first turning to face the target, the first shot waits a full shootingRate.
        if (isFacingTarget && m_prevFacingTarget == false)
        {
            m_nextFire = Time.time + shootingRate;
        }

        for (int i = 0; i < gunModules.Length; i++)
        {
            gunModules[i].RotatePitch(attackTarget);
            // Guns fire round robin: after gun i fires, m_nextFire moves forward, so the next gun
            // cannot also fire in this step; with 2 guns and shootingRate 0.5, each gun fires
            // about once a second.
            if (m_nextModuleFire == i &&
                isFacingTarget &&
                Time.time > activateTime + timeBeforeStartShooting &&
                Time.time > m_nextFire)
            {
                m_nextModuleFire = (m_nextModuleFire + 1) % gunModules.Length;
                m_nextFire = Time.time + shootingRate;
                gunModules[i].Shoot();
            }
        }

        m_prevFacingTarget = isFacingTarget;
    }

    private void DetectCreatures()
    {
        Collider[] checkForCreaturesArray = Physics.OverlapSphere(droidController.transform.position, detectionRadius, creatureLayermask, QueryTriggerInteraction.Ignore);

        if (droidController.IsActiveChip(this))
        {
            if (checkForCreaturesArray.Length <= 0)
            {
                Deactivate();
            }
            else if (ShouldFindNewTarget(checkForCreaturesArray))
            {
                FindBestCreature(checkForCreaturesArray);
            }
        }
        else
        {
            if (checkForCreaturesArray.Length > 0)
            {
                FindBestCreature(checkForCreaturesArray);
            }
        }
    }

    private bool ShouldFindNewTarget(Collider[] nearbyCreatures)
    {
        // A new target is needed when the current one has left the scan sphere or has been tamed.
        if (nearbyCreatures.Contains(attackTarget.GetComponent<Collider>()) == false)
        {
            return true;
        }
        return attackTarget.GetComponent<LandCreatureBrain>().isTamed;
    }

    private void FindBestCreature(Collider[] nearbyCreatures)
    {
        float shortestDistance = 0;
        float testDistance = 0;
        int shortestDistanceIndex = -1;
        LandCreatureBrain creatureBrain = null;

        for (int i = 0; i < nearbyCreatures.Length; i++)
        {
            creatureBrain = nearbyCreatures[i].GetComponent<LandCreatureBrain>();
            if (creatureBrain == null 
                || !creatureBrain.isEngagingPrey)
            {
                continue;
            }
            // Squared distances rank the same as distances and need no square root.
            testDistance = (nearbyCreatures[i].transform.position - droidController.transform.position).sqrMagnitude;
            if (shortestDistanceIndex < 0 || testDistance < shortestDistance)
            {
                shortestDistanceIndex = i;
                shortestDistance = testDistance;
            }
        }
        // Activate returns at once if the chip is already active, so retargeting only swaps
        // attackTarget.
        if (shortestDistanceIndex >= 0)
        {
            attackTarget = nearbyCreatures[shortestDistanceIndex].transform;
            Activate();
        }
        else if (droidController.IsActiveChip(this))
        {
            Deactivate();
        }
    }
}
