/*
 * Runs melee swings and hits for the player's weapon, with a different hit check for each camera
 * mode. In first person, OnFireWeaponStart starts a random attack that poses the weapon, plays a
 * sound and begins a per-frame short raycast from meleeHitNode; timed calls then run a
 * camera-centre ray and finally reset the pose. In third person, animation events set
 * m_isAttacking on and off, and WeaponFixedUpdate runs an overlap-sphere test on every physics
 * step while it is on. Every hit goes through HitObject, which clears m_isAttacking, applies
 * damage or a push, shakes the camera and resets the pose.
 */
using UnityEngine;
using System.Collections;

public class PlayerMelee : PlayerWeapon{
	
	
	public LayerMask meleeMask;
	public Transform meleeHitNode;
	public float firstPersonDetectDistance = 2.0f;
	public float thirdPersonDetectDistance = 15.0f;
	public float overlapSphereRadius = 1.5f;
	public float meleeRaycastDistance = 0.25f;
	public bool showMeleeDebugSphere;
	
	public float cameraShakeTime;
	public Vector3 cameraShakeForceFirst;
	public Vector3 cameraShakeForceThird;
	
	public int meleeDamage = 1;
	public float forceOnImpact = 50.0f;
	
	public uint proficiencyXPOnHit = 10;

	public float swingRate = 1.0f;
	/// <summary>
	/// A swing is allowed only once Time.time is past this value; with swingRate 1.0, a swing at
	/// time 3.0 blocks new swings until just after 4.0.
	/// </summary>
	protected float m_nextAllowedSwingTime = 0.0f;
	
	// First Person Attributes on Animation
	public Vector3 impactPositionSpringRecoil = new Vector3(0.01f, 0.03f, -0.05f);
	public Vector3 impactPositionSpring2Recoil = Vector3.zero;
	public Vector3 impactRotationSpringRecoil = Vector3.zero;
	public Vector3 impactRotationSpring2Recoil = new Vector3(0.0f, 0.0f, 10.0f);
	
	[System.Serializable]
	public class MeleeAttack{
		public string state;
		public Vector3 startPosition;
		public Vector3 startRotation;
		public int swingSoftForceFrames;
		public Vector3 swingPositionSoftForce;
		public Vector3 swingRotationSoftForce;
		public AudioClip audioClip;
		public float swingDuration = 0.5f;
		public float impactTime = 0.11f;
	}
	public MeleeAttack[] meleeAttack;
	
	/// <summary>
	/// Range of the camera-centre ray in DetectMeleeImpact, chosen by the current control type.
	/// </summary>
	private float detectDistance{
		get{
			return Player.ControlType == ControlType.FirstPerson ? firstPersonDetectDistance : thirdPersonDetectDistance;
		}
	}
	
	/// <summary>
	/// Shared gate for every hit path: it ends the MeleeRaycast loop, makes DetectMeleeImpact
	/// return early and turns off the third-person sphere test.
	/// </summary>
	private bool m_isAttacking = false;
	
	protected override void WeaponFixedUpdate (){
		// Third-person hits are checked each physics step while the animation-driven attack window
		// is open.
		if(Player.ControlType == ControlType.ThirdPerson){
			if(m_isAttacking){
				ProcessImpact();
			}
		}
	}
	
	public override void OnFireWeaponStart(){
		StartMelee();
	}
	
	public override void OnFireWeaponHold(){}
	
	public override void OnReloadWeapon(){}

	/// <summary>
	/// Clears any attack left open when the weapon was last put away, so no hit check carries over.
	/// </summary>
	protected override void OnActivateWeapon(){
		m_isAttacking = false;
	}
	
	protected override void OnUpdateRedicle(){}
	
	private void StartMelee(){
		// Third-person swings are driven by animation events instead.
		if(Player.ControlType == ControlType.ThirdPerson){
			return;
		}
		if(Time.time > m_nextAllowedSwingTime){
			m_nextAllowedSwingTime = Time.time + swingRate;
			m_isAttacking = true;
			
			// Stops a loop left from an earlier swing so that only one raycast loop runs at a
			// time.
			StopCoroutine("MeleeRaycast");
			// The integer Random.Range excludes its upper bound, so the index falls in
			// 0..Length-1; an empty meleeAttack array would throw here.
			int randomMelee = Random.Range(0, meleeAttack.Length);
			print ("MELEE ATTACK: " + meleeAttack[randomMelee].state);
			positionOffset = meleeAttack[randomMelee].startPosition;
			rotationOffset = meleeAttack[randomMelee].startRotation;
		
			// Snaps the weapon to the attack's start pose before the soft force animates the swing
			// from there.
			SnapSprings();
			SnapPivot();
			Refresh();
			AddSoftForce(meleeAttack[randomMelee].swingPositionSoftForce, meleeAttack[randomMelee].swingRotationSoftForce, meleeAttack[randomMelee].swingSoftForceFrames);
			
			audioSource.PlayOneShot(meleeAttack[randomMelee].audioClip);
			StartCoroutine("MeleeRaycast");
			// With the default timings, the camera ray fires at 0.11 s and the pose resets at 0.5
			// s, unless a hit has already cleared m_isAttacking.
			Invoke("DetectMeleeImpact", meleeAttack[randomMelee].impactTime);
			Invoke("MeleeComplete", meleeAttack[randomMelee].swingDuration);
		}
	}
	
	//
	// Called by ThirdPersonAnimationEvents, used to frame sync the 
	// spherecast at impact bone.
	//
	public void ThirdPersonBeginProcessImpact(){
		// The sound is picked at random, with no link to the animation that is playing.
		int randomMelee = Random.Range(0, meleeAttack.Length);
		audioSource.PlayOneShot(meleeAttack[randomMelee].audioClip);
		m_isAttacking = true;
	}
	
	
	public void ThirdPersonEndProcessImpact(){
		m_isAttacking = false;
	}
		
	//
	// Called per frame on ThirdPersonMode
	//
	private void ProcessImpact(){
		// Pushes the sphere centre outward along the line from a point 1.5 units above the player
		// through the hit node; with the node at (0,1.5,1), the player at the origin and a radius
		// of 1.5, the centre is (0,1.5,2.5).
		Vector3 hitSphere = meleeHitNode.position + (meleeHitNode.position - (Player.Transform.position + Player.Transform.up * 1.5f)).normalized * overlapSphereRadius;
		GameObject proximitySphere = null;
		if(showMeleeDebugSphere){
			proximitySphere = Instantiate(Resources.Load("Debug/Sphere"), hitSphere, Quaternion.identity) as GameObject;
			Destroy(proximitySphere, 0.5f);
			proximitySphere.transform.localScale = Vector3.one * overlapSphereRadius * 2;
			proximitySphere.GetComponent<Renderer>().material.SetColor("_WireColor",new Color(0.5f, 0.5f, 0.5f, 0.25f));
			proximitySphere.GetComponent<Renderer>().material.SetColor("_Color", new Color(0.5f, 0.5f, 0.5f, .2f));
		}

		Collider[] hitSpheres = Physics.OverlapSphere(hitSphere, overlapSphereRadius, meleeMask);
		
		if(hitSpheres.Length > 0){
			
			//
			// debug sphere becomes more solid
			//
			if(proximitySphere != null){
				proximitySphere.GetComponent<Renderer>().material.SetColor("_WireColor", new Color(0,1,0,1));
				proximitySphere.GetComponent<Renderer>().material.SetColor("_Color", new Color(0,1,0,0.40f));
			}
			
			// 
			// should always be that its just a single collider
			// but make sure we damage anything to be expected
			// 
			foreach(Collider hit in hitSpheres){
				// Each overlapping collider is hit, even though the first call has already cleared
				// m_isAttacking.
				HitObject(hit.gameObject, meleeHitNode.position, -meleeHitNode.forward, meleeHitNode.forward, meleeDamage);
			}
		}
	}
	
	
	IEnumerator MeleeRaycast(){
		while(m_isAttacking){
			RaycastHit hit;
			// Casts a short ray from the hit node once per frame and stops after the first hit.
			if(Physics.Raycast(meleeHitNode.position, meleeHitNode.forward, out hit, meleeRaycastDistance, meleeMask)){
				print ("Melee Hit: " + hit.collider.name + " " + meleeDamage);
				HitObject(hit.collider.gameObject, hit.point, hit.normal, meleeHitNode.forward, meleeDamage);
				break;
			}
			yield return null;
		}
	}
	
	
	private void DetectMeleeImpact(){
		if(!m_isAttacking){
			return;
		}
		RaycastHit meleeHit = new RaycastHit();
		
		Ray fireRay = Camera.main.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0));
		if(Physics.Raycast(fireRay, out meleeHit, detectDistance, meleeMask)){
			// The hit is placed just in front of the hit node rather than at the ray's hit point.
			HitObject(meleeHit.collider.gameObject, meleeHitNode.position + meleeHitNode.forward * 0.25f, meleeHit.normal, meleeHitNode.forward, meleeDamage);
		}
	}
	
	
	public void HitObject(GameObject hitObj, Vector3 hitPosition, Vector3 hitNormal, Vector3 heading, int damage){
		m_isAttacking = false;
		
		
		DamagePacket dp = new DamagePacket(false, hitObj, playerOwner, damage, hitPosition, hitNormal, Player.Transform.forward, UserStats.AvatarID, UserStats.ColonyID);
		FXManager.Me.SendMessage("MeleeCollision", dp, SendMessageOptions.DontRequireReceiver);
		IDamageable idVict = hitObj.GetComponent<IDamageable>();
		if(idVict != null){
			
			// Experience and durability are applied only when the target accepts the damage.
			if(idVict.TakeDamage(dp)){
				// it was accepted
				PlayerGUI.SpawnDamageUI(dp);
				
				// add proficiency
				PlayerLevel.Me.AddProficiency(ProficiencyType.MELEE, proficiencyXPOnHit);
				// consume melee durability
				PlayerInventory.Me.ConsumeDurability();
			}
		}else{
			//
			// apply physics force
			//
			Rigidbody hitRB = hitObj.GetComponent<Rigidbody>();
			if(hitRB != null){
				if(!hitRB.isKinematic){
					// Objects that can't take damage but have a non-kinematic Rigidbody get an
					// impulse of heading times forceOnImpact at the hit point.
					hitRB.AddForceAtPosition (heading * forceOnImpact, hitPosition, ForceMode.Impulse);
				}
			}
		}
		
		switch(Player.ControlType){
			
		case ControlType.FirstPerson:
			FirstPersonCamera.Me.AddForce2(cameraShakeForceFirst);
			break;
		case ControlType.ThirdPerson:
			// send screen shake
			ThirdPersonCamera.Me.ActivateCameraShake(cameraShakeTime, cameraShakeForceThird);
			break;
		}
		
		// Resets the pose at once; the MeleeComplete call scheduled earlier runs again later with
		// the same result.
		MeleeComplete();
	}
	
	private void MeleeComplete(){
		m_isAttacking = false;
		positionOffset = defaultPosition;
		rotationOffset = defaultRotation;
		Refresh();
	}
}
