using UnityEngine;


/// <summary>
/// Turns steering requests into Rigidbody velocity and angular velocity, overwriting them every
/// FixedUpdate rather than adding forces.
/// </summary>
[RequireComponent(typeof(Rigidbody))]
public class FlyingCreatureMovement : MonoBehaviour {

	public float defaultMovementSpeed = 20.0f;
	public float defaultSteerSpeed = 100.0f;
	public float defaultPitchSpeed = 100.0f;
	public float defaultRollSpeed = 100.0f;

	/// <summary>
	/// Speed scales down linearly across this distance once inside the threshold plus this
	/// distance.
	/// </summary>
	public float defaultArriveDistance = 10.0f; // The distance to the final point where the creature should start slowing down
	public float defaultArriveDistanceThreshold = 0.0f; // The distance to the target goal, when we begin the slow down

	public float rotationDistanceThreshold = 5.0f;

	public float forceMod = 5.0f;
	
	public float maxRollAngle = 80.0f;

	public float heightSpeed = 20.0f;

	public float heightArriveDistance = 5.0f;
    public float defaultDesiredHeightAboveTarget = 0.0f;

	public float m_movementSpeed = 0.0f;
	public float m_steerSpeed = 0.0f;
	public float m_pitchSpeed = 0.0f;
	public float m_rollSpeed = 0.0f;
	public float m_arriveDistanceThreshold = 0.0f;
	public float m_arriveDistance = 0.0f;
    public float m_desiredHeightAboveTarget = 0.0f;

	public float m_steerAmount = 0.0f;
	public float m_pitchAmount = 0.0f;
	public float m_rollAmount = 0.0f;
	

	private Vector3 m_movementForce = Vector3.zero;
	private Vector3 m_steerForce = Vector3.zero;
	private Vector3 m_pitchForce = Vector3.zero;
	private Vector3 m_rollForce = Vector3.zero;
	private Vector3 m_heightForce = Vector3.zero;

	private Rigidbody m_characterRB;

	public float steerAmount {
		get { return m_steerAmount; }
	}

	public float movementSpeed {
		set { m_movementSpeed = value; }
	}

	public float steerSpeed {
		set { m_steerSpeed = value; }
	}

	public float pitchSpeed {
		set { m_pitchSpeed = value; }
	}

	public float rollSpeed {
		set { m_rollSpeed = value; }
	}

	public float arriveDistanceThreshold {
		set { m_arriveDistanceThreshold = value; }
	}

	public float arriveDistance {
		set { m_arriveDistance = value; }
	}

	public float desiredHeightAboveTarget {
		set { m_desiredHeightAboveTarget = value; }
	}

	void Start() {
		m_characterRB = GetComponent<Rigidbody>();

		m_movementSpeed = defaultMovementSpeed;
		m_steerSpeed = defaultSteerSpeed;
		m_pitchSpeed = defaultPitchSpeed;
		m_rollSpeed = defaultRollSpeed;
		m_arriveDistanceThreshold = defaultArriveDistanceThreshold;
		m_arriveDistance = defaultArriveDistance;
	}

	void FixedUpdate() {
		ApplyMove();
		ApplyRotation();
	}

	void ApplyMove() {
		// Velocity is set directly, so gravity and collisions do not accumulate between steps.
		m_characterRB.velocity = ((m_movementForce + m_heightForce) * forceMod);
	}

	void ApplyRotation() {
		m_characterRB.angularVelocity = m_steerForce + m_pitchForce + m_rollForce;
	}

	// Target Height should be the center of the targets mass, so add half the height of the creatures model to the target height
	//  desiredHeightAboveTarget allows us to be higher than this to go to a certain position above the target
	public void MoveToTarget(float targetHeight, float distanceToTarget) {
		
		float finalMovementSpeed = m_movementSpeed;
		// Example: speed 20, threshold 10, arrive distance 10; at distance 15 speed becomes 20 *
		// (15-10)/10 = 10. Inside the threshold the factor goes negative and the creature backs
		// off. An arrive distance of zero divides by zero here.
		if (distanceToTarget < (m_arriveDistance + m_arriveDistanceThreshold)) {
			finalMovementSpeed *= ((distanceToTarget - m_arriveDistanceThreshold)/m_arriveDistance);
		}
		
		m_movementForce = transform.forward * finalMovementSpeed * Time.deltaTime;

        float heightFixed = targetHeight + m_desiredHeightAboveTarget - transform.position.y;
		// Vertical speed is proportional to height error: heightSpeed 20, heightArriveDistance 5,
		// 10 units low gives 40 upward.
		finalMovementSpeed = heightSpeed * heightFixed / heightArriveDistance;
		
		m_heightForce = Vector3.up * finalMovementSpeed * Time.deltaTime;
	}

	public void RotateToTarget(Vector3 lookAtDirection, float distanceToLookAtTarget) {

		Vector3 horizontalProjection = ProjectOnToHorizontalPlane(lookAtDirection);
		Vector3 verticalProjection = ProjectOnToVerticalPlane(lookAtDirection);

		// Below rotationDistanceThreshold steering and pitch are zeroed so the creature does not
		// spin around a target it is nearly on.
		if (distanceToLookAtTarget >= rotationDistanceThreshold) {

			// Get Steer
			m_steerAmount = Vector3.Dot(transform.right, horizontalProjection);
			
			// If want to go behind us
			if (Vector3.Dot(transform.forward, horizontalProjection) < -0.5f) {
				
				// Targets more than 120 degrees behind force a full-rate turn in the current steer
				// direction.
				m_steerAmount = 1.0f * Mathf.Sign(m_steerAmount);
				
				// While turning hard around, pitch levels the nose toward the horizon instead of
				// toward the target.
				m_pitchAmount = Vector3.Dot(transform.up, ProjectOnToHorizontalPlane(transform.forward));
			}
			else {
				m_pitchAmount = Vector3.Dot(transform.up, verticalProjection);
			}

			
			// If we are over top us, then flip the steer (Facing top in local space y is positive)
			if (Vector3.Dot(transform.up, Vector3.up) < 0.0f) {
				// When upside down, local right points the other way, so steering is inverted to
				// still turn toward the target.
				m_steerAmount *= -1.0f;
			}
		}
		else {
			m_steerAmount = 0.0f;

            m_pitchAmount = 0;
		}

		
		
		// Roll
		Vector3 curRollAxis = Vector3.RotateTowards(Vector3.up, ProjectOnToGlobalXZPlane(transform.right), (maxRollAngle * m_steerAmount) * Mathf.Deg2Rad, 0);
		// Zero when already banked to the desired angle; the sign gives the roll direction.
		m_rollAmount = Vector3.Dot(transform.right, curRollAxis);
		
		
		m_steerForce = transform.up * m_steerAmount * m_steerSpeed * Time.deltaTime;
		m_pitchForce = -transform.right * m_pitchAmount * m_pitchSpeed * Time.deltaTime;
		m_rollForce = -transform.forward * m_rollAmount * m_rollSpeed * Time.deltaTime;
	}

	public bool HasArrived(float distanceToTarget, float tolerance) {
		// Distance is measured past the arrive threshold, so with threshold 10 and tolerance 0.2
		// arrival is at distance 10.2 or less.
		return ((distanceToTarget - m_arriveDistanceThreshold) <= tolerance);
	}

	// Project a direction/vector on that is in the local horizontal plane
	public Vector3 ProjectOnToHorizontalPlane(Vector3 direction) {
		
		Vector3 projectedOntoLocal = transform.InverseTransformDirection(direction);
		projectedOntoLocal.y = 0.0f;
		projectedOntoLocal = transform.TransformDirection(projectedOntoLocal);
		
		return projectedOntoLocal;
	}
	
	// Project a direction/vector on that is in the local vertical plane (AKA: Z or ForwardBackward axis)
	public Vector3 ProjectOnToVerticalPlane(Vector3 direction) {
		Vector3 projectedOntoLocal = transform.InverseTransformDirection(direction);
		projectedOntoLocal.x = 0.0f;
		projectedOntoLocal = transform.TransformDirection(projectedOntoLocal);
		
		return projectedOntoLocal;
	}
	
	// Project a direction/vector on the global horizontal (xz) plane (AKA: xz, forwardBack LeftRight)
	public Vector3 ProjectOnToGlobalXZPlane(Vector3 v) {
		v.y = 0.0f;
		// Returns zero when v is vertical, since normalizing a zero vector yields zero.
		return v.normalized;
	}

}
