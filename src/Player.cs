using UnityEngine;

/// <summary>
/// The local player as the rest of the game sees it: its body, its camera and the states it is
/// in. PlayerControl sets it up through Initialize when the local player object starts; the
/// states are written by the scripts that own them (the cameras set Camera and ControlType,
/// PlayerControl the input and vehicle states, PlayerMovement grounding and structures,
/// PlayerHealth death, the triggers caves) and read everywhere else.
/// </summary>
public static class Player
{
	/// <summary>
	/// Root transform of the local player object; null before the first Initialize and once that
	/// object is destroyed.
	/// </summary>
	public static Transform Transform { get; private set; }

	public static GameObject GameObject
	{
		get { return Transform != null ? Transform.gameObject : null; }
	}

	/// <summary>
	/// Owner id of the local player's PhotonView, which vehicles and mounts record as their
	/// driver.
	/// </summary>
	public static int PhotonOwnerId { get; private set; }

	/// <summary>
	/// The camera that is currently drawing the player's view, set by the camera that activates;
	/// once that camera is gone with a removed body, the main camera (the death shot's) draws it.
	/// </summary>
	public static Camera Camera
	{
		get { return m_camera != null ? m_camera : Camera.main; }
		set { m_camera = value; }
	}

	static Camera m_camera;

	public static ControlType ControlType { get; set; }

	/// <summary>
	/// The view the player chose (kept in PlayerPrefs); ControlType may differ from it for a while,
	/// for instance first person inside a pressurized structure.
	/// </summary>
	public static ControlType DesiredControlType { get; set; }

	public static InputState InputState { get; set; }

	public static LocationType LocationType { get; set; }

	public static VehicleState VehicleState { get; set; }

	/// <summary>
	/// The vehicle the player is in; null on foot.
	/// </summary>
	public static Transform Vehicle { get; set; }

	/// <summary>
	/// The structure the player stands in; null outside.
	/// </summary>
	public static GameObject Structure { get; set; }

	/// <summary>
	/// The local space system of the current world.
	/// </summary>
	public static Transform SpaceSystem { get; set; }

	public static bool IsDead { get; set; }

	public static bool IsGrounded { get; set; }

	public static bool IsInCave { get; set; }

	public static bool IsInPressurizedStructure { get; set; }

	/// <summary>
	/// Where the player last stood on the ground; the saved location follows it.
	/// </summary>
	public static Vector3 LastGroundedPosition { get; set; }

	/// <summary>
	/// Whether the player's light is on. It is shared by the flashlight and a vehicle's headlights,
	/// so it carries over between them and across a new player object.
	/// </summary>
	public static bool FlashLightState { get; set; }

	/// <summary>
	/// Makes playerTransform the local player. The states that belong to a body (grounding,
	/// structure, cave, death, input) start afresh; the last grounded position starts at the
	/// spawn point, so the location saved before the first landing is where the player appeared.
	/// The chosen view, the camera, the light and the vehicle are kept: their owners set them.
	/// </summary>
	public static void Initialize(Transform playerTransform, LocationType locationType, int photonOwnerId)
	{
		Transform = playerTransform;
		LocationType = locationType;
		PhotonOwnerId = photonOwnerId;

		LastGroundedPosition = playerTransform.position;
		IsDead = false;
		IsGrounded = false;
		IsInCave = false;
		IsInPressurizedStructure = false;
		Structure = null;
		InputState = InputState.InPlayerControl;
	}
}
