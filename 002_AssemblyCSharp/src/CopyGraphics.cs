/*
 * Holds a list of serializable folder entries, each with a source path, a file filter and a target
 * Unity folder; OnSetup destroys the game object that carries them.
 */
using UnityEngine;

[System.Serializable]
public class CopyGraphicsFolder {
  public Object toUnityFolder;
  public string fromFolderPath = string.Empty;
  public string fileFilter = "*.png";
  public string description = "Description here...";
}

public class CopyGraphics : MonoBehaviour {
  public CopyGraphicsFolder[] copyGraphicsFolders;

  public void OnSetup() {
    Destroy(gameObject);
  }
}
