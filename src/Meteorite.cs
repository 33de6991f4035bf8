/*
 * Moves a meteorite with physics and resolves its impact. Each physics step pushes the Rigidbody
 * along direction with a force magnitude rolled once in Start. Every testOvershootRate seconds it
 * checks whether it has flown past the station center and gone far enough to be removed. On
 * hitting anything that is not another meteorite, it sends TakeDamage with the contact point,
 * which SpaceStationModule handles, and then destroys itself.
 */
using UnityEngine;

[RequireComponent (typeof(Rigidbody))]
public class Meteorite : MonoBehaviour
{
	[Header("Movement")]
	[Tooltip("Movement force of the meteorite. On start, the actually speed will be determined as a random value within this range.")]
    public Vector2 force = new Vector2(2500000f, 7500000f);
	[Tooltip("The direction in which the meteorite will fly (is set by MeteorShower if spawned by it, but can be edited if created manually).")]
	public Vector3 direction = Vector3.forward;

	[Header("Auto-Destruct")]
	[Tooltip("Determines whether overshoot test should be performed. Should be left on so that meteorite GameObjects are destroyed after flying far enough passed the space station, but can be deactivated for testing purposes, etc.")]
    public bool shouldTestOvershoot = true;
	[Tooltip("The rate at which to test if the meteorite has already flown passed the space station.")]
	public float testOvershootRate = 1f;
	[Tooltip("Minimum distance from space station that is considered as overshoot, and will then precede to destroy this meteorite GameObject.")]
    public float overshootDistance = 1000f;

    private float           m_force;
	private float           m_nextCheckOvershootTime;
	private Rigidbody       m_rigidbody;

    // Use this for initialization
    void Start()
    {
		m_force = Random.Range(force.x, force.y);
    
		m_rigidbody = GetComponent<Rigidbody>();                
    }

    // Update is called once per frame
    void FixedUpdate()
    {
        // Inside FixedUpdate, Time.deltaTime is the fixed step, so with m_force 5,000,000 and a
        // 0.02 s step each push is 100,000.
        m_rigidbody.AddForce(direction * m_force * Time.deltaTime);

        // look after auto-destroying when passed the station: 
        if (shouldTestOvershoot && Time.time>m_nextCheckOvershootTime)
        {
            // The timer starts at 0, so the first check happens on the first physics step.
            m_nextCheckOvershootTime = Time.time + testOvershootRate;
            Vector3 deltaTargetVector = (ConstructSpaceStation.SpaceStationCenterPivot - transform.position);
            float distanceToTarget = deltaTargetVector.magnitude;
            deltaTargetVector.Normalize();
            // A negative dot means the station center now lies behind the flight direction. The
            // distance test as well keeps a distant, still-approaching meteorite alive.
            if (Vector3.Dot(direction, deltaTargetVector) < 0f && distanceToTarget>overshootDistance)
            {
                Destroy(gameObject);
                return;
            }
        }
    }

    void OnCollisionEnter(Collision CollisionInfo)
    {
        // don't do anything if touching other meteorites
        if (CollisionInfo.gameObject.GetComponent<Meteorite>()==null)
        {
            // DontRequireReceiver lets hits on objects without a TakeDamage method pass silently.
            CollisionInfo.gameObject.SendMessage("TakeDamage", CollisionInfo.contacts[0].point, SendMessageOptions.DontRequireReceiver);

            Kill();
        }
    }

	void Kill()
   	{
        Destroy(gameObject);
    }

}
