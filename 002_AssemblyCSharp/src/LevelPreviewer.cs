/*
 * Shows one preview prefab at a time for a chosen level, unloading the previous preview first.
 */
using UnityEngine;

public class LevelPreviewer : MonoBehaviour {


    public LevelPreview[] levelPreviews;

    private GameObject _loadedLevelPreview;

    public void ShowForLevel(Level level, Transform parentToShowIn)
    {
        if (_loadedLevelPreview != null)
        {
            UnloadActivePreview();
        }

        // The first entry whose level matches is instantiated at the parent's origin with no
        // rotation; with no match nothing is shown.
        foreach (LevelPreview levelPreview in levelPreviews)
        {
            if (levelPreview.level == level)
            {
                _loadedLevelPreview = levelPreview.levelPreviewPrefab.Instantiate(false);
                _loadedLevelPreview.transform.parent = parentToShowIn;
                _loadedLevelPreview.transform.localPosition = Vector3.zero;
                _loadedLevelPreview.transform.localRotation = Quaternion.identity;

                break;
            }
        }
    }

    private void UnloadActivePreview()
    {
        if (_loadedLevelPreview != null)
        {
            // Unloading needs a PackedSprite on the preview root: its material's texture is
            // released before the object is destroyed, and without one an error is logged and the
            // preview stays.
            PackedSprite ps = _loadedLevelPreview.GetComponent<PackedSprite>();
            if (ps != null)
            {
                MelneVelManager.UnloadDynamicallyLoadedTextureForMaterial(ps.renderer.sharedMaterial, this);
                _loadedLevelPreview.Destroy();
                _loadedLevelPreview = null;
            }
            else
            {
                Debug.LogError("Could not get packedsprite for levelpreview!");
            }
        }
    }
}
