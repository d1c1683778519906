/*
 * Debug helper: pressing A saves a timestamped screenshot, doubled in size when retinaScreenshot
 * is set, and pressing O toggles Time.timeScale between 1 and 0.1.
 */
using UnityEngine;
using System;

public class ScreenshotGrabber : MonoBehaviour
{
    public bool retinaScreenshot = true;
    int count = 0;

    public string OnSetupForRelease()
    {
        return "Hi! This is a screenshot grabber script. Remove this from the scene before release!";
    }

    void Update()
    {
        if (Input.GetKeyUp(KeyCode.A))
        {
            Grab();
        }

        // The exact comparison holds because the slow value is set from the same 0.1f literal; any
        // other scale is switched to 0.1.
        if (Time.timeScale == 0.1f)
        {
            if (Input.GetKeyUp(KeyCode.O))
            {
                Time.timeScale = 1;
            }
        }
        else
        {
            if (Input.GetKeyUp(KeyCode.O))
            {
                Time.timeScale = 0.1f;
            }
        }
    }

    public void Grab()
    {
        int screenShotQuality = 1;
        if (retinaScreenshot)
        {
            screenShotQuality = 2;
        }

        // The name has only second precision, so two grabs within one second share a file name.
        Application.CaptureScreenshot("SavedScreen_" + DateTime.Now.ToString("HH_mm_ss") + ".png", screenShotQuality);
    }
}
