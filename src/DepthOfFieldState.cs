/// <summary>
/// Camera depth-of-field setting; the value indexes ThirdPersonCamera.dofState.
/// </summary>
public enum DepthOfFieldState
{
	normal,
	useZoom,
	inMenu
}
