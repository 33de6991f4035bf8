using UnityEngine;

/// <summary>
/// Sent when the local player enters a cave through the entrance at position.
/// </summary>
public class MessageEnterCave
{
	public Vector3 position;

	public MessageEnterCave(Vector3 position)
	{
		this.position = position;
		Messenger.Post("gameplay", this);
	}
}
