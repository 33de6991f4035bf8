/// <summary>
/// Land creature brain whose enemy type is always reported as snake.
/// </summary>
public class SnakeBrain : LandCreatureBrain
{
    public override EnemyType enemyType { get { return EnemyType.SNAKE; } } 
}
