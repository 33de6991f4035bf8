/*
 * Land creature brain that reports the GIANTBEETLE enemy type.
 */
using UnityEngine;

public class GiantBeetleBrain : LandCreatureBrain
{
    public override EnemyType enemyType => EnemyType.GIANTBEETLE;
}
