/*
 * Re-renders this object's ReflectionProbe every updateInterval seconds; nextUpdate starts at
 * zero, so the first render happens right away.
 */
using UnityEngine;

public class ReflectionProbeUpdater : MonoBehaviour {
	private ReflectionProbe probe;
	public float updateInterval = 5f;

	private float nextUpdate;

	private void Start()
	{
		probe = GetComponent<ReflectionProbe>();

		probe.blendDistance = 3000f;
	}
	
	private void Update()
	{
		// skip if we don't have a probe
		if(probe == null)
			return;
		
		if (Time.time > nextUpdate)
		{
			nextUpdate = Time.time + updateInterval;
			probe.RenderProbe();
		}
	}
}
