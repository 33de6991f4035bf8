/*
 * Moves a segmented worm along a parabolic arc of path points that ends on a target, placing each
 * bone a fixed fraction behind the one before it with iTween. Launch lays out the arc and starts
 * the run. UpdateLive then advances percentage each frame, steps the mouth animation through its
 * open and close points, and destroys the object once percentage passes 2. In edit mode the same
 * layout is rebuilt every frame from startTarget and endTarget so the arc can be previewed, and
 * bones that hit an IDamageable send it a DamagePacket.
 */
using UnityEngine;

[ExecuteInEditMode]
public class GiantWorm : MonoBehaviour {

    enum MouthState
    {
        START,
        IDLE,
        FINISH
    }

    MouthState mouthState;
    float m_percentageTilOpen;
    float m_percentageTilClose;

    public float percentageDiff = 0.05f;
	public float distance = 200;
	public float height   = 100;
	public float updateRate = 0.5f;

	public Transform[] path;
	public Transform[] bones;

    public Animator animator;

	[Range(0, 2f)]
	public float percentage;

	public Transform startTarget;
	public Transform endTarget;

	public Vector2 upVectorRotationLimits = new Vector3( 20,30);

	Vector3 direction { get; set; }
	float increment   { get; set; }
	Vector3 upVector  { get; set; }

	float upVectorRotationRate { get; set; }

	float m_currentPercentage;

	public bool isRunning { get; private set; }
	
	void Start () {
		upVector = Vector3.up;
		

		// Pairs each bone collider with every later one and turns off collisions between them, so
		// segments do not push each other apart.
		for (int i = 0; i < bones.Length-1; i++)
		{
			var current = bones[i].GetComponent<Collider>();
			if (current == null) continue;

			for (int j = i+1; j < bones.Length; j++)
			{
				var next = bones[j].GetComponent<Collider>();
				if (next == null) continue;

				Physics.IgnoreCollision(current, next);
			}
		}
	}

	public Vector3 Launch(Vector3 targetPosition, Vector3 direction, float spawnRadius)
	{
		isRunning = true;
		percentage = 0;

		upVectorRotationRate = Vector2Extensions.RandomFromRange(upVectorRotationLimits, true);

		// The start point lies distance back along direction from the target, shifted by up to
		// spawnRadius in a random circle.
		var start = targetPosition + direction * distance + Utilities.Helpers.RandomOnUnitCircle() * spawnRadius;
		SetTrajectory(start, targetPosition);

        animator.Play("MouthOpen");
        animator.SetBool("CloseMouth", false);
        animator.speed = 0.0f;
        mouthState = MouthState.START;

        // One path segment's share of the run. With 7 points, the mouth starts opening at 1/6 and
        // starts closing at 1 - 2/6 = 2/3.
        m_percentageTilOpen = 1.0f / (path.Length - 1);
        m_percentageTilClose = 1.0f - (m_percentageTilOpen * 2.0f);

		return start;
	}

	void Update()
	{
        if (startTarget == null || endTarget == null)
        {
            return;
        }

		if (Application.isPlaying)
            UpdateLive();
		else
            UpdateTool();
	}

	void UpdateLive() {
		if (!isRunning) 
            return;

		percentage += updateRate * Time.deltaTime;
		upVector = Quaternion.Euler(direction * upVectorRotationRate * Time.deltaTime) * upVector;

        switch (mouthState)
        {
            case MouthState.START:
                if (percentage >= m_percentageTilOpen)
                {
                    animator.speed = 1.0f;
                    mouthState = MouthState.IDLE;
                }
                break;
            case MouthState.IDLE:
                if (percentage >= m_percentageTilClose)
                {                    
                    animator.SetBool("CloseMouth", true);
                    mouthState = MouthState.FINISH;
                }
                break;
            case MouthState.FINISH:
                if (percentage > 2.0f)
                {
                    isRunning = false;
			        Destroy(gameObject);
                }
                break;
        }
		
		UpdateBonesOnSpline();
	}

	void UpdateTool() {
		SetTrajectory(startTarget.position, endTarget.position);
		UpdateBonesOnSpline();
	}

	void UpdateBonesOnSpline() {
		for (int i = 0; i < bones.Length; i++)
		{
			// Bone i trails by percentageDiff × i. Clamping keeps every bone on the path, so once
			// percentage passes 1 the bones bunch at the end while the run continues to 2.
			m_currentPercentage = percentage - percentageDiff * i;

			iTween.PutOnPath(bones[i].gameObject, path, Mathf.Clamp01(m_currentPercentage));
				
			bones[i].LookAt(iTween.PointOnPath(path, Mathf.Clamp01(m_currentPercentage + 0.05f)), upVector);
		}
	}

	void SetTrajectory(Vector3 startPosition, Vector3 endPosition) {
		startTarget.position = startPosition;
		endTarget.position = endPosition;

		direction = Vector3.Normalize(endTarget.position - startTarget.position);
		// x runs from -increment to one increment past distance, so the first and last points sit
		// beyond the arc's ends, and path needs more than 3 points. For example, 200 over 7 points
		// gives x = -50, 0, 50, …, 250.
		increment = distance / (path.Length - 3);

		for (int i = 0; i < path.Length; i++)
		{
			var x = increment * (i - 1);
		
			path[i].position = startTarget.position + direction * x + Vector3.up * GetParabolicHeightAt(x);
		}
	}

	float GetParabolicHeightAt(float x) {
		var half = distance / 2.0f;
		var scale = height / (half * half);

		// Downward parabola with height 0 at x = 0 and at x = distance, peaking at height in the
		// middle; with the defaults, x = -50 gives -125.
		return - scale * (x - half) * (x - half) + height;
	}

	void OnDrawGizmos() {
		iTween.DrawPath(path);
	}

	void OnTriggerEnter(Collider other)
	{
		var damageable = other.gameObject.GetComponent<IDamageable>();

		if (damageable != null)
		{
			var packet = new DamagePacket(other.gameObject, this.gameObject, bones[0].forward, startTarget.position, endTarget.position);
			damageable.TakeDamage(packet);
		}
	}
}
