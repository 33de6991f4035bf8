/*
 * Follows Player.Transform, which _PlayerSpawned assigns after listening on the gameplay channel,
 * copying x and z and pinning y to 0.
 */
using UnityEngine;

public class AttachToPlayerPosition : MonoBehaviour {

	public Transform target;

	public void Start () 
	{
		Messenger.use.Listen("gameplay", this);
	}

	public void _PlayerSpawned(MessagePlayerSpawned msg)
	{
		target = Player.Transform;
	}

	public void Update () 
	{
		if(target == null) return;

		//ignore altitude changes
		Vector3 followPosition = target.position;
		followPosition.y = 0;
		transform.position = followPosition;
	}
}
