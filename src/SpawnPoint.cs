using UnityEngine;
using System;

/// <summary>
/// Spawn point.
/// A component of a spawn prefab that when attached to another component denotes
/// where the object is supposed to spawn in relation to object positions.
/// </summary>
public class SpawnPoint : MonoBehaviour {

    /// <summary>
    /// Data-only component. The fields hold spawn settings, and nothing here checks their ranges.
    /// </summary>
    public string type;
    public Boolean RandomDirection;
    public Single Radius;
    public Single GroundSnapThreshold = 2.5f;
    public bool LockGroundSnapToRadius = true;
}
