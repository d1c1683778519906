/*
 * Unity-serializable record holding a material and two strings defaulting to empty.
 */
using UnityEngine;

[System.Serializable]
public class SpriteAtlasResolutionBinder {
    public Material spriteAtlasMaterial;
    public string loadForScene = string.Empty;
    public string textureFolder = string.Empty;
}
