/*
 * A rigidbody projectile that either steers toward a stored target position with forward thrust or
 * faces along its velocity, and on each physics step casts a 20-unit ray ahead to find impacts.
 * Enemy or Player tagged colliders hit by the ray receive a TakeDamage message, and any ray or
 * collision hit calls Kill, which spawns the explosion and removes the projectile. With
 * destroyDelay above zero, hits are ignored and only the timer set in Start ends it.
 */
using UnityEngine;
using System.Collections;

[RequireComponent (typeof (Rigidbody))]
public class Projectile : MonoBehaviour {
	
	public float timeOut = 3f;
	public GameObject explosion;
	public float destroyDelay;
	
	public GameObject[] objectsToDestroy;
	
	public GameObject[] objectsToDestroyTimed;
	public float DestroyTime;
	public bool Missile;
	public float BurstSpread;
	
	public LayerMask layerMask;
	public float Speed;//Missile Speed
	public float minTurnRate;
	public float maxTurnRate;
	private float TurnRate;
	private Vector3 TargetPos;
	
	public ContactPoint contact;
	private Quaternion rotation = Quaternion.identity;
	
	private Transform Target;
	
	public void Start(){
		if(destroyDelay > 0)
			Invoke("Kill", destroyDelay);
		else
			Invoke("Kill", timeOut);
	}
	
	public void FixedUpdate(){
		if(Missile){
			Quaternion desiredRot;
			
			Vector3 relativePos =  TargetPos - transform.position;
			relativePos.Normalize();
			
			desiredRot = Quaternion.LookRotation( relativePos, Vector3.up );
			
			// Distance divided by 100 is the lerp factor, clamped by Mathf.Lerp: at 50 units the
			// turn rate is midway between min and max, at 100 or more it is maxTurnRate.
			float dist = Vector3.Distance(TargetPos, transform.position)/100;
			TurnRate = Mathf.Lerp(minTurnRate, maxTurnRate, dist);
			
			transform.rotation = Quaternion.Slerp( transform.rotation, desiredRot, Time.deltaTime * TurnRate );
			
			GetComponent<Rigidbody>().AddRelativeForce( Vector3.forward * Speed );
		}
		else {
			transform.rotation = Quaternion.LookRotation(GetComponent<Rigidbody>().velocity);
		}
		
		Vector3 dir = transform.forward;
		
		RaycastHit hit = new RaycastHit();
		
		Vector3 vec = transform.position;
		
		if(destroyDelay <= 0 && Physics.Raycast(vec, dir, out hit, 20, layerMask)){
			print(hit.collider.tag);
			if(hit.collider.CompareTag("Enemy") || hit.collider.CompareTag("Player")){
				GameObject target = hit.collider.gameObject;
				System.Collections.ArrayList dmgArray = new System.Collections.ArrayList();
				
				dmgArray.Add(hit.point);
				dmgArray.Add(hit.normal);
				dmgArray.Add("enemy");
				dmgArray.Add("missile");
				
				target.SendMessage("TakeDamage", dmgArray);
			}
			
			Kill();
		
		}
		
		
		Debug.DrawRay(vec, dir * 20 , Color.green);
	}
	
	public void SetTarget(Transform targetObj){
		// Only the position at call time is stored, so the missile steers toward that point rather
		// than following the target.
		TargetPos = targetObj.position;
	}
	
	public void OnCollisionEnter(Collision collision){
		
		contact = collision.contacts[0];
		rotation = Quaternion.FromToRotation(Vector3.up, contact.normal);
		
		if(destroyDelay > 0)
			return;
		
		Kill();
	}
	
	public void Kill(){
		Instantiate(explosion, transform.position, rotation);
		
		Component[] particles = null;
       
        particles = transform.gameObject.GetComponentsInChildren<ParticleEmitter>();
        
        foreach( ParticleEmitter particle in particles ) {
            particle.gameObject.GetComponent<ParticleEmitter>().emit = false;
        }
				
		// Children are detached so they outlive Destroy, letting their stopped emitters finish.
		transform.DetachChildren();
		
		Destroy(gameObject);
		
		if(objectsToDestroy.Length > 0){
			for(int i = 0; i < objectsToDestroy.Length; i++){
				Destroy(objectsToDestroy[i]);
			}
		}
	}
}
