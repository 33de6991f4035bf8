/*
 * Saves numbered PNG screenshots at sizeMultiplier times resolution on the Rewired Screenshot
 * button or RightControl+Home. RightControl+End toggles time scale between 1 and slowMotionSpeed.
 * Keyboard shortcuts are ignored while RightShift is held.
 */
using UnityEngine;
using Rewired;

public class CaptureScreenShot : MonoBehaviour
{
	public int index = 0;
	public string name = "Screenshot";
	
	public int sizeMultiplier = 4;
	
	public float slowMotionSpeed = 0.25f;
	
	void Update () 
	{
		if (PlayerInput.Me == null || PlayerInput.RewiredPlayer == null) return;

		if(PlayerInput.RewiredPlayer.GetButtonDown("Screenshot"))
		{
			Application.CaptureScreenshot(name+"_"+index+".png", sizeMultiplier);
			print(name+"_"+index+".png CREATED!!!");
			index ++;
			// Skips the keyboard checks for this frame.
			return;
		}

		if(Input.GetKey(KeyCode.RightShift)) return;
		if(!Input.GetKey(KeyCode.RightControl)) return;
		
		if(Input.GetKeyDown(KeyCode.Home))
		{
			Application.CaptureScreenshot(name+"_"+index+".png", sizeMultiplier);
			print(name+"_"+index+".png CREATED!!!");
			index ++;
		}
		
		if(Input.GetKeyDown(KeyCode.End))
		{
			if(Time.timeScale == 1f)
				Time.timeScale = slowMotionSpeed;
			else
				Time.timeScale = 1f;
		}

	}
}
