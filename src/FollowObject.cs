/*
 * Moves this object each frame part of the way toward Target plus offset, optionally turning to
 * face it. Start records the original parent and may reparent. While Target is null, Update tries
 * the player or the player camera and otherwise does nothing. With the matching flags, the object
 * destroys itself when its original parent is gone or when _DeathCrawl runs.
 */
using UnityEngine;
using System;

//**********************
// Follow Object Script
//**********************

public class FollowObject : MonoBehaviour
{
    public Transform Target;
    public Vector3 offset;
    public float Smooth = 5f;
    public int TurnSmooth = 10;
    public bool RotateOnlyY;
    public bool RotateWithObject = true;
    public bool detachAtStart;
	public Transform newParent;
	Transform origParent { get; set; }
	public bool followPlayer;
	public bool followPlayerCamera;
	public bool deleteOnPlayerDeath;
	public bool deleteOnOriginalParentDeath;

	public void Start () {
		origParent = transform.parent;
		if (detachAtStart) {
			if(newParent) {
				transform.parent = newParent;
			} else {
				transform.parent = null;
			}
		}
		if (followPlayer) {
			Target = Player.Transform;
		}
		transform.localScale = Vector3.one;
		if(Messenger.use != null)
			Messenger.use.Listen("gameplay", this);
	}

	void _DeathCrawl () {
		print("_DeathCrawl");
		if (deleteOnPlayerDeath) {
			Destroy (gameObject);
		}
	}
	
	public void Update () {
		// This is also true on the first frame if the object had no parent at Start.
		if (deleteOnOriginalParentDeath && origParent == null) {
			Destroy (gameObject);
			return;
		}
		if (Target == null) {
			if (Player.Transform && followPlayer) {
				Target = Player.Transform;
			} else if (Player.Camera && followPlayerCamera) {
				Target = Player.Camera.transform;
			} else {
				return;
			}
		}
		// The Lerp factor is Time.deltaTime * Smooth: at 60 fps and Smooth 5 it is about 0.083, so
		// each frame closes roughly 8% of the remaining gap.
		transform.position = Vector3.Lerp(transform.position, Target.position + offset, Time.deltaTime * Smooth);
		if(RotateWithObject)
		{
			Vector3 restar = Target.position - transform.position;
			if(restar != Vector3.zero)
			{
				restar.Normalize();
				Quaternion NewRot = Quaternion.LookRotation(restar,Vector3.up);
				transform.rotation = Quaternion.Slerp(transform.rotation,NewRot, Time.deltaTime * TurnSmooth);
			}
		}
		// This runs after the look rotation, so it replaces that rotation when both flags are set.
		if(RotateOnlyY)
		{
			Vector3 TargEulers = Target.localEulerAngles;
			Vector3 ox = Vector3.zero;
			ox.y = TargEulers.y;
			ox.x = 90;
			transform.localEulerAngles = ox;
		}
	}
}
