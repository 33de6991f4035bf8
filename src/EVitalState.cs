/// <summary>
/// Breathing state shown by the vitals meter, in the order its test mode steps through them.
/// </summary>
public enum EVitalState
{
	DEAD,
	RELAXED,
	NORMAL,
	TENSE,
	PANIC
}
