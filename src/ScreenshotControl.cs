/*
 * Saves a PNG screenshot into a Screenshots folder under the working directory whenever the
 * Screenshot input button is pressed.
 */
using UnityEngine;
using System.IO;

public class ScreenshotControl : MonoBehaviour
{
	void Update () 
    {
        if (Input.GetButtonDown("Screenshot"))
        {
            print("Taking screenshot...");

            if (!Directory.Exists("Screenshots"))
            {
                Directory.CreateDirectory("Screenshots");
            }

            // Each field is zero-padded, and the milliseconds keep names apart within one second.
            // DateTime.Now is read separately for each part.
            ScreenCapture.CaptureScreenshot(Directory.GetCurrentDirectory() + "/Screenshots/Capture_" 
                + System.DateTime.Now.Day.ToString("D2") + "-" + System.DateTime.Now.Month.ToString("D2") + "-" + System.DateTime.Now.Year.ToString() 
                + "_" + System.DateTime.Now.Hour.ToString("D2") + System.DateTime.Now.Minute.ToString("D2") + System.DateTime.Now.Second.ToString("D2") + System.DateTime.Now.Millisecond.ToString("D3") + ".png");
        }
	}
}
