/*
 * Inherits the land creature brain unchanged, reporting its enemy type as MINOTAUR.
 */
using UnityEngine;


public class MinotaurBrain : LandCreatureBrain {
    // Public Vars
    public override EnemyType enemyType {
        get {
            return EnemyType.MINOTAUR;
        }
    }
}
