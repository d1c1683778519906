/*
 * During play, once MelneVelManager reports it is loaded, this records the level matching the
 * current scene and loads LevelBasics additively on top of it.
 */
using UnityEngine;

public class LoadLevelBasics : MonoBehaviour {
    void Awake()
    {
        if (Application.isPlaying)
        {
            if (MelneVelManager.IsLoaded)
            {
                AppManager.Current.currentLevel = Levels.GetLevelFromSceneName(Application.loadedLevelName);
                Application.LoadLevelAdditive("LevelBasics");
            }
        }
    }
	
	void OnEnable() {
	
	}
}
