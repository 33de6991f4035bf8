/// <summary>
/// How the local player is viewed and steered. The chosen view is kept as an int in PlayerPrefs
/// ("Preference:ControlType", default 1), so FirstPerson must stay 0 and ThirdPerson 1.
/// </summary>
public enum ControlType
{
	FirstPerson,
	ThirdPerson,
	TRADITIONAL_3RD_PERSON,
	VR,
	Dead
}
