/// <summary>
/// The colour slots of a customisable object. Furniture, structures and vehicles use the first
/// three; avatars also have the glow slot.
/// </summary>
public enum ColorType
{
	Primary,
	Secondary,
	Detail,
	GLOW
}
