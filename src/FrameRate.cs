using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the average frame rate over each interval, scaled by timeScale.
/// </summary>
public class FrameRate : MonoBehaviour {

	public float updateInterval = 0.5f;
	
	private float accum = 0.0f;
	private float timeleft = 0.0f;
	private int frames = 0;
	
	public Text Display;

	public void Awake()
	{
	
	}
	
	// Use this for initialization
	public void Start ()
	{
		timeleft = updateInterval;
	}
	
	// Update is called once per frame
	public void Update ()
	{
		timeleft -= Time.deltaTime;
		// When timeScale is 0 this adds zero, so a paused game reads 0.
		accum += Time.timeScale/Time.deltaTime;
		++frames;
		
		//Interval ended - update GUI text and start new interval
		if(timeleft <= 0.0) {
			// Averages the per-frame rates; frames is at least 1 here because it was just
			// incremented.
			string text = string.Empty + (accum/frames).ToString("f2");
			Display.text = text;
			timeleft = updateInterval;
			accum = 0.0f;
			frames = 0;
		}
	}
}
