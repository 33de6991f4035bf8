/*
 * Turns a trigger zone into a giant worm attack: a qualifying entry starts a coroutine that shakes
 * the ground, waits five seconds, then spawns a worm near where the intruder went. When networked,
 * only the master client decides, and each step runs on every client through an RPC; offline, the
 * same methods are called directly.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Utilities;

public class SummonWorm : MonoBehaviour
{
	[Header("Earthquake Settings")]
	public Vector2 earthquakeMagnitude;
	public float earthquakeDuration;

	[Header("References")]
	public Transform burstExplosion;
	public GiantWorm giantWormPrefab;
	public AudioSource audioSource;
	private PhotonView m_photonView;

	[Header("Trigger Settings")]
	public float delayAfterActivation = 120;
	public float targetRadius = 7.0f;
	public float spawnRadius = 10.0f;
	public float burstInstensity = 100.0f;

	private float nextAllowedActivationTime 
	{ 
		get; 
		set; 
	}

	private PhotonView photonView
	{
		get {
			if (m_photonView == null)
				m_photonView = GetComponent<PhotonView> ();
			return m_photonView;
		}
	}

	void OnTriggerEnter(Collider other)
	{
		// The cooldown field is only written in ActivateWormGroundShake, so it also holds back
		// clients that received the RPC.
		if (Time.time <= nextAllowedActivationTime || Player.IsInCave)
			return;
		if (PhotonNetwork.connected && !PhotonNetwork.isMasterClient)
			return;

		StartCoroutine ("ReleaseTheWorm", other);
	}

	public IEnumerator ReleaseTheWorm(Collider other)
	{
		if (PhotonNetwork.connected)
			photonView.RPC ("ActivateWormGroundShake", PhotonTargets.All, other.transform.position);
		else
			ActivateWormGroundShake (other.transform.position);
		
		// Read before the wait so a collider destroyed during the five seconds still leaves a
		// target position.
		Vector3 lastPosition = other.transform.position;
		yield return new WaitForSeconds (5.0f);
		if (other != null)
			lastPosition = other.transform.position;

		//Spawn Worm at 2nd position
		if (PhotonNetwork.connected)
			photonView.RPC ("ActivateWorm", PhotonTargets.All, lastPosition + Helpers.RandomOnUnitCircle() * targetRadius);
		else
			ActivateWorm (lastPosition + Helpers.RandomOnUnitCircle() * targetRadius);
		
		yield break;
	}

	[PunRPC]
	public void ActivateWormGroundShake(Vector3 targetPosition)
	{
		// Set before the distance check so every client keeps the same cooldown; with the default
		// 120 it blocks triggers for 130 seconds.
		nextAllowedActivationTime = Time.time + 10 + delayAfterActivation;

		// Networked clients whose player is missing or more than 2000 units away skip the sound
		// and camera shake.
		if (PhotonNetwork.connected && (Player.Transform == null || Vector3.Distance (Player.Transform.position, targetPosition) > 2000f))
			return;

		audioSource.Play ();

		print ("ReleaseTheWorm");
		new MessageCameraEarthQuake (earthquakeMagnitude, earthquakeDuration);
	}

	[PunRPC]
	public void ActivateWorm(Vector3 targetPosition)
	{
		if (PhotonNetwork.connected && (Player.Transform == null || Vector3.Distance (Player.Transform.position, targetPosition) > 2000f))
			return;

		GiantWorm worm = Instantiate (giantWormPrefab, transform.position, transform.rotation) as GiantWorm;
		worm.transform.parent = transform;
		// The direction runs flat from the target toward this spawner, and Launch returns the
		// world point used for the burst.
		Vector3 worldPosition = worm.Launch (targetPosition, (transform.position - targetPosition).NoHeight().normalized, spawnRadius);

		RaycastHit hit = new RaycastHit ();
		// Casts down from 100 units above that point, up to 1000 units, on the Ground layer only;
		// no hit means no burst explosion.
		if (Physics.Raycast (worldPosition + Vector3.up * 100, -Vector3.up, out hit, 1000, 1 << LayerMask.NameToLayer ("Ground"))) 
		{
			Instantiate (burstExplosion, hit.point, Quaternion.identity);
		}
	}

	public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
	{
		if (stream.isWriting) {

		} else {

		}
	}
		
	void IntenseShake()
	{
		new MessageCameraBombShake (transform.position, burstInstensity);
	}
}
