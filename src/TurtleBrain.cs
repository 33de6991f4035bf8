/// <summary>
/// Land creature brain whose enemy type is always reported as turtle.
/// </summary>
public class TurtleBrain : LandCreatureBrain
{
    public override EnemyType enemyType { get { return EnemyType.TURTLE; } } 
        
}
