/*
 * Shows a minutes:seconds timer on a TextMesh each frame and publishes the value in the static
 * timeLeft. It counts up from zero, or down from countDownSeconds, loading LevelToLoad once it
 * goes below zero.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Timer : MonoBehaviour {

    public TextMesh Display;
    public float countDownSeconds;
    public bool countDown = true;
    public string LevelToLoad;

    private int startTime;
    private float restSeconds;
    private int displayMinutes;
    private TextMesh DropShadowText;

    public static string lapTime;
    public static float totalTime;

    public void Start()
    {
        displayMinutes = 0;
        // Truncated to whole seconds, so the first frame's elapsed time already includes the
        // fraction of a second passed at Start.
        startTime = (int)Time.time;
		
        if (!countDown)
            countDownSeconds = 0;
    }

    public static float timeLeft = 0;

    public void Update()
    {
		float sinceStartTime = Time.time - startTime;

		if(!countDown)
		{
			timeLeft = countDownSeconds + sinceStartTime;
			displayMinutes = (int)((sinceStartTime + countDownSeconds) / 60.0f);
		}
		else
		{
			timeLeft = countDownSeconds - sinceStartTime;
			displayMinutes = (int)(timeLeft / 60.0f);

			if(timeLeft < 0)
			{
				// Called on every frame while timeLeft is negative, until the scene changes.
				SceneManager.LoadScene(LevelToLoad);
			}
		}
	   	
		// Rounds to three decimals. For 125.4567 s left this gives 125.457, minutes 2 and seconds
		// 5.457, shown as "2:05.5".
		float seconds = Mathf.Round(timeLeft * Mathf.Pow(10, 3)) / Mathf.Pow(10, 3);

		if(seconds >= 60)
			seconds -= 60*displayMinutes;
		
		string text = string.Format("{0}:{1:00.0}", displayMinutes, seconds);

		Display.text = text;
    }
}
