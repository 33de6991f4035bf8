/*
 * A trigger volume that, on the master client, rolls a weighted chance to spawn a set of enemies
 * at its child HelperSphere objects, then stays inert for delayTilReactivate seconds.
 * OnTriggerEnter goes through the virtual Activate, so a subclass can replace entry behaviour and
 * still call ActivateTrap itself.
 */
using UnityEngine;

[RequireComponent (typeof(SphereCollider))]
[ExecuteInEditMode]
public class CreatureTrap : MonoBehaviour
{
    #region Vars
    [Header("Trap Properties")]
    public int spawnPoints = 0;

    /// <summary>
    /// Starts at zero, so the first activation is not delayed.
    /// </summary>
    private float m_nextAllowedActivateTime;

    [Header("Trap Event")]
    public TrapSpawnChance[] trapSpawnChances;

    #region Gizmos
    [Header("Tool Features")]
    [Tooltip("Activate this feature in order to lock the spawn points at there current position so that you can move the trigger freely without affecting the spawn point positions.")]
    public bool lockNodePositions = false;
    private Vector3[] lockedPositions;

    #endregion

    public LayerMask groundMask;
    public float delayTilReactivate = 120f;

    public bool positionTriggerToGroundMask = true;
    public bool positionNodesToGroundMask = true;
    public float triggerOffsetFromGround = 1.0f;
    public float nodeOffsetFromGround = 1f;

    [Header("Gizmos")]
    public Color triggerGizmoColor = new Color(0.0f, 1.0f, 0.0f, 0.4f);
    public float nodeGizmoSize = 1f;
    public Color nodeGizmoColor = Color.red;
    public Color branchGizmoColor = Color.yellow;

    protected SphereCollider mainTrigger
    {
        get
        {
            return GetComponent<SphereCollider>();
        }
    }
    protected Vector3 triggerPosition
    {
        get
        {
            return transform.TransformPoint(mainTrigger.center);
        }
    }
    protected float triggerRadius
    {
        get
        {
            return mainTrigger.radius;
        }
    }


    [System.Serializable]
    public class TrapSpawnChance
    {
        public EnemyType[] enemiesToSpawn;
        public float chance;
    }
    #endregion

    public virtual void Activate(GameObject newPrey)
    {
        ActivateTrap(newPrey);
    }

    /// <summary>
    /// Checks run in order and each failure returns early. The cooldown is set only after enemies
    /// are spawned, so a failed roll allows another try on the next entry.
    /// </summary>
    protected void ActivateTrap(GameObject newPrey)
    {
        if (!UniverseOptionsManager.CanSpawnTraps)
            return;

        if (trapSpawnChances == null)
        {
            return;
        }

        if (trapSpawnChances.Length <= 0)
        {
            return;
        }

        if (spawnPoints <= 0)
        {
            return;
        }

        // Example: fired at 50 s with delay 120, it stays shut until 170 s.
        if (Time.time < m_nextAllowedActivateTime)
        {
            return;
        }

        EnemyType[] enemiesToSpawn = GetSpawnEvent();

        // Null when the roll lands beyond the sum of all chances.
        if (enemiesToSpawn == null)
        {
            return;
        }

        SpawnEnemies(enemiesToSpawn, newPrey);

        m_nextAllowedActivateTime = Time.time + delayTilReactivate;
    }

    void OnTriggerEnter(Collider other)
    {
        if (PhotonNetwork.isMasterClient == true)
        {
            Activate(other.gameObject);
        }
    }

    /// <summary>
    /// Picks by running sum: with chances 0.3 and 0.5, a roll of 0.6 picks the second set (0.3 &lt;
    /// 0.6 ≤ 0.8), and 0.9 picks nothing. Chances summing to 1 or more always pick a set.
    /// </summary>
    private EnemyType[] GetSpawnEvent()
    {
        float rnd = UnityEngine.Random.value;
        float chanceSum = 0f;

        foreach (var spawnPackage in trapSpawnChances)
        {
            chanceSum += spawnPackage.chance;
            if (rnd <= chanceSum)
            {
                return spawnPackage.enemiesToSpawn;
            }
        }

        return null;
    }

    private void SpawnEnemies(EnemyType[] enemiesToSpawn, GameObject newPrey)
    {
        //If Less Spawn points than enemies to spawn, Repeat cycle

        HelperSphere[] spawnLocations = GetComponentsInChildren<HelperSphere>();

        //Randomize spawn locations
        Utilities.Helpers.Shuffle(ref spawnLocations);

        //Spawn Each creature based on the spawn locations
        for (int i = 0; i < enemiesToSpawn.Length; i++)
        {
            // Example: five enemies over two shuffled spheres use indices 0, 1, 0, 1, 0.
            SpawnEvent.Me.SpawnCreature(enemiesToSpawn[i], spawnLocations[i % spawnLocations.Length].transform.position, newPrey);
        }

    }
}
