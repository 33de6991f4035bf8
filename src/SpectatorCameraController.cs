/*
 * Spectator camera shown after the player dies. Activate sets the respawn deadline and aims the
 * camera at the dead player. Each Update, it picks a fallback target if the current one is gone,
 * refreshes the respawn countdown text, then handles orbit, height, zoom, target cycling and
 * respawn input. The camera trails the target with eased yaw and height, using the same stepping
 * as a follow camera. updateMode picks the callback that moves it.
 */
using System;
using UnityEngine;

public class SpectatorCameraController : MonoBehaviour
{

	private float 				respawnTime 	{ get; set; }
	private int					remainingSeconds { get; set; }

	private bool				isRespawnReady 
	{
		// Ready only once the countdown reaches zero and the base still exists. A destroyed base
		// blocks respawn indefinitely.
		get { return remainingSeconds <= 0 && World.ColonyDefenseBase != null; }
	}
	
	
	public Transform 			target;
	public UpdateMode			updateMode 		= UpdateMode.LateUpdate;
	public float 				distance 		= 10.0f;
	public float				distanceMin		= 3.0f;
	public float 				distanceMax 	= 10.0f;
	public float				zoomSpeed 		= 0.2f;
	public float 				height 			= 5.0f;
	public float				minHeight		= 2.0f;
	public float				maxHeight		= 5.0f;
	public float 				heightDamping 	= 2.0f;
	public float 				rotationDamping = 3.0f;

	public Transform			deadPlayer {get;set;}
	public enum SpectateTarget
	{	SELF,
		BASE,
		NEXT_MATE,
		PREV_MATE};
	public SpectateTarget spectateTarget;
	
	
	
	// Private memeber data
	private float				m_desiredAngle;
	
	
	public void Activate (Transform player, float time)
	{

		deadPlayer 	= player;
		// Stores an absolute deadline: a time of 5 at Time.time 12 gives 17.
		respawnTime = Time.time + time;
		target 		= deadPlayer;
		spectateTarget = SpectateTarget.SELF;

	}
	
	/// <summary>
	/// Tries the dead player, then the base, then the next mate, then the previous mate. If all are
	/// null, target stays null and the camera does not move.
	/// </summary>
	private void PickBestTarget()
	{
		//prioirity is respawn target then base then first team mate
		if (deadPlayer != null)
		{
			target = deadPlayer;
			spectateTarget = SpectateTarget.SELF;
		}
		else if (World.ColonyDefenseBase != null)
		{
			target = World.ColonyDefenseBase;
			spectateTarget = SpectateTarget.BASE;
		}
		else if (World.NextTeamMate != null)
		{
			target = World.NextTeamMate;
			spectateTarget = SpectateTarget.NEXT_MATE;
		}
		else if (World.PrevTeamMate != null)
		{
			target = World.PrevTeamMate;
			spectateTarget = SpectateTarget.PREV_MATE;
		}
	}

	private void GetNextTarget()
	{
		// walk the targets in order, stopping once we are back where we started
		SpectateTarget start = spectateTarget;
		SpectateTarget candidate = spectateTarget;
		do
		{
			// Wraps through the four values in declaration order: SELF, BASE, NEXT_MATE,
			// PREV_MATE, then SELF again. After four steps the candidate equals start, so the
			// starting target is checked last. If every transform is null, nothing changes.
			candidate = (SpectateTarget)(((int)candidate + 1) % 4);
			Transform candidateTransform = GetTargetTransform(candidate);
			if (candidateTransform != null)
			{
				spectateTarget = candidate;
				target = candidateTransform;
				return;
			}
		}
		while (candidate != start);
	}

	private Transform GetTargetTransform(SpectateTarget which)
	{
		switch(which)
		{
		case SpectateTarget.SELF:
			return deadPlayer;
		case SpectateTarget.BASE:
			return World.ColonyDefenseBase;
		case SpectateTarget.NEXT_MATE:
			return World.NextTeamMate;
		case SpectateTarget.PREV_MATE:
			return World.PrevTeamMate;
		}
		return null;
	}
	
	void Update()
	{
		if (target == null)
			PickBestTarget();

		// Runs before input, so isRespawnReady sees this frame's countdown.
		UpdateTimer();
		UpdateInput();

		if(updateMode == UpdateMode.Update)
		{
			UpdateCamera();
		}
	}
	
	void FixedUpdate()
	{
		if(updateMode == UpdateMode.FixedUpdate)
		{
			UpdateCamera();
		}
	}
	
	void LateUpdate()
	{
		if(updateMode == UpdateMode.LateUpdate)
		{
			UpdateCamera();
		}
	}

	void UpdateInput()
	{
		Vector2 mouseLook = PlayerInput.InputRawLook();
		
		m_desiredAngle += mouseLook.x;
		// Height stays within minHeight and maxHeight: 4.8 plus a 0.5 mouse step clamps to 5.
		height = Mathf.Clamp (height + mouseLook.y, minHeight, maxHeight);

		if (PlayerInput.RewiredPlayer.GetButton("SwapDown"))
		{
			// negative, and mainly used as a zoom for spectate
			distance = Mathf.Clamp(distance+zoomSpeed * Time.deltaTime, distanceMin, distanceMax);
		}
		else if (PlayerInput.RewiredPlayer.GetButton("SwapUp"))
		{
			//positive and mainly used as a zoom in spectate
			distance = Mathf.Clamp( distance-zoomSpeed * Time.deltaTime, distanceMin, distanceMax);	
		}

		if(PlayerInput.RewiredPlayer.GetButtonDown("Activate"))
		{
			GetNextTarget();
		}

		if(PlayerInput.RewiredPlayer.GetButtonDown("Jump") && isRespawnReady)
		{
			Narator.Me.Announce(string.Empty);
			Narator.Me.RespawnPlayer();
			// Disabling stops Update and LateUpdate, so the countdown text is no longer rewritten
			// and the camera stops following.
			this.enabled = false;
		}
	}

	void UpdateTimer()
	{
		// Rounds up so the display never shows 0 early. 2.3 seconds left shows 3, and a past
		// deadline clamps to 0.
		remainingSeconds = Mathf.Max( Mathf.CeilToInt(respawnTime-Time.time), 0);
		string text = "Spectate Target [F]\n";
		if (World.ColonyDefenseBase == null)
			text += "<color=red>Base Destroyed</color>";
		else if (remainingSeconds > 0)
			text += "Respawn in " + remainingSeconds;
		else
			text += "Respawn [Jump]";
		Narator.Me.Announce(text);
	}

	void UpdateCamera()
	{
		if(target == null) return;
		
		// Accumulated mouse yaw is added to the target's heading, so the orbit turns with the
		// target.
		float wantedRotationAngle	= target.eulerAngles.y + m_desiredAngle;
		float wantedHeight 			= target.position.y + height;
		
		float currentRotationAngle 	= transform.eulerAngles.y;
		float currentHeight 		= transform.position.y;
		
		// Damp the rotation around the y-axis
		currentRotationAngle 		= Mathf.LerpAngle(currentRotationAngle, wantedRotationAngle, rotationDamping * Time.deltaTime);
		
		// Damp the height
		currentHeight = Mathf.Lerp (currentHeight, wantedHeight, heightDamping * Time.deltaTime);
		
		// Convert the angle into a rotation
		var currentRotation = Quaternion.Euler (0, currentRotationAngle, 0);
		
		// Set the position of the camera on the x-z plane to:
		// distance meters behind the target
		transform.position = target.position;
		// The horizontal offset is exact each update; only the yaw that shapes it is eased, by
		// rotationDamping times deltaTime, about 0.048 at 3 and 60 frames per second.
		transform.position -= currentRotation * Vector3.forward * distance;
		
		// Set the height of the camera
		Vector3 tp = transform.position;
		// The damped height replaces the target's y, which the step above copied.
		tp.y = currentHeight;
		transform.position =  tp;
		
		// Always look at the target
		transform.LookAt (target);
	}
	
}
