/// <summary>
/// Land creature brain whose enemy type is always reported as spider.
/// </summary>
public class SpiderBrain : LandCreatureBrain
{
    public override EnemyType enemyType { get { return EnemyType.SPIDER; } } 
}
