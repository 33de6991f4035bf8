/*
 * Spawns networked enemy creatures near players, either on demand or on a night schedule. Awake
 * registers the shared instance and hooks the hourly time-of-day event; OnHour calls NightSpawn
 * for night hours, which rolls a chance for each configured design. Spawns from NightSpawn and the
 * Begin methods first call GetPreyAndSpawnPosition, which refuses until SetSpawnOn has been called
 * and an active player exists. SpawnCreature then instantiates the prefab through Photon and sets
 * up its brain, docile flag and level. The Begin methods spawn a count of one type, one at a time,
 * spaced by spawnDelay.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Serializable so the inspector can edit nightCreatures as a list of type and level pairs; level
/// goes to CreatureHealth.SetCreatureLevel.
/// </summary>
[Serializable]
public class CreatureDesign
{
    public EnemyType type;
    public int level = 1;
}

public class SpawnEvent : MonoBehaviour
{
    //Shared orchestrator
    public static SpawnEvent Me;

    /// <summary>
    /// Indexed by the integer value of EnemyType, so entries must follow the enum's order. Only
    /// each prefab's name is used, to build the Photon resource path.
    /// </summary>
    public Transform[] enemyPrefab;
    public LayerMask groundMask;

    public CreatureDesign[] nightCreatures;

    /// <summary>
    /// x and y are the minimum and maximum horizontal distance from the prey. y also sets how high
    /// above the prey the ground ray starts.
    /// </summary>
    public Vector2 spawnRadiusFromPrey = new Vector2(200, 400);

    public void Awake()
    {
        // The last instance to wake becomes Me.
        SpawnEvent.Me = this;
        TOD_Time.OnHour += OnHour;
    }

    void OnDestroy()
    {
        // Unhooking keeps the static event from calling a destroyed instance.
        TOD_Time.OnHour -= OnHour;
    }

    void Update()
    {
        if (God.Cheat)
            DebugInput();
    }

    void DebugInput()
    {
        if (Input.GetKey(KeyCode.RightShift))
        {
            if (Input.GetKeyDown(KeyCode.UpArrow))//CRAB
            {
                // RightShift plus an arrow key spawns one creature debugDistance ahead of the
                // player, with the player as prey; holding Slash makes it docile. Crabs and
                // beetles come at level 2, the others at level 1.
                SpawnCreature(EnemyType.CRAB, Player.Transform.position + Player.Transform.forward * debugDistance, Player.GameObject, 2, Input.GetKey(KeyCode.Slash));
            }
            else if (Input.GetKeyDown(KeyCode.DownArrow)) //HYBRID
            {
                SpawnCreature(EnemyType.HYBRID, Player.Transform.position + Player.Transform.forward * debugDistance, Player.GameObject, 1, Input.GetKey(KeyCode.Slash));
            }
            else if (Input.GetKeyDown(KeyCode.LeftArrow)) //GNAT
            {
                SpawnCreature(EnemyType.GNAT, Player.Transform.position + Player.Transform.forward * debugDistance, Player.GameObject, 1, Input.GetKey(KeyCode.Slash));
            }
            else if (Input.GetKeyDown(KeyCode.RightArrow)) //BEETLE
            {
                SpawnCreature(EnemyType.BEETLE, Player.Transform.position + Player.Transform.forward * debugDistance, Player.GameObject, 2, Input.GetKey(KeyCode.Slash));
            }
        }
    }

    void OnHour()
    {
        print("---SPAWN EVENT - HOUR---");

        //start at '24' because cycle time/count is 24 Hours but 'switch' on digit char rounded value of day
        switch (Mathf.RoundToInt(TOD_Sky.Instance.Cycle.Hour))
        {
            // Only rounded hours 24 and 1 through 7 spawn. 23.6 rounds to 24 and spawns, 7.6
            // rounds to 8 and does not, and 0.2 rounds to 0, which lands here.
            default:
                break;
            case 24:
                NightSpawn();
                break;
            case 1:
                NightSpawn();
                break;
            case 2:
                NightSpawn();
                break;
            case 3:
                NightSpawn();
                break;
            case 4:
                NightSpawn();
                break;
            case 5:
                NightSpawn();
                break;
            case 6:
                NightSpawn();
                break;
            case 7:
                NightSpawn();
                break;
        }
    }

    void NightSpawn()
    {
        // Returns before any roll when the universe options forbid night hunters.
        if (!UniverseOptionsManager.CanSpawnNightHunters)
            return;

        foreach (CreatureDesign cd in nightCreatures)
        {
            // Each design is rolled separately: with chancePerCreature 0.5 and four designs, about
            // two spawn per hour on average. Each success picks its own prey and point, so designs
            // may target different players.
            if (UnityEngine.Random.value < chancePerCreature)
            {
                GameObject prey;
                Vector3 spawnPos;
                if (GetPreyAndSpawnPosition(out prey, out spawnPos))
                {
                    SpawnCreature(cd.type, spawnPos, prey, cd.level);
                }
            }
        }
    }

    bool GetPreyAndSpawnPosition( out GameObject prey, out Vector3 spawnPos )
    {
        // Spawning stays off until SetSpawnOn. The outputs are zeroed so callers get defined
        // values on failure.
        if( !isSpawnOn )
        {
            prey = null;
            spawnPos = Vector3.zero;
            return false;
        }

        prey = GetPlayerTarget();

        if( prey == null )
        {
            spawnPos = Vector3.zero;
            return false;
        }

        spawnPos = GetOptimalSpawnPoint( prey.transform.position );
        return true;
    }

    public LandCreatureBrain SpawnCreature( EnemyType enemyType, Vector3 spawnPos, GameObject newPrey, int creatureLevel = 1, bool spawnDocile = false )
    {
        GameObject creatureGO = null;

        // The master client creates a scene-owned room object that outlives its creator; other
        // clients create objects they own. Both load Creatures/ plus the prefab name from
        // Resources.
        if (PhotonNetwork.isMasterClient)
        {
            creatureGO = (GameObject)PhotonNetwork.InstantiateSceneObject("Creatures/" + enemyPrefab[ (int)enemyType ].name, spawnPos, Quaternion.identity, 0, null );
        }
        else
        {
            creatureGO = (GameObject)PhotonNetwork.Instantiate("Creatures/" + enemyPrefab[ (int)enemyType ].name, spawnPos, Quaternion.identity, 0, null );
        }

        // A failed instantiate is logged and returns null, so callers receive a null brain.
        if (creatureGO == null)
        {
            Debug.LogError("Error Spawning Enemy " + enemyType);
            return null;
        }

        Debug.Log("Spawned New " + enemyType);

        // The prefab is expected to carry LandCreatureBrain and CreatureHealth, which are used
        // directly below.
        LandCreatureBrain brain = creatureGO.GetComponent< LandCreatureBrain >();

        if (newPrey != null)
        {
            Debug.Log("Setting prey target to " + newPrey.name);
            brain.AssignPrey(newPrey);

            //start in the ground when we have prey
            brain.SpawnUnderground(LandCreatureBrain.EBehaviourState.HUNT );

        }
        else
        {
            //else when we don't have prey we start in idle
            brain.SpawnUnderground(LandCreatureBrain.EBehaviourState.IDLE);
        }


        // Docile mode is set after SpawnUnderground, so it is not yet in place while that call
        // runs.
        brain.docileMode = spawnDocile;

        CreatureHealth cHealth = creatureGO.GetComponent<CreatureHealth>();
        cHealth.SetCreatureLevel(creatureLevel);
        return brain;
    }

    public void BeginSpawnBeetles( int amount )
    {
        // An allowed time of 0 lets the first creature spawn at once.
        StartCoroutine( SpawnCreatureBeetle( amount, 0 ) );
    }
    public void BeginSpawnCrabs( int amount )
    {
        StartCoroutine( SpawnCreatureCrab( amount, 0 ) );
    }
    public void BeginSpawnGnats( int amount )
    {
        StartCoroutine( SpawnCreatureGnat( amount, 0 ) );
    }
    public void BeginSpawnHybrids( int amount )
    {
        StartCoroutine( SpawnCreatureHybrid( amount, 0 ) );
    }

    /// <summary>
    /// Spawns one creature, then starts a fresh coroutine for the rest instead of looping. With
    /// amount 3 and spawnDelay 1: spawn at time T, the next coroutine sees T &lt; T+1 and waits 1.1
    /// s. Creatures therefore appear about 1.1 s apart, plus any 1 s retries.
    /// </summary>
    IEnumerator SpawnCreatureBeetle( int amount, float allowedSpawnTime )
    {
        if (amount <= 0)
            yield break;

        if (Time.time < allowedSpawnTime)
        {
            // The extra 0.1 s makes sure Time.time has passed allowedSpawnTime when the wait ends.
            yield return new WaitForSeconds(allowedSpawnTime - Time.time + 0.1f);
        }
        GameObject newPrey = null;
        Vector3 spawnPos = Vector3.zero;

        // Retries once per second with no limit, so the chain waits for SetSpawnOn and an active
        // player. Unity stops it only if this object is disabled or destroyed.
        while( !GetPreyAndSpawnPosition(out newPrey, out spawnPos) )
        {
            yield return new WaitForSeconds( 1.0f );
        }

        SpawnCreature(EnemyType.BEETLE, spawnPos, newPrey);
        StartCoroutine( SpawnCreatureBeetle( amount - 1, Time.time + spawnDelay ) );
    }
    IEnumerator SpawnCreatureCrab( int amount, float allowedSpawnTime )
    {
        if (amount <= 0)
            yield break;

        if (Time.time < allowedSpawnTime)
        {
            yield return new WaitForSeconds(allowedSpawnTime - Time.time + 0.1f);
        }

        GameObject newPrey = null;
        Vector3 spawnPos = Vector3.zero;

        while( !GetPreyAndSpawnPosition(out newPrey, out spawnPos) )
        {
            yield return new WaitForSeconds( 1.0f );
        }

        SpawnCreature(EnemyType.CRAB, spawnPos, newPrey);
        StartCoroutine( SpawnCreatureCrab( amount - 1, Time.time + spawnDelay ) );
    }
    IEnumerator SpawnCreatureGnat( int amount, float allowedSpawnTime )
    {
        if (amount <= 0)
            yield break;

        if (Time.time < allowedSpawnTime)
        {
            yield return new WaitForSeconds(allowedSpawnTime - Time.time + 0.1f);
        }

        GameObject newPrey = null;
        Vector3 spawnPos = Vector3.zero;

        while( !GetPreyAndSpawnPosition(out newPrey, out spawnPos) )
        {
            yield return new WaitForSeconds( 1.0f );
        }

        SpawnCreature(EnemyType.GNAT, spawnPos, newPrey);
        StartCoroutine( SpawnCreatureGnat( amount - 1, Time.time + spawnDelay ) );
    }
    IEnumerator SpawnCreatureHybrid( int amount, float allowedSpawnTime )
    {
        if (amount <= 0)
            yield break;

        if (Time.time < allowedSpawnTime)
        {
            yield return new WaitForSeconds(allowedSpawnTime - Time.time + 0.1f);
        }

        GameObject newPrey = null;
        Vector3 spawnPos = Vector3.zero;

        while( !GetPreyAndSpawnPosition(out newPrey, out spawnPos) )
        {
            yield return new WaitForSeconds( 1.0f );
        }

        SpawnCreature(EnemyType.HYBRID, spawnPos, newPrey);
        StartCoroutine( SpawnCreatureHybrid( amount - 1, Time.time + spawnDelay ) );
    }

    /// <summary>
    /// Example: prey at (10,5,10), heading 90 and radius 300 give Euler(0,90,0)*forward = (1,0,0).
    /// The point is then (310,0,10), and with default radii the ray starts at height 5 + 400 = 405.
    /// </summary>
    Vector3 GetOptimalSpawnPoint(Vector3 preyPos)
    {
        // Turning forward about the up axis by a random angle in 0 to 360 degrees gives a random heading.
        Vector3 direction = Quaternion.Euler(0, UnityEngine.Random.Range(0f, 360f), 0) * Vector3.forward;

        direction = direction * UnityEngine.Random.Range(spawnRadiusFromPrey.x, spawnRadiusFromPrey.y) + preyPos;
        direction.y = 0;

        RaycastHit hit;
        // Casts down from above the prey by the maximum spawn radius, so it finds ground above
        // zero too; otherwise the point stays at height zero.
        if (Physics.Raycast(direction + Vector3.up * (preyPos.y + spawnRadiusFromPrey.y), -Vector3.up, out hit, Mathf.Infinity, groundMask))
            direction = hit.point;


        return direction;
    }

    /// <summary>
    /// Nothing in this class sets it back to false, so once on, spawning stays enabled for this
    /// instance.
    /// </summary>
    bool m_isSpawnOn = false;
    public bool isSpawnOn
    {
        get{return m_isSpawnOn;}
    }
    public void SetSpawnOn()
    {
        m_isSpawnOn = true;
    }

    /// <summary>
    /// Gets a legal prey target for the player's position
    /// </summary>
    /// <returns></returns>
    public GameObject GetPlayerTarget()
    {
        Transform playerPos = World.PlayerParent;
        // GetComponentsInChildren skips inactive objects by default, so only active players under
        // PlayerParent can be chosen.
        PlayerHealth[] selection = playerPos.GetComponentsInChildren<PlayerHealth>();
        if (selection.Length > 0)
        {
            // Random.Range with ints excludes the maximum, so the index stays within 0 to Length-1
            // and each player is equally likely.
            return selection[UnityEngine.Random.Range(0, selection.Length)].gameObject;
        }
        else
        {
            return null;
        }
    }

    //DEBUG VARS
    public float spawnDelay = 1.0f;
    public float debugDistance = 50;
    public float chancePerCreature = 0.5f;
    // enum names count
    public static int NumEnemyTypes
    {
        // Counts enum names, so two names sharing one value count twice; a new array is built on
        // each read.
        get{return System.Enum.GetNames(typeof(EnemyType)).Length;}
    }
}
