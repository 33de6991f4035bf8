/// <summary>
/// Stored as its int value in the avatar strings, so the order must not change.
/// </summary>
public enum AvatarGender
{
	MALE,
	FEMALE
}
