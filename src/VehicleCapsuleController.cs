using UnityEngine;

public class VehicleCapsuleController : MonoBehaviour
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
		// The pod that a level starts the player in (God.enterInPod) takes its pilot aboard.
		if(God.Me.enterInPod)
		{
			SendMessage("BoardVehicle");
		}
	}
	
	
	void Update()
	{
		// Moves along the capsule's own up axis every frame regardless of boarding or physics,
		// until it lands.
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
    	if(other.tag == "Terrain" && enabled)
    	{
    		// Once the capsule touches terrain it stops colliding with it, carves a crater at
    		// destructionPoint and lands there. Landed (disabled), it carves no more, whichever of
    		// its triggers touches the terrain.
    		Physics.IgnoreCollision(other, collisionObject, true);
    		other.gameObject.GetComponent<TerrainDeformer>().DestroyTerrain(
    			destructionPoint.position, 
    			terrainDamageRadius, 
    			terrainDamageRadius
    		);
    		GetComponent<SphereCollider>().enabled = false;
    		enabled = false;
    		rb.isKinematic = true;
    	}
    }
}
