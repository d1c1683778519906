/*
 * Waits for the end of the first frame, then loads the scene named in jumpToScene.
 */
using UnityEngine;
using System.Collections;

public class JumpToSceneAfterOneFrame : MonoBehaviour
{
    public string jumpToScene = "GameScene";

    IEnumerator Start()
    {        
        yield return new WaitForEndOfFrame();
        Application.LoadLevel(jumpToScene);
    }
}
