/*
 * Aims each leg segment at a shared target every LateUpdate, after animation. The aim point is the
 * target plus an offset in the parent's space that blends from minOffset to offset as the target
 * moves from the first segment out to maxDistance. After the first strike, offsets also blend
 * toward strikeOffset: StartStriking ramps them in and FinishStriking ramps them back out over
 * strikeTransitionTime. Every offset array must be at least as long as legSegments.
 */
using UnityEngine;

public class LegController : MonoBehaviour {

	[System.Serializable]
	public class LegSegment {
		public Transform leg;
		public Vector3 forward;
	}
	public LegSegment[] legSegments;
	public Transform target;
	public Vector3[] minOffset, offset, strikeOffset;

    private bool m_isStriking = false;
    private float m_strikeStartTime;
    private bool m_hasStriked = false;

	public float maxDistance = 5;

    public float distance;
    public float lerpValue;

    private Vector3 defaultRot;

    public float strikeTransitionTime = 0.2f;

	public void Start(){
		// The target is only an aim point, so its renderer is hidden.
		target.GetComponent<Renderer> ().enabled = false;
	}

	public void LateUpdate()
    {
        distance = Vector3.Distance(target.position, legSegments[0].leg.position);
        // Distance is measured from the first segment; a target 2.5 away with maxDistance 5 gives
        // 0.5.
        lerpValue = Mathf.Clamp01(distance / maxDistance);

        Vector3 legOffset = Vector3.zero;
        for (int i = 0; i < legSegments.Length; ++i) {
			legOffset = Vector3.Lerp( minOffset[i], offset[i], lerpValue );
            
            if (m_hasStriked) {
                legOffset = BlendOffset(legOffset, strikeOffset[i]);
            }
			
			Vector3 targetDir = target.position + transform.parent.TransformDirection (legOffset) - legSegments [i].leg.position;
			
			// Each segment's stored forward is used as the up hint for its look rotation.
			legSegments[i].leg.rotation = Quaternion.LookRotation(
				targetDir,
				legSegments[i].forward
			);
		}
	}

	private Vector3 BlendOffset( Vector3 legOffset, Vector3 strikeOffset)
    {
        if (m_isStriking)
        {
            // Vector3.Lerp clamps the weight, so after the transition the strike offset is held.
            float lerp = (Time.time - m_strikeStartTime) / strikeTransitionTime;
            legOffset = Vector3.Lerp(legOffset, strikeOffset, lerp);
        }else if (Time.time < m_strikeStartTime + strikeTransitionTime)
        {
            float lerp = (Time.time - m_strikeStartTime) / strikeTransitionTime;
            legOffset = Vector3.Lerp(strikeOffset, legOffset, lerp);
        }

        return legOffset;
    }

    public void Deactivate()
    {
        // Hides the first segment's object and stops further aiming.
        legSegments[0].leg.gameObject.SetActive(false);
        enabled = false;
    }

    public void StartStriking()
    {
        m_hasStriked = true;
        m_strikeStartTime = Time.time;
        m_isStriking = true;
    }

    public void FinishStriking()
    {
        m_strikeStartTime = Time.time;
        m_isStriking = false;
    }
}
