using UnityEngine;

/// <summary>
/// Sent by an explosion: impact is its strength at its position, falling off with distance.
/// </summary>
public class MessageCameraBombShake
{
	public Vector3 position;
	public float impact;

	public MessageCameraBombShake(Vector3 position, float impact)
	{
		this.position = position;
		this.impact = impact;
		Messenger.Post("gameplay", this);
	}
}
