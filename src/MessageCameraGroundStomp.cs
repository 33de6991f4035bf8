using UnityEngine;

/// <summary>
/// Sent when a giant creature's foot lands, with where and how hard.
/// </summary>
public class MessageCameraGroundStomp
{
	public Vector3 position;
	public float intensity;

	public MessageCameraGroundStomp(Vector3 position, float intensity)
	{
		this.position = position;
		this.intensity = intensity;
		Messenger.Post("gameplay", this);
	}
}
