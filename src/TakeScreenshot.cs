/*
 * Pressing F9 or Q saves a screenshot, scaled by sizeMod, to the first unused numbered file name.
 */
using UnityEngine;

public class TakeScreenshot : MonoBehaviour {

    private int screenshotCount;
    public int sizeMod = 2;

    // Update is called once per frame
    void Update () {
        if(Input.GetKeyDown(KeyCode.F9) || Input.GetKeyDown("q"))
        {
            string screenshotLocation;

            // The count persists between presses, so each search starts after the last number
            // used.
            do
            {
                screenshotCount++;
                screenshotLocation = "screenshot" + screenshotCount + ".png";
            }
            while(System.IO.File.Exists(screenshotLocation));

            Application.CaptureScreenshot(screenshotLocation, sizeMod);
        }
    }
}
