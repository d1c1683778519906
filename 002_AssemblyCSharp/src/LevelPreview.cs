/*
 * Serializable pairing of a Level with the prefab shown as its preview.
 */
using UnityEngine;

[System.Serializable]
public class LevelPreview {

    public Level level;

    public GameObject levelPreviewPrefab;
}
