/*
 * During play, this removes itself if MelneVelManager is loaded, and otherwise reloads loadLevel
 * together with the init scene.
 */
using UnityEngine;

public class NeededWhileDebuggingScene : MonoBehaviour {
	public string loadLevel = "Level1";
	void Awake() {
		if (Application.isPlaying) {
			if (MelneVelManager.IsLoaded) {
				Destroy(gameObject);
			}
			else {
				MelneVelManager.ReloadSceneTogetherWithInitScene(loadLevel);
			}
		}
	}
	
	void OnEnable() {
	
	}

}
