/*
 * A land creature brain whose only override reports the enemy type OSTRICH.
 */
using UnityEngine;


public class OstrichBrain : LandCreatureBrain {
    public override EnemyType enemyType {
        get {
            return EnemyType.OSTRICH;
        }
    }
}
