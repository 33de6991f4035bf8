/*
 * Provides one station building block: door offsets for chaining, hit points, fire effects, system
 * failures and destruction. ConstructSpaceStation uses the local door offsets to line modules up
 * and links each pair with a FixedJoint. The joint lives on the earlier module, and the later
 * module keeps a back pointer to it through JointParentModule. Damage from meteorites or a
 * scheduled system failure ends in Kill, which breaks the joint links on both sides, shows an
 * explosion, pushes nearby rigidbodies and destroys the object.
 */
using UnityEngine;

[System.Serializable]
public class PivotDoor
{
	public Vector3 position;
	public Vector3 direction;
}

[RequireComponent (typeof(Rigidbody))]
public class SpaceStationModule : MonoBehaviour
{
	public bool			isEndModule;
	public bool 		isCockpit;
	public bool			isPivotModule;
	public Vector3		frontDoorPosition;
	public Vector3		backDoorPosition;
	public PivotDoor[]	pivotDoors;

	
    /// <summary>
    /// Write-only link to the module holding the FixedJoint attached to this one; Kill uses it.
    /// </summary>
    SpaceStationModule m_jointParentModule;
	public SpaceStationModule JointParentModule { set { m_jointParentModule = value; } }

    public FXHelper     damagedFXPrefab;
	public GameObject	smallExplosionFXPrefab;
	public GameObject	largeExplosionFXPrefab;
	
	public int			hitPoints = 3;
	private int         m_remainingHP;

	public float         killExplosionRadius = 10f;
	public float         killExplosionForce = 100000f;
	public float         systemFailureExplosionRadius = 6f;
	public float         systemFailureExplosionForce = 10000f;

    private FXHelper    m_damageFXInstance;

    private bool        m_isDead = false;

	void Start()
	{
		m_remainingHP = hitPoints;
	}
		
	public void PositionFrontDoor(Vector3 Position)
	{
		// TransformVector applies rotation and scale. With frontDoorPosition (0,0,2), no rotation,
		// scale 1 and Position (0,0,10), the module lands at (0,0,8).
		transform.position = Position - transform.TransformVector(frontDoorPosition);
	}
	
	public Vector3 GetBackDoorPosition()
	{
		return transform.position + transform.TransformVector(backDoorPosition);
	}
	
	public Vector3 GetPivotDoorPosition(int Idx)
	{
		if (Idx < 0 || Idx >= pivotDoors.Length)
		{
			// An out-of-range index yields the zero vector instead of throwing.
			return Vector3.zero;
		}
		return transform.position + transform.TransformVector(pivotDoors[Idx].position);
	}
	
	public Vector3 GetPivotDoorDirection(int Idx)
	{
		if (Idx < 0 || Idx >= pivotDoors.Length)
		{
			return Vector3.zero;
		}
		// Normalized in local space first, so a non-uniformly scaled module can return a vector
		// that is not unit length.
		return transform.TransformVector(pivotDoors[Idx].direction.normalized);
	}

    public void TakeDamage(Vector3 HitPosition)
    {
        if (m_isDead)
        {
            return;
        }

        // With hitPoints 3: the first hit leaves 2, no effect; the second leaves 1, which is at
        // most 3/2 = 1, so fire starts; the third reaches 0 and kills.
        m_remainingHP--;

        if (m_remainingHP <= 0)
        {
            m_isDead = true;
            Kill();
        }
        else if (m_remainingHP <= hitPoints/2)
       {
           SetOnFire();
       }
    }

    public void ActivateSystemFailure(float TimeUntilTotalSystemFailure)
    {
        SetOnFire();

		if (smallExplosionFXPrefab != null)
		{
			Instantiate(smallExplosionFXPrefab, transform.position, Quaternion.identity);
		}

        PhysicsExplosion(systemFailureExplosionRadius, systemFailureExplosionForce);

        // CancelInvoke in DeactivateSystemFailure cancels this scheduled Kill.
        Invoke("Kill", TimeUntilTotalSystemFailure);
    }

    public void DeactivateSystemFailure()
    {
        DeactivateFire();

        CancelInvoke();
    }

    void SetOnFire()
    {
        // Releasing the old effect first keeps only one tracked fire instance.
        DeactivateFire();

        if (damagedFXPrefab != null)
        {
            m_damageFXInstance = Instantiate(damagedFXPrefab, transform.position, Quaternion.identity) as FXHelper;
            m_damageFXInstance.target = gameObject;
        }
    }

    void DeactivateFire()
    {
        if (m_damageFXInstance != null)
        {
            // A null target makes FXHelper stop emitting and destroy itself three seconds later.
            m_damageFXInstance.target = null;
            m_damageFXInstance = null;
        }
    }

    void Kill()
    {
        // remove fixed joints still connected to this game object
        FixedJoint[] fixedJoints = GetComponents<FixedJoint>();
        // Joints on this object point to the modules attached after it. Clearing their back
        // pointers stops them from reaching into this module once it is gone.
        if (fixedJoints != null && fixedJoints.Length>0)
        {
            foreach (var fixedJoint in fixedJoints)
            {
                SpaceStationModule otherModule = fixedJoint.connectedBody.GetComponent<SpaceStationModule>();
                if (otherModule != null)
                {
                    otherModule.JointParentModule = null;
                }
            }
        }

        // remove fixed joint from the parent object
        if (m_jointParentModule != null)
        {
            fixedJoints = m_jointParentModule.GetComponents<FixedJoint>();
            if (fixedJoints != null && fixedJoints.Length > 0)
            {
                Rigidbody thisRigidBody = GetComponent<Rigidbody>();
                foreach (var fixedJoint in fixedJoints)
                {
                    // Only the parent's joint whose body is this module is removed, so the
                    // parent's other links stay intact.
                    if (fixedJoint.connectedBody == thisRigidBody)
                    {
                        Destroy(fixedJoint);
                        break;
                    }
                }
            }
        }

		// spawn explosion effect:
		if (largeExplosionFXPrefab != null)
		{
			Instantiate(largeExplosionFXPrefab, transform.position, Quaternion.identity);
		}

        // hit rigidbodies in near range:
        PhysicsExplosion(killExplosionRadius, killExplosionForce);

        // destroy object:
        Destroy(gameObject);
    }
	
	void PhysicsExplosion(float ExplosionRadius, float ExplosionForce)
	{
        // Any rigidbody within the radius, including this module's own, receives a push that falls
        // off with distance.
        Collider[] nearbyColliders = Physics.OverlapSphere(transform.position, ExplosionRadius);
        foreach (var nearbyCollider in nearbyColliders)
        {
            Rigidbody nearbyRigidbody = nearbyCollider.GetComponent<Rigidbody>();
            if (nearbyRigidbody!=null)
            {
                nearbyRigidbody.AddExplosionForce(ExplosionForce, transform.position, ExplosionRadius);
            }
        }
	
	}
}
