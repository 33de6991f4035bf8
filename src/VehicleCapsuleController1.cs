/*
 * Moves a capsule along its own up axis every frame, seats the player at the cockpit on boarding,
 * and carves terrain on contact, then turns off its sphere collider.
 */
using UnityEngine;

public class VehicleCapsuleController1 : MonoBehaviour
{
	public Transform playerCockpitTarget;
	public Rigidbody rb;
	public Collider collisionObject;
	public Collider interiorCollider;
	public Transform [ ] door;
	public Transform destructionPoint;
	public bool isBoarded = false;

	public float speed = 100f;
	public float terrainDamageRadius = 10f;


	void Start()
	{
		interiorCollider.enabled = false;
	}
	
	
	void Update()
	{
		// Speed is in units per second along the capsule's own up axis, and the move runs every
		// frame the component is enabled.
		transform.Translate(Vector3.up * Time.deltaTime * speed);
	}


	public void EnterVehicle()
	{
		isBoarded = true;
		Physics.IgnoreCollision(PlayerControl.Me.GetComponent<Collider>(), collisionObject, true);
		Player.Transform.position = playerCockpitTarget.position;
        Player.Transform.rotation = playerCockpitTarget.rotation;
    }

	public void ExitVehicle()
	{
		rb.isKinematic = true;
		isBoarded = false;
	    interiorCollider.enabled = true;
        Physics.IgnoreCollision(PlayerControl.Me.GetComponent<Collider>(), collisionObject, false);
    }


    void OnTriggerEnter (Collider other)
    {
    	if(other.tag == "Terrain")
    	{
    		// On terrain contact the hull stops colliding with that terrain, a hole is carved at
    		// destructionPoint with terrainDamageRadius as both sizes, and the sphere collider is
    		// disabled; each new terrain trigger entry does this again.
    		Physics.IgnoreCollision(other, collisionObject, true);
    		other.gameObject.GetComponent<TerrainDeformer>().DestroyTerrain(
    			destructionPoint.position, 
    			terrainDamageRadius, 
    			terrainDamageRadius
    		);
    		GetComponent<SphereCollider>().enabled = false;
    	}
    }
}
