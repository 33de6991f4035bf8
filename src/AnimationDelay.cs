/*
 * Sets where the default clip starts: delay as normalized time, or a random 0–1 value when
 * randomStart is set.
 */
using UnityEngine;

public class AnimationDelay : MonoBehaviour {
	
	public float delay;
	public bool randomStart;
	
	public void Awake()
	{
		if(randomStart)
		{
			GetComponent<Animation>()[""+GetComponent<Animation>().clip.name].normalizedTime = UnityEngine.Random.Range(0f, 1f);
		}
		else
		{
			GetComponent<Animation>()[""+GetComponent<Animation>().clip.name].normalizedTime = delay;
		}
	}
	
}
