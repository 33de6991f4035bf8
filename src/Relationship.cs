/// <summary>
/// Three relationship values: FRIENDLY is 0, ENEMY is 1 and NEUTRAL is 2.
/// </summary>
public enum Relationship
{
	FRIENDLY,
	ENEMY,
	NEUTRAL
}
