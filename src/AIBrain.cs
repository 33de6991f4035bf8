/*
 * A base for AI brains. On the owning client, or offline, each physics step moves the agent along
 * a waypoint path toward a target. It then lets a subclass's BrainFixedUpdate, or a built-in test
 * routine, choose the steering. UpdateTarget stores a target and rebuilds the path, using
 * AINodeControl if one exists and otherwise a straight two-point line. UpdatePath runs before the
 * steering choice each step, so that choice sees the current node.
 */
using Rewired;
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class AIBrain : MonoBehaviour
{
	public enum ESteerMode
	{
		SEEK_DIRECTIONAL,
		SEEK_STRAFE,
		PURSUE_DIRECTIONAL,
		PURSUE_STRAFE,
		FLEE_DIRECTIONAL,
		FLEE_STRAFE,
		EVADE_DIRECTIONAL,
		EVADE_STRAFE,
		ARRIVE_DIRECTIONAL,
		ARRIVE_STRAFE
	}

	/// <summary>
	/// Per-step commands the brain writes for its movement; GnatBrain, for example, sets jump and
	/// steer.direction here.
	/// </summary>
	public struct UserControlState
	{
		public SteeringResult steer;
		public Vector3 lookPos;
		public bool crouch;
		public bool jump;
		public int actionIndex;
	}

    [Header("Character Features")]
    public bool canRun = true;
    public bool canStrafe = true;
    public bool canCrouch = false;
    public bool canJump = false;

	public PhotonView photonView { get; private set; }

	public AIBrain.UserControlState state;

    [Header("AIBrain Debug")]
    public bool drawDebugGizmos;
    public bool printDebugMessages;
    public bool stayStill;
    public bool testMode;
    public GameObject debugTarget;
    private bool m_prevTestMode;

    [Header("AI")]
    public Transform raycastTarget;
	public IOAS_struct IOAS;
	public float pathCheckInterval = .5f;
    [Header("Common Parameters")]
	public float runDistanceThreshold = 7f;
	public float arriveDistance = 1f;
	public float thresholdBeforeArrive = 5f;
	public float thresholdBeforeArriveFinish = .2f;

	private List<Vector3> m_path = new List<Vector3>();
	private SteeringBehaviours m_steeringBehaviours;
	private AIMovementBase m_baseMovement;
	private float m_nextUpdateTargetTime = 0f;
	private GameObject m_targetGO;
	private Vector3 m_targetPosition;
	private Vector3 m_currentNodePosition;
	private int m_currentPathNodeIndex;

	protected SteeringBehaviours steeringBehaviours { get { return m_steeringBehaviours; } }
	public AIMovementBase baseMovement { get { return m_baseMovement; } }
	protected Vector3 raycastPosition { get { return raycastTarget != null ? raycastTarget.position : transform.position; } }
	protected float nextUpdateTargetTime { get { return m_nextUpdateTargetTime; } }
	protected GameObject targetGO { get { return m_targetGO; } }
	protected Vector3 targetPosition { get { return m_targetPosition; } }
	protected Vector3 currentNodePosition { get { return m_currentNodePosition; } }
	/// <summary>
	/// True once the index reaches the last node: with a two-point path and index 1, 1 &gt;= 1, so
	/// the fallback line counts as direct at once.
	/// </summary>
	protected bool hasDirectPathToTarget { get { return m_currentPathNodeIndex >= (m_path.Count - 1); } }

	protected virtual void Awake()
	{
		photonView = GetComponent<PhotonView>();
		m_steeringBehaviours = GetComponent<SteeringBehaviours>();
		m_baseMovement = GetComponent<AIMovementBase>();
	}

	public void TransferOwnership(int playerId)
	{
		photonView.TransferOwnership(playerId);
	}

	void FixedUpdate()
	{
		// Non-owners skip all brain work while connected; with no connection every instance runs.
		if (PhotonNetwork.connected && !photonView.isMine)
			return;

		UpdatePath();

		if (testMode)
        {
			// On the step test mode turns on, target debugTarget at once so a path exists before
			// the test steering reads it.
			if (!m_prevTestMode)
				UpdateTarget(debugTarget);

			TestSteeringUpdate();
        }
        else
        {
            BrainFixedUpdate();
        }

        m_prevTestMode = testMode;

		// Applied after the brain so it overrides whatever steering was chosen this step.
		if (stayStill)
			steeringBehaviours.Stop(this);
	}

    protected abstract void BrainFixedUpdate();

	void TestSteeringUpdate()
	{
		// GetPositionNodePath pushes nextUpdateTargetTime forward, so the target and path refresh
		// at most once per pathCheckInterval.
		if (Time.time > nextUpdateTargetTime)
			UpdateTarget(debugTarget);

		float distanceFromTargetPosInner = Vector3.Distance(transform.position, steeringBehaviours.ProjectOnXZ(targetPosition));
		if (hasDirectPathToTarget)
		{
			// With the defaults, a distance of 8 gives Pursue (running, since 8 > 7), 3 gives
			// Arrive, and 0.1 gives Stop.
			if (distanceFromTargetPosInner > thresholdBeforeArrive)
				steeringBehaviours.Pursue(this, debugTarget, RunWhenFar(distanceFromTargetPosInner));
			else if (distanceFromTargetPosInner > thresholdBeforeArriveFinish)
				steeringBehaviours.Arrive(this, targetPosition, arriveDistance, debugTarget.transform.position);
			else
				steeringBehaviours.Stop(this);
		}
		else
			steeringBehaviours.Seek(this, currentNodePosition, RunWhenFar(distanceFromTargetPosInner));
	}

	protected void UpdateTarget(GameObject newTargetGO)
	{
		m_targetGO = newTargetGO;
		m_targetPosition = m_targetGO.transform.position;
		GetPositionNodePath();
	}

	protected void UpdateTarget(Vector3 newTargetPosition)
	{
		m_targetGO = null;
		m_targetPosition = newTargetPosition;
		GetPositionNodePath();
	}

	void GetPositionNodePath()
	{
		// Sets the next refresh time for the test routine's timed retarget.
		m_nextUpdateTargetTime = Time.time + pathCheckInterval;

		if (AINodeControl.Instance != null)
			m_path = AINodeControl.Instance.GetPathToTarget(raycastPosition, m_targetPosition, IOAS);
		else
		{
			// The fallback reuses the list: node 0 is the agent's own position and node 1 is the
			// target.
			m_path.Clear();
			m_path.Add(transform.position);
			m_path.Add(m_targetPosition);
		}

		// Node 0 is treated as the start, so following begins at node 1; this indexing needs a
		// path of at least two points.
		m_currentPathNodeIndex = 1;
		m_currentNodePosition = m_path[m_currentPathNodeIndex];
	}

	void UpdatePath()
	{
		if (m_path.Count > 0)
		{
			if (m_currentPathNodeIndex < m_path.Count)
			{
				if (drawDebugGizmos)
				{
					// Draws every segment, and colours the one leading to the current node red.
					for (int iDebugNode = 0; iDebugNode < m_path.Count - 1; ++iDebugNode)
					{
						if (iDebugNode + 1 == m_currentPathNodeIndex)
							Debug.DrawLine(m_path[iDebugNode], (m_path[iDebugNode + 1]), Color.red, 0.01F);
						else
							Debug.DrawLine(m_path[iDebugNode], (m_path[iDebugNode + 1]), Color.white, 0.01F);
					}
				}

				m_currentNodePosition = m_path[m_currentPathNodeIndex];
				// Advances on reaching the node on XZ. Once the index equals Count, nothing
				// advances further and currentNodePosition stays at the last node.
				if (Vector3.Distance(transform.position, steeringBehaviours.ProjectOnXZ(m_currentNodePosition)) < IOAS.node_thresh)
					m_currentPathNodeIndex++;
			}
		}
		else
		{
			// With no path, the current node falls back to the agent's own position.
			m_currentNodePosition = transform.position;
		}
	}

	/// <summary>
	/// Compares against runDistanceThreshold, so with the default 7 a distance of 8 runs and 6
	/// walks.
	/// </summary>
	protected bool RunWhenFar(float distance)
	{
		return distance > runDistanceThreshold;
	}
}
