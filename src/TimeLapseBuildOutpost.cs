/*
 * Raises the shadow distance, then a coroutine walks the options in order, waiting each entry's
 * delay before switching its target on or off.
 */
using UnityEngine;
using System.Collections;

public class TimeLapseBuildOutpost : MonoBehaviour {

	[System.Serializable]
	public class TimelapseOption
	{
		public GameObject target;
		public float delay;
		public bool turnOn;
	}

	public TimelapseOption[] options;
	private int idx ;
	// Use this for initialization
	void Start () {
		QualitySettings.shadowDistance = 500;
		idx = 0;
		StartCoroutine("TimeLapse");
	}
	IEnumerator TimeLapse()
	{
		while(idx < options.Length)
		{
			// A delay of zero or less skips the wait, so such entries switch in the same frame as
			// the previous one.
			if(options[idx].delay > 0)
			{
				yield return new WaitForSeconds(options[idx].delay);
			}
			options[idx].target.SetActive(options[idx].turnOn);
			idx++;
		}
	}
}
