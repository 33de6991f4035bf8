/// <summary>
/// Creature sounds. Sent over the network as an int (CreatureSound.FireEmote(int)).
/// </summary>
public enum CreatureEmote
{
	CALM,
	TENSE,
	ATTACK,
	HURT,
	DIE
}
