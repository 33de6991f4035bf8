/*
 * A CreatureTrap that keeps one creature alive per zone on the master client. While an object with
 * a PhotonView stays in the trigger, no creature is linked, and the respawn delay has passed, it
 * spawns its configured creature near the zone and links it. Zones register by zoneId in a static
 * dictionary at Start, so a brain carrying that id can be relinked through LinkZone. Activate is
 * empty, so entering the trigger no longer fires the trap; CreatureEngaged fires it instead.
 */
using UnityEngine;
using System.Collections.Generic;

public class CreatureZone : CreatureTrap
{

    #region MyRegion
    [Header("Settings")]
    public int zoneId;
    public LandCreatureBrain liveCreature;
    public CreatureDesign creature;
    public LayerMask playerLayerMask;
    /// <summary>
    /// Zero at first, so a creature can spawn as soon as the zone is occupied.
    /// </summary>
    private float m_nextCreatureSpawnTime = 0f;
    public Vector2 spawnDelayAfterKill = new Vector2(60f, 120f);
    private float m_nextCheckTime = 0f;

    public float zoneRadius = 50f;

    [Header("Gizmos")]
    public Color zoneGizmoColor = new Color(0.0f, 1.0f, 0.0f, 0.4f);

    /// <summary>
    /// Keyed by zoneId; a later zone with the same id replaces the earlier one. LinkZone ignores
    /// ids not present.
    /// </summary>
    private static Dictionary<int, CreatureZone> Zones = new Dictionary<int, CreatureZone>();
  

    public static void LinkZone(LandCreatureBrain brain)
    {
        if (Zones.ContainsKey(brain.zoneId))
        {
            Zones[brain.zoneId].LinkCreature(brain);
        }
    }

    public Vector3 randomPositionInVicinity
    {
        get
        {
            var rnd = UnityEngine.Random.insideUnitCircle;
            // Horizontal points within 80% of zoneRadius: radius 50 gives up to 40 units out, at
            // the zone's own height.
            return transform.position + new Vector3(rnd.x, 0f, rnd.y) * (zoneRadius * 0.8f);
        }
    }

    #endregion

    void Start()
    {
        Zones[zoneId] = this;
    }

    /// <summary>
    /// Empty on purpose relative to the base OnTriggerEnter, which calls it; trap spawns come only
    /// through CreatureEngaged.
    /// </summary>
    public override void Activate(GameObject newPrey)
    {
    }

    void OnTriggerStay(Collider other)
    {
        if (PhotonNetwork.isMasterClient && God.Me.spawnCreatures && UniverseOptionsManager.CanSpawnCreatures)
        {
            TestConditions(other.gameObject);
        }
    }

    private void TestConditions(GameObject newPrey)
    {
        if (liveCreature != null || Time.time < m_nextCreatureSpawnTime)
        {
           return;
        }

        PhotonView pv = newPrey.GetComponent<PhotonView>();

        if (pv == null)
        {
            return;
        }

        // The triggering object's PhotonView owner id is stored on the spawned brain.
        SpawnCreature(pv.ownerId);

    }

    private void SpawnCreature(int ownerId)
    {
        var brain = SpawnEvent.Me.SpawnCreature(creature.type, GetSpawnPosition(), null, creature.level);
        if (brain != null)
        {
            brain.zoneId = zoneId;
            brain.ownerId = ownerId;
            LinkCreature(brain);
        }
    }

    private void LinkCreature(LandCreatureBrain brain)
    {
        liveCreature = brain;
        brain.creatureZone = this;
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.color = zoneGizmoColor;
        Gizmos.DrawSphere(transform.position, zoneRadius);
    }

    void OnDrawGizmos()
    {
        Gizmos.DrawIcon(transform.position, "Icon_" + creature.type + ".psd", true);
    }

    /// <summary>
    /// Returns true only when a check is due, the creature has no prey, it is inside the culling
    /// zone, and no PlayerHealth is found in the trigger sphere. The first player found is given
    /// back through nearbyPlayer. liveCreature must be set.
    /// </summary>
    public bool CheckForDeactivation(out PhotonView nearbyPlayer)
    {
        nearbyPlayer = null;

        if (Time.time < m_nextCheckTime)
            return false;

        // The throttle is set before the checks, so a false result also waits two seconds.
        m_nextCheckTime = Time.time + 2f;

        if (liveCreature.hasPrey || !IsInCullingZone(liveCreature.transform.position)) return false;

        var hits = Physics.OverlapSphere(triggerPosition, triggerRadius, playerLayerMask);

        foreach (var hit in hits)
        {
            var player = hit.GetComponentInParent<PlayerHealth>();
            if (player != null)
            {
                nearbyPlayer = player.photonView;
                return false;
            }
        }

        return true;
    }

    public void OnCreatureDestroyed()
    {
        Debug.Log("Reset Creature Spawn Time");
        // Example: with (60, 120) the next spawn is allowed 60 to 120 seconds from now.
        m_nextCreatureSpawnTime = Time.time + UnityEngine.Random.Range(spawnDelayAfterKill.x, spawnDelayAfterKill.y);
    }

    public  bool IsInCullingZone(Vector3 position)
    {
        // Measured from the transform, not the trigger centre; with trigger radius 20, points
        // under 18 units count.
        return Vector3.Distance(position, transform.position) < (triggerRadius * 0.9f);
    }

    public bool HasLeftVicinity(Vector3 position)
    {
        return Vector3.Distance(position, transform.position) > zoneRadius;
    }

    public void CreatureEngaged(GameObject prey)
    {
        ActivateTrap(prey);
    }

    private Vector3 GetSpawnPosition()
    {
        var position = randomPositionInVicinity;
        RaycastHit hit;
        
        // Casts from 2 units above, 1000 down, and lifts the point 1 unit over the hit; with no
        // hit, the raw point at zone height is kept.
        if(Physics.Raycast(position + Vector3.up * 2f, -Vector3.up, out hit, 1000f, groundMask))
        {
            position = hit.point + Vector3.up * 1f;
        }

        return position;
    }
}
