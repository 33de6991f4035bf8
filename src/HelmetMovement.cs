using UnityEngine;

/// <summary>
/// Sways the helmet interior against look input and shifts it with move input, only in first-person
/// control with no menu or chat open.
/// </summary>
public class HelmetMovement : MonoBehaviour {
	public Vector3 positionOffset;
	public Vector3 cameraOffset;
	public float cameraMovementModifier, helmetSmooth = 3, cameraVelAmount = 10;
	public Vector2 helmetMovementAmount;
	
	public void Update ()
	{
		if (Player.ControlType == ControlType.FirstPerson && !PlayerGUI.IsInMenu && !ChatPanel.IsChatActive) {
			UpdateHelmetInterior ();
		}
	}

	/// <summary>
	/// Rotation is reset so disabling doesn't leave the helmet tilted; position is left as is.
	/// </summary>
	public void OnDisable ()
	{
		transform.localRotation = Quaternion.identity;
	}

	public void UpdateHelmetInterior ()
	{
		// Set up vars
		float mouseX = 0;
		float mouseY = 0;
		
		// We move the helmet with the look input if we are controlling a vehicle OR zooming
		if (Player.VehicleState != VehicleState.ON_FOOT || PlayerInput.RewiredPlayer.GetButton ("Zoom") ) {
			mouseX = PlayerInput.RewiredPlayer.GetAxis ("Mouse Look Horizontal");
			mouseX += PlayerInput.RewiredPlayer.GetAxis ("Look Horizontal");
			mouseY = PlayerInput.RewiredPlayer.GetAxis ("Mouse Look Vertical");
			mouseY += PlayerInput.RewiredPlayer.GetAxis ("Look Vertical");
		}

		Quaternion wantedLocalRot = Quaternion.Euler(mouseY * helmetMovementAmount.x, mouseX * helmetMovementAmount.y, 0);
		// This negated rotation replaces the line above, so the helmet turns opposite to the look
		// input.
		wantedLocalRot = Quaternion.Euler(-mouseY * helmetMovementAmount.x, -mouseX * helmetMovementAmount.y, 0);
		transform.localRotation = Quaternion.Lerp(transform.localRotation, wantedLocalRot, Time.deltaTime * helmetSmooth);

		Vector3 wantedPos = new Vector3(PlayerInput.RewiredPlayer.GetAxis("Move Horizontal"), 0, PlayerInput.RewiredPlayer.GetAxis("Move Vertical"));
		wantedPos += cameraOffset;
		// The offset is added before the modifier, so cameraMovementModifier scales both the move
		// input and cameraOffset.
		transform.localPosition = Vector3.Lerp(transform.localPosition, wantedPos * cameraMovementModifier, Time.deltaTime * helmetSmooth);
	}
}
