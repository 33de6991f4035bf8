/*
 * Computes creature steering toward or away from targets at the creature's own height and writes
 * it into an AIBrain's state. The Result methods turn a target into a SteeringResult, a unit
 * direction plus a distance. They bend that direction by a separation force that FixedUpdate
 * recomputes from the characters in the nearby list. The brain-facing methods such as Seek,
 * Pursue, Flee, Evade and Arrive pick a move mode and store the result, plus a look position in
 * strafe mode. Other code keeps the nearby list current through the add and remove methods.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Direction is normally unit length and distance is the length of the original vector. The default
/// value, zero for both, is what Stop uses.
/// </summary>
public struct SteeringResult
{
    public Vector3  direction;
    public float    distance;

    public SteeringResult( Vector3 toVector )
    {
        // A zero vector gives zero distance and a zero direction, since Unity's normalized returns
        // zero for very small vectors.
        distance = toVector.magnitude;
        direction = toVector.normalized;
    }
    public SteeringResult( Vector3 direction, float distance )
    {
        this.direction = direction;
        this.distance = distance;
    }
}


public class SteeringBehaviours : MonoBehaviour 
{
	/// <summary>
	/// May hold duplicates and destroyed entries; CalculateSeparationForce drops destroyed ones as
	/// it meets them.
	/// </summary>
	List<Transform>	m_nearbyCharacters = new List<Transform>();

	[Header( "Separation" )]
	public bool showSeparationDebug;
	public float minSeperationDist = 5.0f;
	public float separationMaxForceAmount = 2.0f;
	/// <summary>
	/// Recomputed every FixedUpdate and read by the Result methods, so a steer uses the force from
	/// the last physics step.
	/// </summary>
	Vector3 m_separationForce = Vector3.zero;
	
	[Header( "Pursue/Evade" )]
	public float lookAheadMultiplier = 2.0f;
	
	[Header ( "Flocking" )]
	public string flockingTag = "Enemy";

    /// <summary>
    /// This ignores move modes
    /// </summary>
    /// <param name="targetPos"></param>
    /// <returns></returns>
    public SteeringResult SeekResult(Vector3 targetPos)
	{
		// The target is moved to this object's height, so direction and distance are horizontal.
		// Separation then bends the unit direction and the sum is renormalized: (1,0,0) plus
		// (0,0,1) becomes about (0.71,0,0.71). Distance stays the target distance.
		SteeringResult toTarget = new SteeringResult( ProjectOnXZ(targetPos) - transform.position);

        if (m_separationForce != Vector3.zero)
        {
            toTarget.direction = (toTarget.direction + m_separationForce).normalized;
        }

		return toTarget;
	}

	public SteeringResult FleeResult(Vector3 targetPos)
	{
		SteeringResult result = new SteeringResult(transform.position - ProjectOnXZ(targetPos));

        if( m_separationForce != Vector3.zero )
        {
		    result.direction = ( result.direction + m_separationForce ).normalized;
        }

		return result;
	}

	public SteeringResult ArriveResult(Vector3 targetPos, float arriveDistance)
	{
		SteeringResult result = new SteeringResult( ProjectOnXZ(targetPos) - transform.position );

		// Direction length shrinks linearly inside arriveDistance: 2 units away with
		// arriveDistance 10 gives length 0.2. When separation is non-zero, the sum is renormalized
		// to length 1.
		result.direction *= Mathf.Clamp01( result.distance / arriveDistance );

        if (m_separationForce != Vector3.zero)
        {
            result.direction = (result.direction + m_separationForce).normalized;
        }

		return result;
	}

	public SteeringResult PursueResult(GameObject targetGO)
	{
		Rigidbody target = targetGO.GetComponent<Rigidbody>();

		// Below 1 unit per second, or with no Rigidbody, prediction is skipped and the current
		// position is sought.
		if( target == null || target.velocity.magnitude < 1 )
		{
			return SeekResult( targetGO.transform.position );
		}
		
		Vector3 toTarget = target.transform.position - transform.position;
		
		// Look-ahead grows with distance and shrinks with target speed. 20 units away, speed 5 and
		// multiplier 2 give 8 s, so the seek point is 40 units ahead along the target's velocity.
		float lookAheadTime = toTarget.magnitude / target.velocity.magnitude * lookAheadMultiplier;
		
		return SeekResult( target.transform.position + target.velocity * lookAheadTime );
	}

	public SteeringResult PursueResult(GameObject targetGO, Vector3 offset)
	{
		Rigidbody target = targetGO.GetComponent<Rigidbody>();

		if( target == null || target.velocity.magnitude < 1 )
		{
			return SeekResult( targetGO.transform.position + offset);
		}
		
		Vector3 toTarget = target.transform.position + offset - transform.position;
		
		float lookAheadTime = toTarget.magnitude / target.velocity.magnitude * lookAheadMultiplier;
		
		// The offset affects both the look-ahead time and the predicted point.
		return SeekResult( target.transform.position + offset + target.velocity * lookAheadTime );
	}

	public SteeringResult EvadeResult(GameObject targetGO)
	{
		Rigidbody target = targetGO.GetComponent<Rigidbody>();

		if( target == null || target.velocity.magnitude < 1 )
		{
			return FleeResult( targetGO.transform.position );
		}
		
		// Mirrors PursueResult, but flees the predicted point instead of seeking it.
		Vector3 toTarget = transform.position - target.transform.position;
		
		float lookAheadTime = toTarget.magnitude / target.velocity.magnitude * lookAheadMultiplier;
		
		return FleeResult( target.transform.position + target.velocity * lookAheadTime );
	}

	public void Seek(AIBrain brain, Vector3 position, Vector3 lookPos)
	{
        if (!brain.canStrafe)
        {
            // Creatures that cannot strafe fall back to directional movement without running.
            Seek(brain, position, false);
            return;
        }

        brain.baseMovement.moveMode = AIMovementBase.MoveMode.Strafe;

        brain.state.steer = SeekResult(position);
        // In strafe mode the direction still heads to the target, but distance is replaced by the
        // distance to the look position.
        brain.state.steer.distance = Vector3.Distance(lookPos, transform.position);

        brain.state.lookPos = lookPos;
	}
	public void Seek(AIBrain brain, Vector3 position, bool run = false)
	{
		brain.baseMovement.moveMode = AIMovementBase.MoveMode.Directional; 
		brain.state.steer = SeekResult (position);
		// Running doubles the direction's length to 2 without changing its heading.
		if(run) brain.state.steer.direction *= 2.0f;
	}

	public void Pursue(AIBrain brain, GameObject pursueTarget, Vector3 lookPos)
	{
        if (!brain.canStrafe)
        {
            Pursue(brain, pursueTarget, false);
            return;
        }

		brain.baseMovement.moveMode = AIMovementBase.MoveMode.Strafe;

        brain.state.steer = PursueResult(pursueTarget);
        brain.state.steer.distance = Vector3.Distance(lookPos, transform.position);

        brain.state.lookPos = lookPos;
	}
	public void Pursue(AIBrain brain, GameObject pursueTarget, bool run)
	{
		brain.baseMovement.moveMode = AIMovementBase.MoveMode.Directional; 
		brain.state.steer = PursueResult (pursueTarget);
		if(run) brain.state.steer.direction *= 2.0f;
	}
	public void Pursue(AIBrain brain, GameObject pursueTarget, bool run, Vector3 offset)
	{
		brain.baseMovement.moveMode = AIMovementBase.MoveMode.Directional; 
		brain.state.steer = PursueResult (pursueTarget, offset);
		if(run) brain.state.steer.direction *= 2.0f;
	}
	public void Pursue(AIBrain brain, GameObject pursueTarget, Vector3 lookPos, Vector3 offset)
	{
        if (!brain.canStrafe)
        {
            Pursue(brain, pursueTarget, false, offset);
            return;
        }

		brain.baseMovement.moveMode = AIMovementBase.MoveMode.Strafe;

        brain.state.steer = PursueResult(pursueTarget, offset);
        brain.state.steer.distance = Vector3.Distance(lookPos, transform.position);

        brain.state.lookPos = lookPos;
	}

	public void Flee(AIBrain brain, Vector3 position, Vector3 lookPos)
	{
        if (!brain.canStrafe)
        {
            Flee(brain, position, false);
            return;
        }

		brain.baseMovement.moveMode = AIMovementBase.MoveMode.Strafe;

        brain.state.steer = FleeResult(position);
        brain.state.steer.distance = Vector3.Distance(lookPos, transform.position);

        brain.state.lookPos = lookPos;
	}
	public void Flee(AIBrain brain, Vector3 position, bool run)
	{
		brain.baseMovement.moveMode = AIMovementBase.MoveMode.Directional; 
		brain.state.steer = FleeResult ( position );
		if(run) brain.state.steer.direction *= 2.0f;
	}

	public void Evade(AIBrain brain, GameObject evadeTarget, Vector3 lookPos)
	{
        if (!brain.canStrafe)
        {
            Evade(brain, evadeTarget, false);
            return;
        }

		brain.baseMovement.moveMode = AIMovementBase.MoveMode.Strafe; 

        brain.state.steer = EvadeResult(evadeTarget);
        brain.state.steer.distance = Vector3.Distance(lookPos, transform.position);

        brain.state.lookPos = lookPos;
	}
	public void Evade(AIBrain brain, GameObject evadeTarget, bool run)
	{
		brain.baseMovement.moveMode = AIMovementBase.MoveMode.Directional; 
		brain.state.steer = EvadeResult ( evadeTarget );
		if(run) brain.state.steer.direction *= 2.0f;
	}

	public void Arrive(AIBrain brain, Vector3 position, float arriveDistance, Vector3 lookPos)
	{
        if (!brain.canStrafe)
        {
            Arrive(brain, position, arriveDistance);
            return;
        }

		brain.baseMovement.moveMode = AIMovementBase.MoveMode.Strafe;

        brain.state.steer = ArriveResult(position, arriveDistance );
        brain.state.steer.distance = Vector3.Distance(lookPos, transform.position);

        brain.state.lookPos = lookPos;
	}
	public void Arrive(AIBrain brain, Vector3 position, float arriveDistance)
	{
		// This overload has no run option.
		brain.baseMovement.moveMode = AIMovementBase.MoveMode.Directional;
		brain.state.steer = ArriveResult(position, arriveDistance );
	}

	public void RotateToTarget(AIBrain brain, Vector3 lookAtPos)
	{
		brain.baseMovement.moveMode = AIMovementBase.MoveMode.Strafe;

		brain.state.steer = new SteeringResult(lookAtPos - transform.position);
		// Zeroing the direction keeps the creature in place, while distance still holds the
		// distance to the look point.
		brain.state.steer.direction = Vector3.zero;
		brain.state.lookPos = lookAtPos;
	}

	public void Stop(AIBrain brain)
	{
		brain.baseMovement.moveMode = AIMovementBase.MoveMode.Directional;
		brain.state.steer = new SteeringResult();
	}

	public Vector3 ProjectOnXZ(Vector3 inPosition)
	{
		// Keeps x and z but copies this object's own height rather than zero.
		inPosition.y = transform.position.y;
		return inPosition;
	}

	void FixedUpdate()
	{
		CalculateSeparationForce();
	}

	void CalculateSeparationForce()
	{
		m_separationForce = Vector3.zero;
		
		for(int i = 0; i < m_nearbyCharacters.Count; i++)
		{
			Transform otherCharacter = m_nearbyCharacters[i];
			
			// Only called when one is destroyed. 
			if( otherCharacter == null )
			{
				// Unity's overloaded null test also catches destroyed objects. Stepping i back
				// keeps the next entry from being skipped.
				m_nearbyCharacters.RemoveAt(i);
				i--;
				continue;
			}
			
			float distance = Vector3.Distance(transform.position, otherCharacter.position);
			
			if(distance < minSeperationDist)
			{
				// The push falls off smoothly from separationMaxForceAmount at contact to zero at
				// minSeperationDist; with the defaults, a neighbour 2.5 away adds 1 along the away
				// direction. Distance here is full 3D, not projected.
				m_separationForce +=
					(transform.position - otherCharacter.position).normalized *
						Mathf.SmoothStep(separationMaxForceAmount, 0.0f, distance / minSeperationDist);
			}
		}

		if (showSeparationDebug)
		{
			Debug.DrawRay(transform.position, m_separationForce, Color.cyan);
		}
	}
	
	public void AddToNearbyCharactersList(Transform otherCharacter)
	{
		// Add does not check for duplicates and Remove takes out only the first match, so a
		// transform added twice pushes twice.
		m_nearbyCharacters.Add(otherCharacter);
	}
	public void RemoveFromNearbyCharactersList(Transform otherCharacter)
	{
		m_nearbyCharacters.Remove(otherCharacter);
	}

}
