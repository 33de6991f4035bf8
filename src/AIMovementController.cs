/*
 * Moves a Rigidbody-driven creature by writing its velocity and rotation every physics step,
 * either from AI steering requests or from player input. FixedUpdate first samples the ground with
 * a downward ray, a forward-predicting ray and an obstacle ray. From these it gets a ground point,
 * a smoothed ground normal and an obstacle avoidance force, then derives a height force and a
 * target ground rotation. Other code sets the seek force and steering rotation through
 * MoveToTarget and RotateToTarget, and fills the separation list through the add and remove
 * methods; these values persist between steps until replaced. In AI mode the seek, height,
 * separation and avoidance forces are summed into the velocity, while under player control input
 * movement takes the place of the seek force.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class AIMovementController:MonoBehaviour
{
	public bool showDebug;

	public float defaultArriveDistanceThreshold;
	public Transform groundRaycastTarget;
	public LayerMask groundLayermask;
	public bool useTransformDown;
	public bool useLegInfluenceForOrientation;
	public bool doesHover;
	public LayerMask obstacleLayermask;

	public bool isUnderPlayerControl;

	/// <summary>
	/// When set under player control, FixedUpdate skips input movement and applies only the ground
	/// rotation, with no steering.
	/// </summary>
	bool m_overrideMovement;

	public float m_currentMoveSpeed;
	public float m_movementSpeed;
	public float m_rotationSpeed;
	public float m_arriveDistanceThreshold;
	public float m_arriveDistance;
	public float m_steerAmount;
	public float m_legOrientationMod;

	/// <summary>
	/// Runs from 0 to 1 as the obstacle hit gets closer. ApplyMove scales the seek and height
	/// forces by one minus this value, so avoidance takes over near walls.
	/// </summary>
	float m_distanceToObstacleLerpValue;

	Rigidbody m_characterRB;

	public float defaultMovementSpeed = 20;
	public float defaultRotationSpeed = 100;
	public float defaultArriveDistance = 10;
	public float defaultLegOrientationMod = 1; //How much the legs affect orientation on terrain

	public float rotationDistanceThreshold = 5;
	public float forceMod = 5;
	public float speedInterp = 5;

	public float raycastHeight = 20;
	public float predictionRaycastHeight = 2;
	[Range(0, 75)]
	public float groundPredictionAngle = 60;

	public float characterHeight = 3;
	public float heightSpeed = 20;

	public float orientationSpeed = 2;

	public float groundFidgetTolerance = 0.2f;
	public float fidgetLerpSpeed = 5;

	public float undulationSpeed = 2;
	public float undulationOffset = 0.5f;
	public float gravityAmount = 50;
	public float bounceDamp = 0.2f;

	public EObstacleAvoidanceType eObstacleAvoidanceType = EObstacleAvoidanceType.REFLECT;
	public enum EObstacleAvoidanceType
	{
		WALLWALK, REFLECT, UP, REFLECTANDUP
	}
	[Range(-30, 30)]
	public float obstacleTestAngle = 15;
	public float obstacleTestRayLength = 10;
	public float obstacleDotProductThreshold = 0.25f;
	public float obstacleAvoidanceMaxForceAmount = 5;

	public bool calculateSeparation = true;
	public string separationTag = "Enemy";
	public float minSeperationDist = 60;
	public float separationMaxForceAmount = 7;
	/// <summary>
	/// Entries are not deduplicated, so a transform added twice pushes twice; destroyed entries are
	/// pruned in CalculateSeparationForce.
	/// </summary>
	List<Transform> m_closeCharactersForSeparation = new List<Transform>();

	public float playerControlSteerSpeed = 0.5f;

	/// <summary>
	/// Only MoveToTarget writes this, and it is kept until the next call, so the last requested
	/// motion continues if nothing calls MoveToTarget again.
	/// </summary>
	Vector3 m_seekForce = Vector3.zero;
	Vector3 m_heightForce = Vector3.zero;
	Vector3 m_separationForce = Vector3.zero;
	Vector3 m_obstacleAvoidanceForce = Vector3.zero;

	Quaternion m_groundRotation = Quaternion.identity;

	Vector3 m_legInfluenceVector = Vector3.zero;

	Quaternion m_steerRotation = Quaternion.identity;

	Vector3 m_groundPoint = Vector3.zero;
	Vector3 m_groundNormal = Vector3.zero;

	public float steerAmount { get { return m_steerAmount; } }

	public Vector3 groundPosition { get { return m_groundPoint; } }
	public Vector3 groundNormal { get { return m_groundNormal; } }
	public float movementSpeed { set { m_movementSpeed = value; } }
	public float rotationSpeed { set { m_rotationSpeed = value; } }
	public float arriveDistanceThreshold { set { m_arriveDistanceThreshold = value; } }
	public float arriveDistance { set { m_arriveDistance = value; } }
	public float legOrientationMod { set { m_legOrientationMod = value; } }
	public bool overrideMovement { set { m_overrideMovement = value; } }

	void Start()
	{
		m_characterRB = GetComponent<Rigidbody>();

		// Defaults are copied into the runtime values here, so a value given through a setter
		// property before Start runs is overwritten.
		m_movementSpeed = defaultMovementSpeed;
		m_rotationSpeed = defaultRotationSpeed;
		m_arriveDistanceThreshold = defaultArriveDistanceThreshold;
		m_arriveDistance = defaultArriveDistance;
		m_legOrientationMod = defaultLegOrientationMod;
	}


	private void FixedUpdate()
	{
		// Ground sampling runs first so the height force and ground rotation used below belong to
		// this step. CheckGround still aims its rays with last step's seek and separation forces,
		// because separation is recalculated afterwards.
		UpdateGroundPositionAndOrientation();

		if (isUnderPlayerControl)
		{
			// With override set, no velocity is written here, so the Rigidbody keeps whatever
			// velocity it already had.
			if (!m_overrideMovement) ControlMove(PlayerInput.InputMove());
			ControlRotation(m_overrideMovement);
		}
		else
		{
			CalculateSeparationForce();
			ApplyMove();
			ApplyRotation();
		}
	}



	void UpdateGroundPositionAndOrientation()
	{
		CheckGround();
		SetBodyHeight();
		OrientToGround();
	}



	void CheckGround()
	{
		// The travel direction comes from last step's forces and aims both the prediction ray and
		// the obstacle ray.
		Vector3 direction = (m_seekForce + m_separationForce).normalized;

		//Get vertical position
		Vector3 startPoint = groundRaycastTarget != null ? groundRaycastTarget.position : transform.position;
		Vector3 downVector = useTransformDown ? -transform.up : -Vector3.up;

		RaycastHit hit = new RaycastHit();
		if (Physics.Raycast(startPoint, downVector, out hit, raycastHeight, groundLayermask))
		{
			m_groundPoint = hit.point;

			// Below groundFidgetTolerance the normal changed sharply, so it is eased rather than
			// snapped. A right-angle change (dot 0) gives lerp 0.5; with fidgetLerpSpeed 5 and a
			// 0.02 step the normal moves 5% of the way. Because m_groundNormal starts at zero, the
			// first hit also takes this eased path.
			float normalDot = Vector3.Dot(hit.normal, m_groundNormal);

			if (normalDot < groundFidgetTolerance)
			{
				float lerp = 1 - (1 - normalDot) / 2;

				m_groundNormal = Vector3.Lerp(m_groundNormal, hit.normal, lerp * fidgetLerpSpeed * Time.deltaTime);
			}
			else
			{
				m_groundNormal = hit.normal;
			}

			if (showDebug) Debug.DrawLine(startPoint, hit.point, Color.white);
		}

		// This ray follows the travel direction tilted toward down by at most
		// groundPredictionAngle and reaches only predictionRaycastHeight. A higher hit replaces
		// the ground point, so the body rises before reaching a step.
		downVector = Vector3.RotateTowards(direction, useTransformDown ? -transform.up : -Vector3.up, groundPredictionAngle * Mathf.Deg2Rad, 0);

		if (Physics.Raycast(startPoint, downVector, out hit, predictionRaycastHeight, groundLayermask))
		{
			if (hit.point.y > m_groundPoint.y) m_groundPoint = hit.point;

			if (showDebug) Debug.DrawLine(startPoint, hit.point, Color.gray);
		}
		else if (showDebug) Debug.DrawLine(startPoint, startPoint + downVector * predictionRaycastHeight, Color.magenta);


		// Wall-walk mode produces no avoidance force; instead a steep wall ahead is averaged half
		// into the ground normal so the body tilts onto it.
		if (eObstacleAvoidanceType == EObstacleAvoidanceType.WALLWALK)
		{
			m_distanceToObstacleLerpValue = 0;
			m_obstacleAvoidanceForce = Vector3.zero;

			startPoint = groundRaycastTarget != null ? groundRaycastTarget.position : transform.position;
			downVector = Vector3.RotateTowards(direction, useTransformDown ? transform.up : Vector3.up, obstacleTestAngle * Mathf.Deg2Rad, 0);
			// The ray leans up from the travel direction by obstacleTestAngle. A surface counts as
			// a wall only when its normal's dot with the body's up is below
			// obstacleDotProductThreshold; with 0.25 that means tilted more than about 75 degrees
			// from the body.
			if (Physics.Raycast(startPoint, downVector, out hit, obstacleTestRayLength, obstacleLayermask) && Vector3.Dot(transform.up, hit.normal) < obstacleDotProductThreshold)
			{
				float normalDot = Vector3.Dot(hit.normal, m_groundNormal);

				if (normalDot < groundFidgetTolerance)
				{
					float lerp = 1 - (1 - normalDot) / 2;

					m_groundNormal = Vector3.Lerp(m_groundNormal, (m_groundNormal + hit.normal) / 2, lerp * fidgetLerpSpeed * Time.deltaTime);
				}
				else
				{
					m_groundNormal = (m_groundNormal + hit.normal) / 2;
				}

				Debug.DrawRay(hit.point, hit.normal * 5, new Color(255, 215, 0, 1));
				Debug.DrawRay(hit.point, m_groundNormal * 10, new Color(255, 215, 0, 1));
			}
		}
		else
		{
			startPoint = groundRaycastTarget != null ? groundRaycastTarget.position : transform.position;
			downVector = Vector3.RotateTowards(direction, useTransformDown ? transform.up : Vector3.up, obstacleTestAngle * Mathf.Deg2Rad, 0);
			if (Physics.Raycast(startPoint, downVector, out hit, obstacleTestRayLength, obstacleLayermask))
			{
				if (Vector3.Dot(transform.up, hit.normal) < obstacleDotProductThreshold)
				{
					Vector3 direct = Vector3.zero;
					// REFLECT bounces the probe direction off the wall, UP pushes along world up,
					// and REFLECTANDUP averages the bounce with the body's up before normalising.
					switch (eObstacleAvoidanceType)
					{
						case EObstacleAvoidanceType.REFLECT:
							direct = Vector3.Reflect(downVector, hit.normal);
							break;
						case EObstacleAvoidanceType.UP:
							direct = Vector3.up;
							break;
						case EObstacleAvoidanceType.REFLECTANDUP:
							direct = (Vector3.Reflect(downVector, hit.normal) + transform.up).normalized;
							break;
					}

					//Smoothstep force
					m_distanceToObstacleLerpValue = 1 - hit.distance / obstacleTestRayLength;

					// A hit at 2.5 on a 10-unit ray gives a lerp value of 0.75, and SmoothStep
					// from 0 to 5 at 0.75 gives a force of about 4.22; ApplyMove then keeps only
					// 25% of the seek and height forces.
					m_obstacleAvoidanceForce = direct * Mathf.SmoothStep(0, obstacleAvoidanceMaxForceAmount, m_distanceToObstacleLerpValue);

					if (showDebug)
					{
						Debug.DrawLine(startPoint, hit.point, Color.white);
						Debug.DrawRay(hit.point, hit.normal * 8, Color.yellow);
						Debug.DrawRay(hit.point, m_obstacleAvoidanceForce, Color.red);
					}
				}
				else
				{
					//Enables character to move up curved walls
					if (hit.point.y > m_groundPoint.y) m_groundPoint = hit.point;

					// A shallow surface ahead is treated as ground, so no avoidance applies.
					m_distanceToObstacleLerpValue = 0;
					m_obstacleAvoidanceForce = Vector3.zero;
				}
			}
			else
			{
				m_distanceToObstacleLerpValue = 0;
				m_obstacleAvoidanceForce = Vector3.zero;
			}
		}
	}



	void SetBodyHeight()
	{
		if (!doesHover)
		{
			if (useTransformDown)
			{
				// The force is proportional to the gap to the point characterHeight along the
				// ground normal. For ground at y 0, height 3 and body at y 5, the gap of -2 times
				// 20 times 0.02 gives -0.8, which ApplyMove multiplies by forceMod 5 to reach -4.
				// Projection keeps only the local-up part, so this force never pushes sideways.
				m_heightForce = (m_groundPoint + m_groundNormal * characterHeight - transform.position) * heightSpeed * Time.deltaTime;
				m_heightForce = ProjectOnToLocalUp(m_heightForce);
			}
			else
			{
				// The world-up variant uses only the vertical gap.
				m_heightForce = Vector3.up * (m_groundPoint.y + characterHeight - transform.position.y) * heightSpeed * Time.deltaTime;
			}
		}
		else
		{
			float currentHeight = transform.position.y - m_groundPoint.y;

			// The sine term makes the hover target bob. For height 3 and a measured 1.5,
			// heightLerp is 0.5, so the force is 50 × 0.5 × 0.2 = 5 scaled by delta time; above
			// the target heightLerp turns negative and pushes down.
			currentHeight -= Mathf.Sin(Time.time * undulationSpeed) * undulationOffset;

			float heightLerp = (characterHeight - currentHeight) / characterHeight;
			float heightVectorAmount = gravityAmount * heightLerp * bounceDamp;

			m_heightForce = Vector3.up * heightVectorAmount * Time.deltaTime;
		}
	}



	void OrientToGround()
	{
		Vector3 overallUpVector = Vector3.zero;

		if (useLegInfluenceForOrientation)
		{
			float upDot = Vector3.Dot(m_groundNormal, m_legInfluenceVector);
			upDot = Mathf.Clamp01(upDot); //If legs are pointing upwards, lean body towards calculated terrain position. If
										  //legs are too far past vertical, clamp applied
			float legInfluenceMod = Mathf.Clamp01((1 - upDot) * m_legOrientationMod);
			Vector3 leg = m_legInfluenceVector * legInfluenceMod;
			Vector3 terrain = m_groundNormal * (1 - legInfluenceMod);

			overallUpVector = leg + terrain;

			if (showDebug)
			{
				Debug.DrawRay(transform.position, transform.up * 8, Color.white);
				Debug.DrawRay(transform.position, m_groundNormal * 8, Color.red);
				Debug.DrawRay(transform.position, m_legInfluenceVector * 8, Color.blue);

				Debug.DrawRay(transform.position, overallUpVector * 8, Color.magenta);
			}
		}
		else
		{
			overallUpVector = m_groundNormal;

			if (showDebug)
			{
				Debug.DrawRay(transform.position, transform.up * 8, Color.white);
				Debug.DrawRay(transform.position, overallUpVector * 8, Color.magenta);
			}
		}
		
		// The tilt that carries the current up onto the blended up is applied over the current
		// rotation, and only a deltaTime × orientationSpeed fraction of it is taken. The result is
		// stored here and applied later by ApplyRotation or ControlRotation.
		Quaternion rotateBy = Quaternion.FromToRotation(transform.up, overallUpVector);
		rotateBy *= transform.rotation;
		m_groundRotation = Quaternion.Slerp(transform.rotation, rotateBy, Time.deltaTime * orientationSpeed);
	}



	void CalculateSeparationForce()
	{
		m_separationForce = Vector3.zero;

		if (!calculateSeparation) return;

		for (int i = 0; i < m_closeCharactersForSeparation.Count; i++)
		{
			// Destroyed transforms compare equal to null in Unity. They are removed, and i steps
			// back so the next entry is not skipped.
			if (m_closeCharactersForSeparation[i] == null) { m_closeCharactersForSeparation.RemoveAt(i); i--; continue; }

			float dist = Vector3.Distance(transform.position, m_closeCharactersForSeparation[i].position);

			// The push grows as neighbours close in: with a minimum distance of 60 and a maximum
			// of 7, distance 30 gives 3.5 and distance 0 gives 7, while 60 or more gives none.
			// Pushes from all close neighbours add up.
			if (dist < minSeperationDist) m_separationForce += (transform.position - m_closeCharactersForSeparation[i].position).normalized * Mathf.SmoothStep(separationMaxForceAmount, 0, dist / minSeperationDist);
		}

		if (showDebug) Debug.DrawRay(transform.position, m_separationForce * 10, Color.cyan);
	}



	void ApplyMove()
	{
		// The velocity is overwritten each step rather than added to. All forces already include
		// delta time, and forceMod scales them together.
		m_characterRB.velocity = (m_seekForce * (1 - m_distanceToObstacleLerpValue) + 
									m_heightForce * (1 - m_distanceToObstacleLerpValue) + 
									m_separationForce + 
									m_obstacleAvoidanceForce) * forceMod;
	}


	void ApplyRotation()
	{
		// m_steerRotation is a small per-step turn applied over a ground rotation built from the
		// current rotation, so steering accumulates across steps.
		m_characterRB.MoveRotation(m_groundRotation * m_steerRotation);
	}


	void ControlMove(Vector2 inputMove)
	{
		// Input x strafes along the body's right and input y moves along its forward; the height
		// force is still added so the body keeps its ground height.
		Vector3 moveVector = transform.right * inputMove.x + transform.forward * inputMove.y;

		Vector3 force = moveVector * m_movementSpeed * Time.deltaTime;
			
		m_characterRB.velocity = (force + m_heightForce) * forceMod;
	}



	void ControlRotation(bool ignoreSteer = false)
	{
		// Without a camera, nothing is rotated this step.
		if (Player.Camera == null) return;

		if (!ignoreSteer)
		{
			// Passing rotationDistanceThreshold as the distance makes the distance modifier 1, so
			// player steering always turns at full rate.
			RotateToTarget(Player.Camera.transform.forward, rotationDistanceThreshold);

			m_characterRB.MoveRotation(m_groundRotation * m_steerRotation);
		}
		else
		{
			m_characterRB.MoveRotation(m_groundRotation);
		}
	}

	//Seek/pursue - go next to X
	public void MoveToTarget(Vector3 moveDirection, float distanceToTarget)
	{
		float targetMoveSpeed = m_movementSpeed;

		// Inside arrive distance plus threshold, the target speed falls linearly. With speed 20,
		// arrive distance 10, threshold 0 and distance 5, the target is 10, reaching 0 at the
		// threshold.
		if (distanceToTarget < (m_arriveDistance + m_arriveDistanceThreshold))
		{
			targetMoveSpeed *= (distanceToTarget - m_arriveDistanceThreshold) / m_arriveDistance;
		}

		// Actual speed eases toward the target, and the force is flattened onto the walking plane
		// so it never pushes along local up.
		m_currentMoveSpeed = Mathf.Lerp(m_currentMoveSpeed, targetMoveSpeed, speedInterp * Time.deltaTime);

		m_seekForce = moveDirection * m_currentMoveSpeed * Time.deltaTime;
		m_seekForce = ProjectOnToWalkingPlane(m_seekForce);
	}



	//Look at X - face X
	public void RotateToTarget(Vector3 lookAtDirection, float distanceToLookAtTarget)
	{
		// Turning slows near the target: a distance of 2.5 with threshold 5 gives 0.5, and
		// anything beyond the threshold gives full rate.
		float mod = Mathf.Clamp01(distanceToLookAtTarget / rotationDistanceThreshold);

		// For unit vectors this is -1 to 1, positive when the target lies to the right.
		m_steerAmount = Vector3.Dot(transform.right, lookAtDirection);

		//if facing directly above or below character, rotate to maximum
		if (Vector3.Dot(transform.forward, lookAtDirection) < -0.5f)
		{
			// A target well behind forces a full-rate turn; exactly behind, the dot is 0 and
			// Mathf.Sign(0) gives 1.
			m_steerAmount = 1 * Mathf.Sign(m_steerAmount);
		}

		// When the body is upside down, its right side is mirrored against world turning, so the
		// sign flips.
		if (Vector3.Dot(transform.up, Vector3.up) < 0) m_steerAmount *= -1;

		// The axis is world up or down, matching the body's up. Steer 1, rotation speed 100, mod 1
		// and a 0.02 step turn the body 2 degrees this step.
		m_steerRotation = Quaternion.AngleAxis(m_steerAmount * m_rotationSpeed * mod * Time.deltaTime, Vector3.up * Mathf.Sign(transform.up.y));
	}


	public bool HasArrived(float distanceToTarget, float tolerance)
	{
		// With threshold 2, distance 6 and tolerance 4, the result is true.
		return distanceToTarget - m_arriveDistanceThreshold <= tolerance;
	}


	public void AddToSeparationList(Transform otherCharacter)
	{
		m_closeCharactersForSeparation.Add(otherCharacter);
	}


	public void RemoveFromSeparationList(Transform otherCharacter)
	{
		m_closeCharactersForSeparation.Remove(otherCharacter);
	}


	public void SetLegOrientationInfluence(Vector3 desiredUpVector)
	{
		// This vector is read only when useLegInfluenceForOrientation is on.
		m_legInfluenceVector = desiredUpVector;
	}



	public Vector3 ProjectOnToWalkingPlane(Vector3 direction)
	{
		// Zeroing local y removes the component along the body's up; ProjectOnToLocalUp below
		// keeps only that component.
		Vector3 localSpace = transform.InverseTransformDirection(direction);
		localSpace.y = 0;
		return transform.TransformDirection(localSpace);
	}

	public Vector3 ProjectOnToLocalUp(Vector3 direction)
	{
		Vector3 localSpace = transform.InverseTransformDirection(direction);
		localSpace.x = localSpace.z = 0;
		return transform.TransformDirection(localSpace);
	}



	public Vector3 ProjectTargetOffWall(Vector3 targetPoint)
	{
		Vector3 startPoint = groundRaycastTarget != null ? groundRaycastTarget.position : transform.position;
		Vector3 ray = targetPoint - startPoint;
		float dist = ray.magnitude;

		ray.Normalize();

		RaycastHit hit = new RaycastHit();
		// If an obstacle lies between the start point and the target, the method returns a point
		// characterHeight off the wall along its normal; otherwise the target comes back
		// unchanged.
		if (Physics.Raycast(startPoint, ray, out hit, dist, obstacleLayermask))
		{
			if (showDebug) Debug.DrawRay(hit.point, hit.normal * characterHeight, Color.red);
			return hit.point + hit.normal * characterHeight;
		}

		return targetPoint;
	}
}
