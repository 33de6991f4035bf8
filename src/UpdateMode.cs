/// <summary>
/// Which engine callback moves a follower or camera, so it is moved once per frame.
/// </summary>
public enum UpdateMode
{
	Update,
	FixedUpdate,
	LateUpdate
}
