/*
 * Land creature brain that reports the HYBRID enemy type.
 */
using UnityEngine;

public class HybridBrain : LandCreatureBrain
{
    public override EnemyType enemyType => EnemyType.HYBRID;
}
