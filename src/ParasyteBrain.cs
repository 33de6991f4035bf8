/*
 * Inherits the land creature brain, overriding only the enemy type to report PARASYTE.
 */
using UnityEngine;


public class ParasyteBrain : LandCreatureBrain {
    public override EnemyType enemyType {
        get {
            return EnemyType.PARASYTE;
        }
    }
}
