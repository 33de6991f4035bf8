/*
 * Turns the movement controller's smoothed animation direction into speeds read from animation
 * curves, then feeds them to an Animator or, without one, to a hovering transform with ground
 * dust. Each frame it hands a world-space displacement to CharacterAIMovement.Move, which
 * accumulates it until the next physics step turns it into rigidbody velocity, so these curves set
 * how fast the character travels. A sound controller, if assigned, receives the same speed.
 */
using UnityEngine;

public class CharacterAnimationSimple : CharacterAnimationBase
{
    [SerializeField]
    private CharacterAIMovement characterController;
    [SerializeField]
    private float pivotOffset;
    [SerializeField]
    private AnimationCurve moveSpeedForward;
    [SerializeField]
    private AnimationCurve moveSpeedBackward;
    [SerializeField]
    private AnimationCurve moveSpeedRun;

    public Animator animator;
    public MovementSoundController movementSoundController;
	[SerializeField]
	private string forwardParameter;
	[SerializeField]
	private string strafeParameter;
	[SerializeField]
	private bool doesHover;
	[SerializeField]
	private Transform hoverTransform;
	[SerializeField]
	private float hoverFrequency;
	[SerializeField]
	private float hoverAmplitude;
	private float m_startTime;
	private float m_startHeight;

	public ParticleSystem dustParticle;
	public Transform groundCast;
	public float maxDustDistance;
	public float dustRate;
	public LayerMask groundMask;

	protected override void Start()
	{
		base.Start();
		m_startTime = Time.time;
		if (doesHover)
		{
			m_startHeight = hoverTransform.localPosition.y;
		}
	}

	/// <summary>
	/// Pivot the movement controller rotates the rigidbody around; a nonzero offset shifts it along
	/// the facing direction.
	/// </summary>
	public override Vector3 GetPivotPoint()
	{
		if (pivotOffset == 0)
			return transform.position;

		return transform.position + transform.forward * pivotOffset;
	}
    void Update()
    {
        float moveSpeed = 0;
        float forwardSpeed = 0;
        float strafeSpeed = 0;
        Vector3 worldDirection = characterController.transform.forward;
		// Values above 1 read as running, on the run curve shifted down by one: 1.5 evaluates
		// moveSpeedRun at 0.5. Negative values use the backward curve at their absolute value.
		float inputMagnitude = characterController.animState.moveDirection.z;
		if (inputMagnitude > 1f)
		{//running
			forwardSpeed = moveSpeedRun.Evaluate(inputMagnitude - 1f);
		}
		else if(inputMagnitude >= 0f)
		{//forward
			forwardSpeed = moveSpeedForward.Evaluate(inputMagnitude);
		}
		else
		{//backward or sidway
				forwardSpeed = moveSpeedBackward.Evaluate(-inputMagnitude);
		}
        // Walk speed
        if (characterController.animState.isStrafing)
        {
			float strafeDirection = characterController.animState.moveDirection.x;
			if (strafeDirection >= 0f)
			{//strafe right
				strafeSpeed = moveSpeedForward.Evaluate(strafeDirection);
			}
			else
			{//strafe left
				strafeSpeed = moveSpeedBackward.Evaluate(-strafeDirection);
			}
            // While strafing, travel follows the local direction converted to world space, at the
            // input's raw magnitude rather than a curve value.
            worldDirection = characterController.transform.TransformDirection(characterController.animState.moveDirection).normalized;//world space strafed direction vector we should move
            moveSpeed = characterController.animState.moveDirection.magnitude;//magnitude of strafe directional input, no matter if left or right
        }
        else
        {
			moveSpeed = forwardSpeed;
        }

        // Hover only runs when no Animator is assigned.
        if (animator != null)
        {
			if (!string.IsNullOrEmpty(forwardParameter))
			{
				animator.SetFloat(forwardParameter, forwardSpeed);
			}
			if (!string.IsNullOrEmpty(strafeParameter))
			{
				animator.SetFloat(strafeParameter, strafeSpeed);
			}
        }
        else
        {
		    if (doesHover)
		    {
			    ApplyHover(moveSpeed);
		    }
        }

        // Move scales this by its own moveSpeed and stores it until FixedUpdate divides it by the
        // timestep to get velocity.
        characterController.Move(worldDirection * moveSpeed * Time.deltaTime, Quaternion.identity);

        if (movementSoundController != null)
            movementSoundController.UpdateSpeed(moveSpeed);
    }

	private void ApplyHover(float speed)
	{
		hoverTransform.localPosition = new Vector3(hoverTransform.localPosition.x, m_startHeight + Mathf.Sin((Time.time - m_startTime) * hoverFrequency) * hoverAmplitude, hoverTransform.localPosition.z);
		RaycastHit hit = new RaycastHit();
		if (Physics.Raycast(groundCast.position, -Vector3.up, out hit, Mathf.Infinity, groundMask))
		{
			Debug.DrawLine(groundCast.position, hit.point, Color.red);

			// Dust fades with height: a hit 2 units down with maxDustDistance 4 gives proximity
			// 0.5 and half of dustRate, and at or beyond the maximum it emits nothing.
			float proximity = 1 - Mathf.Clamp01(hit.distance / maxDustDistance);
			dustParticle.transform.position = hit.point;
			dustParticle.SetEmissionRate(proximity * dustRate);
		}
	}
}
