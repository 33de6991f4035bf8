/// <summary>
/// Interface sounds PlayerSoundController plays.
/// </summary>
public enum SoundType
{
	BUTTON,
	PICK_UP
}
