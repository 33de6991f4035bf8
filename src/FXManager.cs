/*
 * Turns weapon and creature hits into sounds, particle bursts, blood, pockmarks and footsteps, and
 * replicates most of them over Photon. ProjectileCollision and MeleeCollision sort a hit by the
 * hit object's tag, and the public hit methods send a PunRPC whose Send* handler plays the effect
 * on each client. The particle systems are shared instances that get moved to each hit point
 * before they emit. Spawned sounds, pockmarks and footsteps are parented under named child objects
 * of this component. Awake publishes this instance as Me and the surface color as
 * LevelSurfaceColor.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(PhotonView))]
public class FXManager : MonoBehaviour
{
	public static FXManager Me;
	public Material blueprintMaterial;
	
	[Header("Particle Systems")]
	public ParticleSystem dirt;
	public ParticleSystem spark;
	public ParticleSystem pebbles;
	public ParticleSystem bloodCreature;
	/// <summary>
	/// Creature blood hits pick one entry at random and spawn it as a new object.
	/// </summary>
	public Transform[] CreatureBloodPrefab;
	public ParticleSystem bloodHuman;
	public ParticleSystem bloodBig;
	public ParticleSystem spit;
	public ParticleSystem dirtCrab;
	/// <summary>
	/// CreatePockMark spawns from element 0.
	/// </summary>
	public Transform[] PockMark;
	public Transform[] Footstep;
	
	[Header("Sounds")]
	public Transform Sound_DirtHit;
	public Transform Sound_RockHit;
	public Transform Sound_BloodHit;
	public Transform Sound_BloodHitBig;
	public Transform Sound_Spit;
	public Transform Sound_CrabWalk;
	public Transform Sound_MetalHitMelee;
	public Transform Sound_StoneHitMelee;
	public Transform Sound_RockDestroy;
	public AudioSource AudioSource_CrabWalk;
	public AudioClip[] AudioClip_CrabWalk;
	
	/// <summary>
	/// Start color for the pebble and crab dirt particles, and copied to LevelSurfaceColor in
	/// Awake.
	/// </summary>
	public Color surfaceColor;
	public LayerMask layerMask;
	
	[Header("Global Color/UI Settings")]
	public Color validColor = Color.green;
	public Color invalidColor = Color.red;
	
	public float highlightFadeTime = 0.25f;
	public Color blueprintValidColor = Color.green;
	public Color blueprintInvalidColor = Color.red;
	public Color energyColor = Color.magenta;
	
	public float OverBrightAmount = 1.0f;
	
	public static Color LevelSurfaceColor;
	
	/// <summary>
	/// Cached in Awake. Every RPC in this class is sent through it, which is why the component
	/// requires a PhotonView.
	/// </summary>
	private PhotonView photonView;
	
	public void Awake ()
	{
		Me = this;
		
		photonView = GetComponent<PhotonView>();
		
		LevelSurfaceColor = surfaceColor;
		
		pebbles.startColor = surfaceColor;
		// The dirt color comes from its ParticleLighting component here and is read again on each
		// dirt hit.
		dirt.startColor = dirt.GetComponent<ParticleLighting>().GetParticleColor();
	}
	/// <summary>
	/// Projectile and melee hits share one dispatch. The flag only changes which sound plays and
	/// whether a metal hit leaves a pockmark.
	/// </summary>
	public void ProjectileCollision(DamagePacket pkt){
		OnCollisionEvent(true, pkt);
	}
	public void MeleeCollision(DamagePacket pkt){
		OnCollisionEvent(false, pkt);
	}

	private void OnCollisionEvent (bool isProjectile, DamagePacket pkt)
	{
		string hitType = string.Empty;
		int viewID = 0;
		int fragmentID = 0;

		// Enemy and any unlisted tag produce nothing here. Example: a projectile hits a Metal
		// object that has a StructureFragment. hitType becomes "fragment", viewID comes from the
		// nearest parent PhotonView and fragmentID from the fragment. SendMetalHit then pins a
		// pockmark to that fragment on every client.
		switch(pkt.hitGO.tag)
		{
		case "Enemy":
			break;
			
		case "Player":
			BloodHitHuman(isProjectile, pkt.position, pkt.normal);
			break;
				
		case "Droid":
			viewID = pkt.hitGO.GetComponentInParent<PhotonView>().viewID;
			MetalHit(isProjectile, pkt.position, pkt.normal, "droid", viewID);
			break;
				
		case "Dirt":
			DirtHit(isProjectile, pkt.position, pkt.normal);
			break;
				
		case "Metal":
			// A Metal object with neither component keeps hitType empty and viewID 0. It still
			// sparks and plays a sound, but no pockmark case matches it.
			if (pkt.hitGO.GetComponent<StructureFragment>() != null) {
				hitType = "fragment";
				viewID = pkt.hitGO.GetComponentInParent<PhotonView>().viewID;
				fragmentID = pkt.hitGO.GetComponent<StructureFragment>().ID;
			}
			else if (pkt.hitGO.GetComponentInParent<Furniture>() != null) {
				hitType = "furniture";
				viewID = pkt.hitGO.GetComponentInParent<PhotonView>().viewID;
			}
				
			MetalHit(isProjectile, pkt.position, pkt.normal, hitType, viewID, fragmentID);
			break;

		case "Stone":
			// Without a NatureFragment both IDs stay 0. SendStoneHit plays its sound and sparks
			// either way and does not use them.
			if (pkt.hitGO.GetComponent<NatureFragment>() != null) {
				viewID = pkt.hitGO.GetComponentInParent<PhotonView>().viewID;
				fragmentID = pkt.hitGO.GetComponent<NatureFragment>().ID;
			}	
			StoneHit(isProjectile, pkt.position, pkt.normal, viewID, fragmentID);

			break;
		case "Terrain":
			DirtHit(isProjectile, pkt.position, pkt.normal);
			break;

		}
	}
	

	
	/// <summary>
	/// Each hit method packs its arguments into an RPC for PhotonTargets.All, so the sending client
	/// also runs the matching Send* handler.
	/// </summary>
	public void DirtHit(bool isProjectile, Vector3 position, Vector3 normal, int viewID = 0, int fragmentID = 0)
	{
		photonView.RPC("SendDirtHit", PhotonTargets.All, isProjectile, position, normal, viewID, fragmentID);
	}
	
	public void MetalHit(bool isProjectile, Vector3 position, Vector3 normal, string hitType, int viewID = 0, int fragmentID = 0)
	{
		photonView.RPC("SendMetalHit", PhotonTargets.All, isProjectile, position, normal, hitType, viewID, fragmentID);
	}

	public void StoneHit(bool isProjectile, Vector3 position, Vector3 normal, int viewID = 0, int fragmentID = 0)
	{
		photonView.RPC("SendStoneHit", PhotonTargets.All, isProjectile, position, normal, viewID, fragmentID);
	}

	/// <summary>
	/// Runs on this client only, with no RPC. val[0] must be a Vector3 position and val[1] a
	/// NatureFragmentType. Only Mineral spawns a sound; the two creature types do nothing.
	/// </summary>
	public void NatureFragmentDestroy(ArrayList val)
	{
		Vector3 position = (Vector3)val[0];
		NatureFragmentType typ = (NatureFragmentType)val[1];
		Transform soundEffect = null;
		switch (typ)
		{
			case NatureFragmentType.Mineral:
				soundEffect = (Transform)Instantiate(Sound_RockDestroy, position, Quaternion.identity);
				break;
			case NatureFragmentType.CreatureSlimeBall:
				break;
			case NatureFragmentType.CreatureHusk:
				break;
		}
		if (soundEffect != null)
			soundEffect.parent = transform.Find("Sounds");
	}

	public void BloodHitCreature(bool isProjectile, Vector3 position, Vector3 normal)
	{
		photonView.RPC("SendBloodHitCreature", PhotonTargets.All, isProjectile, position, normal);
	}
	
	public void BloodHitHuman(bool isProjectile, Vector3 position, Vector3 normal)
	{
		photonView.RPC("SendBloodHitHuman", PhotonTargets.All, isProjectile, position, normal);
	}

	public void BigBloodHit(ArrayList val)
	{
		Vector3 position = (Vector3)val[0];
		Vector3 normal = (Vector3)val[1];
		// The rotation that turns forward onto the normal is computed once here and sent along, so
		// receivers use it as it is.
		Quaternion rotation = Quaternion.FromToRotation(Vector3.forward, normal);
		photonView.RPC("SendBigBloodHitCreature", PhotonTargets.All, position, normal, rotation);
	}
	
	/// <summary>
	/// Local-only dirt burst with a wider random tilt (0.6) than SendDirtHit (0.2).
	/// Random.Range(30, 40) emits 30 to 39 particles because the integer maximum is exclusive.
	/// </summary>
	public void DirtHitBeetle(ArrayList val)
	{
		Vector3 position = (Vector3)val[0];
		Vector3 normal = (Vector3)val[1];
		Quaternion rotation = Quaternion.FromToRotation(Vector3.forward, normal);

		dirt.transform.position = (Vector3)val[0];
		dirt.transform.rotation = rotation;
		// Aims forward plus a random offset inside a sphere of radius 0.6, tilting the spray away
		// from the exact normal.
		dirt.transform.LookAt(dirt.transform.position + (dirt.transform.forward + (Random.insideUnitSphere * 0.6f)));
		dirt.startColor = dirt.GetComponent<ParticleLighting>().GetParticleColor();
		dirt.Emit(Random.Range(30, 40));
		
		pebbles.transform.position = position;
		pebbles.transform.rotation = rotation;
		pebbles.Emit(Random.Range(4, 7));
		pebbles.startColor = surfaceColor;
	}

	/// <summary>
	/// Follows the same pattern as DirtHitBeetle but uses the dirtCrab system and a narrower 0.2
	/// tilt, and colors both systems with surfaceColor before they emit.
	/// </summary>
	public void DirtHitCrab(ArrayList val)
	{
		Vector3 position = (Vector3)val[0];
		Vector3 normal = (Vector3)val[1];
		Quaternion rotation = Quaternion.FromToRotation(Vector3.forward, normal);

		dirtCrab.transform.position = (Vector3)val[0];
		dirtCrab.transform.rotation = rotation;
		dirtCrab.transform.LookAt(dirtCrab.transform.position + (dirtCrab.transform.forward + (Random.insideUnitSphere * 0.2f)));
		dirtCrab.startColor = surfaceColor;
		pebbles.startColor = surfaceColor;
		dirtCrab.Emit(Random.Range(8, 12));
		
		pebbles.transform.position = position;
		pebbles.transform.rotation = rotation;
		pebbles.Emit(Random.Range(6, 8));
	}

	/// <summary>
	/// Spawns the spit sound unparented and bursts 10 to 14 spit particles along the normal.
	/// </summary>
	public void CrabSpit(ArrayList val)
	{
		Vector3 position = (Vector3)val[0];
		Vector3 normal = (Vector3)val[1];
		Quaternion rotation = Quaternion.FromToRotation(Vector3.forward, normal);
		
		Instantiate(Sound_Spit, position, Quaternion.identity);
		spit.transform.position = (Vector3)val[0];
		spit.transform.rotation = rotation;
		spit.Emit(Random.Range(10, 15));
	}

	/// <summary>
	/// Spawns a decal from PockMark[0]. LookAt faces it into the surface, then it is pulled back
	/// out by 0.02 to 0.1 units, spun to a random roll of 0 to 359 degrees and scaled to 0.2 to 0.4
	/// of its size.
	/// </summary>
	public void CreatePockMark(Vector3 position, Vector3 normal, Quaternion rotation, float offset, int viewID, int fragmentID, string type)
	{
		Transform pockmark = (Transform)Instantiate(PockMark[0], position, rotation);
		
		pockmark.LookAt(position + (normal * -10));
		pockmark.position -= pockmark.forward * Random.Range(0.02f, 0.1f);

		Vector3 alignRotation = pockmark.localEulerAngles;
		alignRotation.z = Random.Range(0, 360);
		pockmark.localEulerAngles = alignRotation;
		
		pockmark.localScale *= Random.Range(0.2f, 0.4f);
		
		// A positive viewID parents the mark to the hit object so it moves with it: a structure
		// fragment, a nature fragment or the PhotonView's own transform. Any other case goes under
		// the PockMarks child.
		if (viewID > 0) {
			switch (type) {
				case "structure":
					pockmark.parent = PhotonView.Find(viewID).gameObject.GetComponent<StructureObject>().structureFragment[fragmentID].transform;
					break;
				case "mineral":
					pockmark.parent = PhotonView.Find(viewID).gameObject.GetComponent<NatureObject>().natureFragment[fragmentID].transform;
					break;
				case "object":
					pockmark.parent = PhotonView.Find(viewID).transform;
					break;
				default:
					pockmark.parent = transform.Find("PockMarks");
					break;
			}	
		}
		else
		{
			pockmark.parent = transform.Find("PockMarks");
		}

		// Random.Range(0, 3) returns 0, 1 or 2, giving a horizontal texture offset of 0, 0.25 or
		// 0.5. The vertical offset comes from the caller, and SendMetalHit passes 0.5.
		float offsetX = (Random.Range(0, 3) * 0.25f);
		
		// Renderer.material gives this pockmark its own material instance, so the offset does not
		// change other pockmarks.
		pockmark.GetComponent<Renderer>().material.SetTextureOffset("_MainTex", new Vector2(offsetX, offset));
	}
	
	
	/// <summary>
	/// Calls SendPlayerFootstep directly rather than through an RPC, so the footprint appears on
	/// this client only.
	/// </summary>
	public void PlayerFootstep(Vector3 position, Vector3 normal, Quaternion rotation, int footID)
	{
		SendPlayerFootstep(position, normal, rotation);
	}

	/// <summary>
	/// Plays the dirt sound and emits 40 to 59 dirt particles and 2 to 4 pebbles. The dirt color is
	/// read again from ParticleLighting on each call.
	/// </summary>
	[PunRPC]
	public void SendDirtHit(bool isProjectile, Vector3 position, Vector3 normal, int viewID, int fragmentID)
	{
		Transform soundEffect = (Transform)Instantiate(Sound_DirtHit, position, Quaternion.identity);
		soundEffect.parent = transform.Find("Sounds");
		
		Quaternion rotation = Quaternion.FromToRotation(Vector3.forward, normal);
		
		dirt.transform.position = position;
		dirt.transform.rotation = rotation;
		dirt.transform.LookAt(dirt.transform.position + (dirt.transform.forward + (Random.insideUnitSphere * 0.2f)));
		dirt.startColor = dirt.GetComponent<ParticleLighting>().GetParticleColor();
		dirt.Emit(Random.Range(40, 60));
		
		pebbles.startColor = surfaceColor;
		pebbles.transform.position = position;
		pebbles.transform.rotation = rotation;
		pebbles.Emit(Random.Range(2, 5));
	}
	
	[PunRPC]
	public void SendMetalHit(bool isProjectile, Vector3 position, Vector3 normal, string hitType, int viewID, int fragmentID)
	{
		// Projectile hits use the rock-hit sound, melee hits the metal melee sound.
		Transform soundEffect = (Transform)Instantiate(isProjectile ? Sound_RockHit : Sound_MetalHitMelee, position, Quaternion.identity);
		soundEffect.parent = transform.Find("Sounds");
		
		Quaternion rotation = Quaternion.FromToRotation(Vector3.forward, normal);
		
		spark.transform.position = position;
		spark.transform.rotation = rotation;
		spark.Emit(Random.Range(5, 15));
		
		// Only projectile hits leave a pockmark. Droid and furniture hits both map to "object",
		// which parents the mark to the PhotonView's transform.
		if (isProjectile)
		{
			switch (hitType) {
				case "fragment":
					CreatePockMark(position, normal, rotation, 0.5f, viewID, fragmentID, "structure");
					break;
				case "furniture":
					CreatePockMark(position, normal, rotation, 0.5f, viewID, fragmentID, "object");
					break;
				case "droid":
					CreatePockMark(position, normal, rotation, 0.5f, viewID, fragmentID, "object");
					break;
			}
		}
	}

	[PunRPC]
	public void SendStoneHit(bool isProjectile, Vector3 position, Vector3 normal, int viewID, int fragmentID)
	{
		// Stone hits only play a sound and emit 5 to 14 sparks; they leave no pockmark.
		Transform soundEffect = (Transform)Instantiate(isProjectile ? Sound_RockHit : Sound_StoneHitMelee, position, Quaternion.identity);
		soundEffect.parent = transform.Find("Sounds");
		
		Quaternion rotation = Quaternion.FromToRotation(Vector3.forward, normal);
		
		spark.transform.position = position;
		spark.transform.rotation = rotation;
		spark.Emit(Random.Range(5, 15));
	}
	
	[PunRPC]
	public void SendBloodHitCreature(bool isProjectile, Vector3 position, Vector3 normal)
	{
		Transform soundEffect = (Transform)Instantiate(Sound_BloodHit, position, Quaternion.identity);
		soundEffect.parent = transform.Find("Sounds");
		
		Quaternion rotation = Quaternion.FromToRotation(Vector3.forward, normal);
		
		// Integer Random.Range excludes the maximum, so the index always falls inside
		// CreatureBloodPrefab.
		Instantiate(CreatureBloodPrefab[Random.Range(0, CreatureBloodPrefab.Length)], position, rotation);
	}

	/// <summary>
	/// Uses the rotation computed in BigBloodHit instead of deriving it from the normal.
	/// </summary>
	[PunRPC]
	public void SendBigBloodHitCreature(Vector3 position, Vector3 normal, Quaternion rotation)
	{
		Transform soundEffect = (Transform)Instantiate(Sound_BloodHit, position, Quaternion.identity);
		soundEffect.parent = transform.Find("Sounds");

		Instantiate(CreatureBloodPrefab[Random.Range(0, CreatureBloodPrefab.Length)], position, rotation);
	}
	
	[PunRPC]
	public void SendBloodHitHuman(bool isProjectile, Vector3 position, Vector3 normal)
	{
		Transform soundEffect = (Transform)Instantiate(Sound_BloodHit, position, Quaternion.identity);
		soundEffect.parent = transform.Find("Sounds");
		
		Quaternion rotation = Quaternion.FromToRotation(Vector3.forward, normal);
		
		bloodHuman.transform.position = position;
		bloodHuman.transform.rotation = rotation;
		// Emits 1 or 2 particles, since the integer maximum is exclusive.
		bloodHuman.Emit(Random.Range(1, 3));
	}
	
	
	[PunRPC]
	public void SendPlayerFootstep(Vector3 position, Vector3 normal, Quaternion rotation)
	{
		// The footprint starts at the given rotation. Multiplying by the up-to-normal rotation
		// then applies that tilt in its local frame, and it is raised 0.02 to 0.04 units along its
		// own up.
		Transform footstep = (Transform)Instantiate(Footstep[0], position, rotation);
		
		Quaternion alignRotation = Quaternion.FromToRotation(Vector3.up, normal);
		
		footstep.rotation *= alignRotation;
		
		footstep.position += footstep.up * Random.Range(0.02f, 0.04f);
		
		footstep.parent = transform.Find("FootSteps");
	}
	
	
	
	public void OnPhotonSerializeView (PhotonStream stream, PhotonMessageInfo info)
	{
	}
}
