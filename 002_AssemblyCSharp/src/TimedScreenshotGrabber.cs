/*
 * Runs a scripted capture pass. It hides the unit loadout, the pause button and the player HUDs,
 * lets the level run at ten times speed, and saves a screenshot named after the level. It then
 * loads the next level until it reaches level index 20.
 */
using System.Collections;
using UnityEngine;

public class TimedScreenshotGrabber : MonoBehaviour
{
    private IEnumerator Start()
    {
        if (MelneVelManager.IsLoaded)
        {
            yield return new WaitForSeconds(1);
            GameManager.Current.unitLoadoutPresenter.StopAndHideAndCleanup();
            yield return new WaitForSeconds(2);

            GameManager.Current.pauseButtonAnimateItIn.BringOut(0f,0f);
            // Moving huds down for screenshot:
            foreach( Player p in PlayerManager.Current.GetAllPlayers() ) {
                p.PlayerHudManager.transform.Translate(new Vector3(0,0,-50f));
            }

            // Speeding up screenshots a bit:
            Time.timeScale = 10;
            // WaitForSeconds counts scaled time, so 5 * 10 = 50 scaled seconds pass here, which
            // takes about five real seconds.
            yield return new WaitForSeconds(5 * Time.timeScale);
            Time.timeScale = 1;
            GameNoticeManager.Current.RemoveAllMessagesAndAnimateOut(0f);
            TakeScreenshot(AppManager.Current.currentLevel.ToString());
            yield return new WaitForSeconds(1);

            var levelIndex = (int) AppManager.Current.currentLevel;
            // Levels are stepped by their enum value, and after index 20 no further scene is
            // loaded and a message ends the run.
            if (levelIndex < 20)
            {
                ++levelIndex;
                var levelToLoad = (Level) levelIndex;
                Application.LoadLevel(Levels.GetLevelSceneName(levelToLoad));
            }
            else
            {
                MsgBox.Show("Done with screenshots");
            }
        }
    }

    private void TakeScreenshot(string level)
    {
        string screenshotFilename = level + ".png";
        Application.CaptureScreenshot(@"Screenshots/" + screenshotFilename, 2);
        Debug.Log("Screenshot saved to: " + screenshotFilename);
    }

    /// <summary>
    /// Restores normal speed if the object is destroyed during the tenfold wait.
    /// </summary>
    private void OnDestroy() {
        Time.timeScale = 1;
    }
}
