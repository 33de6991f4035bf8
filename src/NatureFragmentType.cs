/// <summary>
/// What a broken nature fragment was made of; FXManager picks the destruction effect by it.
/// </summary>
public enum NatureFragmentType
{
	Mineral,
	CreatureSlimeBall,
	CreatureHusk
}
