/*
 * Moves each listed transform to the height of its paired scene depth. This runs on Awake when
 * autoInitialize is set, or when OnSetupTileLayersDepths is called.
 */
using UnityEngine;

public class SceneDepthSetter : MonoBehaviour
{
    public Transform[] transforms;
    public SceneDepth[] setDepths;
    public bool autoInitialize = true;

    void Awake()
    {
        if (autoInitialize)
        {
            Initialize();
        }
    }

    public void OnSetupTileLayersDepths()
    {
        Initialize();
    }

    public void Initialize()
    {
        for (int i = 0; i < transforms.Length; ++i)
        {
            // The pairing by index requires setDepths to be at least as long as transforms.
            transforms[i].position = VectorUtility.SetY(transforms[i].position, SceneDepths.GetSceneDepth(setDepths[i]));
        }
    }
}
