/*
 * In play mode, when MelneVelManager is not loaded, this component sends play through the init
 * scene; when it is loaded, the component removes its own object.
 */
using UnityEngine;

public class NeededWhileDebugging : MonoBehaviour
{
    public bool doNotJumpBack;

    private void Awake()
    {
        if (Application.isPlaying)
        {
            if (!MelneVelManager.IsLoaded)
            {
                if (!doNotJumpBack)
                {
                    MelneVelManager.ReloadSceneTogetherWithInitScene(Application.loadedLevelName);
                }
                else
                {
                    Application.LoadLevel("Init");
                }
            }
            else
            {
                // Already loaded, so the object holding this component is destroyed.
                Destroy(this.gameObject);
            }
        }
    }

    private void OnEnable()
    {
    }
}
