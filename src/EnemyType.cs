/// <summary>
/// Creature species. SpawnEvent indexes its enemyPrefab array with this value, so that array
/// follows this order; the four species it spawns come first.
/// </summary>
public enum EnemyType
{
	BEETLE,
	CRAB,
	GNAT,
	HYBRID,
	GIANTBEETLE,
	MINOTAUR,
	OSTRICH,
	PARASYTE,
	SNAKE,
	SPIDER,
	TURTLE
}
