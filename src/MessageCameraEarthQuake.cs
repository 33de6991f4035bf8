using UnityEngine;

/// <summary>
/// Sent when the ground quakes, with the shake magnitude and how long it lasts in seconds.
/// </summary>
public class MessageCameraEarthQuake
{
	public Vector2 magnitude;
	public float duration;

	public MessageCameraEarthQuake(Vector2 magnitude, float duration)
	{
		this.magnitude = magnitude;
		this.duration = duration;
		Messenger.Post("gameplay", this);
	}
}
