/*
 * Moves target along the path transforms using a progress value. While playing, progress grows by
 * updateRate per second. In the editor it either steps by a fixed amount per Update when
 * autoUpdate is set, or copies percentage. Progress wraps to 0 once above 1.
 */
using UnityEngine;


/// <summary>
/// Animate the position of an object along a line.
/// </summary>
[ExecuteInEditMode()]
public class AnimateOnPath : MonoBehaviour
{
	public Transform target;
	public Transform[] path;

	[Range(0.0f, 1.0f)]
	public float percentage;

	private float m_currentPercentage;
	public bool autoUpdate;
	public float updateRate = 0.5f;
	public float lookAhead = 0.1f;

	private void Start()
	{
		m_currentPercentage = 0;
	}

	private void OnDrawGizmos()
	{
		iTween.DrawPath(path);
	}

	private void Update()
	{
		if(target == null)
			return;

		if(path.Length < 2)
			return;

		if(Application.isPlaying)
			UpdateLive();
		else
			UpdateTool();
	}

	private void UpdateLive()
	{
		m_currentPercentage += updateRate*Time.deltaTime;
		UpdatePath();
	}

	private void UpdateTool()
	{
		if(autoUpdate)
		{
			m_currentPercentage += updateRate * 0.05f;
		}
		else
		{
			m_currentPercentage = percentage;
		}

		UpdatePath();
	}

	private void UpdatePath()
	{
		if(m_currentPercentage > 1)
		{
			m_currentPercentage = 0;
		}

		iTween.PutOnPath(target.gameObject, path, Mathf.Clamp01(m_currentPercentage));
		// Near the end the look point clamps, e.g. 0.95 + 0.1 faces the point at 1.
		target.LookAt(iTween.PointOnPath(path, Mathf.Clamp01(m_currentPercentage + lookAhead)), Vector3.up);
	}
}
